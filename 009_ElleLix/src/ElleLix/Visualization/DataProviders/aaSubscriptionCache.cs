/*
 * Plain public fields holding one subscribed reference's name, ordinal, data type, quality,
 * status, latest value and timestamp, with no behaviour.
 */
using System;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.DataProviders
{
    public class aaSubscriptionCache
    {
		public string ReferenceName;
		public Int32 ReferenceOrdinal;
		public InTouchDatatype DataType;
		public Int16 wQuality;
        public aaDataStatus Status;
        public PTVALUE Data;
		public DateTime TimeStamp;
		public string StringData;
		public rdbTagType TagType;
		public Int32 UserData;
    }
}
