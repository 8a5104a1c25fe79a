// Stand-in for Grasshopper's enums GH_ParamAccess, GH_RuntimeMessageLevel and GH_Exposure.
using System;

namespace Grasshopper.Kernel
{
    public enum GH_ParamAccess
    {
        item,
        list
    }

    public enum GH_RuntimeMessageLevel
    {
        Warning,
        Error
    }

    /// <summary>
    /// Where a component shows on its toolbar tab; the values combine.
    /// </summary>
    [Flags]
    public enum GH_Exposure
    {
        /// <summary>The fifth section of the tab.</summary>
        quinary = 1 << 5,
        /// <summary>Shown only when obscure components are displayed.</summary>
        obscure = 1 << 16
    }
}
