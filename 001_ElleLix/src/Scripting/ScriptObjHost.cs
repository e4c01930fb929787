/*
 * Declares the enums shared by the scripting layer: MxStatus outcome codes, DataQuality levels and
 * DataType tags. MxValue.Value selects its conversion from a DataType, and it casts integers to
 * MxStatus and DataQuality.
 */
using System;
using ElleLix.QuickScript.Runtime;


namespace ElleLix.Scripting
{
    #region MxEnum.cs
    public enum MxStatus
    {
        MxStatusOk,
        MxStatusPending,
        MxStatusWarning,
        MxStatusCommunicationError,
        MxStatusConfigurationError,
        MxStatusOperationalError,
        MxStatusSecurityError,
        MxStatusSoftwareError,
        MxStatusOtherError
    }

    public enum DataQuality
    {
        None = -1,
        Good = 0,
        Uncertain = 1,
        Initializing = 2,
        Bad = 3,
        /// <summary>NotUsable and Unknown sort after Bad, so they are never acceptable (011 QuickScript).</summary>
        NotUsable = 4,
        Unknown = 5,
        /// <summary>
        /// An alias that shares the value 0 with Good.
        /// </summary>
        DataQualityGood = Good
    }
    #endregion

    public enum DataType
    {
        NoData = 0,
        /// <summary>
        /// Members count up from NoData, so Boolean is 1, String is 5 and BigString is 16.
        /// </summary>
        Boolean,
        Integer,
        Float,
        Double,
        String, 
        Time,
        ElapsedTime,
        Reference,
        Status,
        DataType,
        SecurityClassification,
        DataQuality,
        QualifiedEnum,
        QualifiedStruct,
        InternationalizedString,
        BigString
    };
}
