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
        /// Setting First on an empty list adds the item.
        /// </summary>
        public T First
        {
            get { return this[0]; }
            set
            {
                if (Count == 0)
                {
                    Add(value);
                }
                else
                {
                    this[0] = value;
                }
            }
        }

        /// <summary>
        /// Setting Last on a list of fewer than two items adds the item, so that setting First
        /// and then Last on an empty list gives a two-item list.
        /// </summary>
        public T Last
        {
            get { return this[Count - 1]; }
            set
            {
                if (Count < 2)
                {
                    Add(value);
                }
                else
                {
                    this[Count - 1] = value;
                }
            }
        }
    }
}
