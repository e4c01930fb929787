/*
 * Declares the per-handle calls of a user connection: a prebind id is registered for a reference
 * handle, and every later read, write or unregister names that handle. The Set calls differ only
 * in whether they write one array element (index) and whether they carry their own quality and
 * time stamp (the 4 forms).
 */
using System;
using ElleLix.Core;

namespace ElleLix.MessageExchange
{
    /// <summary>Registers prebound references, reads their values and writes them.</summary>
    public interface IMxUserConnection4 : IMxUserConnection
    {
        /// <summary>
        /// Takes an id from IMxBindingService2.PrebindReferenceEx and answers with the hRef the
        /// other calls use.
        /// </summary>
        int UserRegisterPreboundReference(int prebindId, IMxCallback callback, int userData);
        void UserUnregisterReference(int hRef);
        /// <summary>
        /// Quality, FILETIME time, status and description come back as out parameters beside the
        /// value.
        /// </summary>
        IMxValue UserGetAttribute4(int hRef, out short quality, out _FILETIME timeStamp, out MxStatus status, out string description);
        void UserSetAttribute(int hRef, IMxValue value, ref Guid userId, ref Guid verifierId, bool isUserVerified,
            string clientName, IMxCallback callback);
        void UserSetAttribute4(int hRef, IMxValue value, short quality, _FILETIME timeStamp, ref Guid userId, ref Guid verifierId,
            bool isUserVerified, string clientName, IMxCallback callback);
        void UserSetArrayAttributeByIndex(int hRef, short index, IMxValue value, ref Guid userId, ref Guid verifierId,
            bool isUserVerified, string clientName, IMxCallback callback);
        void UserSetArrayAttributeByIndex4(int hRef, short index, IMxValue value, short quality, _FILETIME timeStamp,
            ref Guid userId, ref Guid verifierId, bool isUserVerified, string clientName, IMxCallback callback);
    }
}
