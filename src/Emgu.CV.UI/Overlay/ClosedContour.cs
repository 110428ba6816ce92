using System;
using System.Windows.Forms;

namespace Emgu.CV.UI.Overlay
{
    /// <summary>
    /// This base type of closed shapes
    /// </summary>
    [Serializable]
    public abstract class ClosedContour : OpenClosedContour
    {
        /// <summary>
        /// Construct a ClosedContour
        /// </summary>
        protected ClosedContour() : base() { }
    }
}
