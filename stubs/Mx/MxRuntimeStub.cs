// Stand-in for the MX messaging runtime: the one connection object a host hands the MX data
// provider through IMxDataProviderInternal.InitializeLMX. It binds references by name to a
// table of attribute values with time and quality, tells registered callbacks about changes,
// stores writes and reports their result. No servers, security or engines behind it.
using System;
using System.Collections.Generic;
using ElleLix.Core;
using ElleLix.MessageExchange;
using ElleLix.Visualization.GraphicLibraryPublic;

namespace Stubs
{
    public class MxRuntimeStub : IMxUserConnection4, IMxBindingService2, IMxScanOnDemand, IAccessManagerHost
    {
        public const short QualityGood = 0xC0;

        private class Attribute
        {
            public IMxValue Value;
            public short Quality;
            public DateTime Time;
        }

        private class Registration
        {
            public string Reference;
            public IMxCallback Callback;
            public int UserData;
            public bool Active = true;
        }

        private readonly Dictionary<string, Attribute> m_attributes = new Dictionary<string, Attribute>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<int, string> m_prebound = new Dictionary<int, string>();
        private readonly Dictionary<int, Registration> m_registered = new Dictionary<int, Registration>();
        private int m_nextId = 1;

        /// <summary>Sets an attribute as its owning object would and tells its active registrations.</summary>
        public void SetAttribute(string reference, IMxValue value, short quality)
        {
            Store(reference, value, quality, DateTime.Now);
        }

        /// <summary>The attribute's current value, or null.</summary>
        public IMxValue GetAttribute(string reference)
        {
            Attribute attribute;
            return m_attributes.TryGetValue(reference, out attribute) ? attribute.Value : null;
        }

        public void PrebindReferenceEx(MxReference reference, out int prebindId)
        {
            prebindId = -1;
            if (reference != null && !string.IsNullOrEmpty(reference.FullReferenceString))
            {
                prebindId = m_nextId++;
                m_prebound[prebindId] = reference.FullReferenceString;
            }
        }

        public void UnregisterPreboundReference(int prebindId) { m_prebound.Remove(prebindId); }

        public int UserRegisterPreboundReference(int prebindId, IMxCallback callback, int userData)
        {
            string reference;
            if (!m_prebound.TryGetValue(prebindId, out reference))
                return -1;
            int handle = m_nextId++;
            m_registered[handle] = new Registration { Reference = reference, Callback = callback, UserData = userData };
            if (m_attributes.ContainsKey(reference) && callback != null)
                callback.OnDataChange(userData);
            return handle;
        }

        public void UserUnregisterReference(int hRef) { m_registered.Remove(hRef); }

        public IMxValue UserGetAttribute4(int hRef, out short quality, out _FILETIME timeStamp, out MxStatus status, out string description)
        {
            quality = 0;
            timeStamp = new _FILETIME();
            description = string.Empty;
            Registration registration;
            Attribute attribute = null;
            status = (m_registered.TryGetValue(hRef, out registration) && m_attributes.TryGetValue(registration.Reference, out attribute))
                ? Ok() : Failed(aaDataStatusCategory.Unknown);
            if (attribute == null)
                return null;
            quality = attribute.Quality;
            long fileTime = attribute.Time.ToFileTime();
            timeStamp.dwLowDateTime = (uint)(fileTime & 0xFFFFFFFF);
            timeStamp.dwHighDateTime = (uint)(fileTime >> 32);
            return attribute.Value;
        }

        public void UserSetAttribute(int hRef, IMxValue value, ref Guid userId, ref Guid verifierId, bool isUserVerified,
            string clientName, IMxCallback callback)
        {
            Write(hRef, null, value, QualityGood, DateTime.Now, callback);
        }

        public void UserSetAttribute4(int hRef, IMxValue value, short quality, _FILETIME timeStamp, ref Guid userId, ref Guid verifierId,
            bool isUserVerified, string clientName, IMxCallback callback)
        {
            Write(hRef, null, value, quality, ToDateTime(timeStamp), callback);
        }

        public void UserSetArrayAttributeByIndex(int hRef, short index, IMxValue value, ref Guid userId, ref Guid verifierId,
            bool isUserVerified, string clientName, IMxCallback callback)
        {
            Write(hRef, index, value, QualityGood, DateTime.Now, callback);
        }

        public void UserSetArrayAttributeByIndex4(int hRef, short index, IMxValue value, short quality, _FILETIME timeStamp,
            ref Guid userId, ref Guid verifierId, bool isUserVerified, string clientName, IMxCallback callback)
        {
            Write(hRef, index, value, quality, ToDateTime(timeStamp), callback);
        }

        public void ActivateReference(int hRef, IMxCallback callback, out MxStatus status) { status = SetActive(hRef, true); }

        public void SuspendReference(int hRef, IMxCallback callback, out MxStatus status) { status = SetActive(hRef, false); }

        private MxStatus SetActive(int hRef, bool active)
        {
            Registration registration;
            if (!m_registered.TryGetValue(hRef, out registration))
                return Failed(aaDataStatusCategory.Unknown);
            registration.Active = active;
            return Ok();
        }

        /// <summary>An array element is kept as its own attribute, "Reference[index]".</summary>
        private void Write(int hRef, short? index, IMxValue value, short quality, DateTime time, IMxCallback callback)
        {
            Registration registration;
            MxStatus status = Failed(aaDataStatusCategory.Unknown);
            if (m_registered.TryGetValue(hRef, out registration) && value != null)
            {
                status = Ok();
                Store(index.HasValue ? registration.Reference + "[" + index.Value + "]" : registration.Reference, value, quality, time);
            }
            if (callback != null)
                callback.OnSetAttributeResult(hRef, ref status, string.Empty, null);
        }

        private void Store(string reference, IMxValue value, short quality, DateTime time)
        {
            m_attributes[reference] = new Attribute { Value = value, Quality = quality, Time = time };
            foreach (Registration registration in new List<Registration>(m_registered.Values))
            {
                if (registration.Active && registration.Callback != null
                    && string.Equals(registration.Reference, reference, StringComparison.OrdinalIgnoreCase))
                    registration.Callback.OnDataChange(registration.UserData);
            }
        }

        private static DateTime ToDateTime(_FILETIME time)
        {
            return DateTime.FromFileTime(((long)time.dwHighDateTime << 32) + time.dwLowDateTime);
        }

        private static MxStatus Ok()
        {
            return new MxStatus { Category = aaDataStatusCategory.aaCATEGORY_COMM_OK, success = -1 };
        }

        private static MxStatus Failed(aaDataStatusCategory category)
        {
            return new MxStatus { Category = category, success = 0, detail = 1 };
        }
    }
}
