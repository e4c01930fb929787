/*
 * Holds one subscription's handles, reference, context, user data and activation state in mutable
 * internal fields.
 */
using System;

namespace ElleLix.Visualization.DataProviders
{
	internal class aaSubscriptionInfo
	{
        internal Int32 RefHandle;
        internal Int32 ActivationHandle;
        internal Int32 UserData;
        internal String Reference;
        internal String Context;
        /// <summary>
        /// Neither constructor sets this field, so it starts at the enum's default value.
        /// </summary>
        internal aaActivationState ActivationState;

		internal aaSubscriptionInfo(Int32 refHandle, String reference, String context, Int32 userData)
		{
            RefHandle = refHandle;
            Reference = reference;
            Context = context;
            UserData = userData;
            // When no activation handle is given, -1 is stored.
            ActivationHandle = -1;
		}

        internal aaSubscriptionInfo(Int32 refHandle, String reference, String context, Int32 userData, Int32 activationHandle)
        {
            RefHandle = refHandle;
            Reference = reference;
            Context = context;
            ActivationHandle = activationHandle;
            UserData = userData;
        }
	}
}
