/*
 * Runs the remote-control serial link on its own worker thread. WorkerProc registers open, close,
 * raw send and input-status send handlers on the thread's EventLoop and then loops. About once a
 * second it asks the native DeviceInfo library for the device's COM port number and opens or
 * closes the port to match, and it dispatches queued events. This loop only writes and never reads
 * from the port. Open and close results go to the main loop for SerialPortManager.
 */
using System;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

public class SerialPortThread : WorkerThread
{
    SerialPort m_curPort;
    byte[] m_cache = new byte[10 * 1024];
    object m_lockCache = new object();
    int m_len;

    ushort m_curSeq;


    DateTime m_lastTime = DateTime.Now;
    

	public SerialPortThread(EventLoop loop) : base(loop) { }

	/// <summary>
	/// A return of -1 is treated as no device; any other value is used as the COM port number.
	/// </summary>
	[DllImport("DeviceInfo")]
	public static extern int GetBrirerelSerialPort();


	//执行线程
	protected override void WorkerProc()
	{
        Debuger.Log(DebugLogEnum.GAMESERVICE, "Serial Port Start");
        //消息分发
        m_loop.AddEvent((int)EventType.OpenPort, new Action<OpenSerialPortEvent>(OnOpenPort));
        m_loop.AddEvent((int)EventType.ClosePort, new Action<CloseSerialPortEvent>(OnClosePort));
        m_loop.AddEvent((int)EventType.SendRCRobotDataToSerialPort, new Action<SendSerialProtoEvent>(OnSendProto));
        //日志信号
        m_loop.AddEvent((int)EventType.RCSerialSendLogSignal, new Action<SendRCInputStatusEvent>(OnSendInputStatus));
        //开始监听
        BaseEvent ev = null;
        while (true)
        {
			try {
				OnTimeTick();
                ev = m_loop.GetEvent();

                // Sleeps 1 ms when the queue is empty; this loop has no read step.
                if (ev == null)
                {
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
		Debuger.Log(DebugLogEnum.GAMESERVICE, "PortThread Exit");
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
	void OnSendProto(SendSerialProtoEvent ev)
	{
        byte[] package  = ev.data;
        SendProto(package);
    }

    /// <summary>
    /// Writes nothing when no port is open. An exception from Write, including a timeout after 30
    /// ms, closes the port.
    /// </summary>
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

    

	void OnOpenPort(OpenSerialPortEvent ev)
	{
		string portname = ev.portname;
		OpenPort(portname);
	}

	/// <summary>
	/// Closes any port already held, then opens the named one at 921600 baud, 8 data bits, no
	/// parity and one stop bit. The characters after the first three must parse as an integer.
	/// "COM12" works, while a shorter or non-numeric name throws and ends in OpenFailed.
	/// </summary>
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
			m_curPort.BaudRate = 921600;
			m_curPort.DataBits = 8;
			m_curPort.Parity = Parity.None;
			m_curPort.StopBits = StopBits.One;
			m_curPort.ReadTimeout = 30;
			m_curPort.WriteTimeout = 30;
			Thread.Sleep(100);
            m_curPort.Open();
			ThreadPool.MainLoop.PostEvent(new UpdateSerialPortStatusEvent ("Connected : " + portname));
		}
		catch (Exception ex) {
			Debuger.Log(DebugLogEnum.GAMESERVICE, ex.Message);
			Debuger.Log(DebugLogEnum.GAMESERVICE, ex.StackTrace);
			// A failed open leaves m_curPort null, so the next one-second device check retries.
			if (m_curPort != null) {
				m_curPort.Close();
				m_curPort.Dispose();
				m_curPort = null;
			}
            ThreadPool.MainLoop.PostEvent(new UpdateSerialPortStatusEvent("OpenFailed: " + portname));
		}
	}

	void OnClosePort(CloseSerialPortEvent ev)
	{
        ClosePort();
	}

	/// <summary>
	/// Each call posts one status. With no port held it posts "Disconnected : Exception"; otherwise
	/// it posts "Disconnected : " plus the name, swallows errors from Close or Dispose, and drops
	/// the port anyway.
	/// </summary>
	public void ClosePort()
	{
		if (m_curPort == null) {
			ThreadPool.MainLoop.PostEvent(new UpdateSerialPortStatusEvent("Disconnected : Exception"));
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

		ThreadPool.MainLoop.PostEvent(new UpdateSerialPortStatusEvent("Disconnected : " + curPortName));
    }

    public void OnCheckDeviceNodes()
    {
        int curport = -1;
        // A failing native call counts as no device, so any open port gets closed.
        try { 
            curport=GetBrirerelSerialPort();
        }
        catch (Exception ex)
        {
            curport = -1;
            Debuger.LogError(DebugLogEnum.GAMESERVICE, ex.Message);
        }
        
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
    /// Builds one framed message from the input status. First comes a CommonHeader_V1 with start
    /// byte 0x5a, the prefix-plus-payload length and version 1, whose last byte is replaced by a
    /// CRC8 of the bytes before it. Then come a Data_Body_Prefix with CONTROL_PC_ROBOT and sequence
    /// 0, the marshalled status, and a CRC16 of all earlier bytes, low byte first. With a 5-byte
    /// header, 4-byte prefix and 20-byte status, the message is 31 bytes, and the CRC16 over bytes
    /// 0 to 28 goes in bytes 29 and 30.
    /// </summary>
    public void OnSendInputStatus(SendRCInputStatusEvent ev) {

        //数据打包
        Input_Device_Status_RC status = ev.input;
        int len = Marshal.SizeOf(typeof(Input_Device_Status_RC));
        int len_body = Marshal.SizeOf(typeof(Data_Body_Prefix));


        CommonHeader_V1 hdr = new CommonHeader_V1
        {
            hdr_flag = 0x5a,
            length = (byte)(len_body + len),
            protocol_version = 1
        };




        byte[] header_Package = ProtoManager.StructToBytes(hdr);
        //计算CRC8 <= 校验前四个数据
        header_Package[header_Package.Length - 1] = CRCCheck.GetCRC8(header_Package, 0, header_Package.Length - 1);

        //数据类型
		int proto_len = header_Package.Length + len_body + len+2;
        byte[] message = new byte[proto_len];

        Array.Copy(header_Package, message, header_Package.Length);

        Data_Body_Prefix prefix = new Data_Body_Prefix
        {
             cmd_id= Proto_Prefix.CONTROL_PC_ROBOT,
             sequence_number=0,
        };
        byte[] prefix_arr = ProtoManager.StructToBytes(prefix);
        Array.Copy(prefix_arr, 0, message, header_Package.Length, prefix_arr.Length);

        byte[] data = ProtoManager.StructToBytes(status);
        Array.Copy(data, 0, message, prefix_arr.Length+header_Package.Length, data.Length);
        //CRC16 参与校验数据 header+cmdID+payload
		ushort crc16_v = CRCCheck.GetCRC16(message, 0, message.Length - 2);
        message[proto_len - 2] = (byte)(crc16_v & 0xff);
        message[proto_len - 1] = (byte)((crc16_v >> 8) & 0xff);
        SendProto(message);
    }
}
