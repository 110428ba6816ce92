using System;

namespace Emgu.CV.UI
{
    /// <summary>
    /// The base information of a camera, sent by the camera controller
    /// </summary>
    [Serializable]
    public class CameraBaseInfo
    {
    }
}
