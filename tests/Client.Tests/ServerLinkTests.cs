/*
 * Runs the client's server link against a loopback listener. Connecting posts a success event. A
 * SendProto frame is read raw off the socket. A frame written in two pieces still arrives as one
 * decoded RecvProtoEvent. Closing the server socket sets the login status back to its initial
 * value. The events are handled on ThreadPool.MainLoop, so every check waits through
 * Host.PumpUntil, and the finally block clears the notifier and stops the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Xunit;

public class ServerLinkTests
{
    static byte[] ReadExactly(NetworkStream stream, int count)
    {
        byte[] buf = new byte[count];
        // The five-second timeout makes a missing frame fail the test instead of blocking it.
        stream.ReadTimeout = 5000;
        stream.ReadExactly(buf, 0, count);
        return buf;
    }

    [Fact]
    public void ConnectSendReceiveAndServerCloseAreReportedOnTheMainLoop()
    {
        Host.Boot();
        TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        // Port 0 lets the system pick a free port, and the bound port is read back so it can be
        // passed to Connect.
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;

        ConnectClientTcpSuccssEvent connected = null;
        RecvProtoEvent ack = null;
        Notifier notifier = new Notifier(ThreadPool.MainLoop);
        notifier.AddEvent(BaseEventID.CONNECT_CLIENT_TCP_SUCCESS, new Action<ConnectClientTcpSuccssEvent>(ev => connected = ev));
        notifier.AddEvent(ProtoDef.LoginClientAck, new Action<RecvProtoEvent>(ev => ack = ev));
        try
        {
            UINetManager.Instance.Connect("127.0.0.1", port);
            TcpClient server = listener.AcceptTcpClient();
            Assert.True(Host.PumpUntil(() => connected != null));

            // SendProto frames as u16 length (2 + payload), u16 id, payload
            UINetManager.Instance.SendProto(ProtoDef.ClientHeartBeat, ProtoManager.StructToBytes(new ClientHeartBeatData { clientid = 43 }));
            NetworkStream stream = server.GetStream();
            // The length 3 is 2 plus one payload byte, then come the id bytes 119 and 0, then
            // clientid 43.
            Assert.Equal(new byte[] { 3, 0, 119, 0, 43 }, ReadExactly(stream, 5));

            // a frame from the server becomes a RecvProtoEvent with the decoded struct, also when split
            stream.Write(new byte[] { 6, 0, 102 }, 0, 3);
            stream.Flush();
            // The pause lets the client receive the first three bytes on their own, so it has to
            // keep them until the rest arrives.
            System.Threading.Thread.Sleep(50);
            // The length 6 covers the two id bytes (102 and 0) and the payload 2,0,0,0, which
            // decodes as result 2.
            stream.Write(new byte[] { 0, 2, 0, 0, 0 }, 0, 5);
            Assert.True(Host.PumpUntil(() => ack != null));
            Assert.Equal(2u, ((ClientLoginAck)ack.proto).result);

            // the server dropping the link returns the client to the login state
            ClientDataManager.Instance.LoginStatus = (int)LoginStatusEnum.LOGSTATUS_SUCCESS;
            server.Close();
            Assert.True(Host.PumpUntil(() => ClientDataManager.Instance.LoginStatus == (int)LoginStatusEnum.LOGSTATUS_INIT));
        }
        finally
        {
            notifier.Clear();
            listener.Stop();
        }
    }
}
