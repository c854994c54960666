/*
 * Runs a worker loop that, about once a second, asks the native DeviceInfo library for the video
 * link's COM port number and opens or closes a SerialPort to match. Between loop events it polls
 * that port for incoming bytes. Outgoing requests arrive as loop events: BuildV1Frame wraps each
 * struct in a V1 frame, and SendProto writes it. Incoming bytes collect in m_cache, where
 * SearchPackage cuts out frames that pass the header CRC8 and the whole-frame CRC16. OnRecvProto
 * then turns each payload into its ProtoDef struct, updates link status in ClientDataManager and
 * posts the struct to the main loop. Every port change also posts a status string to the main
 * loop.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

/*
 * 图传串口线程: 每秒经DeviceInfo查找图传串口并打开(921600 8N1, 与遥控器串口同为V1帧),
 * 发送图传协议和键鼠状态, 解析图传回包, 更新链路状态并转发到主线程。
 * V1帧: CommonHeader_V1{0x5A, length = 4 + payload长度, 版本1, CRC8(前3字节)}
 *      + Data_Body_Prefix{sequence_number 0, cmd_id} + payload + CRC16(之前所有字节, 小端)
 */
public class VideoSerialPortThread : WorkerThread
{
    //键鼠状态命令号: 与遥控器串口相同(0x2000), 两个结构体字段一一对应, 是同一条命令走不同链路
    const ushort TC_INPUT_CMD_ID = Proto_Prefix.CONTROL_PC_ROBOT;

    //心跳包VideoHeartBeat(54字节)中各字段的偏移, 本项目约定, 多字节为小端, 其余字节保留
    const int HB_TX_CONNECT = 0;        //u8  图传连接状态, 4 = 已连接
    /// <summary>
    /// Two-byte fields are rebuilt as hb[n] | hb[n+1] &lt;&lt; 8, so bytes 0x10 0x27 at HB_FREQ
    /// give 10000.
    /// </summary>
    const int HB_FREQ = 1;              //u16 当前频点
    const int HB_SPEED_RATE = 3;        //u16 当前码率
    const int HB_TX_TEMPERATURE = 5;    //s8  发射端温度

    /// <summary>
    /// Null means no port is held; it is set by a successful OpenPort and cleared by ClosePort or
    /// by a failed open.
    /// </summary>
    SerialPort m_curPort;
    /// <summary>
    /// Receive buffer: m_len counts the valid bytes starting at index 0. Frames are always parsed
    /// from the front, and consumed bytes are shifted down.
    /// </summary>
    byte[] m_cache = new byte[10 * 1024];
    /// <summary>
    /// Held by OnDataReceive for the whole read-and-parse step.
    /// </summary>
    object m_lockCache = new object();
    int m_len;

    /// <summary>
    /// Time of the last device check, used by OnTimeTick to throttle GetVideoSerialPort.
    /// </summary>
    DateTime m_lastTime = DateTime.Now;

    public VideoSerialPortThread(EventLoop loop) : base(loop) { }

    /// <summary>
    /// OnCheckDeviceNodes treats -1 as no device and any other value n as port "COMn".
    /// </summary>
    [DllImport("DeviceInfo")]
    public static extern int GetVideoSerialPort();


    //执行线程
    protected override void WorkerProc()
    {
        // The handlers are registered before the loop starts, so events queued earlier can already
        // be dispatched on the first pass.
        Debuger.Log(DebugLogEnum.GAMESERVICE, "Video Serial Port Start");
        //消息分发
        m_loop.AddEvent((int)VideoPortEventType.SendVideoProto, new Action<VideoSendSerialProtoEvent>(OnSendProto));
        m_loop.AddEvent((int)VideoPortEventType.SendTCInputStatus, new Action<SendTCInputStatusEvent>(OnSendInputStatus));
        m_loop.AddEvent((int)VideoPortEventType.OpenAutoIP, new Action<SendOpenAutoIPEvent>(OnOpenAutoIP));
        m_loop.AddEvent((int)VideoPortEventType.OpenNDISaver, new Action<SendOpenNDISaverEvent>(OnOpenNDISaver));

        //开始监听
        BaseEvent ev = null;
        // Each pass runs the timed device check first, then handles one queued event. Only when
        // the queue is empty does it read the port and sleep 1 ms, so a steady run of events
        // delays reading. An exception is logged and the loop goes on; only QuitThread ends it.
        while (true)
        {
            try
            {
                OnTimeTick();
                ev = m_loop.GetEvent();

                if (ev == null)
                {
                    //串口交互
                    OnDataReceive();
                    Thread.Sleep(1);
                    continue;
                }

                // The port is closed before leaving, so the COM port is released when the thread
                // exits.
                if (ev.id == (int)SystemEventType.QuitThread)
                {
                    OnQuitThread();
                    break;
                }
                m_loop.SendEvent(ev);
            }
            catch (Exception ex)
            {
                Debuger.LogError(DebugLogEnum.GAMESERVICE, ex.Message);
            }
        }
        Debuger.Log(DebugLogEnum.GAMESERVICE, "Video PortThread Exit");
    }

    void OnQuitThread()
    {
        ClosePort();
    }

    void OnTimeTick()
    {
        DateTime now = DateTime.Now;
        // Strictly more than 1000 ms must pass, so the native lookup runs at most about once per
        // second.
        if ((now - m_lastTime).TotalMilliseconds > 1000)
        {
            m_lastTime = now;
            OnCheckDeviceNodes();
        }
    }

    public void OnCheckDeviceNodes()
    {
        // A throwing native call counts as -1, so a failing DeviceInfo library also closes an open
        // port.
        int curport = -1;
        try
        {
            curport = GetVideoSerialPort();
        }
        catch (Exception ex)
        {
            curport = -1;
            Debuger.LogError(DebugLogEnum.GAMESERVICE, ex.Message);
        }

        // The device vanished while a port was open. An open port with a still-listed number is
        // kept as is, even if that number differs from the open port's.
        if (m_curPort != null && curport == -1)
        {
            ClosePort();
            return;
        }

        // No port is held and a device is listed: open it. A failed open leaves m_curPort null, so
        // the next tick tries again.
        if (m_curPort == null && curport != -1)
        {
            OpenPort("COM" + curport);
        }
    }

    void OpenPort(string portname)
    {
        // Opening always starts from a closed state, and closing resets the link fields and posts
        // a Disconnected status.
        if (m_curPort != null)
        {
            ClosePort();
        }
        try
        {
            m_curPort = new SerialPort(portname);
            // 921600 baud, 8N1. The 30 ms timeouts make an empty Read in OnDataReceive end quickly
            // with a TimeoutException, which that method ignores.
            m_curPort.BaudRate = 921600;
            m_curPort.DataBits = 8;
            m_curPort.Parity = Parity.None;
            m_curPort.StopBits = StopBits.One;
            m_curPort.ReadTimeout = 30;
            m_curPort.WriteTimeout = 30;
            Thread.Sleep(100);
            m_curPort.Open();
            // Bytes buffered from an earlier port are dropped, so parsing starts fresh.
            m_len = 0;
            ThreadPool.MainLoop.PostEvent(new UpdateVideoSerialPortStatusEvent("Connected : " + portname));
            //打开后查询一次国家码
            SendProto(BuildV1Frame((ushort)Video2019ProtoIDConvertor.GetVideoCmdID(ProtoDef.CMD_ID_QUERY_COUNTRY_CODE), null));
        }
        catch (Exception ex)
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, ex.Message);
            // The half-made port is disposed so that OnCheckDeviceNodes sees m_curPort as null and
            // retries.
            if (m_curPort != null)
            {
                m_curPort.Dispose();
                m_curPort = null;
            }
            ThreadPool.MainLoop.PostEvent(new UpdateVideoSerialPortStatusEvent("OpenFailed: " + portname));
        }
    }

    public void ClosePort()
    {
        //串口断开后链路状态未知
        ClientDataManager.Instance.tx_connect = 0;
        // These are cleared even when no port is held, so the UI never shows a stale link.
        ClientDataManager.Instance.current_speed_rate = 0;

        // With no port held, only the status "Disconnected : Exception" is posted.
        if (m_curPort == null)
        {
            ThreadPool.MainLoop.PostEvent(new UpdateVideoSerialPortStatusEvent("Disconnected : Exception"));
            return;
        }
        string curPortName = "";
        // Errors from Close or Dispose are swallowed, so the port reference is always dropped and
        // the status is always posted.
        try
        {
            curPortName = m_curPort.PortName;
            if (m_curPort.IsOpen)
            {
                m_curPort.Close();
            }
            m_curPort.Dispose();
        }
        catch
        {
        }

        m_curPort = null;
        m_len = 0;

        ThreadPool.MainLoop.PostEvent(new UpdateVideoSerialPortStatusEvent("Disconnected : " + curPortName));
    }

    void SendProto(byte[] package)
    {
        // A null frame means BuildV1Frame refused it, and it is dropped silently.
        if (package == null)
        {
            return;
        }
        try
        {
            if (m_curPort != null && m_curPort.IsOpen)
            {
                m_curPort.Write(package, 0, package.Length);
            }
        }
        catch
        {
            // A failed or timed-out write closes the port; the next tick reopens it if DeviceInfo
            // still lists the device.
            ClosePort();
        }
    }

    //图传协议: ProtoDef协议号转为图传命令号后打包
    void OnSendProto(VideoSendSerialProtoEvent ev)
    {
        // A result of 0 is treated as "no video command for this proto id", and nothing is sent.
        int cmd_id = Video2019ProtoIDConvertor.GetVideoCmdID(ev.protoid);
        if (cmd_id == 0)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Video Proto ID has no video cmd id: {0}", ev.protoid);
            return;
        }
        SendProto(BuildV1Frame((ushort)cmd_id, ProtoManager.StructToBytes(ev.proto)));
    }

    //键鼠状态
    void OnSendInputStatus(SendTCInputStatusEvent ev)
    {
        // The input struct goes out under the fixed command id 0x2000, not through the id
        // converter.
        SendProto(BuildV1Frame(TC_INPUT_CMD_ID, ProtoManager.StructToBytes(ev.input)));
    }

    //打包V1帧, 与SerialPortThread.OnSendInputStatus相同
    byte[] BuildV1Frame(ushort cmd_id, byte[] data)
    {
        // A null payload gives a frame with only the header, prefix and CRC, as used for the
        // country-code query.
        if (data == null)
        {
            data = new byte[0];
        }
        int len = data.Length;
        int len_body = Marshal.SizeOf(typeof(Data_Body_Prefix));
        // The header's length field is one byte, so prefix plus payload may not exceed 255. A null
        // return makes SendProto drop the frame.
        if (len_body + len > 255)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Video Proto too long, cmd_id {0}", cmd_id);
            return null;
        }

        CommonHeader_V1 hdr = new CommonHeader_V1
        {
            hdr_flag = 0x5a,
            length = (byte)(len_body + len),
            protocol_version = 1
        };

        byte[] header_Package = ProtoManager.StructToBytes(hdr);
        //计算CRC8 <= 校验前三个数据
        header_Package[header_Package.Length - 1] = CRCCheck.GetCRC8(header_Package, 0, header_Package.Length - 1);

        // With the 4-byte header and 4-byte prefix of the top comment, a 10-byte payload gives
        // length 14 and a frame of 4 + 4 + 10 + 2 = 20 bytes.
        int proto_len = header_Package.Length + len_body + len + 2;
        byte[] message = new byte[proto_len];

        Array.Copy(header_Package, message, header_Package.Length);

        Data_Body_Prefix prefix = new Data_Body_Prefix
        {
            cmd_id = cmd_id,
            sequence_number = 0,
        };
        byte[] prefix_arr = ProtoManager.StructToBytes(prefix);
        Array.Copy(prefix_arr, 0, message, header_Package.Length, prefix_arr.Length);

        Array.Copy(data, 0, message, prefix_arr.Length + header_Package.Length, len);
        //CRC16 参与校验数据 header+cmdID+payload
        ushort crc16_v = CRCCheck.GetCRC16(message, 0, message.Length - 2);
        // The CRC16 covers everything except its own two slots and is stored low byte first.
        message[proto_len - 2] = (byte)(crc16_v & 0xff);
        message[proto_len - 1] = (byte)((crc16_v >> 8) & 0xff);
        return message;
    }

    //本项目不附带AutoIP与NDI Saver工具, 只记录开关
    void OnOpenAutoIP(SendOpenAutoIPEvent ev)
    {
        if (ev.isOpen)
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "打开AutoIP工具, 目录: " + ev.path);
        }
        else
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "关闭AutoIP工具");
        }
    }

    void OnOpenNDISaver(SendOpenNDISaverEvent ev)
    {
        if (ev.isOpen)
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "打开NDI Saver工具, 目录: " + ev.path);
        }
        else
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE, "关闭NDI Saver工具");
        }
    }

    void OnDataReceive()
    {
        try
        {
            lock (m_lockCache)
            {
                if (m_curPort == null)
                    return;

                if (!m_curPort.IsOpen)
                    return;

                // A fresh 1024-byte scratch array is read into, then appended to m_cache.
                byte[] arr = new byte[1024];

                // The read never asks for more than the free space left in m_cache.
                int receive = m_curPort.Read(arr, 0, Math.Min(arr.Length, m_cache.Length - m_len));
                if (receive == 0)
                    return;
                Array.Copy(arr, 0, m_cache, m_len, receive);

                m_len += receive;

                SearchPackage();
            }
        }
        catch (Exception e)
        {
            // A timeout is the normal result when no bytes arrive within 30 ms, whether it is
            // recognized by type or by message text. Any other error drops the buffered bytes and
            // closes the port.
            if (e.GetType() == typeof(TimeoutException))
                return;
            if (e.Message.EndsWith("has timed-out."))
                return;

            m_len = 0;
            ClosePort();
        }
    }

    //查找并解析V1帧
    void SearchPackage()
    {
        // The loop parses as many whole frames as the buffer holds. It stops when a header or a
        // frame body is still incomplete, and it keeps those bytes for the next read.
        int headerLen = Marshal.SizeOf(typeof(CommonHeader_V1));
        int prefixLen = Marshal.SizeOf(typeof(Data_Body_Prefix));

        while (true)
        {
            if (m_len < headerLen)
                return;

            // Any check failure drops bytes up to the next 0x5A via RelocateHeader and rescans
            // from there.
            if (m_cache[0] != 0x5A)
            {
                RelocateHeader();
                continue;
            }

            //包头CRC8
            if (CRCCheck.GetCRC8(m_cache, 0, headerLen - 1) != m_cache[headerLen - 1])
            {
                Debuger.LogError(DebugLogEnum.GAMESERVICE, "图传协议包头校验失败...");
                RelocateHeader();
                continue;
            }

            // Byte 1 is the header's length field: prefix plus payload, without the header or
            // CRC16.
            int bodyLen = m_cache[1];
            if (bodyLen < prefixLen)
            {
                Debuger.LogError(DebugLogEnum.GAMESERVICE, "图传协议包长度校验失败...");
                RelocateHeader();
                continue;
            }

            // For example, a 4-byte header and length 14 give end = 20, so at least 20 buffered
            // bytes are needed.
            int end = headerLen + bodyLen + 2;
            if (m_len < end)
                return;

            //整包CRC16
            ushort crc16_v = CRCCheck.GetCRC16(m_cache, 0, end - 2);
            if ((byte)(crc16_v & 0xff) != m_cache[end - 2] || (byte)((crc16_v >> 8) & 0xff) != m_cache[end - 1])
            {
                Debuger.LogError(DebugLogEnum.GAMESERVICE, "图传协议整包校验失败...");
                RelocateHeader();
                continue;
            }

            CommonHeader_V1 header = (CommonHeader_V1)ProtoManager.BytesToStruct(m_cache, 0, typeof(CommonHeader_V1));
            Data_Body_Prefix prefix = (Data_Body_Prefix)ProtoManager.BytesToStruct(m_cache, headerLen, typeof(Data_Body_Prefix));
            byte[] payload = new byte[bodyLen - prefixLen];
            Array.Copy(m_cache, headerLen + prefixLen, payload, 0, payload.Length);

            //移动和裁剪缓冲区
            Array.Copy(m_cache, end, m_cache, 0, m_len - end);
            // The frame is removed from the buffer before dispatch, so the handler sees no partly
            // consumed buffer.
            m_len -= end;

            // The payload is a separate copy, so later shifts of m_cache do not change it.
            OnRecvProto(header, prefix.cmd_id, payload);
        }
    }

    void RelocateHeader()
    {
        //寻找可以匹配到的包头
        int i = 1;
        // The search starts at index 1 so that the rejected 0x5A at index 0 is skipped.
        for (; i < m_len; i++)
        {
            if (m_cache[i] == 0x5A)
                break;
        }

        // For example, with m_len 6 and the next 0x5A at index 3, three bytes are shifted down and
        // m_len becomes 3. With no 0x5A found, i equals m_len and the buffer empties.
        Array.Copy(m_cache, i, m_cache, 0, m_len - i);
        m_len -= i;
    }

    void OnRecvProto(CommonHeader_V1 header, int videoCmdID, byte[] payload)
    {
        //命令号0会被反查到表中的空位, 也视为未知
        int cmd_id = videoCmdID == 0 ? 0 : Video2019ProtoIDConvertor.GetProtoDefCmdID(videoCmdID);
        // Frames with an unknown command, no struct type, or a payload shorter than the struct are
        // logged and dropped. Longer payloads pass.
        if (cmd_id == 0)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Receive Unknown Video cmd_id {0}", videoCmdID);
            return;
        }

        Type protoType = ProtoDef.GetType(cmd_id);
        if (protoType == null)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Receive Video Proto without struct, cmd_id {0}", cmd_id);
            return;
        }
        if (payload.Length < Marshal.SizeOf(protoType))
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "Receive Video Proto too short, cmd_id {0}", cmd_id);
            return;
        }
        object dataObj = ProtoManager.BytesToStruct(payload, 0, protoType);

        // Link status is updated on this thread before the struct and header are posted to the
        // main loop.
        UpdateLinkStatus(cmd_id, dataObj);

        RecvProtoEvent recvEv = new RecvProtoEvent(cmd_id);
        recvEv.proto = dataObj;
        recvEv.header = header;
        ThreadPool.MainLoop.PostEvent(recvEv);
    }

    //更新图传链路状态
    void UpdateLinkStatus(int cmd_id, object proto)
    {
        // Only heart beats and country-code replies change the link state; other commands are only
        // forwarded.
        ClientDataManager data = ClientDataManager.Instance;
        if (cmd_id == ProtoDef.CMD_ID_HEART_BEAT)
        {
            byte[] hb = ((VideoHeartBeat)proto).heart_beat_data;
            data.tx_connect = hb[HB_TX_CONNECT];
            data.current_freq = FreqToChannel(hb[HB_FREQ] | (hb[HB_FREQ + 1] << 8));
            // For example, hb[3] = 0x00 and hb[4] = 0x04 give a speed rate of 1024.
            data.current_speed_rate = hb[HB_SPEED_RATE] | (hb[HB_SPEED_RATE + 1] << 8);
            // The byte is read as signed, so 0xFE gives -2.
            data.current_tx_temperature = (sbyte)hb[HB_TX_TEMPERATURE];
        }
        else if (cmd_id == ProtoDef.CMD_ID_QUERY_COUNTRY_CODE)
        {
            COUNTRY_CODE_ACK ack = (COUNTRY_CODE_ACK)proto;
            //0 成功
            if (ack.result == 0)
            {
                // On a nonzero result the earlier country code is kept.
                data.current_country_code = ack.country_code;
            }
        }
    }

    //current_freq存频道序号(VideoPanel2019与VideoConfig.current_channel比较), 不在频点表中为-1
    int FreqToChannel(int freq)
    {
        // Returns the index of the first matching entry. For example, a frequency equal to
        // videoFreq[2] gives 2.
        int[] freqs = VideoRobotIDChannel.videoFreq;
        for (int i = 0; i < freqs.Length; i++)
        {
            if (freqs[i] == freq)
            {
                return i;
            }
        }
        return -1;
    }
}
