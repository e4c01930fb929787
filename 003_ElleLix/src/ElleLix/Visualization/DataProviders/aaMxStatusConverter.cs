/*
 * Converts between the MxStatus and aaDataStatus status types by copying their four fields one to
 * one. Also converts between DateTime and the FILETIME struct, which splits a 64-bit value into
 * two 32-bit halves.
 */
using System;

using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Core;

namespace ElleLix.Visualization.DataProviders
{
	internal class aaMxStatusConverter
	{
        internal static MxStatus ConvertToMxStatus(ref aaDataStatus status)
        {
            MxStatus mxStatus = new MxStatus();
            mxStatus.Category = status.Category; mxStatus.detail = status.detail;
            mxStatus.detectedBy = status.detectedBy; mxStatus.success = status.success;

            return mxStatus;
        }

		internal static aaDataStatus ConvertToDataStatus(ref MxStatus status)
		{
			aaDataStatus dataStatus = new aaDataStatus();
            dataStatus.Category = status.Category; dataStatus.detail = status.detail;
            dataStatus.detectedBy = status.detectedBy; dataStatus.success = status.success;

			return dataStatus;
		}

		public static _FILETIME DateTime2FileTime(DateTime time)
		{
			_FILETIME fileTime;

			// ToFileTime treats the value as local time unless its Kind is Utc.
			long longFiletime = time.ToFileTime();
			// Masking keeps the low 32 bits and shifting keeps the high 32; for example,
			// 0x100000005 gives high 1 and low 5.
			fileTime.dwLowDateTime = (uint) (longFiletime & 0xFFFFFFFF);
			fileTime.dwHighDateTime = (uint) (longFiletime >> 32);

			return fileTime;
		}

		public static DateTime FileTime2DateTime(_FILETIME time)
		{
			DateTime mDateTime = DateTime.MinValue;
			try
			{
				// Both halves are widened to long before the shift, so the high word is not lost.
				long longFiletime =  ((long) time.dwHighDateTime << 32) + (long) time.dwLowDateTime;
			    mDateTime = DateTime.FromFileTime(longFiletime);
			}
			catch (ArgumentOutOfRangeException)
			{
			    // A high word above 0x7FFFFFFF makes the long negative, and FromFileTime rejects
			    // that; MinValue is returned instead of throwing.
			    mDateTime = DateTime.MinValue;
			}
			return mDateTime;
		}
	}
}
