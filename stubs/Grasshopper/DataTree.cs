// Stand-in for Grasshopper's Grasshopper.DataTree<T>: lists of items keyed by branch path.
using System.Collections.Generic;
using Grasshopper.Kernel.Data;

namespace Grasshopper
{
    public class DataTree<T>
    {
        private readonly Dictionary<GH_Path, List<T>> branches = new Dictionary<GH_Path, List<T>>();

        /// <summary>
        /// Appends the items to the branch at path, making the branch if there is none.
        /// </summary>
        public void AddRange(IEnumerable<T> data, GH_Path path)
        {
            List<T> branch;
            if (!branches.TryGetValue(path, out branch))
            {
                branch = new List<T>();
                branches.Add(path, branch);
            }
            branch.AddRange(data);
        }

        /// <summary>
        /// The branch at path, or null when there is none.
        /// </summary>
        public List<T> Branch(GH_Path path)
        {
            List<T> branch;
            return branches.TryGetValue(path, out branch) ? branch : null;
        }

        public int BranchCount
        {
            get { return branches.Count; }
        }
    }
}
