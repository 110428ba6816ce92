// Stand-in for the vision camera controller, a device that is not rebuilt: a small TCP server on the
// address and port given on its command line, that reads CameraComm's command frames with FrameCheckS and
// answers them with CreateCommandS, from its own list of schemes and the image file named on its command line.
// Usage: mono CameraController.exe <address> <port> <image file>
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Emgu.CV.CvEnum;
using Emgu.CV.UI;
using ZalbetoAvision;
using static Emgu.CV.UI.CameraComm;

namespace CameraController
{
    internal static class Program
    {
        private static readonly List<ProcessInfo> Schemes = new List<ProcessInfo>
        {
            new ProcessInfo { ID = 1, Name = "Scheme 1" },
            new ProcessInfo { ID = 2, Name = "Scheme 2" }
        };
        // Clients that have sent no command: those that only listen for live images
        private static readonly List<TcpClient> Listeners = new List<TcpClient>();
        private static string imageFile;
        private static long loadedScheme = 1;
        private static bool live;
        private static byte liveNum;

        private static void Main(string[] args)
        {
            var listener = new TcpListener(IPAddress.Parse(args[0]), int.Parse(args[1]));
            imageFile = args[2];
            listener.Start();
            Console.WriteLine($"Camera controller stand-in listening on {listener.LocalEndpoint}");
            new Thread(PushLiveImages) { IsBackground = true }.Start();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                lock (Listeners) Listeners.Add(client);
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private static void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var buffer = new List<byte>();
            var chunk = new byte[65536];
            try
            {
                int n;
                while ((n = stream.Read(chunk, 0, chunk.Length)) > 0)
                {
                    buffer.AddRange(chunk.Take(n));
                    // A command frame: 0x02, Num, Command, length (4 bytes), value, CRC (2 bytes), 0x03
                    while (buffer.Count >= 10 && buffer.Count >= BitConverter.ToInt32(buffer.ToArray(), 3) + 10)
                    {
                        var frame = buffer.GetRange(0, BitConverter.ToInt32(buffer.ToArray(), 3) + 10).ToArray();
                        buffer.RemoveRange(0, frame.Length);
                        if (FrameCheckS(frame, frame[1], out var command, out var value) != StatusType.OK)
                            continue;
                        lock (Listeners) Listeners.Remove(client);
                        var answer = Answer(frame[1], command, value);
                        lock (client) stream.Write(answer, 0, answer.Length);
                    }
                }
            }
            catch (Exception)
            {
                // a closed connection or a damaged frame ends this client
            }
            lock (Listeners) Listeners.Remove(client);
            client.Close();
        }

        private static byte[] Answer(byte num, CommandType command, byte[] value)
        {
            lock (Schemes)
            {
                switch (command)
                {
                    case CommandType.Trigger:
                        return CreateCommandS(num, command, StatusType.OK, new List<VisionResult> { new VisionResult() });
                    case CommandType.TriggerAOI:
                        int process = BinarySerializer.Deserialize<int>(value);
                        var node = new Emgu.CV.UI.TreeNode("Process " + process, process);
                        node.Nodes.Add(new Emgu.CV.UI.TreeNode("Scheme " + loadedScheme, loadedScheme, 1));
                        return CreateCommandS(num, command, StatusType.OK, new List<Emgu.CV.UI.TreeNode> { node });
                    case CommandType.GetImage:
                    case CommandType.UpdateImage:
                        return CreateCommandS(num, command, StatusType.OK, ReadImage());
                    case CommandType.GetJobnumber:
                        return CreateCommandS(num, command, StatusType.OK, Schemes.ToList());
                    case CommandType.GetBaseInfo:
                        return CreateCommandS(num, command, StatusType.OK, new CameraBaseInfo());
                    case CommandType.CloneScheme:
                    case CommandType.LoadScheme:
                    case CommandType.DeleteScheme:
                        long id = BinarySerializer.Deserialize<long>(value);
                        int index = Schemes.FindIndex(s => s.ID == id);
                        if (index < 0)
                            return CreateCommandS(num, command, StatusType.ParErr, id);
                        if (command == CommandType.CloneScheme)
                            Schemes.Add(new ProcessInfo { ID = Schemes.Max(s => s.ID) + 1, Name = Schemes[index].Name + " copy" });
                        else if (command == CommandType.LoadScheme)
                            loadedScheme = id;
                        else
                            Schemes.RemoveAt(index);
                        return CreateCommandS(num, command, StatusType.OK, id);
                    case CommandType.CamUpdate:
                        live = BinarySerializer.Deserialize<bool>(value);
                        liveNum = num;
                        return CreateCommandS(num, command, StatusType.OK, live);
                    default:
                        return CreateCommandS(num, command, StatusType.OK);
                }
            }
        }

        private static VisionImage ReadImage()
        {
            var image = new VisionImage();
            image.ReadFile(imageFile, ImreadModes.Color);
            return image;
        }

        /// <summary>
        /// While live images are on, sends an image frame to every listening client a few times a second
        /// (a client that sends commands reads only the answers to them)
        /// </summary>
        private static void PushLiveImages()
        {
            while (true)
            {
                Thread.Sleep(300);
                if (!live)
                    continue;
                var frame = CreateCommandS(liveNum, CommandType.UpdateImage, StatusType.OK, ReadImage());
                TcpClient[] clients;
                lock (Listeners) clients = Listeners.ToArray();
                foreach (var client in clients)
                {
                    try
                    {
                        lock (client) client.GetStream().Write(frame, 0, frame.Length);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
