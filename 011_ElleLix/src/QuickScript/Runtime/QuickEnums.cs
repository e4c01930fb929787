/*
 * Looks up a named constant from three fixed enums, ignoring case. It returns the matching
 * FieldInfo so the caller can read the constant's value. Data types are searched first, then
 * security types, then status types. It returns null when no enum has the name.
 */
using System.Reflection;
namespace ElleLix.QuickScript.Runtime
{
    /// <summary>
    /// Hosts support for enums.  All members are thread-safe (reentrant). 
    /// </summary>
    class QuickEnums
    {
        enum MxDataType
        {
            MxNoData = 0,
            MxBoolean = 1,
            MxInteger = 2,
            MxFloat = 3,
            MxDouble = 4,
            MxString = 5,
            MxTime = 6,
            MxElapsedTime = 7,
            MxReferenceType = 8,
            MxStatusType = 9,
            MxDatatypeEnum = 10,
            MxSecurityClassificationEnum = 11,
            MxDataQualityType = 12,
            MxQualifiedEnum = 13,
            MxQualifiedStruct = 14,
            MxInternationalizedString = 15
        }

        enum MxSecurityType
        {
            MxSecurityFreeAccess = 0,
            MxSecurityOperate = 1,
            MxSecuritySecuredWrite = 2,
            MxSecurityVerifiedWrite = 3,
            MxSecurityTune = 4,
            MxSecurityConfigure = 5,
            MxSecurityViewOnly = 6
        }

        enum MxStatusType
        {
            MxStatusOk = 0,
            MxStatusPending = 1,
            MxStatusWarning = 2,
            MxStatusCommunicationError = 3,
            MxStatusConfigurationError = 4,
            MxStatusOperationalError = 5,
            MxStatusSecurityError = 6,
            MxStatusSoftwareError = 7,
            MxStatusOtherError = 8
        }

        public static FieldInfo Get(string name)
        {
            // IgnoreCase makes "MXBOOLEAN" and "MxBoolean" find the same field. Enum members are
            // public static fields, so Static|Public matches them.
            BindingFlags staticPublic = BindingFlags.IgnoreCase | BindingFlags.Static | BindingFlags.Public;
            FieldInfo fi;
            if ((fi = typeof(MxDataType).GetField(name, staticPublic)) != null)
                return fi;
            if ((fi = typeof(MxSecurityType).GetField(name, staticPublic)) != null)
                return fi;
            // Example: "mxstatusok" fails the first two lookups and returns the MxStatusOk field,
            // whose value is 0. If a name were in two enums, the first match in search order would
            // win.
            return typeof(MxStatusType).GetField(name, staticPublic);
        }
    }
}
