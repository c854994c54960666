/*
 * Drives the robot UDP gateway end to end. Each test sends hand-built V3 frames from a local
 * UdpClient to the gateway's listen port. A Notifier on ThreadPool.MainLoop collects each decoded
 * TimeCountAck event while Host.PumpUntil pumps the loop, and log lines from any thread are
 * gathered under a lock so tests can check that drops and socket changes were reported. The send
 * path is checked by posting events to RMRobotGateLoop, receiving on a socket bound to 62101 and
 * feeding the captured bytes back in.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

// The robot UDP gateway as ThreadPool starts it: V3 frames in on UDP 60000, out to <SetServerIP>:62101.
public class RobotGateTests : IDisposable
{
    /// <summary>
    /// Filled only by the TimeCountAck callback, in arrival order; tests wait on its Count through
    /// Host.PumpUntil and then read the decoded protos.
    /// </summary>
    readonly List<RecvProtoEvent> m_recv = new List<RecvProtoEvent>();
    /// <summary>
    /// Guarded by a lock because logMessageReceivedThreaded can fire on gateway threads while a
    /// test reads the list in Logged.
    /// </summary>
    readonly List<string> m_logs = new List<string>();
    readonly Notifier m_notifier;
    readonly UdpClient m_sender = new UdpClient();

    public RobotGateTests()
    {
        Host.Boot();
        m_notifier = new Notifier(ThreadPool.MainLoop);
        // Only TimeCountAck is subscribed, so a frame decoded under any other id never reaches
        // m_recv.
        m_notifier.AddEvent(ProtoDef.TimeCountAck, new Action<RecvProtoEvent>(ev => m_recv.Add(ev)));
        Application.logMessageReceivedThreaded += OnLog;
    }

    public void Dispose()
    {
        // Unhooking the log handler and clearing the notifier keeps one test's callbacks from
        // filling the next test's lists.
        Application.logMessageReceivedThreaded -= OnLog;
        m_notifier.Clear();
        m_sender.Close();
    }

    void OnLog(string condition, string stackTrace, LogType type)
    {
        lock (m_logs)
        {
            m_logs.Add(condition);
        }
    }

    bool Logged(string text)
    {
        lock (m_logs)
        {
            // Substring match, so a line that merely contains the text counts; "] Udp Ready"
            // matches a prefixed log line.
            return m_logs.Exists(l => l.Contains(text));
        }
    }

    // A V3 frame built by hand: 0x5A, datalen, seq, robot{type,id}, receiver{type,id}, protoid, CRC8; payload; CRC16 LE
    static byte[] Frame(int protoid, byte robotId, byte[] payload)
    {
        // For the 6-byte TimeCounter payload the array is 20 bytes: datalen 6 at 1..2, CRC8 of
        // bytes 0..10 at 11, payload at 12..17 and CRC16 of bytes 0..17 at 18..19. Bytes 3..4 and
        // 8 stay 0.
        byte[] f = new byte[12 + payload.Length + 2];
        f[0] = 0x5A;
        BitConverter.GetBytes((ushort)payload.Length).CopyTo(f, 1);
        f[5] = 1;
        f[6] = robotId;
        // Receiver type 0x80, which the send test expects to see in frames the gateway builds as
        // well.
        f[7] = 0x80;
        BitConverter.GetBytes((ushort)protoid).CopyTo(f, 9);
        f[11] = CRCCheck.GetCRC8(f, 0, 11);
        payload.CopyTo(f, 12);
        BitConverter.GetBytes(CRCCheck.GetCRC16(f, 0, 12 + payload.Length)).CopyTo(f, 12 + payload.Length);
        return f;
    }

    static byte[] TimeCounter(ushort progress, float passtime)
    {
        // u16 progress at 0 and float passtime at 2, which gives the datalen of 6 that the first
        // test asserts.
        byte[] p = new byte[6];
        BitConverter.GetBytes(progress).CopyTo(p, 0);
        BitConverter.GetBytes(passtime).CopyTo(p, 2);
        return p;
    }

    void Send(byte[] data, int port = 60000)
    {
        m_sender.Send(data, data.Length, "127.0.0.1", port);
        // The 30 ms pause lets the gateway take each datagram before the next is sent, so
        // datagrams are read in the order sent.
        System.Threading.Thread.Sleep(30);
    }

    static ushort Progress(RecvProtoEvent ev)
    {
        return ((tTimeCounterLinkData)ev.proto).gameProgress;
    }

    [Fact]
    public void DatagramOnPort60000ArrivesOnMainLoopAsDecodedProtoWithHeader()
    {
        Send(Frame(57, 3, TimeCounter(4, 12.5f)));

        Assert.True(Host.PumpUntil(() => m_recv.Count == 1));
        tTimeCounterLinkData data = (tTimeCounterLinkData)m_recv[0].proto;
        Assert.Equal(4, data.gameProgress);
        Assert.Equal(12.5f, data.passtime);
        ProtoV3Header header = (ProtoV3Header)m_recv[0].header;
        Assert.Equal(3, header.robot.id);
        Assert.Equal(57, header.protoid);
        Assert.Equal(6, header.datalen);
    }

    [Fact]
    public void NoiseBeforeAFrameIsSkippedAndASplitFrameIsJoined()
    {
        byte[] noisy = new byte[] { 0x11, 0x22, 0x33 };
        byte[] frame = Frame(57, 3, TimeCounter(1, 1f));
        Send(noisy);
        Send(frame);
        Assert.True(Host.PumpUntil(() => m_recv.Count == 1));

        byte[] split = Frame(57, 3, TimeCounter(2, 2f));
        // The first datagram holds only 7 of the 12 header bytes, so the gateway has to keep them
        // and join them with the second datagram.
        Send(split[..7]);
        Send(split[7..]);
        Assert.True(Host.PumpUntil(() => m_recv.Count == 2));
        Assert.Equal(new ushort[] { 1, 2 }, m_recv.ConvertAll(Progress).ToArray());
    }

    [Fact]
    public void BadCrc8AndUnknownIdFramesAreDroppedAndTheNextFrameStillArrives()
    {
        byte[] bad = Frame(57, 3, TimeCounter(1, 1f));
        bad[2] ^= 0x01;   // datalen 6 -> 262: the header fails its CRC8, and its length is not to be waited for
        Send(bad);
        Send(Frame(13, 3, TimeCounter(1, 1f)));   // 13 has no struct in ProtoDef
        Send(Frame(57, 3, TimeCounter(5, 5f)));

        Assert.True(Host.PumpUntil(() => m_recv.Count == 1));
        // Pumps another 200 ms with a condition that never holds, so any frame wrongly accepted
        // has time to show up before the exact list is checked.
        Host.PumpUntil(() => false, 200);
        Assert.Equal(new ushort[] { 5 }, m_recv.ConvertAll(Progress).ToArray());
        Assert.True(Logged("Robot Udp crc8 error"));
        Assert.True(Logged("Receive Error Referre Robot Proto ID"));
    }

    [Fact]
    public void SendProtoGoesToTheServerIpPort62101AsAFrameTheReceivePathDecodes()
    {
        tTimeCounterLinkData sent = new tTimeCounterLinkData { gameProgress = 3, passtime = 7.25f };
        using UdpClient robot = new UdpClient(new IPEndPoint(IPAddress.Loopback, 62101));
        robot.Client.ReceiveTimeout = 5000;

        // without an address the send is refused with an error
        ThreadPool.RMRobotGateLoop.PostEvent(new SendRefereeRobotProtoEvent(57) { proto = sent, robot_id = 3, robot_type = 1 });
        Assert.True(Host.PumpUntil(() => Logged("ServerIP not Set")));

        ThreadPool.RMRobotGateLoop.PostEvent(new SetServerIPEevent { IpAddress = "127.0.0.1" });
        ThreadPool.RMRobotGateLoop.PostEvent(new SendRefereeRobotProtoEvent(57) { proto = sent, robot_id = 3, robot_type = 1 });
        IPEndPoint from = null;
        // Blocks for up to the 5000 ms ReceiveTimeout set above.
        byte[] bytes = robot.Receive(ref from);
        Assert.Equal(60000, from.Port);

        // Sending the captured bytes back to the listen port shows that the send path's encoding
        // is one the receive path decodes.
        Send(bytes);
        Assert.True(Host.PumpUntil(() => m_recv.Count == 1));
        Assert.Equal(sent, (tTimeCounterLinkData)m_recv[0].proto);
        ProtoV3Header header = (ProtoV3Header)m_recv[0].header;
        Assert.Equal(3, header.robot.id);
        Assert.Equal(0x80, header.receiver.type);
        Assert.Equal(CRCCheck.GetCRC16(bytes, 0, bytes.Length - 2), BitConverter.ToUInt16(bytes, bytes.Length - 2));
    }

    [Fact]
    public void ListenEventsCloseReopenAndRebindTheSocket()
    {
        ThreadPool.RMRobotGateLoop.PostEvent(new StopListenUDPEvent());
        Assert.True(Host.PumpUntil(() => Logged("Udp Closed")));
        // This frame is sent while the socket is closed and is lost, which is why the expected
        // list starts at progress 2.
        Send(Frame(57, 3, TimeCounter(1, 1f)));
        ThreadPool.RMRobotGateLoop.PostEvent(new StartListenUDPEvent());
        Assert.True(Host.PumpUntil(() => Logged("] Udp Ready")));
        Send(Frame(57, 3, TimeCounter(2, 2f)));
        Assert.True(Host.PumpUntil(() => m_recv.Count == 1));

        ThreadPool.RMRobotGateLoop.PostEvent(new SetListenPortEvent { port = 60001 });
        // No log line marks the rebind, so the test pumps 200 ms before sending to 60001.
        Host.PumpUntil(() => false, 200);
        Send(Frame(57, 3, TimeCounter(3, 3f)), 60001);
        Assert.True(Host.PumpUntil(() => m_recv.Count == 2));
        // Restores port 60000 so later tests reach the gateway on the default port.
        ThreadPool.RMRobotGateLoop.PostEvent(new SetListenPortEvent { port = 60000 });
        Host.PumpUntil(() => false, 200);
        Send(Frame(57, 3, TimeCounter(4, 4f)));
        Assert.True(Host.PumpUntil(() => m_recv.Count == 3));
        Assert.Equal(new ushort[] { 2, 3, 4 }, m_recv.ConvertAll(Progress).ToArray());
    }
}
