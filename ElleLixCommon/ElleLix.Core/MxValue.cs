using System;

namespace ElleLix.Core
{
    /// <summary>
    /// The MX runtime's creatable value under its other name; MxValueClass holds it.
    /// Serializable, so it crosses app domains by value.
    /// </summary>
    [Serializable]
    public class MxValue : MxValueClass
    {
    }
}
