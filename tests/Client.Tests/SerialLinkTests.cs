// The serial links through the threads that ClientManager starts: pilot input (RC), the custom controller (CCS)
// and the video link. Each device is a socat pty pair: the thread opens the link COM<n> in the working directory,
// the test reads and writes the peer end.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using UnityEngine;
using Xunit;

/// <summary>
/// Shared fixture for all serial tests: built once per process and never torn down between tests.
/// It holds the peer ends, the camera and the log captured while ClientManager started.
/// </summary>
static class SerialRig
{
    public const int RcPort = 41, CcsPort = 42, VideoPort = 43;
    public static SerialPort RcPeer, CcsPeer, VideoPeer;
    public static Camera ClientCamera;
    /// <summary>
    /// Holds "type text" lines only from the window around ClientManager's creation and first
    /// engine frame, filled under a lock because the callback is threaded.
    /// </summary>
    public static readonly List<string> StartLog = new List<string>();
    static ClientManager s_manager;
    static readonly List<Process> s_socat = new List<Process>();
    static readonly List<string> s_links = new List<string>();

    // DeviceInfo reads the C environment (getenv); .NET's Environment.SetEnvironmentVariable does not change it on Unix
    [DllImport("libc")]
    static extern int setenv(string name, string value, int overwrite);

    // creates ClientManager once per test process, as the scene does, with its devices in place
    public static void Start()
    {
        // Every test calls Start; only the first call builds the rig, and later calls reuse the
        // same devices and manager.
        if (s_manager != null)
        {
            return;
        }
        Host.Boot();
        // The peer links live in a temp directory, while the COM links go in the working directory
        // where the threads open them.
        string peers = Directory.CreateTempSubdirectory("serial").FullName;
        RcPeer = Pair(RcPort, Path.Combine(peers, "rc"));
        CcsPeer = Pair(CcsPort, Path.Combine(peers, "ccs"));
        VideoPeer = Pair(VideoPort, Path.Combine(peers, "video"));
        // At process exit the socat processes are killed and waited for, then the temp directory
        // and the COM links are deleted.
        AppDomain.CurrentDomain.ProcessExit += (s, e) =>
        {
            s_socat.ForEach(p => { p.Kill(); p.WaitForExit(); });
            Directory.Delete(peers, true);
            s_links.ForEach(File.Delete);
        };
        // Set before ClientManager exists; overwrite 1 replaces any value already in the
        // environment.
        setenv("RC_SERIAL_PORT", RcPort.ToString(), 1);
        setenv("CCS_SERIAL_PORT", CcsPort.ToString(), 1);
        setenv("VIDEO_SERIAL_PORT", VideoPort.ToString(), 1);

        // Subscribed only across construction and the first EngineHost.Frame, so StartLog holds
        // start-up messages that the config test checks.
        Application.LogCallback log = (text, stack, type) => { lock (StartLog) StartLog.Add(type + " " + text); };
        Application.logMessageReceivedThreaded += log;
        GameObject camera = new GameObject("ClientCamera");
        ClientCamera = camera.AddComponent<Camera>();
        camera.AddComponent<Klak.Ndi.NdiSender>();
        s_manager = new GameObject("ClientManager").AddComponent<ClientManager>();
        s_manager.clientCamera = ClientCamera;
        EngineHost.Frame();
        Application.logMessageReceivedThreaded -= log;
        // shipped video_version is 0; the video thread is created as ClientManager does for 1 and 2
        ThreadPool.Instance.InitVideoSeriralThread();
        var videoSerialPortManager = VideoSerialPortManager.Instance;
    }

    static SerialPort Pair(int n, string peer)
    {
        string link = Path.Combine(Directory.GetCurrentDirectory(), "COM" + n);
        // Removes a link left by an earlier run, so the wait below cannot see a stale file.
        File.Delete(link);
        s_links.Add(link);
        // Raw mode with echo off, so bytes pass through unchanged and are not reflected back to
        // the writer.
        s_socat.Add(Process.Start("socat", "pty,raw,echo=0,link=" + link + " pty,raw,echo=0,link=" + peer));
        Stopwatch sw = Stopwatch.StartNew();
        // Polls every 10 ms for up to 5 s; the loop ends either way and nothing reports a timeout
        // here.
        while (!(File.Exists(link) && File.Exists(peer)) && sw.ElapsedMilliseconds < 5000)
        {
            System.Threading.Thread.Sleep(10);
        }
        SerialPort port = new SerialPort(peer, 115200) { ReadTimeout = 50, WriteTimeout = 1000 };
        port.Open();
        return port;
    }

    // reads what is there from a peer into buf, and returns the first whole V1 frame (checking both CRCs) or null
    public static byte[] NextV1Frame(SerialPort peer, List<byte> buf)
    {
        // V1 layout: 0x5A, a length byte, byte 2, CRC8 of bytes 0..2 at 3, then length body bytes
        // and a CRC16. A length of 16 gives a 22-byte frame.
        int n = peer.BytesToRead;
        if (n > 0)
        {
            byte[] arr = new byte[n];
            peer.Read(arr, 0, n);
            buf.AddRange(arr);
        }
        while (buf.Count > 0 && buf[0] != 0x5A)
        {
            buf.RemoveAt(0);
        }
        // Four bytes are needed before buf[1] can be read, then the whole frame; with less, buf is
        // kept for the next call.
        if (buf.Count < 4 || buf.Count < 4 + buf[1] + 2)
        {
            return null;
        }
        byte[] frame = buf.GetRange(0, 4 + buf[1] + 2).ToArray();
        buf.RemoveRange(0, frame.Length);
        // A CRC mismatch fails the test through Assert instead of being skipped.
        Assert.Equal(CRCCheck.GetCRC8(frame, 0, 3), frame[3]);
        Assert.Equal(CRCCheck.GetCRC16(frame, 0, frame.Length - 2), BitConverter.ToUInt16(frame, frame.Length - 2));
        return frame;
    }

    // the first V1 frame with this cmd_id that comes out of the peer while frames run
    public static byte[] WaitV1Frame(SerialPort peer, ushort cmdId, Func<byte[], bool> match = null)
    {
        List<byte> buf = new List<byte>();
        byte[] found = null;
        Assert.True(Host.PumpUntil(() =>
        {
            // Drains every complete frame in buf until a match is found; frames that do not match
            // are discarded.
            for (byte[] f = NextV1Frame(peer, buf); f != null && found == null; f = NextV1Frame(peer, buf))
            {
                // The cmd id is read little-endian at offset 6, and the optional match filters
                // further.
                if (BitConverter.ToUInt16(f, 6) == cmdId && (match == null || match(f)))
                {
                    found = f;
                }
            }
            return found != null;
        }));
        return found;
    }

    /// <summary>
    /// Byte 1 is 4 + payload length, bytes 4..5 stay 0, the cmd id is at 6..7 and the payload at 8.
    /// V1Frame(97, {0, 2}) is 12 bytes with length 6.
    /// </summary>
    public static byte[] V1Frame(ushort cmdId, byte[] payload)
    {
        byte[] f = new byte[4 + 4 + payload.Length + 2];
        f[0] = 0x5A;
        f[1] = (byte)(4 + payload.Length);
        f[2] = 1;
        f[3] = CRCCheck.GetCRC8(f, 0, 3);
        BitConverter.GetBytes(cmdId).CopyTo(f, 6);
        payload.CopyTo(f, 8);
        BitConverter.GetBytes(CRCCheck.GetCRC16(f, 0, f.Length - 2)).CopyTo(f, f.Length - 2);
        return f;
    }

    // A5 frame: sof, u16 datalen, seq, CRC8; u16 cmd id; data; CRC16 of all before it
    public static byte[] A5Frame(byte seq, byte[] data, bool badCrc = false)
    {
        // Five header bytes, a two-byte cmd id, the data and a CRC16: a 1-byte data frame is 10
        // bytes long, with its CRC16 at 8..9.
        byte[] f = new byte[5 + 2 + data.Length + 2];
        f[0] = 0xA5;
        BitConverter.GetBytes((ushort)data.Length).CopyTo(f, 1);
        f[3] = seq;
        f[4] = CRCCheck.GetCRC8(f, 0, 4);
        f[5] = 0x02;
        f[6] = 0x03;
        data.CopyTo(f, 7);
        // badCrc flips the lowest CRC16 bit, so only the whole-packet check fails while the header
        // CRC8 stays valid.
        BitConverter.GetBytes((ushort)(CRCCheck.GetCRC16(f, 0, f.Length - 2) ^ (badCrc ? 1 : 0))).CopyTo(f, f.Length - 2);
        return f;
    }
}

public class SerialLinkTests
{
    [Fact]
    public void ClientManagerLoadsTheShippedConfigsAndSwitchesNdiAndRecording()
    {
        SerialRig.Start();
        Assert.DoesNotContain(SerialRig.StartLog, l => l.Contains("Failed"));
        Assert.Contains("Log [Game] video_version: 0", SerialRig.StartLog);
        Assert.Contains("Log [Game] enableNDI: 0, enableSaver: 0", SerialRig.StartLog);
        Assert.Contains("Log [Game] 录屏选项为 0", SerialRig.StartLog);
        // Index 2 holds 5743, the frequency that the heartbeat test sends and expects to be
        // reported as channel 2.
        Assert.Equal(14, VideoRobotIDChannel.videoFreq.Length);
        Assert.Equal(5743, VideoRobotIDChannel.videoFreq[2]);
        Assert.Equal(2, VideoConfig.Instance.current_channel[3]);
        Assert.Equal(13, VideoConfig.Instance.current_channel[107]);
        Assert.False(SerialRig.ClientCamera.GetComponent<Klak.Ndi.NdiSender>().enabled);
    }

    [Fact]
    public void PilotInputGoesOutAsV1FramesOnTheRcPort()
    {
        SerialRig.Start();
        // Waits for the RC manager to open the COM link that the environment named.
        Assert.True(Host.PumpUntil(() => SerialPortManager.Instance.IsConnected));
        Assert.Equal("COM" + SerialRig.RcPort, SerialPortManager.Instance.CurPortName);

        GameObject go = new GameObject("RobotInput");
        go.AddComponent<RobotInput>();
        KeyCode[] keys = { KeyCode.W, KeyCode.D, KeyCode.RightShift, KeyCode.B, KeyCode.Mouse0 };
        try
        {
            foreach (KeyCode k in keys)
            {
                Input.SetKey(k, true);
            }
            Input.SetAxis("Mouse X", 0.5f);
            // header 5A, length 4 + 12, version 1; sequence 0, cmd 0x2000; Input_Device_Status_RC
            byte[] f = SerialRig.WaitV1Frame(SerialRig.RcPeer, 0x2000, fr => fr[14] == 1);
            Assert.Equal(new byte[] { 0x5A, 16, 1 }, new[] { f[0], f[1], f[2] });
            Assert.Equal(0, BitConverter.ToUInt16(f, 4));
            Assert.Equal(15, BitConverter.ToInt16(f, 8));
            Assert.Equal(0, f[15]);
            Assert.Equal(0x8019, BitConverter.ToUInt16(f, 16));
            // with the video link (video_version 1 or 2) the TC copy goes out on it too
            VideoConfig.Instance.video_version = 1;
            // Compares bytes 8..19, the 12-byte payload that length 16 implies, and leaves the
            // header bytes out of the check.
            Assert.Equal(f[8..20], SerialRig.WaitV1Frame(SerialRig.VideoPeer, 0x2000)[8..20]);
        }
        finally
        {
            // The rig is shared by every test, so keys, the axis and video_version are reset and
            // the RobotInput is destroyed, with one frame run to finish the destroy.
            foreach (KeyCode k in keys)
            {
                Input.SetKey(k, false);
            }
            Input.SetAxis("Mouse X", 0f);
            VideoConfig.Instance.video_version = 0;
            UnityEngine.Object.Destroy(go);
            EngineHost.Frame();
        }
    }

    // plays the server for the CCS tests: a loopback listener that UINetManager connects to, with the robot connected
    static void WithServer(Action<NetworkStream> body)
    {
        // Port 0 lets the OS choose a free port, which is then read from LocalEndpoint.
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        bool connected = false, closed = false;
        Notifier notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(BaseEventID.CONNECT_CLIENT_TCP_SUCCESS, new Action<ConnectClientTcpSuccssEvent>(ev => connected = true));
        notifier.AddEvent(BaseEventID.CLOSE_CLIENT_TCP_SUCCESS, new Action<CloseClientTcpSuccess>(ev => closed = true));
        TcpClient server = null;
        try
        {
            UINetManager.Instance.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // Blocks until UINetManager's connection arrives.
            server = listener.AcceptTcpClient();
            Assert.True(Host.PumpUntil(() => connected));
            Assert.True(Host.PumpUntil(() => CCSPortManager.Instance.IsConnected));
            ClientDataManager.Instance.rdata.robotStatus.connState = true;
            // With a 5 s read timeout, a packet that never arrives fails the read instead of
            // hanging the test.
            server.GetStream().ReadTimeout = 5000;
            body(server.GetStream());
        }
        finally
        {
            // The server is closed first, and the loop is pumped until the client reports the
            // close, so the next WithServer starts disconnected; that wait is not asserted.
            ClientDataManager.Instance.rdata.robotStatus.connState = false;
            if (server != null)
            {
                server.Close();
                Host.PumpUntil(() => closed);
            }
            notifier.Clear();
            listener.Stop();
        }
    }

    /// <summary>
    /// The server stream carries a u16 length that covers the cmd id and payload, then the u16 cmd
    /// id 224, so a length of 5 leaves 3 payload bytes.
    /// </summary>
    static ClientCustomControlData Read224(NetworkStream stream)
    {
        byte[] head = new byte[4];
        stream.ReadExactly(head, 0, 4);
        Assert.Equal(224, BitConverter.ToUInt16(head, 2));
        byte[] payload = new byte[BitConverter.ToUInt16(head, 0) - 2];
        stream.ReadExactly(payload, 0, payload.Length);
        return (ClientCustomControlData)ProtoManager.BytesToStruct(payload, 0, typeof(ClientCustomControlData));
    }

    [Fact]
    public void CustomControllerFrameReachesTheServerAs224()
    {
        SerialRig.Start();
        WithServer(stream =>
        {
            byte[] frame = SerialRig.A5Frame(7, new byte[] { 0x11, 0x22, 0x33 });
            SerialRig.CcsPeer.Write(frame, 0, frame.Length);
            ClientCustomControlData pkg = Read224(stream);
            Assert.Equal(ClientDataManager.Instance.rdata.robotID, pkg.robotid);
            Assert.Equal(3, pkg.datalen);
            // The fourth data byte is 0, beyond the 3 bytes the frame carried.
            Assert.Equal(new byte[] { 0x11, 0x22, 0x33, 0 }, pkg.data[0..4]);
            Assert.Equal("COM" + SerialRig.CcsPort, CCSPortManager.Instance.CurPortName);
        });
    }

    [Fact]
    public void CustomControllerFrameWithBadCrcIsDroppedAndTheNextFramesStillPass()
    {
        SerialRig.Start();
        // a good frame whose CRC16 starts with A5 (the parser must not take it for a header), between a bad one and another good one
        byte seq = 0;
        // Tries sequence numbers until byte 8, the first CRC16 byte of this 10-byte frame, equals
        // 0xA5.
        while (SerialRig.A5Frame(seq, new byte[] { 2 })[8] != 0xA5)
        {
            seq++;
        }
        List<string> errors = new List<string>();
        // Collects only log lines containing that text, under a lock because the callback is
        // threaded.
        Application.LogCallback log = (text, stack, type) => { if (text.Contains("校验失败")) lock (errors) errors.Add(text); };
        Application.logMessageReceivedThreaded += log;
        try
        {
            WithServer(stream =>
            {
                List<byte> bytes = new List<byte>(SerialRig.A5Frame(1, new byte[] { 1 }, true));
                bytes.AddRange(SerialRig.A5Frame(seq, new byte[] { 2 }));
                bytes.AddRange(SerialRig.A5Frame(3, new byte[] { 3 }));
                SerialRig.CcsPeer.Write(bytes.ToArray(), 0, bytes.Count);
                // Receiving 2 and then 3 shows that the bad frame was dropped and the 0xA5 inside
                // the CRC was not taken as a header.
                Assert.Equal(2, Read224(stream).data[0]);
                Assert.Equal(3, Read224(stream).data[0]);
            });
        }
        finally
        {
            Application.logMessageReceivedThreaded -= log;
        }
        // Exactly one such log line is expected, the one for the frame with the flipped CRC16.
        Assert.Equal(new[] { "[Game] 协议整包校验失败..." }, errors);
    }

    [Fact]
    public void VideoLinkHeartbeatAndCountryCodeUpdateTheLinkFields()
    {
        SerialRig.Start();
        Assert.True(Host.PumpUntil(() => VideoSerialPortManager.Instance.IsConnected));
        ClientDataManager data = ClientDataManager.Instance;
        RecvProtoEvent heartbeat = null;
        Notifier notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.CMD_ID_HEART_BEAT, new Action<RecvProtoEvent>(ev => heartbeat = ev));
        try
        {
            // country code ack (97): result 0, code 2
            byte[] ack = SerialRig.V1Frame(97, new byte[] { 0, 2 });
            // heartbeat (64): connected 4, frequency 5743 (channel 2), rate 3000, temperature -5
            byte[] hb = new byte[54];
            hb[0] = 4;
            BitConverter.GetBytes((ushort)5743).CopyTo(hb, 1);
            BitConverter.GetBytes((ushort)3000).CopyTo(hb, 3);
            // 0xFB read as a signed byte is -5 in two's complement.
            hb[5] = 0xFB;
            List<byte> frames = new List<byte>(ack);
            frames.AddRange(SerialRig.V1Frame(64, hb));
            SerialRig.VideoPeer.Write(frames.ToArray(), 0, frames.Count);
            // The ack comes before the heartbeat in the same write; the country code is checked
            // only after the heartbeat event arrives.
            Assert.True(Host.PumpUntil(() => heartbeat != null));
            Assert.Equal(2, data.current_country_code);
            Assert.Equal(4, data.tx_connect);
            // 5743 is index 2 in videoFreq, so the frequency is reported as channel 2.
            Assert.Equal(2, data.current_freq);
            Assert.Equal(3000, data.current_speed_rate);
            Assert.Equal(-5, data.current_tx_temperature);
            Assert.Equal(4, ((VideoHeartBeat)heartbeat.proto).heart_beat_data[0]);
        }
        finally
        {
            notifier.Clear();
            // Restores the shared fields, with 255 for the country code and 0 for the others,
            // because the rig persists across tests.
            data.current_country_code = 255;
            data.tx_connect = data.current_freq = data.current_speed_rate = data.current_tx_temperature = 0;
        }
    }

    [Fact]
    public void SetVideoChannelSendsTheConfigOnlyWhenTheChannelDiffers()
    {
        SerialRig.Start();
        Assert.True(Host.PumpUntil(() => VideoSerialPortManager.Instance.IsConnected));
        GameObject go = new GameObject("VideoPanel2019");
        go.AddComponent<VideoPanel2019>();
        try
        {
            ClientDataManager.Instance.current_freq = 2;
            VideoPanel2019.Instance.SetVideoChannel(3);
            VideoPanel2019.Instance.SetVideoChannel(1);
            // 403 goes out as video cmd 13: configuration 15, freq_id 5725, camp_freq 17, freq 5725 (robot 1's channel 0)
            byte[] f = SerialRig.WaitV1Frame(SerialRig.VideoPeer, 13);
            // 5725 is 0x165D, written little-endian as 0x5D 0x16 for both freq_id and freq.
            Assert.Equal(new byte[] { 15, 0x5D, 0x16, 17, 0x5D, 0x16 }, f[8..14]);
        }
        finally
        {
            ClientDataManager.Instance.current_freq = 0;
            UnityEngine.Object.Destroy(go);
            EngineHost.Frame();
        }
    }
}
