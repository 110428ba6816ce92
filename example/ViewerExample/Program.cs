// The library as a host program uses it: a window with an ImageBox over an image file, or over the image of a
// camera controller, a chooser of the ROI tool, a few overlays, and a status line of the ROI changes.
// Usage: ViewerExample.exe <image file>   or   ViewerExample.exe <camera address> <port>
using System;
using System.Windows.Forms;
using Emgu.CV.CvEnum;
using Emgu.CV.UI;
using Emgu.CV.UI.Overlay;
using Emgu.CV.UI.ROI;

namespace ViewerExample
{
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            var form = new Form { Text = "VisionUI viewer", Width = 800, Height = 600 };
            var viewer = new ImageBox { Dock = DockStyle.Fill };
            var tools = new ComboBox { Dock = DockStyle.Top, DropDownStyle = ComboBoxStyle.DropDownList };
            var status = new Label { Dock = DockStyle.Bottom, Text = "Choose a tool and draw on the image" };
            form.Controls.Add(viewer);
            form.Controls.Add(tools);
            form.Controls.Add(status);

            tools.Items.Add("No tool");
            foreach (Contour.ContourType type in Enum.GetValues(typeof(Contour.ContourType)))
                if (type != Contour.ContourType.Positioning)
                    tools.Items.Add(type);
            tools.SelectedIndexChanged += (s, e) => viewer.DrawingTool = tools.SelectedItem as Contour.ContourType?;
            tools.SelectedIndex = 0;

            VisionImage image;
            if (args.Length == 2)
            {
                var camera = new CameraComm(1, args[0], int.Parse(args[1]));
                CameraComm.StatusType answer = camera.GetImage(out image);
                camera.Close();
                if (answer != CameraComm.StatusType.OK)
                {
                    Console.Error.WriteLine("The camera controller gave no image: " + answer);
                    return;
                }
                viewer.VisionImage = image;
            }
            else
            {
                image = new VisionImage(viewer);
                image.ReadFile(args[0], ImreadModes.Color);
            }

            image.Overlays.Default.AddText("VisionUI", new PointContour(10, 30), Rgb32Value.RedColor);
            image.Overlays["marks"].AddRectangle(new RectangleContour(image.Width / 4f, image.Height / 4f, image.Width / 2f, image.Height / 2f), Rgb32Value.GreenColor);
            viewer.RoiChanged += (contour, action) => status.Text = contour == null
                ? action.ToString()
                : $"{contour.Type} {action}, colour under it {contour.BackColor(image).Color}";
            Application.Run(form);
        }
    }
}
