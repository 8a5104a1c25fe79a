// Stand-in for Grasshopper's Grasshopper.Kernel.GH_AssemblyInfo: a plug-in's library metadata.
using System;

namespace Grasshopper.Kernel
{
    public abstract class GH_AssemblyInfo
    {
        public abstract string Name { get; }

        public abstract System.Drawing.Bitmap Icon { get; }

        public abstract string Description { get; }

        public abstract Guid Id { get; }

        public abstract string AuthorName { get; }

        public abstract string AuthorContact { get; }
    }
}
