/*
 * Runs the worker thread that talks to the student PC over a single TCP connection, plus the
 * encoders for its 0xA5-framed messages. A TcpListenerImp accepts sockets on its own thread and
 * posts them to this thread's loop, where OnConnectTCP adopts at most one live client. When no
 * event is queued, WorkerProc sends a heartbeat every 500 ms and polls the socket. Bytes read go
 * into a 10 KB cache that SearchPackage splits into frames for the main loop. An exception while
 * polling closes the connection.
 */
using System;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Runtime.InteropServices;
using UnityEngine;
using System.Net.NetworkInformation;
using System.Net.Sockets;

public class CommunicationCompiler
{
	//发给学生软件的A5消息
	public static byte[] Encoder_A5(object proto)
	{
		// Frame is the header then the payload, with no tail. GetCRC8 is given the full header
		// length, so the last byte is part of its input before the result overwrites it.
		byte[] dataArray = null;
		byte[] protoData = ProtoManager.StructToBytes(proto);
		int headerLen = Marshal.SizeOf(typeof(FrameHeader));
		FrameHeader frameHeader = new FrameHeader();
		frameHeader.sof = 0xA5;
		frameHeader.seq = 0;
		if (protoData == null)
		{
			frameHeader.datalen = 0;
		}
		else
		{
			frameHeader.datalen = (ushort)(protoData.Length);
		}
		
		dataArray = ProtoManager.StructToBytes(frameHeader);
		byte crc8 = CRCCheck.GetCRC8(dataArray, 0, dataArray.Length);
		dataArray[dataArray.Length - 1] = crc8;
		byte[] sendArray = new byte[headerLen + (int)frameHeader.datalen];
		Array.Copy(dataArray, sendArray, dataArray.Length);
		if (protoData != null)
		{
			Array.Copy(protoData,0,sendArray,headerLen,protoData.Length);
		}
		return sendArray;
	}
	
	//发给学生软件的A5消息（多一个CRC校验，上一个是CRC8的帧头验证，后边是CRC16的完整帧验证）
	public static byte[] Encoder_A5_WithTail(object proto)
	{
		// Unlike Encoder_A5, datalen is the payload length minus 2 and the frame gets a 2-byte
		// CRC16 tail. Example: a 10-byte payload gives datalen 8 and a buffer of header + 12
		// bytes. All 10 payload bytes are copied after the header, and the CRC16 of the first
		// header + 10 bytes fills the last two.
		byte[] dataArray = null;
		byte[] protoData = ProtoManager.StructToBytes(proto);
		int headerLen = Marshal.SizeOf(typeof(FrameHeader));
		FrameHeader frameHeader = new FrameHeader();
		frameHeader.sof = 0xA5;
		frameHeader.seq = 0;
		if (protoData == null)
		{
			frameHeader.datalen = 0;
		}
		else
		{
			frameHeader.datalen = (ushort)(protoData.Length -2);
		}
		
		dataArray = ProtoManager.StructToBytes(frameHeader);
		
		// This CRC8 covers only the header bytes before the last one, using the student serial
		// port CRC variant.
		byte crc8 = CRCCheck_StudentSerialPort.GetCRC8(dataArray, dataArray.Length - 1);

		dataArray[dataArray.Length - 1] = crc8;
		byte[] sendArray = new byte[headerLen + (int)frameHeader.datalen + 4];
		Array.Copy(dataArray, sendArray, dataArray.Length);
		if (protoData != null)
		{
			Array.Copy(protoData,0,sendArray,headerLen,protoData.Length);
		}
		Array.Copy(BitConverter.GetBytes(CRCCheck_StudentSerialPort.GetCRC16(sendArray,sendArray.Length-2)),0, sendArray,headerLen+(int)frameHeader.datalen+2,2);
		return sendArray;
	}
}

public class StudentPCThread : WorkerThread{

    private ClientDataManager m_data;

    // Tcp Listen
    private TcpListenerImp m_listenerImp;
	/// <summary>
	/// The only student PC connection; m_cache and m_cacheLen belong to it and are reset whenever a
	/// connection is adopted or dropped.
	/// </summary>
	private TcpClient m_tcp = null;
    private byte[] m_cache = null; 
    private int m_cacheLen = 0;

    private INotifier notifier;

public StudentPCThread(EventLoop loop):base(loop) { }

    protected override void WorkerProc()
    {
        notifier = new Notifier(ThreadPool.StudentPCLoop);
        EventLoop host = ThreadPool.StudentPCLoop;
        m_listenerImp = new TcpListenerImp();
        m_data = ClientDataManager.Instance;
        notifier.AddEvent(SerialPortProtoID.SPPID_StudentPcTcpConnection, new Action<StudentPcTcpConnectionEvent>(OnConnectTCP));
        notifier.AddEvent(BaseEventID.SEND_STUDENTPC_PROTO_EVENT, new Action<SendStudentPcProtoEvent>(OnSendStudentPcProto));
        Debuger.Log(DebugLogEnum.GAMESERVICE, "StudentPCThread Start");
        Stopwatch sw = new Stopwatch();
        sw.Restart();
        while (true)
        {
            var ev = host.GetEvent();
            if (ev == null)
            {
                try
                {
                    // The stopwatch runs continuously but is only checked while the queue is
                    // empty, so a steady stream of events delays heartbeats.
                    if (sw.ElapsedMilliseconds >= 500)
                    {
                        SendHeartBeat();
                        sw.Restart();
                    }
                    var result = OnReceiveStudentPCTCPProto();
                    if (!result)
                    {
                        System.Threading.Thread.Sleep(10);
                    }
                }
                catch (Exception e)
                {
                    //报错或网络断开，关闭TCP连接
                    CloseTcpByError();
                    Debuger.LogError(DebugLogEnum.GAMESERVICE, "Student TCP Error");
                    Debuger.LogError(DebugLogEnum.GAMESERVICE, e.Message);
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
                    host.SendEvent(ev);
                }
            }
        }
        OnDestroy();
        Debuger.Log(DebugLogEnum.GAMESERVICE, "Exit StudentPCThread");
    }

    private void SendHeartBeat()
    {
        if (m_tcp == null)
        {
            return;
        }
        if (!m_tcp.Connected)
        {
            return;
        }
        // The heartbeat is an A5 frame wrapping CommunicationByteData with cmd 400 and a zeroed
        // 128-byte data block.
        byte[] beatData = CommunicationCompiler.Encoder_A5(new CommunicationByteData
        {
            cmd = 400,
            data = new byte[128]
        });
        SendStudentPcData(beatData);
    }

    private void SendStudentPcData(byte[] data)
    {
        if (m_tcp == null)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "TCP Is Null Can't Send Data");
            return;
        }
        if (!m_tcp.Connected)
        {
            Debuger.LogError(DebugLogEnum.GAMESERVICE, "TCP Is No Connect Can't Send Data");
            return;
        }
        // Synchronous write whose exceptions propagate; from the heartbeat path they reach the
        // polling catch, which closes the connection.
        m_tcp.GetStream().Write(data, 0, data.Length);
    }

    private void OnSendStudentPcProto(SendStudentPcProtoEvent ev)
    {
        var sendData = ev.data;
        SendStudentPcData(sendData);
    }

    private void OnConnectTCP(StudentPcTcpConnectionEvent ev)
    {
        TcpClient tcp = ev.tcp;
        // Only one connection is kept. A new socket is closed if the current one is still
        // connected, while a disconnected old one is closed and replaced.
        if (m_tcp != null && m_tcp.Connected)
        {
            Debuger.LogWarning(DebugLogEnum.GAMESERVICE, "已存在一个学生PC TCP实例");
            tcp.Close();
            return;
        }
        if (m_tcp != null)
        {
            m_tcp.Close();
        }
        m_tcp = tcp;
        m_cacheLen = 0;
        // A fresh 10 KB cache per connection keeps leftover bytes from an earlier client out of
        // the new stream.
        m_cache = new byte[1024 * 10];
        // 1 is written on adoption; CloseTcpByError writes 0 and a listener failure writes 2.
        m_data.studentLoginStatus = 1;
    }
    private bool OnReceiveStudentPCTCPProto()
    {
        if (m_tcp == null)
        {
            return false;
        }
        if (!m_tcp.Connected)
        {
            return false;
        }
        if (!m_tcp.Client.Connected)
        {
            return false;
        }
        NetworkStream netStream = m_tcp.GetStream();
        if (netStream.DataAvailable == false)
        {
            return false;
        }
        int ret =  netStream.Read(m_cache, m_cacheLen,m_cache.Length - m_cacheLen);
        m_cacheLen += ret;
        SearchPackage();
        return true;
    }
 
    //查找并解析有效的数据帧

    private void SearchPackage ()
	{
        // Frames here are the header plus datalen bytes, with no tail. Example: with datalen 100
        // and 50 bytes beyond header + 100 cached, one frame is posted and the 50 extra bytes move
        // to index 0 for the next pass.
        int headerLen = Marshal.SizeOf(typeof(FrameHeader));
        while (true)
        {
            if (m_cacheLen < 0)
            {
                throw new Exception("SearchPackage m_index < 0");
            }
            if (m_cacheLen == 0)
            {
                return;       //没有数据
            }
            if (m_cacheLen < headerLen)
            {
                return;       //数据长度 < 帧头的长度，则返回继续接收数据
            }

            if (m_cache[0] != 0xA5)
            {
                RelocateTcpHeader();
            }
            else
            {
                FrameHeader header = (FrameHeader)ProtoManager.BytesToStruct(m_cache, 0,typeof(FrameHeader));

                if (m_cacheLen < headerLen + header.datalen)
                {
                    return;         //实际数据小于应该接收的数据
                }

                // The payload is always parsed as CommunicationByteData and posted to the main
                // loop as a StudentPCToClient event, whatever datalen says.
                object dataObj = ProtoManager.BytesToStruct(m_cache, headerLen, typeof(CommunicationByteData));
                RecvProtoEvent ev = new RecvProtoEvent(ProtoDef.StudentPCToClient);
                ev.proto = dataObj;
                ev.header = header;
                ThreadPool.MainLoop.PostEvent(ev);
                if (m_cacheLen == headerLen + header.datalen)
                {
                    m_cacheLen = 0;
                }
                else
                {
                    Array.Copy(m_cache, headerLen + header.datalen, m_cache, 0, m_cacheLen - headerLen - header.datalen);
                    m_cacheLen = m_cacheLen - headerLen - header.datalen;
                }
            }
        }
    }

    /// <summary>
    /// Starts at index 1 so the bad first byte is always dropped; if no 0xA5 follows, i ends at
    /// m_cacheLen and the whole cache is cleared.
    /// </summary>
    private void RelocateTcpHeader()
    {
        int i = 1;
        for (; i < m_cacheLen; i++)
        {
            if (m_cache[i] == 0xA5)
            {
                break;
            }
        }
        Array.Copy(m_cache, i, m_cache, 0, m_cacheLen - i);
        m_cacheLen -= i;
    }

    private void CloseTcpByError()
    {
        if (m_tcp != null)
        {
            m_tcp.Close();
        }
        m_cacheLen = 0;
        m_tcp = null;
        // OnConnectTCP allocates a new cache, and the receive path returns before touching the
        // cache while m_tcp is null.
        m_cache = null;
        m_data.studentLoginStatus = 0;
    }
	
	private void OnDestroy()
	{
        //关闭通知者
        if(notifier !=null)
        {
            notifier.Clear();
        }

        try
        {
            if (m_tcp != null)
            {
                m_tcp.Close();
                m_tcp.Dispose();
            }
            m_tcp = null;
        }
        catch
        {

        }

        if (m_listenerImp != null)
        {
            // Stop only clears the listener's running flag; its thread leaves the accept loop on
            // its next check.
            m_listenerImp.Stop();
        }
        m_listenerImp = null;

	}
}
