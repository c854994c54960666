/*
 * Connects as the student PC, retrying until the client's listener accepts, then checks both
 * directions of the link. cmd 400 frames reach the PC. An A5 frame from the PC is posted on
 * MainLoop as a StudentPCToClient event with its header. Bytes queued on StudentPCLoop reach the
 * socket even after an event of the wrong type. Closing the PC's socket returns studentLoginStatus
 * to 0.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The student-PC link as ThreadPool starts it: TcpListenerImp on this machine's IPv4:62715, StudentPCThread's A5 frames.
public class StudentPCTests
{
    // the address TcpListenerImp listens on: the last IPv4 address of this host's name
    internal static IPAddress LocalIPv4()
    {
        IPAddress ipv4 = null;
        foreach (IPAddress address in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
        {
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
                // Each match overwrites the last, so the last IPv4 entry wins, and the result is
                // null when the host has no IPv4 address.
                ipv4 = address;
            }
        }
        return ipv4;
    }

    static TcpClient ConnectStudentPc()
    {
        TcpClient pc = new TcpClient();
        // Connect fails with SocketException until the client's listener is up, so each pump tries
        // again.
        Assert.True(Host.PumpUntil(() =>
        {
            try
            {
                pc.Connect(LocalIPv4(), 62715);
                return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }));
        pc.GetStream().ReadTimeout = 5000;
        return pc;
    }

    // reads A5 frames (5-byte header + CommunicationByteData) until one carries cmd
    static CommunicationByteData ReadUntilCmd(NetworkStream stream, ushort cmd)
    {
        // Each frame is read as 135 bytes: 0xA5, a two-byte length of 130, two more header bytes,
        // then the 130 bytes of CommunicationByteData.
        byte[] frame = new byte[135];
        // Frames with any other cmd are skipped, so this returns only at a frame with cmd or fails
        // when a read times out.
        while (true)
        {
            stream.ReadExactly(frame, 0, frame.Length);
            Assert.Equal(0xA5, frame[0]);
            Assert.Equal(130, BitConverter.ToUInt16(frame, 1));
            CommunicationByteData data = (CommunicationByteData)ProtoManager.BytesToStruct(frame, 5, typeof(CommunicationByteData));
            if (data.cmd == cmd)
            {
                return data;
            }
        }
    }

    [Fact]
    public void StudentPcGetsHeartbeatsAndSentBytesAndItsFramesArriveAs113()
    {
        Host.Boot();
        RecvProtoEvent recv = null;
        Notifier notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(ProtoDef.StudentPCToClient, new Action<RecvProtoEvent>(ev => recv = ev));
        try
        {
            using TcpClient pc = ConnectStudentPc();
            NetworkStream stream = pc.GetStream();
            Assert.True(Host.PumpUntil(() => ClientDataManager.Instance.studentLoginStatus == 1));
            // One cmd 400 frame shows the link already writes to the PC before anything is sent.
            ReadUntilCmd(stream, 400);

            byte[] payload = new byte[128];
            payload[0] = 7;
            payload[127] = 9;
            byte[] frame = CommunicationCompiler.Encoder_A5(new CommunicationByteData { cmd = 0x0301, data = payload });
            stream.Write(frame, 0, frame.Length);
            Assert.True(Host.PumpUntil(() => recv != null));
            CommunicationByteData got = (CommunicationByteData)recv.proto;
            Assert.Equal(0x0301, got.cmd);
            Assert.Equal(payload, got.data);
            Assert.Equal(130, ((FrameHeader)recv.header).datalen);

            // a handler-type mismatch on the loop is logged and the link keeps running
            ThreadPool.StudentPCLoop.PostEvent(new RecvProtoEvent(BaseEventID.SEND_STUDENTPC_PROTO_EVENT));
            byte[] toPc = CommunicationCompiler.Encoder_A5(new CommunicationByteData { cmd = 0x0302, data = payload });
            ThreadPool.StudentPCLoop.PostEvent(new SendStudentPcProtoEvent(toPc));
            Assert.Equal(payload, ReadUntilCmd(stream, 0x0302).data);
            // Another cmd 400 frame after the send shows the link thread is still running.
            ReadUntilCmd(stream, 400);

            // the PC going away is a link error
            pc.Close();
            Assert.True(Host.PumpUntil(() => ClientDataManager.Instance.studentLoginStatus == 0));
        }
        finally
        {
            notifier.Clear();
        }
    }
}
