/*
 * Static helpers shared across the client. One group converts between structs and byte arrays
 * through unmanaged memory. Another builds and reads length-prefixed packets and handles byte
 * order and Base64 text. The last group looks up robots in ClientDataManager's robotsData by id to
 * check their buff slots. Team, robot-type and display-name lookups are fixed numeric id ranges.
 * SendGMOrder combines the formatting and packing steps to send a text command through
 * UINetManager.
 */
using System;
using System.Runtime.InteropServices;

public class Utility
{
    /// <summary>
    /// 将结构体转换为byte[]
    /// </summary>
    public static byte[] StructToBytes(object structObj)
    {
        if (structObj == null)
        {
            return null;
        }
        //得到结构体的大小
        int size = Marshal.SizeOf(structObj);
        //创建byte数组
        byte[] bytes = new byte[size];
        //分配结构体大小的内存空间
        IntPtr structPtr = Marshal.AllocHGlobal(size);
        //将结构体copy到分配好的内存空间
        Marshal.StructureToPtr(structObj, structPtr, false);
        //从内存空间拷贝回byte数组
        Marshal.Copy(structPtr, bytes, 0, size);
        // 释放内存空间  
        Marshal.FreeHGlobal(structPtr);
        return bytes;
    }

    /// <summary>
    /// 将byte[]转换为结构体
    /// </summary>
    public static object BytesToStruct(byte[] bytes, int startIndex, Type type)
    {
        //得到结构体的大小
        int size = Marshal.SizeOf(type);
        //byte数组长度小于结构体的大小
        if (size > bytes.Length - startIndex)
        {
            return null;
        }
        //分配结构体大小的内存空间
        IntPtr structPtr = Marshal.AllocHGlobal(size);
        //将byte数组copy到分配好的内存空间
        Marshal.Copy(bytes, startIndex, structPtr, size);
        //将内存空间转换为目标结构体
        object obj = Marshal.PtrToStructure(structPtr, type);
        //释放内存空间  
        Marshal.FreeHGlobal(structPtr);
        return obj;
    }

    /// <summary>
    /// Reverses the array in place by swapping pairs inward up to the middle. An odd-length array
    /// keeps its centre byte, so [1,2,3] becomes [3,2,1].
    /// </summary>
    public static void ReverseBytes(byte[] bytes)
    {
        int len = bytes.Length;
        byte reverse;
        for (int i = 0; i < len / 2; i++)
        {
            reverse = bytes[len - 1 - i];
            bytes[len - 1 - i] = bytes[i];
            bytes[i] = reverse;
        }
    }

    /*
     *  注意BitConverter.GetBytes使用本地字节顺序
     *   true if the least significant byte is stored first, which is typically the case if the native processor architecture 
     *   is used.  false if the most significant byte is stored first
     *  BitConverter.IsLittleEndian can test for ensuring this
     *  大多数Intel系统为小端模式，
     */
    public static Int16 ReverseShort(Int16 n)
    {
        // Flips the two bytes of the value, so 0x0102 becomes 0x0201 whatever the host byte order.
        byte[] bytes = BitConverter.GetBytes(n);
        Array.Reverse(bytes);
        return BitConverter.ToInt16(bytes, 0);
    }

    public static byte[] SimulatorNetPack(byte[] data)
    {
        if (data.Length > 65535)
        {
            throw new Exception("包长度过长");
        }
        // The 65535 guard above keeps the length within UInt16. BitConverter emits native order
        // and the reverse flips it, so on a little-endian host a 300-byte payload (0x012C) gets
        // the header 0x01,0x2C followed by the data.
        UInt16 len = (UInt16)data.Length;
        byte[] lenByte = BitConverter.GetBytes(len);
        Array.Reverse(lenByte);
        byte[] targetData = new byte[2 + len];

        Array.Copy(lenByte, 0, targetData, 0, lenByte.Length);
        Array.Copy(data, 0, targetData, 2, len);
        return targetData;
    }

    public static byte[] SimulatorProtoPack(byte[] data, UInt16 protoid)
    {
        if (data.Length > 65535)
        {
            throw new Exception("包长度过长");
        }
        // The length field counts the 2-byte protoid plus the payload, and both header fields stay
        // in native byte order. A 10-byte payload gives len 12 and a 14-byte packet laid out as
        // [len][protoid][data].
        UInt16 len = (UInt16)(data.Length + 2);
        byte[] lenByte = BitConverter.GetBytes(len);
        byte[] protoidByte = BitConverter.GetBytes(protoid);

        byte[] targetData = new byte[2 + len];

        Array.Copy(lenByte, 0, targetData, 0, lenByte.Length);
        Array.Copy(protoidByte, 0, targetData, lenByte.Length, protoidByte.Length);
        Array.Copy(data, 0, targetData, lenByte.Length + protoidByte.Length, data.Length);

        return targetData;
    }

    public static UInt16 GetPackageLenFromSmallEndian(byte[] data, int startIndex)
    {
        // Reads the two bytes at startIndex in the host's native order, which is little-endian on
        // typical hosts.
        byte[] temp = new byte[2];
        Array.Copy(data, startIndex, temp, 0, 2);
        return BitConverter.ToUInt16(temp, 0);
    }

    public static byte[] GetDataFromBuffer(byte[] data, int startIndex)
    {
        // Copies the number of bytes named by the 2-byte header that follows startIndex. On a
        // packet from SimulatorProtoPack, that header also counts the protoid. A 10-byte payload
        // therefore yields 12 bytes: the protoid followed by the data.
        int len = GetPackageLenFromSmallEndian(data, startIndex);
        byte[] buff = new byte[len];
        Array.Copy(data, startIndex + 2, buff, 0, len);
        return buff;
    }

    public static byte[] LFEndProtoMaker(byte[] data)
    {
        byte[] tempData = new byte[data.Length + 1];
        Array.Copy(data, 0, tempData, 0, data.Length);
        // Appends a single line-feed byte after a copy of the data, leaving the input array
        // unchanged.
        tempData[data.Length] = 0x0A;
        return tempData;
    }

    /// <summary>
    /// 进行base64编码，并返回其UTF8字节
    /// </summary>
    public static byte[] ConvertToBase64(byte[] data)
    {
        // Encodes to Base64 with no line breaks and returns the ASCII text as UTF-8 bytes.
        string base64Str = System.Convert.ToBase64String(data, System.Base64FormattingOptions.None);
        return System.Text.Encoding.UTF8.GetBytes(base64Str);
    }

    public static string ConvertToBase64String(byte[] data)
    {
        return System.Convert.ToBase64String(data, System.Base64FormattingOptions.None);
    }

    public static byte[] ConvertToBase64(string str)
    {
        string base64Str = System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str), System.Base64FormattingOptions.None);
        return System.Text.Encoding.UTF8.GetBytes(base64Str);
    }

    public static string ConvertToBase64String(string str)
    {
        return System.Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(str), System.Base64FormattingOptions.None);
    }

    public static byte[] ParseFromBase64(byte[] data, int index, int len)
    {
        // Treats len bytes from index as UTF-8 text and Base64-decodes it. Text that is not valid
        // Base64 makes Convert throw a FormatException.
        return System.Convert.FromBase64String(System.Text.Encoding.UTF8.GetString(data, index, len));
    }

    public static UInt16 BitFromUInt16(UInt16 destInt, int startIndex, int length)
    {
        // A range running past bit 15 returns 0 instead of a partial field.
        if (startIndex + length > 16)
        {
            return 0;
        }
        // Shifting left by tempFrontPartLen drops the bits above the range, and the UInt16 cast
        // truncates. Shifting right then drops the low startIndex bits. For destInt 0xABCD,
        // startIndex 4 and length 8, the left shift by 4 gives 0xBCD0 and the right shift by 8
        // gives 0xBC.
        UInt16 tempFrontPartLen = System.Convert.ToUInt16(16 - (startIndex + length));
        return System.Convert.ToUInt16((UInt16)(destInt << tempFrontPartLen) >> (tempFrontPartLen + startIndex));
    }


    /// <summary>
    /// 查看指定机器人是否存在指定buff
    /// </summary>
    public static bool CheckBuffExist(int robotId, int buffId)
    {
        // robotId is used directly as the array index. Out-of-range ids and empty slots both
        // report false before the linear scan of buffSlots.
        if (robotId < 0 || robotId >= ClientDataManager.Instance.robotsData.Length)
            return false;
        RobotUIData robotServerData = ClientDataManager.Instance.robotsData[robotId];
        if (robotServerData == null) { return false; }
        for (int i = 0; i < robotServerData.buffSlots.Count; i++)
        {
            if (robotServerData.buffSlots[i].buff_tid == buffId)
            {
                return true;
            }
        }
        return false;
    }

    internal static bool BelongSameTeam(int a, byte b)
    {
        // GetTeamByRobotId maps every id outside its two ranges to 0, so an unknown id counts as
        // the first team. For example, 3 and 103 give false, but 3 and 200 give true.
        return GetTeamByRobotId(a) == GetTeamByRobotId(b);
    }
    internal static bool BelongSameTeam_Client(int a, byte b)
    {
        return GetTeamByClientID(a) == GetTeamByClientID(b);
    }

    /// <summary>
    /// 查看指定机器人是否存在无敌buff
    /// </summary>
    public static bool CheckInvincibleBuffExist(int robotId)
    {
        if (robotId < 0 || robotId >= ClientDataManager.Instance.robotsData.Length)
            return false;
        RobotUIData robotServerData = ClientDataManager.Instance.robotsData[robotId];
        if (robotServerData == null) { return false; }
        for (int i = 0; i < robotServerData.buffSlots.Count; i++)
        {
            // Same bounds and null checks as CheckBuffExist, but matches a fixed buff id taken
            // from ExistFlag.
            if (robotServerData.buffSlots[i].buff_tid == (int)ExistFlag.Exist_invincible_buff)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 查看指定机器人是否存在符文激活buff
    /// </summary>
    public static bool CheckRuneBuffExist(int robotId)
    {
        if (robotId < 0 || robotId >= ClientDataManager.Instance.robotsData.Length)
            return false;
        RobotUIData robotServerData = ClientDataManager.Instance.robotsData[robotId];
        if (robotServerData == null) { return false; }
        for (int i = 0; i < robotServerData.buffSlots.Count; i++)
        {
            // Scans for the buff id taken from BuffScript.OFFICIAL_BUFF_ACTIVE_SMALL.
            if (robotServerData.buffSlots[i].buff_tid == (int)BuffScript.OFFICIAL_BUFF_ACTIVE_SMALL)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 查看指定机器人是否存在圣盾复活buff
    /// </summary>
    public static bool CheckRebornBuffExist(int robotId)
    {
        if (robotId < 0 || robotId >= ClientDataManager.Instance.robotsData.Length)
            return false;
        RobotUIData robotServerData = ClientDataManager.Instance.robotsData[robotId];
        if (robotServerData == null) { return false; }
        for (int i = 0; i < robotServerData.buffSlots.Count; i++)
        {
            // Scans for the buff id taken from BuffType.RobotResurgenceBuff.
            if (robotServerData.buffSlots[i].buff_tid == (int)BuffType.RobotResurgenceBuff)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 返回指定机器人身上的指定buff信息
    /// </summary>
    public static BuffData GetBuffByRobotID(int robotId, int buffId)
    {
        if (robotId < 0 || robotId >= ClientDataManager.Instance.robotsData.Length)
            return null;
        RobotUIData robotServerData = ClientDataManager.Instance.robotsData[robotId];
        if (robotServerData == null) { return null; }
        for (int i = 0; i < robotServerData.buffSlots.Count; i++)
        {
            if (robotServerData.buffSlots[i].buff_tid == buffId)
            {
                // Returns the first slot with a matching id. Later duplicates are never reached.
                return robotServerData.buffSlots[i];
            }
        }
        return null;
    }

    /// <summary>
    ///  根据机器人Id查看机器人属于哪方，0为红色方，1为蓝色方
    /// </summary>
    public static int GetTeamByRobotId(int robotid)
    {
        // Ids 1 to 11 map to 0 and ids 101 to 111 map to 1. Every other id also falls through to
        // 0.
        if (robotid >= 1 && robotid <= 11)
        {
            return 0;
        }
        else if (robotid >= 101 && robotid <= 111)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    ///  根据客户端ID查看机器人属于哪方，0为红色方，1为蓝色方
    /// </summary>
    public static int GetTeamByClientID(int clientid)
    {
        // Client ids 0x29 to 0x2E map to 0 and 0x33 to 0x38 map to 1. Anything else also returns
        // 0.
        if (clientid >= 0x29 && clientid <= 0x2E)
        {
            return 0;
        }
        else if (clientid >= 0x33 && clientid <= 0x38)
        {
            return 1;
        }
        return 0;
    }

     

    public static int GetRobotIDbyClientID(int client_id)
    {
        // The first range maps to robot ids 1 to 6, so 0x29 becomes 1. The second maps to 101 to
        // 106, so 0x33 - 0x28 + 0x5A = 0x65, which is 101. Other client ids give 0.
        if (client_id >= 0x29 && client_id <= 0x2E)
        {
            return client_id - 0x28;
        }
        else if (client_id >= 0x33 && client_id <= 0x38)
        {
            return client_id - 0x28 + 0x5A;
        }
        return 0;
    }

    /// <summary>
    /// 字符串处理
    /// </summary>
    public static string TrimString(string str)
    {
        // Null or empty input becomes "", and the string is cut at the first NUL character, so
        // "abc\0\0" returns "abc".
        if (string.IsNullOrEmpty(str))
        {
            str = "";
        }
        int index = str.IndexOf('\0');
        if (index != -1)
        {
            str = str.Substring(0, index);
        }
        return str;
    }

    public static string GetGB2312FromBase64(string str)
    {
        byte[] bytes = System.Convert.FromBase64String(str);
        return System.Text.Encoding.GetEncoding("gb2312").GetString(bytes);
    }

    public static string GetBase64FromStr(string str)
    {
        return System.Convert.ToBase64String(System.Text.Encoding.GetEncoding("gb2312").GetBytes(str));
    }
    //根据机器人id求得机器人的类型
    public static int GetRobottypeByRobotID(int robotid)
    {
        // Ids not listed in the switch keep type 0.
        int robotType = 0;
        switch (robotid)
        {
            case 1:
            case 101:
                robotType = (int)RobotType.HERO;  //英雄
                break;
            case 2:
            case 102:
                robotType = (int)RobotType.ENGINEER;
                break;

            case 3:
            case 4:
            case 5:
            case 103:
            case 104:
            case 105:
                robotType = (int)RobotType.INFANTRY;
                break;

            case 6:
            case 106:
                robotType = (int)RobotType.AERIAL;
                break;

            case 7:
            case 107:
                robotType = (int)RobotType.Robot_SENTRY;
                break;

            case 8:
            case 108:
                robotType = (int)RobotType.DART;
                break;

            case 9:
            case 109:
                robotType = 7;
                break;
            case 10:
            case 110:
                // Ids 10 and 110 take their value from ENTITYTYPE rather than RobotType.
                robotType = (int)ENTITYTYPE.Base;
                break;
            case 11:
            case 111:
                robotType = (int)RobotType.Robot_OUTPOST;
                break;
            default:
                break;
        }

        return robotType;
    }

    public static string GetRobotNameFromRobotID(int robot_id)
    {
        string msg = "";
        // Ids 1 to 99 get the red label plus the id. Ids above 100 get the blue label plus id
        // minus 100, so 103 gives the blue label followed by "3". Ids 0, 100 and negatives give
        // "".
        if (robot_id < 100 && robot_id > 0)
        {
            msg = LanguageManager.GetString("Message_Red") + robot_id.ToString();
        }
        else if (robot_id > 100)
        {
            msg = LanguageManager.GetString("Message_Blue") + (robot_id - 100).ToString();
        }
        return msg;
    }
    public static void SendGMOrder(string order, params object[] args)
    {
        // The order is formatted with args using String.Format and sent as UTF-8. The byte count
        // is stored in a single byte, so len is exact only for commands up to 255 bytes.
        order = String.Format(order, args);
        byte[] cmdBytes = System.Text.Encoding.UTF8.GetBytes(order);
        byte[] bytes = ProtoManager.StructToBytes(new GameMangerCommand()
        {
            cmd = cmdBytes,
            len = (byte)cmdBytes.Length,
        });
        UINetManager.Instance.SendProto(ProtoDef.GMCommand, bytes);
    }
}
