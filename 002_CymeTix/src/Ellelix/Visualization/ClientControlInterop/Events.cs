/*
 * Defines event argument types that carry a changed log-on user id or domain name to event
 * handlers.
 */
using System;

namespace Ellelix.Visualization.ClientControlInterop
{
	public class LogOnUserChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Set once in the constructor and exposed only through a read-only property, so handlers
		/// cannot alter it.
		/// </summary>
		private string m_UserId;

		public LogOnUserChangedEventArgs(string UserId)
		{
			m_UserId = UserId;
		}

		public string UserId
		{
			get { return m_UserId; }
		}

	}
	public class LogOnDomainChangedEventArgs : EventArgs
	{
		private string m_DomainName;

		public LogOnDomainChangedEventArgs(string DomainName)
		{
			m_DomainName = DomainName;
		}

		public string DomainName
		{
			get { return m_DomainName; }
		}
	}
}
