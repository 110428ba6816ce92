/*
 * Runs the CameraComm client over TCP against a camera controller process and against bare
 * TcpListeners, and checks the static frame helpers without any socket. ControllerFixture writes a
 * 16 x 12 test image to a temporary file and starts CameraController.exe under mono with the
 * loopback address, a free port and that file. It waits for the process's first line of output,
 * and on dispose kills the process and deletes the file. xUnit creates one fixture for the whole
 * class, so every test shares one controller and makes its own clients against its port. Tests
 * that need odd server behaviour, such as silence or stray bytes, open their own listener instead.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Emgu.CV.UI;
using Emgu.CV.UI.Overlay;
using ZalbetoAvision;
using Xunit;
using static Emgu.CV.UI.CameraComm;

namespace VisionUI.Tests
{
    /// <summary>
    /// The camera controller stand-in, started on a free loopback port and serving a 16 x 12 image of TestImages.Positions
    /// </summary>
    public sealed class ControllerFixture : IDisposable
    {
        /// <summary>
        /// Chosen once per fixture and passed to the controller on its command line, so the clients
        /// and the controller agree on it.
        /// </summary>
        public readonly int Port = FreePort();
        /// <summary>
        /// A GUID name keeps image files of separate fixtures or runs from overwriting one another.
        /// </summary>
        private readonly string imageFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".png");
        private readonly Process process;

        public ControllerFixture()
        {
            // The tests expect the pixel at (x, y) to hold x and y as two of its channel values
            // and 7 as the third. The asserts on (15, 11), (3, 4) and (2, 5) show this.
            TestImages.Positions(16, 12).WriteFile(imageFile);
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CameraController.exe");
            // The arguments are, in order, the address to listen on, the port and the image to
            // serve. Standard output is redirected so the constructor can read it.
            process = Process.Start(new ProcessStartInfo("mono", $"\"{exe}\" 127.0.0.1 {Port} \"{imageFile}\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // Blocks until the controller writes its first line, so no test connects before the
            // process has got that far; the rest of the output is not read.
            process.StandardOutput.ReadLine();
        }

        public static int FreePort()
        {
            // Port 0 makes the system pick an unused port. Stopping the listener frees that port
            // again, for the controller or, in the timeout test, for nobody.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // Waiting for the exit before the delete means the process is gone when its image file
            // is removed.
            process.Kill();
            process.WaitForExit();
            File.Delete(imageFile);
        }
    }

    /// <summary>
    /// All facts share one controller, so each test opens and closes its own client and leaves no
    /// state behind.
    /// </summary>
    public class CameraCommTests : IClassFixture<ControllerFixture>
    {
        private readonly ControllerFixture controller;

        public CameraCommTests(ControllerFixture controller)
        {
            this.controller = controller;
        }

        /// <summary>
        /// Number 1 is the default camera number; the live-image test uses 3 for the sender and 255
        /// for the listener.
        /// </summary>
        private CameraComm Client(byte num = 1) => new CameraComm(num, "127.0.0.1", controller.Port);

        [Fact]
        public void Connects_and_closes()
        {
            var camera = Client();
            // Tcp_Client reports success as true, and Connected turns false again after Close.
            Assert.True(camera.Tcp_Client());
            Assert.True(camera.Connected);
            camera.Close();
            Assert.False(camera.Connected);
        }

        [Fact]
        public void Trigger_and_TriggerAOI_bring_the_results_of_the_process()
        {
            var camera = Client();
            // SetTrigger(2) leaves exactly one entry in Results, and a HeartBeat afterwards does
            // not add another.
            Assert.Equal(StatusType.OK, camera.SetTrigger(2));
            Assert.Single(camera.Results);
            Assert.Equal(StatusType.OK, camera.HeartBeat());
            Assert.Single(camera.Results);
            // TriggerAOI(3) gives one AOI node that carries the process number in its name and
            // value, with one child node.
            Assert.Equal(StatusType.OK, camera.TriggerAOI(3));
            var node = Assert.Single(camera.AOI_Result);
            Assert.Equal("Process 3", node.Name);
            Assert.Equal(3, node.Value);
            Assert.Single(node.Nodes);
            camera.Close();
        }

        [Fact]
        public void GetImage_and_UpdateImage_bring_the_pixels_sent_and_the_image_takes_overlays()
        {
            var camera = Client();
            // GetImage hands the image back through an out parameter; its width of 16 matches the
            // fixture's image.
            Assert.Equal(StatusType.OK, camera.GetImage(out VisionImage image));
            Assert.Equal(16, image.Width);
            Assert.Equal(new Rgb32Value(15, 11, 7), image.GetPixel(15, 11).Color);
            // An overlay added to a received image is kept in its Default group. UpdateImage then
            // brings a fresh image with the same pixels.
            image.Overlays.Default.AddRectangle(new RectangleContour(1, 1, 4, 4), Rgb32Value.RedColor);
            Assert.Single(image.Overlays.Default);
            Assert.Equal(StatusType.OK, camera.UpdateImage(out VisionImage update));
            Assert.Equal(new Rgb32Value(3, 4, 7), update.GetPixel(3, 4).Color);
            camera.Close();
        }

        [Fact]
        public void Schemes_are_listed_cloned_loaded_and_deleted_and_an_unknown_one_is_refused()
        {
            var camera = Client();
            // GetJobnumber refreshes Info, so it is called again after each change before Info is
            // read.
            Assert.Equal(StatusType.OK, camera.GetJobnumber());
            int before = camera.Info.Count;
            Assert.Contains(camera.Info, s => s.ID == 1 && s.Name == "Scheme 1");

            // A clone of scheme 1 is appended at the end of the list, named after the original
            // with " copy".
            Assert.Equal(StatusType.OK, camera.CloneScheme(1));
            Assert.Equal(StatusType.OK, camera.GetJobnumber());
            Assert.Equal(before + 1, camera.Info.Count);
            ProcessInfo copy = camera.Info.Last();
            Assert.Equal("Scheme 1 copy", copy.Name);

            Assert.Equal(StatusType.OK, camera.LoadScheme(copy.ID));
            Assert.Equal(StatusType.OK, camera.DeleteScheme(copy.ID));
            Assert.Equal(StatusType.OK, camera.GetJobnumber());
            Assert.DoesNotContain(camera.Info, s => s.ID == copy.ID);

            // Once deleted, the copy's ID is unknown, and LoadScheme, DeleteScheme and CloneScheme
            // all answer ParErr for an unknown ID, as for 99.
            Assert.Equal(StatusType.ParErr, camera.LoadScheme(copy.ID));
            Assert.Equal(StatusType.ParErr, camera.DeleteScheme(99));
            Assert.Equal(StatusType.ParErr, camera.CloneScheme(99));
            camera.Close();
        }

        [Fact]
        public void BaseInfo_switches_and_heartbeat_are_answered()
        {
            var camera = Client();
            // Clearing BaseInfo first means the NotNull below can only pass if GetBaseInfo filled
            // it again.
            camera.BaseInfo = null;
            Assert.Equal(StatusType.OK, camera.GetJobnumber());
            Assert.Equal(StatusType.OK, camera.GetBaseInfo());
            Assert.NotNull(camera.BaseInfo);
            Assert.NotEmpty(camera.Info);
            Assert.Equal(StatusType.OK, camera.HighTrigger());
            Assert.Equal(StatusType.OK, camera.CloseHighTrigger());
            Assert.Equal(StatusType.OK, camera.HeartBeat());
            camera.Close();
        }

        [Fact]
        public void Live_images_reach_the_listener_made_with_Num_255()
        {
            var camera = Client(3);
            var listener = Client(255);
            byte from = 0;
            VisionImage live = null;
            // The handler receives the number of the camera that sent the image (3 here), not the
            // listener's own 255.
            listener.ImageChange += (num, image) =>
            {
                from = num;
                live = image;
            };
            Assert.Equal(StatusType.OK, camera.CamUpdate(true));
            // Waits up to 10 s for the handler, pumping window messages with DoEvents between
            // sleeps of 5 ms.
            var watch = Stopwatch.StartNew();
            while (live == null && watch.ElapsedMilliseconds < 10000)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
            listener.Close();
            Assert.Equal(StatusType.OK, camera.CamUpdate(false));
            camera.Close();
            Assert.Equal(3, from);
            Assert.Equal(new Rgb32Value(2, 5, 7), live.GetPixel(2, 5).Color);
        }

        [Fact]
        public void Live_images_after_a_stray_byte_and_two_in_one_read_all_reach_the_listener()
        {
            // Here the test plays the server itself, to control exactly which bytes the client
            // reads.
            var server = new TcpListener(IPAddress.Loopback, 0);
            server.Start();
            // A client made with number 255 connects without any further call: the loop below
            // waits for that connection to be pending.
            var listener = new CameraComm(255, "127.0.0.1", ((IPEndPoint)server.LocalEndpoint).Port);
            int images = 0;
            listener.ImageChange += (num, image) => images++;
            var watch = Stopwatch.StartNew();
            while (!server.Pending() && watch.ElapsedMilliseconds < 10000)
                Application.DoEvents();
            // An UpdateImage answer from camera 3 carrying a 4 x 3 image, built by the same helper
            // the controller side uses.
            var frame = CreateCommandS(3, CommandType.UpdateImage, StatusType.OK, TestImages.Positions(4, 3));
            // One zero byte comes before two whole frames sent back to back in a single write. So
            // the reader has to skip a byte that starts no frame and split two frames out of one
            // read, raising ImageChange twice.
            var bytes = new byte[] { 0 }.Concat(frame).Concat(frame).ToArray();
            using (var client = server.AcceptTcpClient())
            {
                client.GetStream().Write(bytes, 0, bytes.Length);
                while (images < 2 && watch.ElapsedMilliseconds < 10000)
                {
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
                listener.Close();
            }
            server.Stop();
            Assert.Equal(2, images);
        }

        [Fact]
        public void Not_connected_when_nothing_listens_and_time_out_when_nothing_answers()
        {
            // FreePort returns a port nobody listens on, so commands answer Not_Connected and the
            // out image stays null.
            var nobody = new CameraComm(1, "127.0.0.1", ControllerFixture.FreePort());
            Assert.Equal(StatusType.Not_Connected, nobody.HeartBeat());
            Assert.Equal(StatusType.Not_Connected, nobody.GetImage(out VisionImage none));
            Assert.Null(none);

            // This listener accepts the connection but never answers, so commands given a 100 ms
            // timeout answer TimeOut.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            var camera = new CameraComm(1, "127.0.0.1", ((IPEndPoint)silent.LocalEndpoint).Port);
            Assert.Equal(StatusType.TimeOut, camera.HeartBeat(100));
            Assert.Equal(StatusType.TimeOut, camera.GetJobnumber(100));
            camera.Close();
            silent.Stop();
        }

        [Fact]
        public void Frames_are_checked_by_crc_number_command_and_length()
        {
            // 0x4B37 is the check value of the CRC-16/MODBUS variant for "123456789", so CRC16
            // must compute that variant.
            Assert.Equal(0x4B37, CRC16(Encoding.ASCII.GetBytes("123456789")));

            // CreateCommand builds a request from camera 4 with a long payload. FrameCheckS checks
            // it against the expected number and gives back the command type and the raw payload
            // bytes for BinarySerializer.
            byte[] command = CreateCommand(4, CommandType.CloneScheme, 42L);
            Assert.Equal(StatusType.OK, FrameCheckS(command, 4, out CommandType type, out byte[] value));
            Assert.Equal(CommandType.CloneScheme, type);
            Assert.Equal(42L, BinarySerializer.Deserialize<long>(value));
            Assert.Equal(StatusType.OK, FrameCheckS(CreateCommand(4, CommandType.GetImage), 4, out type, out value));
            Assert.Equal(CommandType.GetImage, type);

            // CreateCommandS builds an answer with a status and a payload. ParseDataFrame checks
            // the camera number and the command type, and a mismatch in either gives
            // ResultFrameErr. The generic form returns the status with the decoded value, while
            // the plain form returns only the status.
            byte[] answer = CreateCommandS(4, CommandType.GetBaseInfo, StatusType.Busy, 7);
            Assert.Equal(StatusType.OK, FrameCheck(answer, out byte num, out value));
            Assert.Equal(4, num);
            Assert.Equal((StatusType.Busy, 7), ParseDataFrame<int>(answer, 4, CommandType.GetBaseInfo));
            Assert.Equal(StatusType.Busy, ParseDataFrame(answer, 4, CommandType.GetBaseInfo));
            Assert.Equal(StatusType.ResultFrameErr, ParseDataFrame(answer, 4, CommandType.HeartBeat));
            Assert.Equal(StatusType.ResultFrameErr, ParseDataFrame(answer, 5, CommandType.GetBaseInfo));
            Assert.Equal(StatusType.OK, ParseDataFrame(CreateCommandS(4, CommandType.HeartBeat, StatusType.OK), 4, CommandType.HeartBeat));
            // Deserializing a serialized System.Version as object throws SerializationException,
            // so the serializer does not read back every type it can write.
            Assert.Throws<SerializationException>(() => BinarySerializer.Deserialize<object>(BinarySerializer.Serialize(new Version(1, 2))));

            // These flips come last because answer and command are reused above. Inverting one
            // byte makes the CRC check fail, reported as CRC_Err by both ParseDataFrame and
            // FrameCheckS.
            answer[9] ^= 0xFF;
            Assert.Equal(StatusType.CRC_Err, ParseDataFrame(answer, 4, CommandType.GetBaseInfo));
            command[8] ^= 0xFF;
            Assert.Equal(StatusType.CRC_Err, FrameCheckS(command, 4, out type, out value));
        }
    }
}
