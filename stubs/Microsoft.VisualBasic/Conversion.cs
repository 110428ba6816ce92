// Stand-in for the Microsoft.VisualBasic assembly, which Mono does not ship at run time:
// only Conversion.Int, which ViewerRoi and Overlay call.
using System;

namespace Microsoft.VisualBasic
{
    public static class Conversion
    {
        /// <summary>The largest whole number not above the value, as VB's Int.</summary>
        public static float Int(float number) => (float)Math.Floor(number);
    }
}
