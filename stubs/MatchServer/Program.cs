// Stand-in for the match server. Listens on 127.0.0.1:15862 (or the port given as the first argument),
// frames as the client does (u16 little-endian length = 2 + payload, u16 proto id, payload), logs the id
// and length of every frame it receives, answers a login request (101) with a login ack (102, result 0)
// and a heartbeat (119) with a heartbeat ack (120, echoing the client id), and sends every line typed on
// standard input as "<id> <hex payload>" to all connected clients.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

static class Program
{
    static readonly List<NetworkStream> s_clients = new List<NetworkStream>();

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : 15862;
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Log("listening on 127.0.0.1:" + port);
        new Thread(ReadConsole) { IsBackground = true }.Start();
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            Log("client connected from " + client.Client.RemoteEndPoint);
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        NetworkStream stream = client.GetStream();
        lock (s_clients)
        {
            s_clients.Add(stream);
        }
        try
        {
            byte[] head = new byte[4];
            while (ReadFull(stream, head, 4))
            {
                int len = BitConverter.ToUInt16(head, 0);
                int id = BitConverter.ToUInt16(head, 2);
                byte[] payload = new byte[len - 2];
                if (!ReadFull(stream, payload, payload.Length))
                {
                    break;
                }
                Log("recv id " + id + " len " + payload.Length);
                if (id == 101)
                {
                    Send(stream, 102, new byte[4]);
                }
                else if (id == 119)
                {
                    Send(stream, 120, payload);
                }
            }
        }
        catch (IOException)
        {
        }
        lock (s_clients)
        {
            s_clients.Remove(stream);
        }
        client.Close();
        Log("client closed");
    }

    static bool ReadFull(NetworkStream stream, byte[] buf, int count)
    {
        int got = 0;
        while (got < count)
        {
            int n = stream.Read(buf, got, count - got);
            if (n == 0)
            {
                return false;
            }
            got += n;
        }
        return true;
    }

    static void Send(NetworkStream stream, int id, byte[] payload)
    {
        byte[] frame = new byte[4 + payload.Length];
        BitConverter.GetBytes((ushort)(payload.Length + 2)).CopyTo(frame, 0);
        BitConverter.GetBytes((ushort)id).CopyTo(frame, 2);
        payload.CopyTo(frame, 4);
        lock (stream)
        {
            stream.Write(frame, 0, frame.Length);
        }
        Log("sent id " + id + " len " + payload.Length);
    }

    //"<id> <hex payload>"
    static void ReadConsole()
    {
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
            {
                continue;
            }
            try
            {
                int id = int.Parse(parts[0]);
                byte[] payload = parts.Length > 1 ? Convert.FromHexString(parts[1].Replace(" ", "")) : new byte[0];
                lock (s_clients)
                {
                    foreach (NetworkStream stream in s_clients)
                    {
                        Send(stream, id, payload);
                    }
                }
            }
            catch (Exception e)
            {
                Log("bad line: " + e.Message);
            }
        }
    }

    static void Log(string msg)
    {
        Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + msg);
    }
}
