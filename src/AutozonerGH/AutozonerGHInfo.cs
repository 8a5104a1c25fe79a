using System;
using Grasshopper.Kernel;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("AutozonerGH.Tests")]

namespace AutozonerGH
{
    /// <summary>
    /// Library metadata that Grasshopper reads when it loads the assembly.
    /// </summary>
    public class AutozonerGHInfo : GH_AssemblyInfo
    {
        public override string Name
        {
            get
            {
                return "Autozoner";
            }
        }
        /// <summary>
        /// Returning null leaves the library without an icon of its own.
        /// </summary>
        public override System.Drawing.Bitmap Icon
        {
            get
            {
                //Return a 24x24 pixel bitmap to represent this GHA library.
                return null;
            }
        }
        /// <summary>
        /// Gives the expected input orientation: counterclockwise for outer boundaries, clockwise
        /// for holes.
        /// </summary>
        public override string Description
        {
            get
            {
                //Return a short string describing the purpose of this GHA library.
                return "Floor plan outlines. Counter clockwise orientation for exterior and clockwise orientation for holes";
            }
        }
        /// <summary>
        /// Identifies the library to Grasshopper. It has to stay constant between builds.
        /// </summary>
        public override Guid Id
        {
            get
            {
                return new Guid("78db20a1-ae62-4507-8914-90764d8201fe");
            }
        }
        public override string AuthorName
        {
            get
            {
                //Return a string identifying you or your company.
                return "Building Analysis Group";
            }
        }
        public override string AuthorContact
        {
            get
            {
                //Return a string representing your preferred contact details.
                return "buildinganalysis.example";
            }
        }
    }
}
