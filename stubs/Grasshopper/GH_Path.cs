// Stand-in for Grasshopper's Grasshopper.Kernel.Data.GH_Path: the address of a data-tree branch.
namespace Grasshopper.Kernel.Data
{
    /// <summary>
    /// Holds a single index, whereas Grasshopper's GH_Path holds a list of indices.
    /// </summary>
    public class GH_Path
    {
        private readonly int index;

        public GH_Path(int index)
        {
            this.index = index;
        }

        public override bool Equals(object obj)
        {
            GH_Path other = obj as GH_Path;
            return other != null && other.index == index;
        }

        public override int GetHashCode()
        {
            return index;
        }
    }
}
