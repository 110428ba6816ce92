using System;
using System.Windows.Forms;

namespace Emgu.CV.UI.Overlay
{
    /// <summary>
    /// The shape must contains at least two parts. 
    /// If it is a linear shape, then the shape should be contains the starting and end point. 
    /// If it is a planar shape, then the shape should be contains the body and border.
    /// </summary>
    [Serializable]
    public abstract class Shape
    {
        /// <summary>
        /// Move the shape
        /// </summary>
        /// <param name="dx"> x-axis movement distance</param>
        /// <param name="dy"> y-axis movement distance</param>

        public abstract void Move(float dx, float dy);

        /// <summary>
        /// Move the shape to this coordinates
        /// </summary>
        /// <param name="dx">x-axis coordinates</param> 
        /// <param name="dy">y-axis coordinates</param>
        public abstract void MoveTo(float dx, float dy);

        /// <summary>
        /// Returns object and Shape does not declare ICloneable, so callers cast the result back to
        /// the concrete shape.
        /// </summary>
        public abstract object Clone();

        /// <summary>
        /// Convert the shape to ROI
        /// </summary>
        /// <returns></returns>
        public Emgu.CV.UI.ROI.Roi ConvertToRoi()
        {
            // Passes the shape itself; no Clone is made here, so any copying is up to the Roi
            // constructor.
            return new UI.ROI.Roi(this);
        }
    }
}
