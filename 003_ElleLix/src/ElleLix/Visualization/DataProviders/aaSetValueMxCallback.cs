using System;

using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.MessageExchange;
using ElleLix.Core;

namespace ElleLix.Visualization.DataProviders
{
	/// <summary>
	/// The SetDataResultsCallback which is used by the aaMxDataProvider
	/// </summary>
	internal class aaSetValueMxCallback : IMxCallback
	{
		/// <summary>
		/// May be null, in which case write results are discarded.
		/// </summary>
		protected ISetDataResultsCallback m_setDataResultsCallback = null;

		public aaSetValueMxCallback(ISetDataResultsCallback setDataResultsCallback)
		{
			this.m_setDataResultsCallback = setDataResultsCallback;
		}

        /// <summary>
        /// The DataChangecallback from MXAccess
        /// </summary>
        /// <param name="userData"></param>
        public void OnDataChange(Int32 userData) { }
        /// <summary>
        /// The WriteCompletecallback from MXAccess
        /// </summary>
        /// <param name="hRef"></param>
        /// <param name="pMxStatus"></param>
        public void OnSetAttributeResult(Int32 hRef, ref MxStatus pMxStatus, String pStatusDescription, IMxValue pMxValueOut)
        {
            // Without a graphics callback the write result is dropped silently rather than
            // raising.
            if (m_setDataResultsCallback != null)
            {
                // Converted field by field so the graphics layer only ever sees aaDataStatus.
                aaDataStatus status = aaMxStatusConverter.ConvertToDataStatus(ref pMxStatus);

                m_setDataResultsCallback.OnSetDataResult(hRef, ref status, pStatusDescription);
            }
        }

	}

}
