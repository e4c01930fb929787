/*
 * Keeps a per-thread registry of the external references collected while compiling. Clear must run
 * on a thread before any add, because the thread-static list starts out null there. When a
 * reference manager is set, read and write adds also register the name with it and return the
 * manager's index; otherwise the index into the list is returned. Alias and write-status flags are
 * set on the list entry itself.
 */
using System;
using ElleLix.Scripting;

namespace ElleLix.QuickScript
{
    /// <summary>
    /// Class to collect External Refereneces being compiled. One instance per thread.
    /// </summary>
    public sealed class ExternalReferences
    {
        /// <summary>
        /// Thread-static fields start null on every thread, so a field initializer would only cover
        /// the first thread; Clear does the setup instead.
        /// </summary>
        [ThreadStaticAttribute]
        public static ExternalReferenceCollection List;

        [ThreadStaticAttribute]
        public static IReferenceManager ReferenceManager;

        public static void Clear()
        {
            List = new ExternalReferenceCollection();
            ReferenceManager = null;
        }

        public static int Add(string referenceString)
        {
            return List.Add(referenceString);
        }

        public static bool IsAlias(string referenceString)
        {
            ExternalReference reference = List.Get(referenceString);
            return reference != null && reference.IsAlias;
        }

        public static ExternalReference Get(int index)
        {
            return List.Get(index);
        }

        // add reference with flag.
        public static int Add(string referenceString, ReferenceManagerFlags flag)
        {
            int index = Add(referenceString);
            if (ReferenceManager != null)
            {
                // The name still goes into List first, but the returned index comes from the
                // manager, not from List.
                return ReferenceManager.Add(referenceString, flag, ReferenceType.Attribute);
            }
            else
            {
                return index;
            }
        }


        public static int AddRead(string referenceString)
        {
            if (ReferenceManager != null)
            {
                return Add(referenceString, ReferenceManagerFlags.Read);
            }
            else
            {
                int index = Add(referenceString);
                // need to set subscribe to true in Debug mode.
                ExternalReference r = Get(index);
                // With no manager, read references are marked to subscribe, as the note above
                // says.
                r.Subscribe = true;

                return index;
            }
        }

        public static int AddWrite(string referenceString)
        {
            if (ReferenceManager != null)
            {
                return Add(referenceString, ReferenceManagerFlags.Write);
            }
            else
            {
                return Add(referenceString);
            }
        }

        public static void AddWriteStatus(int index)
        {
            ExternalReference r = Get(index);
            r.NeedWriteStatus = true;
        }

        public static int AddIndirect()
        {
            if (ReferenceManager != null)
            {
                // An indirect reference is registered as a read under an empty name.
                return AddRead("");
            }
            else
            {
                return 0;
            }
        }

        public static void AddAlias(string aliasName)
        {
            // Uses the flagless Add, so aliases go only into List and never to the manager.
            int referenceIndex = Add(aliasName);
            ExternalReference r = Get(referenceIndex);
            r.IsAlias = true;
        }
    }
}
