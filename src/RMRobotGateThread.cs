/*
 * Bridges the referee robot UDP link and the main event loop on a worker thread. WorkerProc binds
 * a UdpClient and registers its handlers. It then dispatches queued events, and whenever the queue
 * is empty it polls the socket. Incoming bytes collect in a fixed buffer that SearchUDPPackage
 * splits into 0x5A frames and posts to ThreadPool.MainLoop. Outgoing protos are framed by Encode
 * and sent to the endpoint set by OnSetServerIP.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Runtime.InteropServices;

public class SendRefereeRobotProtoEvent :BaseEvent
{
    /// <summary>
    /// Holds the internal proto id of the payload, separate from the event id, which is always
    /// SEND_REFEREE_ROBOT_PROTO; Encode converts it to the robot command id for the header.
    /// </summary>
    public readonly int protoid;
    public SendRefereeRobotProtoEvent(int _protoid):base(BaseEventID.SEND_REFEREE_ROBOT_PROTO)
    {
        protoid = _protoid;
    }
    public int robot_id;
    public int robot_type;
    public Object proto;
}

//设置发送键盘的IP地址
public class SetServerIPEevent : BaseEvent
{
    public SetServerIPEevent():base(BaseEventID.SET_SERVER_IP)
    {

    }
    public string IpAddress;
}

//设置监听的端口
public class SetListenPortEvent : BaseEvent
{
    public SetListenPortEvent():base(BaseEventID.SET_LISTEN_PORT)
    {

    }
    public int port;
}

public class RMRobotGateThread : WorkerThread
{
    private int REFEREE_ROBOT_PORT = 60000;
   
	/// <summary>
	/// Reassembly buffer; the m_udpcacheLen valid bytes always start at index 0, because every
	/// consumed or skipped byte is shifted out of the front.
	/// </summary>
	private byte[] m_udpcache = new byte[15000];
	private int m_udpcacheLen = 0;
    private IPEndPoint serverIP = null;    //键盘
    private UdpClient m_udpclient = null;

    public RMRobotGateThread(EventLoop loop):base(loop)
    {
		
	}

    protected override void WorkerProc()
    {

        Debuger.Log(DebugLogEnum.GAMESERVICE,"RobotGate Thread Start");
		
        // This bind is outside the loop's try, so a port already in use throws out of WorkerProc
        // before any handler is registered.
        m_udpclient = new UdpClient(REFEREE_ROBOT_PORT);
        Debuger.Log(DebugLogEnum.GAMESERVICE,"Robot Gate Udp Ready");
        m_loop.AddEvent(BaseEventID.START_LISTEN_UDP,new Action<StartListenUDPEvent>(OnStartListenUDP));
        m_loop.AddEvent(BaseEventID.STOP_LISTEN_UDP,new Action<StopListenUDPEvent>(OnStopListenUDP));
        m_loop.AddEvent(BaseEventID.SEND_REFEREE_ROBOT_PROTO,new Action<SendRefereeRobotProtoEvent>(OnSendProto));
        m_loop.AddEvent(BaseEventID.SET_SERVER_IP,new Action<SetServerIPEevent>(OnSetServerIP));
        m_loop.AddEvent(BaseEventID.SET_LISTEN_PORT,new Action<SetListenPortEvent>(OnSetListenPort));

        Debuger.Log(DebugLogEnum.GAMESERVICE,"Robot Gate Thread Init Completed");
        while (true)
        {
            try
            {
                var ev = m_loop.GetEvent();
                if (ev == null)
                {
                    // Polled only when no event is queued; false means nothing was read, and the 1
                    // ms sleep stops the loop from spinning.
                    var result = OnReceiveUDPProto();
                    if (!result)
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                }
                else
                {
                    if (ev.id == BaseEventID.QUIT_ALL_THREAD_EVENT)
                    {
                        break;
                    }
                    else
                    {
                        // Other events go to the loop's SendEvent for the handlers registered
                        // above; exceptions thrown from it reach the catch below, which logs them
                        // and keeps looping.
                        m_loop.SendEvent(ev);
                    }
                }
            }
            catch (Exception e)
            {
                Debuger.Log(DebugLogEnum.GAMESERVICE,e.Message);
                Debuger.Log(DebugLogEnum.GAMESERVICE,e.Source);
                Debuger.Log(DebugLogEnum.GAMESERVICE,e.StackTrace);
            }
        }
        OnDestroy();
        Debuger.Log(DebugLogEnum.GAMESERVICE,"RMRobotGate Thread Exit");
    }

    private bool OnReceiveUDPProto()
    {
        if (m_udpclient == null)
        {
            return false;
        }

        if (m_udpclient.Available == 0)
        {
            return false;
        }

        IPEndPoint ipepointServerIp = null;
        byte[] result = m_udpclient.Receive(ref ipepointServerIp);

        // When the datagram does not fit in the remaining space, the partial data already cached
        // is discarded. Example: with 14990 bytes cached, a 20-byte datagram gives 20 > 10, so the
        // cache restarts at 0 and the datagram is stored alone. A datagram over 15000 bytes is
        // dropped entirely and true is returned.
        if (result.Length > m_udpcache.Length - m_udpcacheLen)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE,"Robot Udp cache overflow");
            m_udpcacheLen = 0;
            if (result.Length > m_udpcache.Length)
            {
                return true;
            }
        }

        Array.Copy(result,0,m_udpcache,m_udpcacheLen,result.Length);
        m_udpcacheLen += result.Length;
        if (m_udpcacheLen == 0)
        {
            throw new Exception("OnReceiveProto No Data\n");
        }
        SearchUDPPackage();
        return true;
    }

    //查找并解析有效的数据帧
	private void SearchUDPPackage()
	{
		// A frame is the ProtoV3Header, whose last byte is a CRC8 of the bytes before it, then
		// datalen payload bytes, then two CRC16 bytes; for datalen 20 the frame spans the header
		// size plus 22 bytes.
		int v3HeaderLen = Marshal.SizeOf(typeof(ProtoV3Header));
		while (true)
		{
 			if (m_udpcacheLen < 0)
			{
				throw new System.Exception("SearchPackage m_index < 0");
			}

			if (m_udpcacheLen == 0)
			{
				return;
			}

			if (m_udpcacheLen < v3HeaderLen)
			{
				return;
			}

		    ProtoV3Header v3Header = (ProtoV3Header)ProtoManager.BytesToStruct(m_udpcache,0,typeof(ProtoV3Header));
		    // A buffer not starting with the 0x5A flag is shifted to the next 0x5A byte; if there
		    // is none, the buffer is emptied and the scan ends.
		    if (v3Header.flag != 0x5A)
		    {			
				if (!RelocateV3Header())
				{
                    return;
                }
				continue;
			}
		    byte crc8 = CRCCheck.GetCRC8(m_udpcache, 0, v3HeaderLen - 1);  
            if (crc8 != v3Header.crc8)
		    {
			    Debuger.LogError(DebugLogEnum.GAMESERVICE,"Robot Udp crc8 error");
			    //包头校验失败, 长度不可信: 跳过帧头标志, 重新查找
			    m_udpcacheLen -= 1;
			    Array.Copy(m_udpcache, 1, m_udpcache, 0, m_udpcacheLen);
			    continue;
			}
		    // A frame larger than the whole 15000-byte buffer could never complete, so everything
		    // cached is dropped instead of waiting for it.
		    if (v3HeaderLen + v3Header.datalen + 2 > m_udpcache.Length)
		    {
			    Debuger.LogError(DebugLogEnum.GAMESERVICE,"Robot Udp header len error");
			    m_udpcacheLen = 0;
			    return;
			}
		    // Frame not fully received yet: keep the bytes and wait for the next datagram.
		    if (m_udpcacheLen < v3HeaderLen + v3Header.datalen + 2)
		    {
			    Debuger.LogError(DebugLogEnum.GAMESERVICE,"Robot Udp header len error");
			    return;
			}
			
		    int cmd_id = RobotProtoIDConvertor.GetProtoDefCmdID(v3Header.protoid);
			
		    Type protoType = ProtoDef.GetType(cmd_id);
		    object dataObj = null;
	
		    // Unknown proto id: the full frame, including its two tail bytes, is skipped and
		    // scanning continues.
		    if (protoType == null)
		    {
			    Debuger.LogError(DebugLogEnum.GAMESERVICE,"Receive Error Referre Robot Proto ID, cmd_id {0}",v3Header.protoid);
			    m_udpcacheLen -= v3HeaderLen + v3Header.datalen + 2;
			    Array.Copy(m_udpcache, v3HeaderLen + v3Header.datalen + 2, m_udpcache, 0, m_udpcacheLen);
			    continue;
			}
			// ServerToExt frames are posted with a null proto, so only the header reaches the main
			// loop.
			if (cmd_id == ProtoDef.ServerToExt)
		    {
		    }
		    else
		    {
			    dataObj = ProtoManager.BytesToStruct(m_udpcache,v3HeaderLen,protoType);
		    }

			RecvProtoEvent recvEv = new RecvProtoEvent(cmd_id);
            recvEv.proto = dataObj;
            recvEv.header = v3Header;
            ThreadPool.MainLoop.PostEvent(recvEv);
			// The consumed length includes the two tail bytes; any remainder is shifted to index 0
			// for the next pass.
			int index = v3HeaderLen + v3Header.datalen + 2;
			if (m_udpcacheLen == index)
			{
				m_udpcacheLen = 0;
			}
			else
			{
				Array.Copy(m_udpcache, index, m_udpcache, 0, m_udpcacheLen - index);
				m_udpcacheLen -= index;
			}
		}
        
    }
	
	/// <summary>
	/// Moves the first 0x5A byte in the buffer to index 0 and returns true; when no byte matches,
	/// it empties the buffer and returns false.
	/// </summary>
	private bool RelocateV3Header()
    {
        for (int i = 0; i < m_udpcacheLen; i++)
        {
            if (m_udpcache[i] == 0x5A)
            {
                Array.Copy(m_udpcache, i, m_udpcache, 0, m_udpcacheLen - i); 
                m_udpcacheLen = m_udpcacheLen - i;
                return true;
            }
        }
      
        m_udpcacheLen = 0;
        return false;
    }
    /// <summary>
    /// Requires OnSetServerIP to have run; until then every send is logged and dropped, and with no
    /// socket bound the send is skipped silently.
    /// </summary>
    private void OnSendProto(SendRefereeRobotProtoEvent ev)
    {
        byte[] sendArray = Encode(ev);
        try
        {
            if (m_udpclient != null)
            {
                if (serverIP == null)
                {
                    Debuger.LogError(DebugLogEnum.GAMESERVICE,"Send Referee Robot Proto Error: ServerIP not Set!");
                    return;
                }
                m_udpclient.Send(sendArray, sendArray.Length, serverIP);
            }
        }
        catch(Exception e)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE,"Send Referee Robot Proto Error");
            Debuger.LogError(DebugLogEnum.GAMESERVICE, e.Message);
            Debuger.LogError(DebugLogEnum.GAMESERVICE,e.Source);
            Debuger.LogError(DebugLogEnum.GAMESERVICE, e.StackTrace);
        }
    }
    //Convert To Bytes
    public static byte[] Encode(SendRefereeRobotProtoEvent ev)
    {
        if (ev == null)
        {
            return null;
        }
        // Builds the header with the CRC8 slot zeroed and serializes it. The CRC8 of the first
        // headerLen - 1 bytes is then written into the last header byte, matching the check in
        // SearchUDPPackage. The payload and a two-byte CRC16 over header plus payload follow. A
        // null payload gives datalen 0 and a frame of headerLen + 2 bytes.
        byte[] dataArray = null;
        byte[] protoData = ProtoManager.StructToBytes(ev.proto);
        int headerLen = ProtoManager.GetV3HeaderLen();
        int protoLen = 0;
        if (protoData != null)
        {
            protoLen = protoData.Length;   
        }
        ProtoV3Header v3Header = new ProtoV3Header
        {
            flag = 0x5A,
            datalen = (ushort)(protoLen),
            seqnum = 0
        };
        //发出包的机器ID类型、下发
        v3Header.robot.type = (byte)ev.robot_type;
        v3Header.robot.id = (byte)ev.robot_id;
        //接收者ID类型、下发
        v3Header.receiver.type = 0x80;	//代表裁判系统
        v3Header.receiver.id = 0;
        
		v3Header.protoid = (ushort)RobotProtoIDConvertor.GetRobotCmdID(ev.protoid);
        v3Header.crc8 = 0;
       

        dataArray = ProtoManager.StructToBytes(v3Header);
        dataArray[headerLen - 1] = CRCCheck.GetCRC8(dataArray, 0, headerLen - 1);

        byte[] sendArray = new byte[headerLen + protoLen + 2];
        Array.Copy(dataArray, 0, sendArray, 0, headerLen);
        if (protoData != null)
        {
            Array.Copy(protoData,0, sendArray, headerLen, protoLen);
        }
        // BitConverter writes the CRC16 in the machine's byte order, as reported by
        // BitConverter.IsLittleEndian.
        Array.Copy(BitConverter.GetBytes(CRCCheck.GetCRC16(sendArray, 0, headerLen + protoLen)), 0, sendArray, headerLen + protoLen, 2);
        return sendArray;

    }

    //从键盘接收数据

    private void OnStartListenUDP(StartListenUDPEvent ev)
    {
        try
        {
            if (m_udpclient != null)
            {
                OnStopListenUDP();
            }
            // Any existing socket is closed first; if the new bind throws, m_udpclient stays null
            // and polling returns false until a later start succeeds.
            m_udpclient = new UdpClient(REFEREE_ROBOT_PORT);
            Debuger.Log(DebugLogEnum.GAMESERVICE,"Udp Ready");
        }
        catch(Exception e)
        {
            m_udpclient = null;
            Debuger.Log(DebugLogEnum.GAMESERVICE,e.Message);
        }
    }

    //停止监听UDP端口，关闭Socket
    private void OnStopListenUDP(StopListenUDPEvent ev)
    {
        try
        {
            if (m_udpclient != null)
            {
                m_udpclient.Close();
                m_udpclient = null;
                Debuger.Log(DebugLogEnum.GAMESERVICE,"Udp Closed");
            }
        }
        catch(Exception e)
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE,e.Message);
        }
    }

    private void OnSetServerIP(SetServerIPEevent ev)
    {
        // Outgoing packets always go to port 62101 on the given address; IPAddress.Parse throws on
        // a malformed string, and serverIP then keeps its previous value.
        serverIP = new IPEndPoint(IPAddress.Parse(ev.IpAddress), 62101);
    }

    private void OnSetListenPort(SetListenPortEvent ev)
    {
        // The port is stored before rebinding and the bind has no try here, so a failed bind
        // throws, leaving m_udpclient null and later polls returning false.
        REFEREE_ROBOT_PORT = ev.port;
        OnStopListenUDP();  
        m_udpclient = new UdpClient(REFEREE_ROBOT_PORT);
    }

    private void OnStopListenUDP()
    {
        try
        {
            if (m_udpclient != null)
            {
                m_udpclient.Close();
                m_udpclient = null;
                Debuger.Log(DebugLogEnum.GAMESERVICE,"Udp Closed");
            }
        }
        catch(Exception e)
        {
            Debuger.Log(DebugLogEnum.GAMESERVICE,e.Message);
        }
    }
	

	private void OnDestroy()
	{
		if (m_udpclient != null)
        {
            if (m_udpclient.Client.Connected)
            {
                m_udpclient.Client.Disconnect(false);
            }
            m_udpclient.Close();
            m_udpclient = null;
        }
	}
}
