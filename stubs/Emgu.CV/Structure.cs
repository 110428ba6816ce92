// Stand-in for the colour types of Emgu CV (Emgu.CV.Structure), which no registry serves here:
// only the members this project calls, written from its callers.
using System;

namespace Emgu.CV.Structure
{
    /// <summary>Up to four channel values, in the image's channel order.</summary>
    [Serializable]
    public struct MCvScalar
    {
        public double V0, V1, V2;

        public MCvScalar(double v0, double v1 = 0, double v2 = 0)
        {
            V0 = v0; V1 = v1; V2 = v2;
        }

        internal double this[int channel]
        {
            get { return channel == 0 ? V0 : channel == 1 ? V1 : V2; }
        }

        internal static MCvScalar FromChannels(byte[] data, int offset, int channels)
        {
            var s = new MCvScalar(data[offset]);
            if (channels > 1) s.V1 = data[offset + 1];
            if (channels > 2) s.V2 = data[offset + 2];
            return s;
        }
    }

    /// <summary>A colour type of an image: its channel count and its value as a scalar.</summary>
    public interface IColor
    {
        int Dimension { get; }
        MCvScalar MCvScalar { get; set; }
    }

    [Serializable]
    public struct Bgr : IColor
    {
        public double Blue, Green, Red;

        public int Dimension => 3;

        public MCvScalar MCvScalar
        {
            get { return new MCvScalar(Blue, Green, Red); }
            set { Blue = value.V0; Green = value.V1; Red = value.V2; }
        }
    }

    [Serializable]
    public struct Gray : IColor
    {
        public double Intensity;

        public Gray(double intensity)
        {
            Intensity = intensity;
        }

        public int Dimension => 1;

        public MCvScalar MCvScalar
        {
            get { return new MCvScalar(Intensity); }
            set { Intensity = value.V0; }
        }
    }
}

namespace Emgu.CV.CvEnum
{
    public enum LineType { EightConnected = 8 }

    public enum Inter { Linear = 1 }

    public enum ImreadModes { Grayscale = 0, Color = 1 }
}
