// Stand-in for the TeamUtility.IO input manager asset: a named set of axes for one device.
using System.Collections.Generic;

namespace TeamUtility.IO
{
    public class InputConfiguration
    {
        public string name;

        internal InputDevice device;
        internal readonly Dictionary<string, AxisConfiguration> axes = new Dictionary<string, AxisConfiguration>();

        internal AxisConfiguration GetAxis(string axisName)
        {
            AxisConfiguration axis;
            axes.TryGetValue(axisName, out axis);
            return axis;
        }
    }
}
