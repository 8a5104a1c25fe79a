// Stand-in for Grasshopper's component parameters (IGH_Param) and the component's parameter
// server (GH_ComponentParamServer, component.Params).
using System.Collections.Generic;
using Grasshopper.Kernel.Data;

namespace Grasshopper.Kernel
{
    /// <summary>
    /// One input or output of a component. Its volatile data are the items it holds for the
    /// current solution, taken as given.
    /// </summary>
    public class GH_Param
    {
        internal readonly List<object> Items = new List<object>();
        internal readonly object Default;

        internal GH_Param(object defaultValue)
        {
            Default = defaultValue;
        }

        public bool Optional { get; set; }

        /// <summary>
        /// The items the param holds, in the order they were added.
        /// </summary>
        public IReadOnlyList<object> VolatileData
        {
            get { return Items.AsReadOnly(); }
        }

        /// <summary>
        /// Hands items to the param, as Grasshopper does with the data of a connected source.
        /// This stand-in solves once over all items, so branches are kept in the order added.
        /// </summary>
        public void AddVolatileDataList<T>(GH_Path path, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                Items.Add(item);
            }
        }
    }

    public class GH_ComponentParamServer
    {
        internal readonly List<GH_Param> InputList = new List<GH_Param>();
        internal readonly List<GH_Param> OutputList = new List<GH_Param>();

        internal GH_ComponentParamServer()
        {
        }

        public IReadOnlyList<GH_Param> Input
        {
            get { return InputList.AsReadOnly(); }
        }

        public IReadOnlyList<GH_Param> Output
        {
            get { return OutputList.AsReadOnly(); }
        }
    }
}
