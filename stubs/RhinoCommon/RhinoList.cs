// Stand-in for RhinoCommon's Rhino.Collections.RhinoList<T>: a List<T> with First and Last.
using System.Collections.Generic;

namespace Rhino.Collections
{
    public class RhinoList<T> : List<T>
    {
        public RhinoList()
        {
        }

        public RhinoList(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// The item at index 0; like the indexer, it throws on an empty list.
        /// </summary>
        public T First
        {
            get { return this[0]; }
            set { this[0] = value; }
        }

        /// <summary>
        /// The item at index Count - 1; like the indexer, it throws on an empty list.
        /// </summary>
        public T Last
        {
            get { return this[Count - 1]; }
            set { this[Count - 1] = value; }
        }
    }
}
