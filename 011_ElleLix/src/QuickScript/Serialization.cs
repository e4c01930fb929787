/*
 * Per-thread flag telling nested expression saves to skip the root header.
 */
using System;

namespace ElleLix.QuickScript
{
    //Supports persistence functions
    internal class Serialization
    {
        /// <summary>
        /// Each thread gets its own copy, so parallel saves stay separate.
        /// </summary>
        [ThreadStatic]
        public static bool InProgress = false;
    }
}
