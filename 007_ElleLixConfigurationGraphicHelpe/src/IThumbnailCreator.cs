/*
 * Disposable contract that takes thumbnail metadata through Initialize and produces thumbnail
 * image bytes from CreateThumbnail.
 */
using System;
using System.Windows.Forms;

using ElleLix.Configuration.GalaxyGraphics;
using ElleLix.Diagnostics;

namespace ElleLix.Configuration.GraphicHelper
{
	public interface IThumbnailCreator: IDisposable
	{
		void Initialize(IThumbnailMetaData[] thumbnailMetaData);

		byte[] CreateThumbnail();
	}
}
