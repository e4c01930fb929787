/*
 * Contract that judges whether a control type is well known and outputs its toolbox info.
 */
using System;

namespace ElleLix.Configuration.GraphicHelper
{
    public interface IWKCCHelper
    {
        bool IsWellKnownControl(System.Type typeClientControl, out string toolboxInfo);
    }
}
