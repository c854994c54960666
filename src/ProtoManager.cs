/*
 * Declares fixed-layout message bodies and the helpers that turn them into bytes and back. Pack =
 * 1 places fields back to back with no padding. ProtoManager.StructToBytes pads short fixed-length
 * arrays on a copy of the object before handing it to Utility.StructToBytes, while BytesToStruct
 * forwards straight to Utility. CustomUIRawData packs its drawing parameters into three 32-bit
 * words through ProtoManager's bit-field helpers. CommunicationUtility maps client ids from
 * StuComUserID to the numbers 41–47 and 51–57 and back, and classifies any id as robot, client or
 * whole team by range.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
#region Struct Info


/// <summary>
/// Marshals to 5 bytes with no gaps: sof, a 2-byte datalen, seq and crc8, in that order.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class FrameHeader
{
    public byte sof;
    public UInt16 datalen;
    public byte seq;
    public byte crc8;//crc_8(sof + datalen + cmdid + seq)
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class FrameTail
{
    public byte crc16;// CRC_16(sof + datalen + cmdid + seq + 20Byte datas).
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class HeartbeatWithStudentPC
{
    public UInt16 cmd;
}
/// <summary>
/// Marshals to 130 bytes: the 2-byte cmd, then exactly 128 data bytes. A shorter data array is
/// zero-padded by ProtoManager.StructToBytes, so 10 bytes become those 10 followed by 118 zeros.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class CommunicationByteData
{
    public UInt16 cmd;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public Byte[] data;
}

//tc 时间链路通信结构
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class TCCommunicationByteData
{
    public UInt16 cmd;
    public Input_Device_Status_TC input;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class Communication
{
    public UInt16 dataid;
    public UInt16 senderid;
    public UInt16 receiverid;
}


/// <summary>
/// Marshals to 13 bytes: three 4-byte floats, then the mask byte.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class ClientCustomData
{
    public float data1;
    public float data2;
    public float data3;
    public byte mask;
}




/// <summary>
/// Marshals to 15 bytes: a 3-byte name, then three 32-bit words. The properties below are not
/// fields, so marshalling sees only these four members. innerData1 holds operate_type in bits 0–2,
/// graphic_type 3–5, layer 6–9, color 10–13, start_angle 14–22 and end_angle 23–31, filling all 32
/// bits.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public  struct CustomUIRawData
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public Byte[] graphic_name;

    //数据1
    public UInt32 innerData1;
    public UInt32 innerData2;
    public UInt32 innerData3;
   

    //操作
    //图形类型
    //层数
    //颜色
    //起始角度
    //终止角度
    public byte operate_type {
        get{
            return (byte)(ProtoManager.GetBitValueFromUInt32(innerData1, 0, 3) & 0xFF);
        }
        // Because this is a struct, the setters change only the variable they are called on. A
        // copy read from a collection must be written back for the change to persist.
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData1, value, 0, 3);
        }
    }
    public byte graphic_type {
        get{
            return (byte)(ProtoManager.GetBitValueFromUInt32(innerData1, 3, 3) & 0xFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData1, value, 3, 3);
        }
    }
    /// <summary>
    /// Values wider than the field are cut to fit: layer = 20 (binary 10100) keeps only its low
    /// four bits and reads back as 4.
    /// </summary>
    public byte layer {
        get{
            return (byte)(ProtoManager.GetBitValueFromUInt32(innerData1, 6, 4) & 0xFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData1, value, 6, 4);
        }
    }
    /// <summary>
    /// Setting color = 5 writes 5 &lt;&lt; 10 = 5120 into bits 10–13 and leaves the other parts of
    /// innerData1 as they were.
    /// </summary>
    public byte color {
        get{
            return (byte)(ProtoManager.GetBitValueFromUInt32(innerData1, 10, 4) & 0xFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData1, value, 10, 4);
        }
    }
    /// <summary>
    /// Nine bits give 0–511. A larger value wraps: 520 reads back as 8.
    /// </summary>
    public UInt16 start_angle {
        get{
            return (UInt16)(ProtoManager.GetBitValueFromUInt32(innerData1, 14, 9) & 0xFFFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData1, value, 14, 9);
        }
    }
    public UInt16 end_angle {
        get{
            return (UInt16)(ProtoManager.GetBitValueFromUInt32(innerData1, 23, 9) & 0xFFFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData1, value, 23, 9);
        }
    }

    /// <summary>
    /// innerData2 splits into width (bits 0–9, range 0–1023), start_x (bits 10–20) and start_y
    /// (bits 21–31). Both coordinates range 0–2047.
    /// </summary>
    public UInt16 width {
        get{
            return (UInt16)(ProtoManager.GetBitValueFromUInt32(innerData2, 0, 10) & 0xFFFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData2, value, 0, 10);
        }
    }
    public UInt16 start_x {
        get{
            return (UInt16)(ProtoManager.GetBitValueFromUInt32(innerData2, 10, 11) & 0xFFFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData2, value, 10, 11);
        }
    }
    public UInt16 start_y {
        get{
            return (UInt16)(ProtoManager.GetBitValueFromUInt32(innerData2, 21, 11) & 0xFFFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData2, value, 21, 11);
        }
    }

    /// <summary>
    /// innerData3 uses the same split as innerData2: radius in bits 0–9, end_x in 10–20 and end_y
    /// in 21–31.
    /// </summary>
    public UInt16 radius {
        get{
            return (UInt16)(ProtoManager.GetBitValueFromUInt32(innerData3, 0, 10) & 0xFFFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData3, value, 0, 10);
        }
    }
    public UInt16 end_x {
        get{
            return (UInt16)(ProtoManager.GetBitValueFromUInt32(innerData3, 10, 11) & 0xFFFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData3, value, 10, 11);
        }
    }
    public UInt16 end_y {
        get{
            return (UInt16)(ProtoManager.GetBitValueFromUInt32(innerData3, 21, 11) & 0xFFFF);
        }
        set{
            ProtoManager.SetBitValueFromUInt32(ref innerData3, value, 21, 11);
        }
    }
}




/// <summary>
/// Robot and Client share the values 1 and 2 with Red and Blue. A bare byte of 1 or 2 has no
/// meaning without knowing which set it belongs to.
/// </summary>
public class CommunicationType
{
    public const byte Robot = 1;
    public const byte Client = 2;
    public const byte StudentPC = 3;
    public const byte None = 0;
    public const byte Red = 1;
    public const byte Blue = 2;
    public const byte TeamAll = 255;

    //接收者类型，对应 CommunicationUtility.GetReceiverType：发给客户端的数据转给它的学生PC，255为全队数据
    public enum TYPE
    {
        /// <summary>
        /// STUDENT_PC takes Client's value, 2. TEAM_DATA_ARRAY takes 255, the value GetReceiverType
        /// returns for ids outside the robot and client ranges.
        /// </summary>
        STUDENT_PC = Client,
        TEAM_DATA_ARRAY = TeamAll,
    }
}

/// <summary>
/// In both groups the blue ids are the red ones plus 100. Each client id is 256 plus the matching
/// robot id: CLIENT_RED1 = 256 + 1 = 257 and CLIENT_BLUE1 = 256 + 101 = 357. Robots 8 and 9 have no
/// client counterpart.
/// </summary>
public class StuComUserID
{
    public const int ROBOT_RED1 = 1;
    public const int ROBOT_RED2 = 2;
    public const int ROBOT_RED3 = 3;
    public const int ROBOT_RED4 = 4;
    public const int ROBOT_RED5 = 5;
    public const int ROBOT_RED6 = 6;
    public const int ROBOT_RED7 = 7;
    public const int ROBOT_RED8 = 8;
    public const int ROBOT_RED9 = 9;

    public const int ROBOT_BLUE1 = 101;
    public const int ROBOT_BLUE2 = 102;
    public const int ROBOT_BLUE3 = 103;
    public const int ROBOT_BLUE4 = 104;
    public const int ROBOT_BLUE5 = 105;
    public const int ROBOT_BLUE6 = 106;
    public const int ROBOT_BLUE7 = 107;
    public const int ROBOT_BLUE8 = 108;
    public const int ROBOT_BLUE9 = 109;

    public const int CLIENT_RED1 = 257;
    public const int CLIENT_RED2 = 258;
    public const int CLIENT_RED3 = 259;
    public const int CLIENT_RED4 = 260;
    public const int CLIENT_RED5 = 261;
    public const int CLIENT_RED6 = 262;
    public const int CLIENT_RED7 = 263;

    public const int CLIENT_BLUE1 = 357;
    public const int CLIENT_BLUE2 = 358;
    public const int CLIENT_BLUE3 = 359;
    public const int CLIENT_BLUE4 = 360;
    public const int CLIENT_BLUE5 = 361;
    public const int CLIENT_BLUE6 = 362;
    public const int CLIENT_BLUE7 = 363;
}

/// <summary>
/// A lazily created singleton that holds one fixed table. The static lookups go through Instance,
/// so the first lookup builds the table.
/// </summary>
public class CommunicationUtility
{
    private static CommunicationUtility m_ins;
    public static CommunicationUtility Instance
    {
        get
        {
            if (m_ins == null)
                m_ins = new CommunicationUtility();
            return m_ins;
        }
    }

    private CommunicationUtility()
    {
        // Fourteen entries, with distinct keys and distinct values: red clients 257–263 map to
        // 41–47 and blue clients 357–363 to 51–57. Because the values are distinct,
        // TransfromUserID can invert the mapping by searching.
        m_dic = new System.Collections.Generic.Dictionary<int, int>();
        m_dic.Add(StuComUserID.CLIENT_RED1, 41);
        m_dic.Add(StuComUserID.CLIENT_RED2, 42);
        m_dic.Add(StuComUserID.CLIENT_RED3, 43);
        m_dic.Add(StuComUserID.CLIENT_RED4, 44);
        m_dic.Add(StuComUserID.CLIENT_RED5, 45);
        m_dic.Add(StuComUserID.CLIENT_RED6, 46);
        m_dic.Add(StuComUserID.CLIENT_RED7, 47);

        m_dic.Add(StuComUserID.CLIENT_BLUE1, 51);
        m_dic.Add(StuComUserID.CLIENT_BLUE2, 52);
        m_dic.Add(StuComUserID.CLIENT_BLUE3, 53);
        m_dic.Add(StuComUserID.CLIENT_BLUE4, 54);
        m_dic.Add(StuComUserID.CLIENT_BLUE5, 55);
        m_dic.Add(StuComUserID.CLIENT_BLUE6, 56);
        m_dic.Add(StuComUserID.CLIENT_BLUE7, 57);
    }


    /// <summary>
    /// Classifies by range only. 1–109 counts as Robot and 257–363 as Client, including numbers
    /// that have no constant (50 gives Robot, 300 gives Client). Anything else, such as 0, 200 or
    /// 255, falls through to TeamAll (255). StudentPC (3) is never returned.
    /// </summary>
    public static byte GetReceiverType(int id)
    {
        if (id >= StuComUserID.ROBOT_RED1 && id <= StuComUserID.ROBOT_BLUE9)
            return CommunicationType.Robot;
        else if (id >= StuComUserID.CLIENT_RED1 && id <= StuComUserID.CLIENT_BLUE7)
            return CommunicationType.Client;

        return CommunicationType.TeamAll;
    }

    //接收id转发送ID
    public static int TransfromCommunicationID(int id)
    {
        // Example: 257 (CLIENT_RED1) gives 41. A robot id such as 1 is not a key and gives -1.
        if (Instance.m_dic.ContainsKey(id))
            return Instance.m_dic[id];
        return -1;
    }

    //发送ID转接收ID（上面的反向）
    public static int TransfromUserID(int userid)
    {
        // This is a linear search over the 14 values: 51 gives 357. A value not in the table,
        // including 0, gives -1.
        foreach (var kv in Instance.m_dic)
            if (kv.Value == userid)
                return kv.Key;
        return -1;
    }

    private System.Collections.Generic.Dictionary<int, int> m_dic;


}



public class Proto_Prefix
{
    public const int CONTROL_PC_ROBOT = 0x2000;

}

#endregion

public class ClientLoginResult
{
    public const int LOGIN_OK = 0;
    public const int LOGIN_ALREADY_EXISTS = 1;
    public const int LOGIN_PERMISSION_DENIED = 2;
}

/// <summary>
/// Marshals to 22 bytes: a 16-byte client_name, a 4-byte version, then teamid and user_id as single
/// bytes. A name shorter than 16 bytes is zero-filled by ProtoManager.StructToBytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class ClientLoginReq
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public Byte[] client_name;
    public UInt32 client_version;
    public Byte teamid;
    public Byte user_id;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class ClientLoginAck
{
    public UInt32 result;
}

/// <summary>
/// Marshals to 129 bytes: one len byte, then a fixed 128-byte cmd buffer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class GameMangerCommand
{
    public Byte len;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public Byte[] cmd;
}

public class GM_COMMAND
{
    public const string GM_CMD_STARTGAME = "STARTGAME";
    public const string GM_CMD_RESETGAME = "RESETGAME";
    public const string GM_CMD_SELFCHECK = "SELFCHECK";
    public const string GM_CMD_PREPAREGAME = "PREPAREGAME";
    public const string GM_CMD_RESETALLROBOTS = "RESETALLROBOTS";
    public const string GM_CMD_KILLALLROBOTS = "KILLALLROBOTS";
    public const string GM_CMD_WIN = "WIN";
    public const string GM_CMD_WARNING = "WARNING";
    public const string GM_CMD_PENALTY = "PENALTY";
    public const string GM_CMD_ADDBUFF = "ADDBUFF";
    public const string GM_CMD_REMOVEBUFF = "REMOVEBUFF";
    public const string GM_CMD_REMOVEALLBUFF = "REMOVEALLBUFF";
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class RobotModuleErrorInfo
{
    public Int32 robotid;

    public byte powerNum;
    public Byte power;
    public byte rfidNum;
    public byte rfid0;
    public byte rfid1;

    public byte bloodNum;
    public byte blood0;
    public byte blood1;
    public byte blood2;
    public byte ishasExShooter;//是否有击打响应装置，取1是的话才是下一步

    public byte smallShooterDetectNum;
    public byte smallshooterDetect0;
    public byte smallshooterDetect1;

    public byte bigShooterDetectNum;
    public byte bigshooterDetect;

    public byte uwbNum;
    public byte uwb;

    public byte strikeNum;
    public byte strike0;
    public byte strike1;
    public byte strike2;
    public byte strike3;
    public byte strike4;
    public byte strike5;
    public byte strike6;
    public byte strike7;
    public byte strike8;
    public byte strike9;

    public byte cameraNum;
    public byte camera;


    public byte capNum;
    public byte cap;
    // 错误码，0表示没有错误
    public module_errorcode error_code;

}
/// <summary>
/// Three floats, then exactly 2 TeamInfo and 22 RobotSyncData entries laid out inline. Shorter
/// arrays are padded by ProtoManager.StructToBytes with default elements (zeros, or null for
/// reference types).
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class  ServerSync 
{
    public float passTime;
    public float leftTime;
    public float 中心增益点冷却时间;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public TeamInfo[] teaminfo;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public RobotSyncData[] robotsSyncData;
}

//协议结构体与字节流互相转换
public static class ProtoManager
{
    /// <summary>
    /// MemberwiseClone is protected on object, so it is fetched by reflection to make a shallow
    /// copy of a reference-type message.
    /// </summary>
    private static readonly MethodInfo s_clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);

    //定长数组短于SizeConst时补零到定长，再按Pack=1布局转换
    public static byte[] StructToBytes(object structObj)
    {
        if (structObj == null)
        {
            return null;
        }
        Type type = structObj.GetType();
        object obj = type.IsValueType ? structObj : s_clone.Invoke(structObj, null);
        // Only the object's own fields are examined, public or not. Arrays inside nested objects
        // or inside array elements are not padded here.
        foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            MarshalAsAttribute attr = field.GetCustomAttribute<MarshalAsAttribute>();
            Array arr = field.GetValue(obj) as Array;
            // Only ByValArray fields that are non-null and shorter than SizeConst are replaced. A
            // null array stays null, and a longer one passes through unchanged.
            if (attr != null && attr.Value == UnmanagedType.ByValArray && arr != null && arr.Length < attr.SizeConst)
            {
                // Array.CreateInstance zero-fills the new array. A 5-byte client_name therefore
                // becomes 16 bytes ending in 11 zeros, set on the copy only.
                Array full = Array.CreateInstance(field.FieldType.GetElementType(), attr.SizeConst);
                Array.Copy(arr, full, arr.Length);
                field.SetValue(obj, full);
            }
        }
        return Utility.StructToBytes(obj);
    }

    /// <summary>
    /// Adds nothing on top of Utility.BytesToStruct; there is no step that undoes the padding done
    /// in StructToBytes.
    /// </summary>
    public static object BytesToStruct(byte[] bytes, int startIndex, Type type)
    {
        return Utility.BytesToStruct(bytes, startIndex, type);
    }

    /// <summary>
    /// Marshal.SizeOf reports the marshalled (unmanaged) size of ProtoV3Header, which is the size
    /// that matters when slicing a byte buffer.
    /// </summary>
    public static int GetV3HeaderLen()
    {
        return Marshal.SizeOf(typeof(ProtoV3Header));
    }

    /// <summary>
    /// Extracts len bits starting at bit start. The mask is built in 64-bit arithmetic so that len
    /// = 32 gives 0xFFFFFFFF; in 32 bits, 1u &lt;&lt; 32 would use a shift count of 0 and yield a
    /// mask of 0. Example: value 0x1400, start 10, len 4 gives 0x1400 &gt;&gt; 10 = 5, masked to 5.
    /// start should stay below 32, since a uint shift uses only the low five bits of its count.
    /// </summary>
    public static uint GetBitValueFromUInt32(uint value, int start, int len)
    {
        return (value >> start) & (uint)((1UL << len) - 1);
    }

    public static void SetBitValueFromUInt32(ref uint dest, uint value, int start, int len)
    {
        // Example: start 10 and len 4 give the mask 0x3C00. With dest 0xFFFFFFFF and value 0, the
        // result is 0xFFFFC3FF.
        uint mask = (uint)((1UL << len) - 1) << start;
        // Masking the shifted value drops bits beyond len, so an oversize value cannot spill into
        // the neighbouring field. The ref parameter lets the struct properties update their own
        // word in place.
        dest = (dest & ~mask) | ((value << start) & mask);
    }
}
