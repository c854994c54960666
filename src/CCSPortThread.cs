/*
 * Runs the custom controller serial link on its own worker thread. WorkerProc registers open,
 * close and send handlers on the thread's EventLoop and then loops. About once a second it asks
 * the native DeviceInfo library for the device's COM port number and opens or closes the port to
 * match. It dispatches queued events, and when the queue is empty it reads from the port and
 * parses frames out of a byte cache. Checked frames go to the network as custom control data, and
 * each open or close result is posted to the main loop for CCSPortManager.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

public class CCSPortThread : WorkerThread
{
    SerialPort m_curPort;
    /// <summary>
    /// Receive cache of 10 KiB. m_len counts the valid bytes from index 0, and consumed bytes are
    /// shifted out, so a frame is always parsed from index 0.
    /// </summary>
    byte[] m_cache = new byte[10 * 1024];
    object m_lockCache = new object();
    int m_len;

    ushort m_curSeq;

    DateTime m_lastTime = DateTime.Now;
    
	public CCSPortThread(EventLoop loop) : base(loop) { }

	/// <summary>
	/// The code treats -1 as no device present and any other value as the device's COM port number.
	/// </summary>
	[DllImport("DeviceInfo")]
	public static extern int GetCCSSerialPort();


	//执行线程
	protected override void WorkerProc()
	{
        Debuger.Log(DebugLogEnum.GAMESERVICE, "Cuntom Control Serial Port Start");
        //消息分发
        m_loop.AddEvent((int)CustomControlEventType.OpenCCSPort, new Action<OpenCCSSerialPortEvent>(OnOpenPort));
        m_loop.AddEvent((int)CustomControlEventType.CloseCCSPort, new Action<CloseCCSSerialPortEvent>(OnClosePort));
        m_loop.AddEvent((int)CustomControlEventType.SendCCSData, new Action<SendCCSSerialProtoEvent>(OnSendProto));
       
        //开始监听
        BaseEvent ev = null;
        while (true)
        {
			try {
				OnTimeTick();
                ev = m_loop.GetEvent();

                // Serial data is read only when no event is waiting, so queued sends and open or
                // close requests go first.
                if (ev == null)
                {
                    //串口交互
                    OnDataReceive();
                    Thread.Sleep(1);
                    continue;
                }

                if (ev.id == (int)SystemEventType.QuitThread)
                {
                    OnQuitThread();
                    break;
                }
                m_loop.SendEvent(ev);
			} 
			catch (Exception ex) {
				Debuger.LogError(DebugLogEnum.GAMESERVICE, ex.Message);
			}
		}
		Debuger.Log(DebugLogEnum.GAMESERVICE, "CCS PortThread Exit");
	}

	void OnDataReceive()
	{
		try {
			lock (m_lockCache) {
				
				if (m_curPort == null)
					return;
				
				if (!m_curPort.IsOpen)
					return;
				
				byte[] arr = new byte[1024];
				
				// Read waits up to ReadTimeout (30 ms) and throws TimeoutException when nothing
				// arrives; the catch below ignores that case.
				int receive = m_curPort.Read(arr, 0, 1024);
				if (receive == 0)
					return;
				Array.Copy(arr, 0, m_cache, m_len, receive);
				
				
				m_len += receive;
				
				SearchPackage();
			}
		}
		catch (Exception e) {
			if (e.GetType () == typeof(TimeoutException))
				return;
			// Timeouts are recognised both by type and by message text. Any other error drops the
			// cached bytes and closes the port, which a later device check can reopen.
			if (e.Message.EndsWith ("has timed-out."))
				return;
			
            m_len = 0;
            ClosePort();
		}
	}


	void OnQuitThread()
	{
		ClosePort();
	}

	void OnTimeTick()
	{
		DateTime now = DateTime.Now;
		if ((now - m_lastTime).TotalMilliseconds > 1000)
		{
            m_lastTime = now;
            OnCheckDeviceNodes();
		}

    }

    //数据
	void OnSendProto(SendCCSSerialProtoEvent ev)
	{
        byte[] package  = ev.data;
        SendProto(package);
    }

    void SendProto(byte[] package) {
        try
        {
            if (m_curPort != null && m_curPort.IsOpen)
            {
                m_curPort.Write(package, 0, package.Length);
            }
        }
        catch {
            ClosePort();

        }

    }

    

	void OnOpenPort(OpenCCSSerialPortEvent ev)
	{
		string portname = ev.portname;
		OpenPort(portname);
	}

	void OpenPort(string portname)
	{
		if (m_curPort != null) {
			ClosePort ();
		}
		try
		{
			string prePortName = portname;
			int id = int.Parse (portname.Substring (3));
			if (id >= 10)
				prePortName =  portname ;
			m_curPort = new SerialPort(prePortName);
			m_curPort.BaudRate = 115200;
			m_curPort.DataBits = 8;
			m_curPort.Parity = Parity.None;
			m_curPort.StopBits = StopBits.One;
			m_curPort.ReadTimeout = 30;
			m_curPort.WriteTimeout = 30;
			Thread.Sleep(100);
            m_curPort.Open();
			ThreadPool.MainLoop.PostEvent(new UpdateCCSSerialProtoEvent ("Connected : " + portname));
		}
		catch (Exception ex) {
			Debuger.Log(DebugLogEnum.GAMESERVICE, ex.Message);
			Debuger.Log(DebugLogEnum.GAMESERVICE, ex.StackTrace);
			// On failure the half-built port is released and m_curPort is left null, so the next
			// one-second device check tries again.
			if (m_curPort != null) {
				m_curPort.Close();
				m_curPort.Dispose();
				m_curPort = null;
			}
            ThreadPool.MainLoop.PostEvent(new UpdateCCSSerialProtoEvent("OpenFailed: " + portname));
		}
	}

	void OnClosePort(CloseCCSSerialPortEvent ev)
	{
        ClosePort();
	}

	/// <summary>
	/// Each call posts one status to the main loop. With no port held it posts "Disconnected :
	/// Exception"; otherwise it posts "Disconnected : " plus the port name, and errors from Close
	/// or Dispose are swallowed.
	/// </summary>
	public void ClosePort()
	{
		if (m_curPort == null) {
			ThreadPool.MainLoop.PostEvent(new UpdateCCSSerialProtoEvent("Disconnected : Exception"));
			return;
		}
		string curPortName = "";
		try
		{
			if (m_curPort != null) {
				curPortName = m_curPort.PortName;
			}
			if (m_curPort != null && m_curPort.IsOpen)
			{
                    m_curPort.Close();
            }
			m_curPort.Dispose();

			
		}
		catch{
			
		}

		m_curPort = null;

		ThreadPool.MainLoop.PostEvent(new UpdateCCSSerialProtoEvent("Disconnected : " + curPortName));
    }

    /// <summary>
    /// Only two changes act here. A held port with no device found is closed, and no held port with
    /// a device found opens "COM" plus the number, so 4 gives "COM4". In every other case nothing
    /// changes.
    /// </summary>
    public void OnCheckDeviceNodes()
    {
        int curport = GetCCSSerialPort();
        
        if (m_curPort != null && curport == -1)
        {
            ClosePort();
            return;
        }

        if (m_curPort == null && curport != -1)
        {
            OpenPort("COM" + curport);
        }
    }
  
    /// <summary>
    /// Parses as many whole frames as the cache holds. A frame is a FrameHeader starting with 0xA5
    /// whose last byte is a CRC8 of the bytes before it, then two bytes, then datalen payload bytes
    /// (at most 30), then a CRC16 of everything before it, low byte first. With a 5-byte header and
    /// datalen 10, the frame is 5+2+10+2 = 19 bytes, and its CRC16 covers bytes 0 to 16 and sits in
    /// bytes 17 and 18. The method returns when the next frame is not yet complete.
    /// </summary>
    void SearchPackage()
    {
        const int maxDataLen = 30;
        int headerLen = Marshal.SizeOf(typeof(FrameHeader));


        while (true)
        {
            if (m_len < 0)
                throw new Exception("SearchPackage m_index < 0");

            if (m_len == 0)
                return;

            if (m_len < headerLen+2)
                return;

            if (m_cache[0] != 0xA5)
            {
                RelocateHeader();
                continue;
            }

            

            FrameHeader header = new FrameHeader();
            if (!SearchHeader(ref header))
            {
                Debuger.LogError(DebugLogEnum.GAMESERVICE, "协议包头校验失败...");
                RelocateHeader();
                continue;
            }

            int dataLen = (int)header.datalen;
            // An impossible length is treated as noise. Only the first byte is dropped, and the
            // search resumes at the next 0xA5.
            if (dataLen < 0 || dataLen > maxDataLen)
            {
                Debuger.LogError(DebugLogEnum.GAMESERVICE, "协议包长度校验失败...");
                RelocateHeader();
                continue;
            }

            if (m_len < headerLen + 4 + dataLen)
                return;

            //校验整包CRC
            int end = headerLen + 4 + header.datalen;
            ushort usCrcValue = CRCCheck_StudentSerialPort.GetCRC16(m_cache, (UInt32)(headerLen + header.datalen + 2));

            if ((byte)(usCrcValue & 0x00FF) == m_cache[headerLen + header.datalen + 2]
                && (byte)((usCrcValue & 0xFF00) >> 8) == m_cache[headerLen + header.datalen + 3])
            {
                // Valid frames are forwarded only while the robot connection is up; otherwise they
                // are still consumed below and lost.
                if (ClientDataManager.Instance.rdata.robotStatus.connState)
                {
                    ClientCustomControlData pkg =new ClientCustomControlData();
                    pkg.robotid = ClientDataManager.Instance.rdata.robotID;
					pkg.datalen = header.datalen;
					pkg.data = new byte[maxDataLen];
					Array.Copy(m_cache, headerLen + 2, pkg.data, 0, dataLen);
                    UINetManager.Instance.SendProto(ProtoDef.CustomControlData, ProtoManager.StructToBytes(pkg));
                }

            }
            else
            {
                Debuger.LogError(DebugLogEnum.GAMESERVICE, "协议整包校验失败...");
            }

            //继续移动和裁剪缓冲区
            Array.Copy(m_cache, end, m_cache, 0, m_len - end);
			m_len -= end;
  
        }
    }

   

    /// <summary>
    /// Drops bytes up to the next 0xA5 after index 0. If none is found, i reaches m_len and the
    /// whole cache is emptied; with cache bytes 12 A5 …, one byte is removed.
    /// </summary>
    void RelocateHeader()
    {
        //寻找可以匹配到的包头
        int i = 1;
        for (; i < m_len; i++)
        {
            if (m_cache[i] == 0xA5)
                break;
        }

        Array.Copy(m_cache, i, m_cache, 0, m_len - i);
        m_len -= i;
    }

    bool SearchHeader(ref FrameHeader header)
    {
        int headerLen = Marshal.SizeOf(typeof(FrameHeader));

        //包头检验
        if (m_cache[0] != 0xA5)
        {
            return false;
        }


        //包头校验

        byte headerCRC8 = CRCCheck_StudentSerialPort.GetCRC8(m_cache, (uint)(headerLen - 1));

        //包头CRC8校验通过
        if (headerCRC8 == m_cache[headerLen - 1])
        {

            header = (FrameHeader)ProtoManager.BytesToStruct(m_cache, 0, typeof(FrameHeader));

            return true;

        }
        else
        {
            return false;
        }
    }

}
