// Stand-in for Grasshopper's Grasshopper.Kernel.GH_Component, with the part of the host that
// runs a component: handing it input data, solving it and collecting its outputs and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public abstract class GH_Component
    {
        private readonly GH_ComponentParamServer parameters = new GH_ComponentParamServer();
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        /// <summary>
        /// The names and the toolbar place only label the component on the canvas, which this
        /// stand-in does not have; the parameters are registered here.
        /// </summary>
        protected GH_Component(string name, string nickname, string description, string category, string subCategory)
        {
            RegisterInputParams(new GH_InputParamManager(parameters.InputList));
            RegisterOutputParams(new GH_OutputParamManager(parameters.OutputList));
        }

        public GH_ComponentParamServer Params
        {
            get { return parameters; }
        }

        protected abstract System.Drawing.Bitmap Icon { get; }

        public abstract GH_Exposure Exposure { get; }

        public abstract Guid ComponentGuid { get; }

        /// <summary>
        /// The active Rhino document's absolute tolerance.
        /// </summary>
        public static double DocumentTolerance()
        {
            return Rhino.RhinoDoc.ActiveDoc.ModelAbsoluteTolerance;
        }

        protected abstract void RegisterInputParams(GH_InputParamManager pManager);

        protected abstract void RegisterOutputParams(GH_OutputParamManager pManager);

        protected abstract void SolveInstance(IGH_DataAccess DA);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level)
        {
            return messages.Where(m => m.Key == level).Select(m => m.Value).ToList();
        }

        /// <summary>
        /// Clears the outputs and messages and solves the component once on its inputs' items.
        /// An exception thrown while solving becomes an Error message.
        /// </summary>
        public void ComputeData()
        {
            foreach (GH_Param output in parameters.OutputList)
            {
                output.Items.Clear();
            }
            messages.Clear();
            try
            {
                // Grasshopper calls SolveInstance once per iteration, matching item-access inputs
                // across their items and branches; this stub calls it only once per ComputeData.
                SolveInstance(new DataAccess(parameters));
            }
            catch (Exception e)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, "Solution exception: " + e.Message);
            }
        }

        public class GH_InputParamManager
        {
            private readonly List<GH_Param> inputs;

            internal GH_InputParamManager(List<GH_Param> inputs)
            {
                this.inputs = inputs;
            }

            public GH_Param this[int index]
            {
                get { return inputs[index]; }
            }

            /// <summary>
            /// In this stub the name, nickname, description and access are ignored, unlike
            /// Grasshopper, where the access decides whether SolveInstance reads one item or a
            /// whole list.
            /// </summary>
            public int AddCurveParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return Add(null);
            }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access)
            {
                return Add(null);
            }

            public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double defaultValue)
            {
                return Add(defaultValue);
            }

            private int Add(object defaultValue)
            {
                inputs.Add(new GH_Param(defaultValue));
                return inputs.Count - 1;
            }
        }

        public class GH_OutputParamManager
        {
            private readonly List<GH_Param> outputs;

            internal GH_OutputParamManager(List<GH_Param> outputs)
            {
                this.outputs = outputs;
            }

            public void Register_GenericParam(string name, string nickname, string description)
            {
                outputs.Add(new GH_Param(null));
            }

            public void Register_GenericParam(string name, string nickname, string description, GH_ParamAccess access)
            {
                outputs.Add(new GH_Param(null));
            }
        }

        /// <summary>
        /// Reads the input params' items and writes to the output params' items.
        /// </summary>
        private class DataAccess : IGH_DataAccess
        {
            private readonly GH_ComponentParamServer parameters;

            public DataAccess(GH_ComponentParamServer parameters)
            {
                this.parameters = parameters;
            }

            public bool GetData<T>(int index, ref T destination)
            {
                GH_Param input = parameters.InputList[index];
                if (input.Items.Count > 0)
                {
                    // With item access, Grasshopper hands over the item of the current iteration;
                    // this stub always hands over the input's first item.
                    destination = (T)input.Items[0];
                    return true;
                }
                if (input.Default != null)
                {
                    destination = (T)input.Default;
                    return true;
                }
                return false;
            }

            public bool GetDataList<T>(int index, List<T> list)
            {
                GH_Param input = parameters.InputList[index];
                if (input.Items.Count == 0)
                {
                    return false;
                }
                list.Clear();
                list.AddRange(input.Items.Cast<T>());
                return true;
            }

            public bool SetData(int index, object data)
            {
                if (index < 0 || index >= parameters.OutputList.Count)
                {
                    return false;
                }
                parameters.OutputList[index].Items.Add(data);
                return true;
            }

            public bool SetDataList(int index, IEnumerable data)
            {
                if (index < 0 || index >= parameters.OutputList.Count)
                {
                    return false;
                }
                foreach (object item in data)
                {
                    parameters.OutputList[index].Items.Add(item);
                }
                return true;
            }
        }
    }
}
