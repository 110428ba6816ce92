/*
 * Talks to a vision camera over TCP using framed binary messages. Requests are built by
 * CreateCommand, replies are validated by FrameCheck and ParseDataFrame, and payloads are turned
 * into objects with BinarySerializer. Each public request method connects on demand, takes the
 * lock on this instance, drains stale bytes, sends one frame and polls the socket until a reply
 * parses or its iteration budget runs out, storing decoded results in public fields such as
 * Results or BaseInfo. An instance created with Num 255 also runs a UI timer that reconnects in
 * the background and splits incoming bytes into frames, raising ImageChange for each image frame
 * whose number byte is not 255.
 */
using ZalbetoAvision;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using TreeNode = Emgu.CV.UI.TreeNode;

namespace Emgu.CV.UI
{
    public class CameraComm
    {
        /// <summary>
        /// Status byte carried at offset 3 of a reply frame and returned by the request methods;
        /// TimeOut, Not_Connected, CRC_Err, ResultFrameErr and Err are also produced locally when
        /// no valid reply is obtained.
        /// </summary>
        public enum StatusType : byte
        {
            /// <summary>
            /// 正常
            /// </summary>
            OK = 0,
            /// <summary>
            /// NG
            /// </summary>
            NG = 1,
            /// <summary>
            /// 忙碌
            /// </summary>
            Busy = 2,
            /// <summary>
            /// 处理错误
            /// </summary>
            Err = 3,
            /// <summary>
            /// 超时
            /// </summary>
            TimeOut = 4,
            /// <summary>
            /// 参数错误
            /// </summary>
            ParErr = 5,
            /// <summary>
            /// 相机错误
            /// </summary>
            CamErr = 6,
            /// <summary>
            /// 流程错误
            /// </summary>
            ProcessErr = 7,
            /// <summary>
            /// 应答帧错误
            /// </summary>
            ResultFrameErr = 8,
            /// <summary>
            /// CRC校验错误
            /// </summary>
            CRC_Err = 9,
            /// <summary>
            /// 未连接
            /// </summary>
            Not_Connected = 10
        }

        /// <summary>
        /// Values are implicit and follow declaration order, from 0 for Trigger up to 13 for None
        /// (HeartBeat is 12), and are sent as the command byte at offset 2, so inserting or
        /// reordering members changes the bytes on the wire. None is only used locally, by
        /// FrameCheckS, to mark a frame it could not parse.
        /// </summary>
        public enum CommandType : byte
        {
            /// <summary>
            /// 触发
            /// </summary>
            Trigger,
            /// <summary>
            /// 触发AIO
            /// </summary>
            TriggerAOI,
            /// <summary>
            /// 打开高速连续采集
            /// </summary>
            HighTrigger,
            /// <summary>
            /// 关闭高速连续采集
            /// </summary>
            CloseHighTrigger,
            /// <summary>
            /// 获取图像
            /// </summary>
            GetImage,
            /// <summary>
            /// 请求实时图像
            /// </summary>
            UpdateImage,
            /// <summary>
            /// 相机实时图像开关
            /// </summary>
            CamUpdate,
            /// <summary>
            /// 请求流程名称信息
            /// </summary>
            GetJobnumber,
            /// <summary>
            /// 请求设备基础信息
            /// </summary>
            GetBaseInfo,
            /// <summary>
            /// 克隆方案
            /// </summary>
            CloneScheme,
            /// <summary>
            /// 更改方案
            /// </summary>
            LoadScheme,
            /// <summary>
            /// 删除方案
            /// </summary>
            DeleteScheme,
            /// <summary>
            /// 心跳返回
            /// </summary>
            HeartBeat,
            /// <summary>
            /// 无
            /// </summary>
            None
        }

        #region 事件

        public delegate void ImageChangeEventHandler(byte Num, VisionImage Image);


        /// <summary>
        /// Raised from Timer_Tick, which runs on the Windows Forms timer's UI thread, with the
        /// camera number read from the frame and the deserialized image.
        /// </summary>
        public event ImageChangeEventHandler ImageChange;

        void OnImageChange(byte Num, VisionImage Image)
        {
            ImageChange?.Invoke(Num, Image);
        }

        #endregion

        /// <summary>
        /// Null until the first successful connection; Tcp_Client closes it and assigns a new
        /// instance on each reconnect.
        /// </summary>
        public TcpClient TcpClient;

        /// <summary>
        /// Accumulates received bytes until a whole frame is present; filled by Timer_Tick and by
        /// GetImage and UpdateImage, which clear it at the start and end of each request, and
        /// cleared by Timer_Tick when an exception occurs.
        /// </summary>
        public readonly List<byte> CommBuffer = new List<byte>();

        /// <summary>
        /// Cleared before each TriggerAOI request and replaced only when the reply is OK, so it
        /// stays empty after any failure.
        /// </summary>
        public List<TreeNode> AOI_Result = new List<TreeNode>();

        /// <summary>
        /// Cleared before each SetTrigger request and replaced only when the reply is OK.
        /// </summary>
        public List<VisionResult> Results = new List<VisionResult>();

        /// <summary>
        /// Cleared before each GetJobnumber request and replaced only when the reply is OK.
        /// </summary>
        public List<ProcessInfo> Info = new List<ProcessInfo>();

        /// <summary>
        /// Reset to a new object before each GetBaseInfo request and replaced only when the reply
        /// is OK.
        /// </summary>
        public CameraBaseInfo BaseInfo = new CameraBaseInfo();

        /// <summary>
        /// Only created when Num is 255; null for every other instance.
        /// </summary>
        readonly System.Windows.Forms.Timer timer;

        /// <summary>
        /// The pending background connect; Timer_Tick starts a new one only after this one has
        /// completed, so the timer never has two connect attempts running.
        /// </summary>
        Task connecting = Task.CompletedTask;

        /// <summary>
        /// Set by Close; once true, Timer_Tick neither reconnects nor reads, and its finally block
        /// does not restart the timer.
        /// </summary>
        public bool IsStop;

        /// <summary>
        /// Camera number placed in each request frame and required in replies; the value 255 also
        /// selects the receiving instance that runs the timer.
        /// </summary>
        public readonly byte Num;

        public readonly string IP;

        public readonly int Port;

        public CameraComm(byte Num, string IP, int Port)
        {
            this.Num = Num;
            this.IP = IP;
            this.Port = Port;

            if (Num == 255)
            {
                // Starts at 10 ms; Timer_Tick then switches between 10 ms and 1000 ms depending on
                // the connection.
                timer = new System.Windows.Forms.Timer() { Interval = 10 };
                timer.Tick += Timer_Tick;
                timer.Start();
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Stopped while the handler runs so a slow receive cannot make ticks pile up; the
            // finally block restarts it unless IsStop is set.
            timer.Stop();
            try
            {
                // The connect runs off the UI thread because the TcpClient constructor blocks
                // until it connects or fails.
                if (!IsStop && !Connected && connecting.IsCompleted)
                    connecting = Task.Run(() => Tcp_Client());    // 后台连接, 不阻塞界面线程
                if (!IsStop && Connected && TcpClient.Available > 0)
                {
                    var buffer = new byte[TcpClient.Available];
                    if (TcpClient.Client.Receive(buffer) > 0)
                    {
                        CommBuffer.AddRange(buffer);

                        // 逐帧取出: 丢弃帧头前的杂散字节, 等待整帧到齐
                        while (CommBuffer.Count >= 8)
                        {
                            // Eight bytes are needed to read the length field at offset 4, and a
                            // reply frame with payload length n occupies n + 11 bytes. For
                            // example, a length field of 100 gives size 111. When the first byte
                            // is not 0x02, size is 0 and that byte is dropped.
                            var size = CommBuffer[0] == 0x02 ? BitConverter.ToInt32(CommBuffer.GetRange(4, 4).ToArray(), 0) + 11 : 0;
                            // Also catches a negative length, or one so large that adding 11
                            // overflows to a negative int: the leading byte is discarded and the
                            // search resumes at the next byte.
                            if (size < 11) { CommBuffer.RemoveAt(0); continue; }
                            // Incomplete frame: the bytes stay buffered until the next tick brings
                            // the rest.
                            if (CommBuffer.Count < size) break;
                            var frame = CommBuffer.GetRange(0, size).ToArray();
                            // The frame is removed before it is checked, so a frame failing the
                            // CRC or layout checks is simply skipped.
                            CommBuffer.RemoveRange(0, size);

                            // Frames numbered 255 are not treated as images, and this FrameCheck
                            // overload also rejects a zero-length payload.
                            if (FrameCheck(frame, out var Num, out var result) == StatusType.OK
                                && Num != 255 && result != null)
                            {
                                var Img = BinarySerializer.Deserialize<VisionImage>(result);
                                if (Img != default) OnImageChange(Num, Img);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception discards both the socket's pending bytes and the partial frame, so
                // the next frame is read from a clean buffer.
                ClearTcpReceiveBuffer();
                CommBuffer.Clear();
            }
            finally
            {
                if (!IsStop)
                {
                    // Polls every 10 ms while connected and otherwise retries the connection once
                    // per second.
                    timer.Interval = Connected ? 10 : 1000;    // 未连接时每秒重连一次
                    timer.Start();
                }
            }
        }

        #region CRC校验

        /// <summary>
        /// CRC-16 with initial value 0xFFFF and reflected polynomial 0xA001 (the Modbus variant),
        /// computed over the frame body between the start byte and the CRC. Each byte is XORed into
        /// the low bits, then each of eight right shifts XORs in 0xA001 when the bit shifted out
        /// was 1. An empty array returns 0xFFFF.
        /// </summary>
        public static UInt16 CRC16(byte[] data)
        {
            UInt16 crc = 0xFFFF;
            foreach (var g in data)
            {
                crc = (ushort)(crc ^ g);
                for (int i = 0; i < 8; i++)
                {
                    bool flag = (crc & 1) != 0;
                    crc = (ushort)(crc >> 1);
                    if (flag) crc = (ushort)(crc ^ 0xA001);
                }
            }
            return crc;
        }

        #endregion

        #region 组包解包

        /// <summary>
        /// Builds a request frame: 0x02, Num, command byte, 4-byte payload length in BitConverter
        /// byte order, payload, CRC high byte, CRC low byte, 0x03. A payload of n bytes gives n +
        /// 10 bytes in total; with no Value the length field is four zero bytes, giving a 10-byte
        /// frame. FrameCheckS reads this layout.
        /// </summary>
        public static byte[] CreateCommand(byte Num, CommandType Command, object Value = null)
        {
            var frame = new List<byte>();
            var body = new List<byte>();
            frame.Add(0x02);
            body.Add(Num);
            body.Add((byte)Command);
            if (Value != null)
            {
                var objbyte = BinarySerializer.Serialize(Value);
                body.AddRange(BitConverter.GetBytes(objbyte.Length));
                body.AddRange(objbyte);
            }
            else
            {
                body.Add(0);
                body.Add(0);
                body.Add(0);
                body.Add(0);
            }
            frame.AddRange(body);
            // The CRC covers only the body, from Num through the payload, and not the start or end
            // byte.
            var crc = CRC16(body.ToArray());

            // High byte first; every checker compares the CRC bytes in this same order.
            frame.Add((byte)((crc & 0xFF00) >> 8));
            frame.Add((byte)(crc & 0xFF));

            frame.Add(0x03);
            return frame.ToArray();
        }

        /// <summary>
        /// Validates a reply frame for this camera and command and returns the device's status
        /// byte. Frame problems are reported through the same StatusType, so callers handle a
        /// single value.
        /// </summary>
        public static StatusType ParseDataFrame(byte[] raw, byte Num, CommandType Command)
        {
            try
            {
                var Value = FrameCheck(raw, Num, out _);
                if (Value != StatusType.OK) return Value;

                // The command echoed at offset 2 must match the request; a reply to a different
                // command is reported as ResultFrameErr.
                if (raw[2] != (byte)Command)    // 不匹配返回的方式不一样
                    return StatusType.ResultFrameErr;

                // Offset 3 holds the device status and is cast directly, so a byte outside 0–10
                // yields an unnamed StatusType value.
                return (StatusType)raw[3];
            }
            catch (Exception)
            {
                return StatusType.Err;
            }
        }

        /// <summary>
        /// Same checks as the non-generic overload, then deserializes the payload into T. The value
        /// is deserialized whatever the device status is, and callers keep it only when the status
        /// is OK. Any exception, including one from deserialization, becomes Err.
        /// </summary>
        public static (StatusType Status, T Value) ParseDataFrame<T>(byte[] raw, byte Num, CommandType Command)
        {
            try
            {
                var Value = FrameCheck(raw, Num, out var result);
                if (Value != StatusType.OK) return (Value, default);

                if (raw[2] != (byte)Command)    // 不匹配返回的方式不一样
                    return (StatusType.ResultFrameErr, default);

                return ((StatusType)raw[3], BinarySerializer.Deserialize<T>(result));
            }
            catch (Exception)
            {
                return (StatusType.Err, default);
            }
        }

        /// <summary>
        /// Checks a reply frame in the CreateCommandS layout without knowing the camera number, and
        /// returns that number together with the payload. Unlike the overload that takes Num, a
        /// zero length is rejected here. Every failure sets Num to 0xFF and value to null. For
        /// example, a 15-byte frame must carry length 4 at offset 4, with the payload at offsets 8
        /// to 11.
        /// </summary>
        public static StatusType FrameCheck(byte[] raw, out byte Num, out byte[] value)
        {
            try
            {
                if (raw[0] != 0x02 || raw[raw.Length - 1] != 0x03)  // 协议格式不正确
                {
                    Num = 0xFF;
                    value = null;
                    return StatusType.ResultFrameErr;
                }
                // Body length is the total minus the start byte, the two CRC bytes and the end
                // byte: a 15-byte frame gives an 11-byte body starting at offset 1.
                var buffer = new byte[raw.Length - 4];
                Array.Copy(raw, 1, buffer, 0, raw.Length - 4);
                var crc = CRC16(buffer);
                if (raw[raw.Length - 3] != ((crc & 0xFF00) >> 8) || raw[raw.Length - 2] != (crc & 0xFF))  // 校验不正确
                {
                    Num = 0xFF;
                    value = null;
                    return StatusType.CRC_Err;
                }
                // The length is read at offset 4 because offset 3 holds the status byte in reply
                // frames.
                var length = BitConverter.ToInt32(raw, 4);
                if (length <= 0 || raw.Length != length + 11)
                {
                    Num = 0xFF;
                    value = null;
                    return StatusType.ResultFrameErr;
                }
                Num = raw[1];
                value = new byte[length];
                Array.Copy(raw, 8, value, 0, length);
                return StatusType.OK;
            }
            catch (Exception)
            {
                Num = 0xFF;
                value = null;
                return StatusType.Err;
            }
        }

        /// <summary>
        /// Variant used by ParseDataFrame: it also requires raw[1] to equal Num, and it accepts an
        /// empty payload, returning a zero-length array.
        /// </summary>
        public static StatusType FrameCheck(byte[] raw, byte Num, out byte[] value)
        {
            try
            {
                if (raw[0] != 0x02 || raw[1] != Num || raw[raw.Length - 1] != 0x03)  // 协议格式不正确
                {
                    value = null;
                    return StatusType.ResultFrameErr;
                }
                var buffer = new byte[raw.Length - 4];
                Array.Copy(raw, 1, buffer, 0, raw.Length - 4);
                var crc = CRC16(buffer);
                if (raw[raw.Length - 3] != ((crc & 0xFF00) >> 8) || raw[raw.Length - 2] != (crc & 0xFF))  // 校验不正确
                {
                    value = null;
                    return StatusType.CRC_Err;
                }
                var length = BitConverter.ToInt32(raw, 4);
                if (length < 0 || raw.Length != length + 11)
                {
                    value = null;
                    return StatusType.ResultFrameErr;
                }
                value = new byte[length];
                Array.Copy(raw, 8, value, 0, length);
                return StatusType.OK;
            }
            catch (Exception)
            {
                value = null;
                return StatusType.Err;
            }
        }

        /// <summary>
        /// Builds a reply frame: like CreateCommand, but with the status byte inserted at offset 3,
        /// so the length moves to offset 4, the payload to offset 8 and the total becomes n + 11.
        /// FrameCheck and ParseDataFrame read this layout.
        /// </summary>
        public static byte[] CreateCommandS(byte Num, CommandType Command, StatusType Status, object Value = null)
        {
            var frame = new List<byte>();
            var body = new List<byte>();
            frame.Add(0x02);
            body.Add(Num);
            body.Add((byte)Command);
            body.Add((byte)Status);
            if (Value != null)
            {
                var objbyte = BinarySerializer.Serialize(Value);
                body.AddRange(BitConverter.GetBytes(objbyte.Length));
                body.AddRange(objbyte);
            }
            else
            {
                body.Add(0);
                body.Add(0);
                body.Add(0);
                body.Add(0);
            }
            frame.AddRange(body);
            ushort crc = CRC16(body.ToArray());

            frame.Add((byte)((crc & 0xFF00) >> 8));
            frame.Add((byte)(crc & 0xFF));
            frame.Add(0x03);
            return frame.ToArray();
        }

        /// <summary>
        /// Checks a request frame in the CreateCommand layout and returns its command byte and
        /// payload. The length is read at offset 3 and the total must be n + 10, so a 4-byte
        /// payload gives a 14-byte frame with the payload at offsets 7 to 10.
        /// </summary>
        public static StatusType FrameCheckS(byte[] raw, byte Num, out CommandType Command, out byte[] Value)
        {
            try
            {
                if (raw[0] != 0x02 || raw[1] != Num || raw[raw.Length - 1] != 0x03)  // 协议格式不正确
                {
                    Command = CommandType.None;
                    Value = null;
                    return StatusType.ResultFrameErr;
                }
                var buffer = new byte[raw.Length - 4];
                Array.Copy(raw, 1, buffer, 0, raw.Length - 4);
                var crc = CRC16(buffer);
                if (raw[raw.Length - 3] != ((crc & 0xFF00) >> 8) || raw[raw.Length - 2] != (crc & 0xFF))  // 校验不正确
                {
                    Command = CommandType.None;
                    Value = null;
                    return StatusType.CRC_Err;
                }
                int length = BitConverter.ToInt32(raw, 3);
                if (length < 0 || raw.Length != length + 10)
                {
                    Command = CommandType.None;
                    Value = null;
                    return StatusType.ResultFrameErr;
                }

                Command = (CommandType)raw[2];
                Value = new byte[length];
                Array.Copy(raw, 7, Value, 0, length);
                return StatusType.OK;
            }
            catch (Exception)
            {
                Command = CommandType.None;
                Value = null;
                return StatusType.Err;
            }
        }

        #endregion

        /// <summary>
        /// TCP连接
        /// </summary>
        public bool Tcp_Client()
        {
            try
            {
                if (Connected) return true;

                // Shares the lock on this instance with the request methods, so a reconnect cannot
                // replace TcpClient in the middle of a send and receive; the Connected check above
                // runs outside the lock.
                lock (this)
                {
                    TcpClient?.Close();
                    // Constructing with host and port connects at once and throws on failure,
                    // which lands in the catch and returns false; the 5000 ms timeouts apply to
                    // later blocking sends and receives.
                    TcpClient = new TcpClient(IP, Port)
                    {
                        SendTimeout = 5000,
                        ReceiveTimeout = 5000
                    };
                    AddLog(DateTime.Now.TimeOfDay.ToString() + "  连接成功\r\n");
                    return true;
                }
            }
            catch (Exception e)
            {
                AddLog(DateTime.Now.TimeOfDay.ToString() + $"  连接失败  {e.ToString()}  \r\n");
                Console.WriteLine(e.ToString());
                return false;
            }
        }

        /// <summary>
        /// 关闭连接
        /// </summary>
        public void Close()
        {
            try
            {
                // Set first so that Timer_Tick stops reconnecting even if closing the socket
                // throws.
                IsStop = true;
                if (TcpClient != default && TcpClient.Client != default)
                {
                    TcpClient.Client.Close();
                    TcpClient.Close();
                    AddLog(DateTime.Now.TimeOfDay.ToString() + "  连接断开\r\n");
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// False when there is no client or socket; otherwise TcpClient.Connected, which reflects
        /// the socket state as of the last operation, so a peer that has gone away can still read
        /// as connected until a send or receive fails.
        /// </summary>
        public bool Connected
        {
            get
            {
                try
                {
                    if (TcpClient == null)
                        return false;
                    if (TcpClient.Client == null)
                        return false;

                    return TcpClient.Connected;
                }
                catch (Exception e)
                {
                    AddLog(DateTime.Now.TimeOfDay.ToString() + "  连接异常" + e.ToString() + "\r\n");
                    Console.WriteLine(e.ToString());
                    return false;
                }
            }
        }

        /// <summary>
        /// 清除TCP接受缓冲区
        /// </summary>
        public void ClearTcpReceiveBuffer()
        {
            // There is nothing to drain when no client exists or it is not connected.
            if (TcpClient == default || !TcpClient.Connected) return;

            var stream = TcpClient.GetStream();

            // Reads and discards 1 KB chunks until no data is queued, so a late reply to an
            // earlier request cannot be parsed as the answer to the next one; a read of 0 bytes
            // means the peer closed and ends the loop.
            while (stream.DataAvailable)
            {
                byte[] buffer = new byte[1024];
                if (stream.Read(buffer, 0, buffer.Length) == 0) break;
            }
        }

        public void AddLog(string Str)
        {
            // One log file per camera number per day, with the date formatted as yyyyMMdd.
            string FileName = string.Format("CameraComm_Log_{0}_", Num) + DateTime.Now.ToString("yyyyMMdd") + ".txt";
            string InputString = "";
            // Any logging failure is swallowed so it cannot affect communication.
            try
            {
                InputString = Str + "\r\n";
                if (!Directory.Exists(@"c:\GarreTor\logs")) Directory.CreateDirectory(@"c:\GarreTor\logs");
                File.AppendAllText(@"c:\GarreTor\logs\" + FileName, InputString);
            }
            catch (Exception)
            {
            }
        }

        #region 通讯方法

        /// <summary>
        /// 触发检测 并获取结果
        /// </summary>
        /// <param name="ProcessID">流程ID</param>
        public StatusType SetTrigger(int ProcessID, int ReturnDelay = 1000)
        {
            // Connects on demand; if the connection fails, Not_Connected is returned and nothing
            // is sent.
            if (!Tcp_Client()) return StatusType.Not_Connected;

            // The process ID is serialized as the payload.
            var output = CreateCommand(Num, CommandType.Trigger, ProcessID);
            lock (this)
            {
                // Cleared inside the lock so Results stays empty unless this trigger returns OK.
                Results.Clear();

                // Stale bytes are drained just before sending so only data arriving after the
                // request is read.
                ClearTcpReceiveBuffer();
                TcpClient.Client.Send(output);

                // ReturnDelay counts polling iterations with a 1 ms sleep each, so the real wait
                // is at least that many milliseconds and can be longer.
                for (int i = 0; i < ReturnDelay; i++)
                {
                    // More than 10 bytes are required because the shortest reply frame is 11
                    // bytes. The bytes queued at that moment are parsed once, and if the reply is
                    // still arriving, the status from that partial buffer is returned.
                    if (TcpClient.Available > 10)
                    {
                        var buff = new byte[TcpClient.Available];
                        TcpClient.Client.Receive(buff);
                        var (Status, Value) = ParseDataFrame<List<VisionResult>>(buff, Num, CommandType.Trigger);
                        if (Status == StatusType.OK) Results = Value;

                        return Status;
                    }
                    Thread.Sleep(1);
                }
                return StatusType.TimeOut;
            }
        }

        /// <summary>
        /// 触发AOI
        /// </summary>
        public StatusType TriggerAOI(int ProcessID, int ReturnDelay = 1000)
        {
            if (!Tcp_Client()) return StatusType.Not_Connected;

            // Same request pattern as SetTrigger, with the reply decoded as a list of TreeNode
            // into AOI_Result.
            var output = CreateCommand(Num, CommandType.TriggerAOI, ProcessID);
            lock (this)
            {
                AOI_Result.Clear();

                ClearTcpReceiveBuffer();
                TcpClient.Client.Send(output);

                for (int i = 0; i < ReturnDelay; i++)
                {
                    if (TcpClient.Available > 10)
                    {
                        var buff = new byte[TcpClient.Available];
                        TcpClient.Client.Receive(buff);
                        var (Status, Value) = ParseDataFrame<List<TreeNode>>(buff, Num, CommandType.TriggerAOI);
                        if (Status == StatusType.OK) AOI_Result = Value;

                        return Status;
                    }
                    Thread.Sleep(1);
                }
                return StatusType.TimeOut;
            }
        }

        /// <summary>
        /// 打开高速采集模式
        /// </summary>
        public StatusType HighTrigger(int ReturnDelay = 1000)
        {
            return ReceiveOk(CommandType.HighTrigger, ReturnDelay);
        }

        /// <summary>
        /// 关闭高速采集模式
        /// </summary>
        public StatusType CloseHighTrigger(int ReturnDelay = 1000)
        {
            return ReceiveOk(CommandType.CloseHighTrigger, ReturnDelay);
        }

        /// <summary>
        /// 打开或关闭相机实时图像
        /// </summary>
        public StatusType CamUpdate(bool Enable, int ReturnDelay = 1000)
        {
            // Enable is serialized as the payload, and the reply carries only a status.
            return ReceiveOk(Enable, CommandType.CamUpdate, ReturnDelay);
        }

        /// <summary>
        /// 触发并获取结果图像
        /// </summary>
        public StatusType GetImage(out VisionImage Image, int ReturnDelay = 1000)
        {
            if (!Tcp_Client())
            {
                Image = null;
                return StatusType.Not_Connected;
            }

            var output = CreateCommand(Num, CommandType.GetImage);
            lock (this)
            {
                // Image replies can span several reads, so bytes are accumulated in CommBuffer and
                // the whole buffer is reparsed after each read until it validates.
                CommBuffer.Clear();

                ClearTcpReceiveBuffer();
                TcpClient.Client.Send(output);

                for (int i = 0; i < ReturnDelay; i++)
                {
                    // Any byte triggers a read here, because the frame is assembled across
                    // iterations rather than from a single read.
                    if (TcpClient.Available > 0)
                    {
                        var buff = new byte[TcpClient.Available];
                        TcpClient.Client.Receive(buff);
                        CommBuffer.AddRange(buff);
                        var (Status, Value) = ParseDataFrame<VisionImage>(CommBuffer.ToArray(), Num, CommandType.GetImage);
                        if (Status == StatusType.OK)
                        {
                            CommBuffer.Clear();
                            Image = Value;
                            return StatusType.OK;
                        }
                        else Thread.Sleep(1);
                    }
                    else
                        Thread.Sleep(1);
                }
                // Cleared on timeout so leftover bytes do not prefix the next frame.
                CommBuffer.Clear();
                Image = null;
                return StatusType.TimeOut;
            }
        }

        /// <summary>
        /// 请求实时图像
        /// </summary>
        public StatusType UpdateImage(out VisionImage Image, int ReturnDelay = 1000)
        {
            if (!Tcp_Client())
            {
                Image = null;
                return StatusType.Not_Connected;
            }

            // Same accumulation as GetImage, for the live-image command.
            var output = CreateCommand(Num, CommandType.UpdateImage);
            lock (this)
            {
                CommBuffer.Clear();

                ClearTcpReceiveBuffer();
                TcpClient.Client.Send(output);

                for (int i = 0; i < ReturnDelay; i++)
                {
                    if (TcpClient.Available > 0)
                    {
                        var buff = new byte[TcpClient.Available];
                        TcpClient.Client.Receive(buff);
                        CommBuffer.AddRange(buff);
                        var (Status, Value) = ParseDataFrame<VisionImage>(CommBuffer.ToArray(), Num, CommandType.UpdateImage);
                        if (Status == StatusType.OK)
                        {
                            CommBuffer.Clear();
                            Image = Value;
                            return StatusType.OK;
                        }
                        else Thread.Sleep(1);
                    }
                    else
                        Thread.Sleep(1);
                }
                CommBuffer.Clear();
                Image = null;
                return StatusType.TimeOut;
            }
        }

        /// <summary>
        /// 获取总工程名称
        /// </summary>
        public StatusType GetJobnumber(int ReturnDelay = 1000)
        {
            if (!Tcp_Client()) return StatusType.Not_Connected;

            // The reply is decoded into a list of ProcessInfo and stored in Info.
            var output = CreateCommand(Num, CommandType.GetJobnumber);
            lock (this)
            {
                Info.Clear();

                ClearTcpReceiveBuffer();
                TcpClient.Client.Send(output);

                for (int i = 0; i < ReturnDelay; i++)
                {
                    if (TcpClient.Available > 10)
                    {
                        var buff = new byte[TcpClient.Available];
                        TcpClient.Client.Receive(buff);

                        var (Status, Value) = ParseDataFrame<List<ProcessInfo>>(buff, Num, CommandType.GetJobnumber);
                        if (Status == StatusType.OK) Info = Value;

                        return Status;
                    }
                    Thread.Sleep(1);
                }
                return StatusType.TimeOut;
            }
        }

        /// <summary>
        /// 获取设备基础信息
        /// </summary>
        public StatusType GetBaseInfo(int ReturnDelay = 1000)
        {
            if (!Tcp_Client()) return StatusType.Not_Connected;

            var output = CreateCommand(Num, CommandType.GetBaseInfo);
            lock (this)
            {
                // Reset to a fresh object rather than cleared, so a failed request leaves default
                // values in BaseInfo.
                BaseInfo = new CameraBaseInfo();

                ClearTcpReceiveBuffer();
                TcpClient.Client.Send(output);

                for (int i = 0; i < ReturnDelay; i++)
                {
                    if (TcpClient.Available > 10)
                    {
                        var buff = new byte[TcpClient.Available];
                        TcpClient.Client.Receive(buff);

                        var (Status, Value) = ParseDataFrame<CameraBaseInfo>(buff, Num, CommandType.GetBaseInfo);
                        if (Status == StatusType.OK) BaseInfo = Value;

                        return Status;
                    }
                    Thread.Sleep(1);
                }
                return StatusType.TimeOut;
            }
        }

        /// <summary>
        /// 克隆方案
        /// </summary>
        public StatusType CloneScheme(long ProjectID, int ReturnDelay = 5000)
        {
            // Uses a longer default wait than the other commands; the project ID is sent as a
            // serialized long payload.
            return ReceiveOk(ProjectID, CommandType.CloneScheme, ReturnDelay);
        }

        /// <summary>
        /// 加载方案
        /// </summary>
        public StatusType LoadScheme(long ProjectID, int ReturnDelay = 5000)
        {
            return ReceiveOk(ProjectID, CommandType.LoadScheme, ReturnDelay);
        }

        /// <summary>
        /// 删除方案
        /// </summary>
        public StatusType DeleteScheme(long ProjectID, int ReturnDelay = 5000)
        {
            return ReceiveOk(ProjectID, CommandType.DeleteScheme, ReturnDelay);
        }

        /// <summary>
        /// 心跳返回
        /// </summary>
        public StatusType HeartBeat(int ReturnDelay = 1000)
        {
            return ReceiveOk(CommandType.HeartBeat, ReturnDelay);
        }
        #endregion

        /// <summary>
        /// Sends a command with no payload and returns the status from the reply; used by
        /// HighTrigger, CloseHighTrigger and HeartBeat.
        /// </summary>
        StatusType ReceiveOk(CommandType Command, int ReturnDelay)
        {
            if (!Tcp_Client()) return StatusType.Not_Connected;

            var output = CreateCommand(Num, Command);
            lock (this)
            {
                ClearTcpReceiveBuffer();
                TcpClient.Client.Send(output);

                for (int i = 0; i < ReturnDelay; i++)
                {
                    if (TcpClient.Available > 10)
                    {
                        var buff = new byte[TcpClient.Available];
                        TcpClient.Client.Receive(buff);

                        return ParseDataFrame(buff, Num, Command);
                    }
                    Thread.Sleep(1);
                }
                return StatusType.TimeOut;
            }
        }

        /// <summary>
        /// Same as the overload above, but serializes obj as the payload; used by CamUpdate and the
        /// three scheme commands.
        /// </summary>
        StatusType ReceiveOk(object obj, CommandType Command, int ReturnDelay)
        {
            if (!Tcp_Client()) return StatusType.Not_Connected;

            var output = CreateCommand(Num, Command, obj);
            lock (this)
            {
                ClearTcpReceiveBuffer();
                TcpClient.Client.Send(output);

                for (int i = 0; i < ReturnDelay; i++)
                {
                    if (TcpClient.Available > 10)
                    {
                        var buff = new byte[TcpClient.Available];
                        TcpClient.Client.Receive(buff);

                        return ParseDataFrame(buff, Num, Command);
                    }
                    Thread.Sleep(1);
                }
                return StatusType.TimeOut;
            }
        }

        /// <summary>
        /// GetJobnumber deserializes the reply payload into a list of these.
        /// </summary>
        [Serializable]
        public struct ProcessInfo
        {
            public int ID;
            public string Name;
        }
    }
}
