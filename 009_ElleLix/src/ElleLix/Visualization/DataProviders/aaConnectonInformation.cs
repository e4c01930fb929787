/*
 * Declares explicit-layout structures for item data and a value union, plus a status holder and
 * enumerations of tag and data kinds. DataInfo puts each field at a fixed byte offset, and its
 * value is a PTVALUE whose fields overlap.
 */
using System;

namespace ElleLix.Visualization.DataProviders
{
    #region Data structures based on RDB_API

    [System.Runtime.InteropServices.StructLayout
    (System.Runtime.InteropServices.LayoutKind.Explicit)]
    public struct DataInfo
    {
        [System.Runtime.InteropServices.FieldOffset(0)]
        public short ptType;

        /// <summary>
        /// Offset 4 leaves bytes 2 and 3 unused after the two-byte ptType.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(4)]
        public PTVALUE ptValue;

        [System.Runtime.InteropServices.FieldOffset(8)]
        public int hItem;

        /// <summary>
        /// FILETIME takes 8 bytes, filling offsets 12 to 19 before wQuality.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(12)]
        public System.Runtime.InteropServices.ComTypes.FILETIME TimeStamp;

        [System.Runtime.InteropServices.FieldOffset(20)]
        public short wQuality;
    }

    [System.Runtime.InteropServices.StructLayout
    (System.Runtime.InteropServices.LayoutKind.Explicit)]
    public struct PTVALUE
    {
        /// <summary>
        /// All four fields share offset 0, so writing one overwrites the others.
        /// </summary>
        [System.Runtime.InteropServices.FieldOffset(0)]
        public bool disc;

        [System.Runtime.InteropServices.FieldOffset(0)]
        public int intg;

        [System.Runtime.InteropServices.FieldOffset(0)]
        public float real;

        [System.Runtime.InteropServices.FieldOffset(0)]
        public int hString;
    }

    public struct StatusData
    {
        public int Status;
    }


    ////The Following constants are copied from rdb_api.h
    ////#define MEMTAG  0
    ////#define IOTAG   1               //// regular intouch tag  
    ////#define IMEMTAG 2               //// DT, TT
    ////#define IIOTAG  3               //// AT

    public enum rdbTagType
    {
        /// <summary>
        /// Implicit values 0 to 3 match the listed constants in order.
        /// </summary>
        MemoryTag,
        IOTag,
        IndirectMemoryTag,
        IndirectIOTag,
    }

    #endregion

    #region  Intouch DataType enums

    public enum InTouchDatatype
    {
        Unknown = 0,
        Discrete = 1,
        Integer = 2,
        Real = 3,
        String = 4,
        Blob = 5
    }

    #endregion


}
