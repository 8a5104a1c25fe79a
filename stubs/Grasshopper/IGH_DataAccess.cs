// Stand-in for Grasshopper's Grasshopper.Kernel.IGH_DataAccess: how SolveInstance reads its
// inputs and writes its outputs.
using System.Collections;
using System.Collections.Generic;

namespace Grasshopper.Kernel
{
    public interface IGH_DataAccess
    {
        /// <summary>
        /// The input's first item, or its registered default when it has none; false when there
        /// is neither.
        /// </summary>
        bool GetData<T>(int index, ref T destination);

        /// <summary>
        /// Replaces the list's content with the input's items; false when the input is empty.
        /// </summary>
        bool GetDataList<T>(int index, List<T> list);

        bool SetData(int index, object data);

        bool SetDataList(int index, IEnumerable data);
    }
}
