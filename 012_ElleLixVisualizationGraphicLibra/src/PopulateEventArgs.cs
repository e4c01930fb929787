/*
 * Carries the requested key to handlers asked to populate a missing dictionary entry.
 */
using System;

namespace ElleLix.Visualization.GraphicLibrary
{
	internal class PopulateEventArgs : EventArgs
	{
		public Object Key;

		public PopulateEventArgs(Object key)
		{
			this.Key = key;
		}
	}
} // namespace ElleLix.Visualization.GraphicLibrary
