/*
 * Disposable read-only view of a visual element for thumbnail creation: a single reference, an
 * array of references and its data bytes.
 */
using System;
using ElleLix.Configuration.GalaxyGraphics;

namespace ElleLix.Configuration.GraphicHelper
{
	public interface IThumbnailMetaData: IDisposable
	{
        IVisualElementReference VisualElementReference
        {
            get;
        }

		IVisualElementReference[] VisualElementReferences
		{
			get;
		}

        byte[] VisualElementData
        {
            get;
        }
	}
}
