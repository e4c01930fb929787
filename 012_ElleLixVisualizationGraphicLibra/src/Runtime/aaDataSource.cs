using System;
using System.IO;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// One reference an expression reads: its tag, its kind, its position in the expression and,
    /// once subscribed, the subscription manager's id for it (-1 while not subscribed).
    /// </summary>
    public class aaDataSource : ICloneable
    {
        internal string m_dataSourceTag;
        internal aaDataSourceType m_dataSourceType;
        internal int m_dataSourceID = -1;
        internal int m_ordinalPosition;

        /// <summary>True for a reference that a script binds at run time (BindTo).</summary>
        internal bool isDynamiclyBinded;

        public aaDataSource(string tag, aaDataSourceType type, int ordinalPosition)
        {
            m_dataSourceTag = tag ?? string.Empty;
            m_dataSourceType = type;
            m_ordinalPosition = ordinalPosition;
        }

        public string DataSourceTag
        {
            get { return m_dataSourceTag; }
        }

        public aaDataSourceType DataSourceType
        {
            get { return m_dataSourceType; }
        }

        public int DataSourceID
        {
            get { return m_dataSourceID; }
            set { m_dataSourceID = value; }
        }

        /// <summary>The copy is not subscribed.</summary>
        public object Clone()
        {
            aaDataSource copy = new aaDataSource(m_dataSourceTag, m_dataSourceType, m_ordinalPosition);
            copy.isDynamiclyBinded = isDynamiclyBinded;
            return copy;
        }

        internal void Save(BinaryWriter w)
        {
            w.Write(m_dataSourceTag);
            w.Write((byte)m_dataSourceType);
            w.Write(isDynamiclyBinded);
        }

        internal static aaDataSource Load(BinaryReader r, int ordinalPosition)
        {
            string tag = r.ReadString();
            aaDataSourceType type = (aaDataSourceType)r.ReadByte();
            aaDataSource source = new aaDataSource(tag, type, ordinalPosition);
            source.isDynamiclyBinded = r.ReadBoolean();
            return source;
        }

        public override string ToString()
        {
            return m_dataSourceTag;
        }
    }

    /// <summary>
    /// Quality and status of the last value of one data source, with the manager's own errors.
    /// </summary>
    public class aaDataValueStatus
    {
        public aaQuality Quality = new aaQuality(OpcQualityMask.QualityGood);
        public aaDataStatus Status;
        internal aaDataValueExtendedErrors m_extendedErrors = aaDataValueExtendedErrors.None;

        /// <summary>Bad quality, an error category or a manager error.</summary>
        public bool IsError
        {
            get
            {
                return (Quality != null && Quality.IsBad) || m_extendedErrors != aaDataValueExtendedErrors.None ||
                    (Status.Category != aaDataStatusCategory.aaCATEGORY_COMM_OK && Status.Category != aaDataStatusCategory.Unspecified);
            }
        }

        /// <summary>True when the status tooltip must show this source's value and quality (IsError).</summary>
        public bool IsFlagged()
        {
            return IsError;
        }
    }

    /// <summary>
    /// One line of an expression status: which expression of which animation, and what is wrong.
    /// </summary>
    public class aaExpressionDescriptor : IDisposable
    {
        public string AnimationType;
        public string ExpressionString;
        public string Message;
        public bool IsError;

        public aaExpressionDescriptor(string animationType, string expressionString, string message, bool isError)
        {
            AnimationType = animationType ?? string.Empty;
            ExpressionString = expressionString ?? string.Empty;
            Message = message ?? string.Empty;
            IsError = isError;
        }

        public void Dispose()
        {
        }
    }
}
