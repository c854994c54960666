/*
 * Translates between the robot numbering schemes. A static table, filled once by the static
 * constructor, maps a user id to a type and id pair. The other methods convert by fixed arithmetic
 * between robot ids, simulator ids, list indices and client ids. SetRobotType is the only writer
 * after start-up: it overwrites one table entry, so later lookups see its values. The last two
 * helpers carry text as Base64 of its GB2312 bytes.
 */
using System;
using System.Text;

public static class UserIDConvertor
{
    /// <summary>
    /// Indexed directly by user id; only slots assigned in the constructor or by SetRobotType are
    /// filled, and the rest keep the array's default element.
    /// </summary>
    static UserDef[] m_arr;

    static UserIDConvertor()
    {
        // 201 slots, user ids 0 to 200 as SetRobotType accepts them.
        m_arr = new UserDef[201];
        m_arr[1] = new UserDef(1, 2, 1);
        m_arr[2] = new UserDef(2, 3, 2);
        m_arr[3] = new UserDef(3, 1, 3);
        m_arr[4] = new UserDef(4, 1, 4);
        m_arr[5] = new UserDef(5, 1, 5);
        m_arr[6] = new UserDef(6, 5, 6);
        m_arr[7] = new UserDef(7, 4, 7);
        m_arr[8] = new UserDef(8, 6, 8);
        m_arr[9] = new UserDef(9, 7, 9);
        m_arr[10] = new UserDef(10, 128, 10);
        m_arr[11] = new UserDef(11, 8, 11);

        // User ids 101 to 111 get the same second arguments as ids 1 to 11, but third arguments
        // ten higher, e.g. 101 gets 111.
        m_arr[101] = new UserDef(101, 2, 111);
        m_arr[102] = new UserDef(102, 3, 112);
        m_arr[103] = new UserDef(103, 1, 113);
        m_arr[104] = new UserDef(104, 1, 114);
        m_arr[105] = new UserDef(105, 1, 115);
        m_arr[106] = new UserDef(106, 5, 116);
        m_arr[107] = new UserDef(107, 4, 117);
        m_arr[108] = new UserDef(108, 6, 118);
        m_arr[109] = new UserDef(109, 7, 119);
        m_arr[110] = new UserDef(110, 128, 120);
        m_arr[111] = new UserDef(111, 8, 121);

        m_arr[21] = new UserDef(21, 36, 0); // 步兵0
        m_arr[22] = new UserDef(22, 37, 1); //步兵1
        m_arr[23] = new UserDef(23, 37, 2); // 步兵2
        m_arr[24] = new UserDef(24, 38, 1); // 英雄-狙击
        m_arr[25] = new UserDef(25, 38, 2); // 英雄-无人机
        m_arr[28] = new UserDef(28, 52, 1); // 英雄-直瞄
        m_arr[29] = new UserDef(29, 52, 2); // 英雄-曲瞄

        m_arr[26] = new UserDef(26, 39, 1); // 哨兵-自动控制
        m_arr[27] = new UserDef(27, 39, 2); // 哨兵-ai自动控制
        m_arr[30] = new UserDef(30, 39, 5); // 哨兵(pilot) : 底盘
        m_arr[31] = new UserDef(31, 39, 6); // 哨兵(pilot) : 云台

        m_arr[36] = new UserDef(36, 40, 1); // 基地
        m_arr[37] = new UserDef(37, 40, 2); // 基地-带装甲板

        m_arr[32] = new UserDef(32, 35, 1); // 空中机器人-长机
        m_arr[33] = new UserDef(33, 35, 2); // 空中机器人-离散协同
        m_arr[34] = new UserDef(34, 35, 3); // 空中机器人-编队协同
        m_arr[35] = new UserDef(35, 35, 4); // 空中机器人-编队跟随


        // User ids 82 to 91 share the second argument 54 and number the third from 1 to 10.
        m_arr[82] = new UserDef(82, 54, 1); //步兵1 - 栏1
        m_arr[83] = new UserDef(83, 54, 2);
        m_arr[84] = new UserDef(84, 54, 3);
        m_arr[85] = new UserDef(85, 54, 4);
        m_arr[86] = new UserDef(86, 54, 5);
        m_arr[87] = new UserDef(87, 54, 6);
        m_arr[88] = new UserDef(88, 54, 7);
        m_arr[89] = new UserDef(89, 54, 8);
        m_arr[90] = new UserDef(90, 54, 9);
        m_arr[91] = new UserDef(91, 54, 10);

        m_arr[145] = new UserDef(145, 41, 1); // 机器人干扰桩 1
        m_arr[146] = new UserDef(146, 41, 2); // 机器人干扰桩 2
    }

    public static void SetRobotType(int _userid, int _type)
    {
        if (_userid < 0 || _userid > 200)
            return;
        // The user id doubles as the id, and both values are narrowed to byte, so a type of 300 is
        // stored as 44; e.g. SetRobotType(5, 3) makes GetRobotID(5) return 5.
        m_arr[_userid] = new UserDef(_userid, (byte)_type, (byte)_userid);
    }

    public static void GetRobotTypeAndID(int _userid, ref byte _type, ref byte _id)
    {
        // Every user id from 190 up reports type and id 255 without reading the table.
        if (_userid >= 190) // 裁判系统设定给基站的id是255
        {
            _type = 255;
            _id = 255;
            return;
        }
        // A negative id reports type and id 0, as an unfilled slot does.
        if (_userid < 0)
        {
            _type = 0;
            _id = 0;
            return;
        }
        _type = m_arr[_userid].type;
        _id = m_arr[_userid].id;
    }

    public static int GetRobotID(int _userid)
    {
        // Out-of-range ids give 0 instead of a table read; e.g. 101 returns 111 from the table.
        if (_userid <= 0 || _userid >= 150)
            return 0;

        return (int)(m_arr[_userid].id);
    }

    public static int GetRobotUserID(byte _type, byte _id)
    {
        // For these types the id is returned as the user id; the other types add the id to a base
        // user id minus one, e.g. type 38 with id 2 gives 25, the slot the constructor fills with
        // that pair, while type 36 always gives 21 and unlisted types such as 52 give 0.
        if (_type == 1 || _type == 2 || _type == 3 || _type == 4 || _type == 5 ||
            _type == 254 || _type == 6 || _type == 8 || _type == 7 || _type == 128)
        {
            if (_id > 0 || _id < 200)
                return _id;
            else
                return 0;
        }
        else if (_type == 36) // 步兵0
            return 21;
        else if (_type == 37)// 步兵1
            return 22 + _id - 1;
        else if (_type == 38)// 英雄
            return 24 + _id - 1;
        else if (_type == 35)// 空中机器人
            return 32 + _id - 1;
        else if (_type == 39)// 哨兵
            return 26 + _id - 1;
        else if (_type == 40)// 基地
            return 36 + _id - 1;
        else
            return 0;
    }

    /// <summary>
    /// 通过机器人id获取 对应的模拟端id
    /// </summary>
    /// <param name="_robotid"></param>
    /// <returns></returns>
    public static int GetSimulatorIdByRobotId(int _robotid)
    {
        // Fixed offset of 100, e.g. robot 3 becomes simulator id 103; GetRobotIdBySimulatorID
        // undoes it.
        return _robotid + 100;
    }

    /// <summary>
    /// 通过模拟端id获取 对应的机器人ID
    /// </summary>
    /// <param name="_userid"></param>
    /// <returns></returns>
    public static int GetRobotIdBySimulatorID(int _userid)
    {
        return _userid - 100;
    }

    /// <summary>
    /// 根据机器人ID判断是否属于红方
    /// </summary>
    /// <param name="userid"></param>
    /// <returns></returns>
    public static bool BelongToSimulatorTeamRed(int userid)
    {
        // Only 111 to 119 count as not red; every other value, including 0 and 101 to 110, returns
        // true.
        if (userid >= 111 && userid <= 119)
            return false;
        return true;
    }

    public static int GetRobotIndexByID(int robot_id)
    {
        // Robot ids 1 to 11 map to indices 0 to 10, and 101 to 111 map to 11 to 21 (101 minus 90
        // is 11); anything else gives 0, the same index as robot 1.
        if (robot_id >= 1 && robot_id < 12)
        {
            return robot_id - 1;
        }
        else if (robot_id >= 101 && robot_id < 112)
        {
            return robot_id - 90;
        }

        return 0;
    }

    public static int GetRobotIDByIndex(int index)
    {
        // Inverse of GetRobotIndexByID, e.g. index 11 plus 90 gives robot 101.
        if (index >= 0 && index < 11)
        {
            return index + 1;
        }
        else if (index >= 11 && index < 22)
        {
            return index + 90;
        }

        return 0;
    }

    /// <summary>
    /// 通过机器人客户端ID 获取对应机器人ID
    /// </summary>
    /// <param name="client_id"></param>
    /// <returns></returns>
    public static int GetRobotIDbyClientID(int client_id)
    {
        // Client ids 41 to 46 become robots 1 to 6, and 51 to 56 become client_id plus 50, e.g. 51
        // gives 101; others give 0.
        if (client_id >= 41 && client_id <= 46)
            return client_id - 40;
        else if (client_id >= 51 && client_id <= 56)
            return client_id - (40 - 90);
        return 0;
    }

    public static string GetGB2312FromBase64(string str)
    {
        // Convert.FromBase64String throws FormatException on malformed input.
        byte[] strbyte = Convert.FromBase64String(str);
        return Encoding.GetEncoding("gb2312").GetString(strbyte);
    }

    public static string GetBase64FromStr(string str)
    {
        byte[] strbyte = System.Text.Encoding.GetEncoding("gb2312").GetBytes(str);  
        return Convert.ToBase64String(strbyte);
    }
}
