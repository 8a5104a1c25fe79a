// Stand-in for RhinoCommon's Rhino.RhinoDoc: the active document and its model tolerance.
namespace Rhino
{
    /// <summary>
    /// The one document of this stand-in, with Rhino's usual absolute tolerance.
    /// </summary>
    public class RhinoDoc
    {
        private static readonly RhinoDoc activeDoc = new RhinoDoc();

        private RhinoDoc()
        {
        }

        public static RhinoDoc ActiveDoc
        {
            get { return activeDoc; }
        }

        public double ModelAbsoluteTolerance
        {
            get { return 0.001; }
        }
    }
}
