/*
 * Declares a site that reports the log-on user and domain and raises change events, plus an
 * interface for handing a graphic that site.
 */
using System;

namespace Ellelix.Visualization.ClientControlInterop
{
	public interface IGraphicSite
	{
		void GetIntouchLogonUserInfo(out string UserId, out string DomainName);
		event EventHandler LogonUserChanged;
		event EventHandler LogonDomainChanged;
	}

	public interface ISupportAAGraphic
	{
		void SetGraphicSite(IGraphicSite site);
	}
}
