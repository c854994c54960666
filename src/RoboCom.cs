/*
 * Declares the fixed-layout value types and enums that stand for binary messages, with no methods
 * and no shared state. Sequential layout with Pack = 1 lays each field out in declaration order
 * with no padding, so the marshaled size of a struct is the plain sum of its field sizes.
 * ByValArray fields are stored inline at their fixed length, and nested structs such as
 * CustomUIRawData or RobotHPData are embedded whole, so their marshaled sizes add to the parent's.
 * Multi-byte fields are copied in the machine's native byte order. Before marshaling, every
 * ByValArray field must hold exactly SizeConst elements, because marshaling rejects a different
 * length.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Parameterless callback type with no return value, meant to be invoked when audio playback
/// finishes.
/// </summary>
public delegate void AudioPlayEnd();

/// <summary>
/// Four single-byte fields, so this header always marshals to exactly 4 bytes with no byte-order
/// concerns.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CommonHeader_V1
{
    public byte hdr_flag;
    public byte length;
    public byte protocol_version;
    public byte crc8;
}

/// <summary>
/// Two ushorts make 4 bytes; sequence_number sits at offset 0 and cmd_id at offset 2.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Data_Body_Prefix
{
    public ushort sequence_number;
    public ushort cmd_id;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct GameLimit
{
    public ushort powerThreshold; //功率阈值
    public ushort powerBuffer1;   //功率缓冲区一
    public ushort powerBuffer2;   //功率缓冲区二
    public ushort powerMaxhurt;   //扣血上限
    /// <summary>
    /// The table must be a 12-element byte array, and each entry is limited to 0–255.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
    public byte[] powerHurtTab;  //功率-扣血映射表
    /// <summary>
    /// These three fixed arrays each embed three structs inline, so each array contributes three
    /// times the marshaled size of its element type.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public ShooterLimit[] shooterLimits; //枪管限制
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public HeatLimit[] heatLimits;       //热量限制
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public ShooterFreqLimit[] freqLimits;//射频限制
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DUSS_MB_CMD_HDVT_RACING_PUSH_CHANNEL_INFO
{
    public byte configuration_id;    //图传配置ID
}

/// <summary>
/// Pack = 1 matters here: the offsets are configuration_id 0, freq_id 1, camp_freq 3 and freq 4,
/// giving 6 bytes in total, whereas default alignment would pad the ushorts to even offsets and
/// give 8.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DUSS_MB_CMD_HDVT_SET_CONFIG__INFO
{
    public byte configuration_id;// 图传配置ID 
    public ushort freq_id;// 频点 ID
    public byte camp_freq;
    public ushort freq;
}

/// <summary>
/// Byte at offset 0 followed by a ushort at offset 1, for 3 bytes in total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct DUSS_MB_CMD_HDVT_SET_CONFIG__INFO_CUSTOM_DATA
{
    public byte configuration_id;// 图传配置ID 
    public ushort custom_data;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct WarnningProgressInfo
{
    public byte clientID;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ErrorInfo
{
    public byte errorCode;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ChassisCtrlInput
{
    public ushort keyboard;
    /// <summary>
    /// At offset 2, straight after the ushort keyboard field; it is unaligned because of Pack = 1.
    /// </summary>
    public float relativeAngle; /// 底盘偏角
    public short mouseX;
    public short mouseY;
    public float framePeriod;   /// 0.002s
    /// <summary>
    /// The fields before this one take 14 bytes (2+4+2+2+4), so the struct's size is 14 plus the
    /// marshaled size of VectorPhysic.
    /// </summary>
    public VectorPhysic chassisInputVelocity;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct EventTitleAndZoneNotify
{
    public byte isLocalData;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] eventTitle;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] zoneName;
}

/// <summary>
/// The One/Two/Five/Seven variants differ only in how many CustomUIRawData records they hold back
/// to back, so their sizes are 1, 2, 5 and 7 times that record's size.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CustomUIDrawOne
{
    public CustomUIRawData uiRawData1;                   //图元1
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CustomUIDrawTwo
{
    public CustomUIRawData uiRawData1;                   //图元1
    public CustomUIRawData uiRawData2;                   //图元2
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CustomUIDrawFive
{
    public CustomUIRawData uiRawData1;                   //图元1
    public CustomUIRawData uiRawData2;                   //图元2
    public CustomUIRawData uiRawData3;                   //图元3
    public CustomUIRawData uiRawData4;                   //图元4
    public CustomUIRawData uiRawData5;                   //图元5
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CustomUIDrawSeven
{
    public CustomUIRawData uiRawData1;                   //图元1
    public CustomUIRawData uiRawData2;                   //图元2
    public CustomUIRawData uiRawData3;                   //图元3
    public CustomUIRawData uiRawData4;                   //图元4
    public CustomUIRawData uiRawData5;                   //图元5
    public CustomUIRawData uiRawData6;                   //图元6
    public CustomUIRawData uiRawData7;                   //图元7
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CustomUIDrawText
{
    public CustomUIRawData uiRawData1;                   //图元1
    /// <summary>
    /// Always 30 bytes inline after the record, whatever the text length.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    public byte[] text;    //文本内容， //有效值datalen 不包含最后一个字节
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CustomUIDel
{
    public byte operate_type;
    public byte layer;
}

/// <summary>
/// 4 + 4 + 30 = 38 bytes; datalen travels as a separate int and is not tied by this struct to the
/// 30-byte buffer.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ClientCustomControlData
{
    public int robotid;
    public int datalen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 30)]
    public byte[] data;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CustomData
{
    public byte data1;
    public byte data2;
}

//气象信息同步
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct WeatherNotify
{
    /// <summary>
    /// One uint plus seven ushorts make 18 bytes; every ushort field is limited to 0–65535.
    /// </summary>
    public uint cloudstate;//云状态
    public ushort sandstormstate;//沙尘状态
    public ushort snowstate;//下雪状态
    public ushort rainstate;//下雨状态
    public ushort lightningstate;//打雷状态
    public ushort prestateForStadium;//场馆状态
    public ushort curstateForStadium;//场馆状态
    public ushort passedtime;//经过时间s
}

// 区域状态标识推送(5)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ZoneStatusNotify
{
    /// <summary>
    /// 18 four-byte entries make 72 bytes; the array must have exactly 18 elements.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 18)]
    public uint[] zoneStatus;//-1：无效区域相同；0：对方可点亮；1：我方可点亮
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotHP
{
    /// <summary>
    /// Holds 22 embedded RobotHPData records, so its size is 22 times that record's size.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public RobotHPData[] robotHPs;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ClientStatusSync
{
    public int clientID;
    public int status;
}

// 全局状态标识推送(10)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RealtimeBaseStatusNotify
{
    /// <summary>
    /// Layout totals 35 bytes: 4+4+2+2+2+2, then 16 for four uints, 1, then 2 for checkCount.
    /// </summary>
    public int controlstatus;//全局控制状态值0：默认官方上位机控制，1：选手端有效控制
    public uint globalcounter;
    public ushort gamestatus;//发送频率：1Hz比赛状态 0：未开始 1：比赛中 2：比赛暂停 3：比赛结算中
    /// <summary>
    /// As a ushort this field holds at most 65535.
    /// </summary>
    public ushort countdown;//比赛剩余时间（只涵盖初赛比赛时间，单位：秒）
    public ushort remainCash_A;//剩余金钱 修改为 比赛最终得分
    public ushort remainCash_B;//剩余金钱
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public uint[] teamBulletcount;//0：红方子弹累积量 1：蓝方子弹累积量（需求1比赛中有效，其他阶段值为0）
    public byte robot_check_status;//2021新增
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] checkCount;//2021新增
}

// 全局位置信用状态数据
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PosCreditStatus
{
    /// <summary>
    /// Size is 30 bytes: 1+2, then six 4-byte floats, then 1+2; the floats start at offset 3,
    /// unaligned because of Pack = 1.
    /// </summary>
    public byte alive;          //存活状态 0-尸体 1-存活
    public ushort hp;           //当前血量
    public float X;             //X位置坐标
    public float Y;
    public float Z;
    public float Yaw;           //偏航角 0-360
    public float Roll;          //翻滚角 -90~90
    public float Pitch;          //俯仰角
    public byte trust;          //信任值
    public ushort refreshCounter;
}

// 比赛第一帧数据数据
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CurrentProgress
{
    public int curProgress;
    public byte isPaused;
}

/// <summary>
/// Plain int-backed enum that is not marshaled by itself; the explicit values fix RealGame at 0 and
/// SimulatorGame at 1.
/// </summary>
public enum GameStyle
{
    RealGame = 0,   // 正式比赛
    SimulatorGame = 1, //  模拟赛
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct GameModeSync
{
    /// <summary>
    /// Marshaled as a single 4-byte int.
    /// </summary>
    public int GameMode;//0 模拟赛 。1 比赛赛 ，
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BattleFirstData
{
    public byte progress;       //curent
    public byte isPaused;		//倒计时是否暂停
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FirstSync
{
    /// <summary>
    /// Single byte at offset 0; the 2-byte BattleFirstData follows at offset 1 and is still
    /// marshaled even though it is marked unused.
    /// </summary>
    public byte gameMode;             //比赛类型  00-模拟赛  03-高校对抗赛  06-高校对抗不开战术赛
    public BattleFirstData battleFirstData;                   //此处已不使用
    /// <summary>
    /// Both 22-element struct arrays and the 12-byte clinetStatus array must be fully allocated.
    /// The total size is 1 + 2 + 22×RobotFirstData + 12 + 22×RobotStatusNotify + 4.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public RobotFirstData[] robotsFirstData;    //机器人通用数据
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
    public byte[] clinetStatus;            //客户端控制状态  仅6个有效
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public RobotStatusNotify[] robotstatus;//机器人状态指示
    public float courtYawOffset;//赛场yaw轴角度偏差
}

// 战术动作下发(5)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TacticActionSync
{
    /// <summary>
    /// 1+1+2+2+2 = 8 bytes; as ushorts the target coordinates range from 0 to 65535.
    /// </summary>
    public byte targetRobot;
    public byte controlType;    //0：AI  1：Amore高层  2：Amore低层
    public ushort targetX;     //目标点坐标，单位mm
    public ushort targetY;     //
    public ushort actionID;       //待执行动作
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RankingInfo
{
    /// <summary>
    /// Only 4 bytes, so totalHurt is capped at 65535 and fireCommandCount at 255.
    /// </summary>
    public byte robotID;		//机器人ID
    public ushort totalHurt;	//对对方基地造成的总伤害
    public byte fireCommandCount;  //总射击口令数
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BuffDataSync
{
    /// <summary>
    /// Sums to 8+8+4+4+1+4+4+1+128 = 162 bytes; the two floats follow a single byte, so they are
    /// unaligned.
    /// </summary>
    public ulong role_uid;
    public ulong buff_uid;                //Buff 实例 UID
    public uint buff_tid;                 //Buff TID
    public uint buff_level;               //Buff 等级
    public byte buff_visible;             //Buff 是否可见：BT_BOOL_TRUE 可见，BT_BOOL_FALSE  不可见
    public float buff_max_time;           //Buff 最大持续时间
    public float buff_left_time;          //Buff 剩余时间
    public byte operation;                //Buff 操作类型
    /// <summary>
    /// Must be exactly 128 bytes even when the parameters are shorter.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] msg_params;             //Buff 自带的固定信息参数
}

/// <summary>
/// The attribute still applies to PushCtrlInfo despite the comment and blank line in between; the
/// struct is 4 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
//2021 推进系统输入

public struct PushCtrlInfo
{
    public byte headStatus;
    public byte armStatus;
    public ushort armAction;  //机械臂动作
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RadarGoldMineralNotify
{
    /// <summary>
    /// 1 + 3×2 + 1 + 1 = 9 bytes; exchangeTime as a byte caps at 255 seconds.
    /// </summary>
    public byte No;
    public ushort x;		//X坐标
    public ushort y;		//Y坐标
    public ushort z;		//Z坐标
    public byte isGoldMineral;	//是否为金矿石
    public byte exchangeTime;	//兑换流程剩余时间 单位：秒
}

public enum CoinsChangeReason
{
    /// <summary>
    /// Starting at 1 makes the later members count up from there: Time is 2, GoldMineral is 3, and
    /// so on to Other at 14. A zeroed value matches no member.
    /// </summary>
    GmCommand = 1,
    Time,
    GoldMineral,
    SilverMineral,
    AutoInfantry,
    AirPlane,
    BigBullet,
    SmallBullet,
    AutoInfantryPenalty,
    ArmorToZero,
    Sniper,
    Prestige,
    LadderReward,
    Other,
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotKnockedInfoSync
{
    /// <summary>
    /// 1+1+2 = 4 bytes.
    /// </summary>
    public byte knockedRobotID;       //被击倒机器人ID
    public byte knockattackerID;         //击打目标的机器人ID
    public ushort knockattackerCoin;  //获得的PrveC
}

// 第三方随机出金状态数据(5)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ThirdRandomGoldNotify
{
    public byte goldState;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct GripperReleasePreNotify
{
    /// <summary>
    /// The float follows a single byte at offset 1, for 5 bytes in total.
    /// </summary>
    public byte id;
    public float time;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct GripperStateNotify
{
    /// <summary>
    /// 1 + 5 + 5 + 5 = 16 bytes; each of the three arrays must hold exactly five entries.
    /// </summary>
    public byte isConnect;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public byte[] isHasMinerals;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public byte[] errors;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public byte[] gripperStates;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct LiftStatus
{
    /// <summary>
    /// Two ints and a byte make 9 bytes.
    /// </summary>
    public int current;
    public int target;
    public byte isUp;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ExchangeProState
{
    /// <summary>
    /// Six bytes, six floats starting at offset 6, then five bytes, for 35 bytes in total.
    /// </summary>
    public byte robot_id;
    public byte is_online;
    public byte radar_state;
    public byte rfid_state;
    public byte IR1;
    public byte IR2;
    public float x;
    public float y;
    public float z;
    public float pitch;
    public float roll;
    public float yaw;
    public byte error_code;
    public byte goldCount;
    public byte silverCount;
    public byte state;
    public byte mineral_rfid_state;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ExchangeStateNotify
{
    /// <summary>
    /// The 4-byte teamID plus the two-element array make 6 bytes.
    /// </summary>
    public int teamID;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public byte[] IDs;        //选择ID
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FlycatStatusSync
{
    /// <summary>
    /// Six bytes with no multi-byte fields.
    /// </summary>
    public byte team_id;
    public byte online;
    public byte sys_state;
    public byte ctrl_state;
    public byte work_state;
    public byte battery;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FirePointStatus
{
    /// <summary>
    /// Three bytes followed by three ushorts make 9 bytes, so the two-element sync array below is
    /// 18 bytes.
    /// </summary>
    public byte status;        //被敌方锁定状态
    public byte online;        //在线状态
    public byte curRobot;      //操作者ID
    public ushort currentHp;   //当前血量
    public ushort totalHp;     //总血量
    public ushort errorCode;   //报错代码
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FirePointStatusSyncData
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public FirePointStatus[] firePointStatus;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BaseRobotDevStatus
{
    /// <summary>
    /// Eleven bytes per device, so the two-element array below is 22 bytes.
    /// </summary>
    public byte status;      //状态
    public byte online;      //在线状态
    public byte base_moto_one_status;//伸缩电机 总在线状态
    public byte base_moto_one_block_status; //伸缩电机 堵转状态
    public byte base_moto_one_online_status;//伸缩电机 在线状态
    public byte base_moto_two_status; //发射电机 总在线状态
    public byte base_moto_two_block_status;//发射电机 堵转状态
    public byte base_moto_two_online_status;//发射电机 在线状态
    public byte base_moto_three_status;//云台电机 总在线状态
    public byte base_moto_three_block_status;//云台电机 堵转状态
    public byte base_moto_three_online_status;//云台电机 在线状态
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BaseRobotDevStatusSyncData
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public BaseRobotDevStatus[] baseRobotDevStatus;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ExceptionCapData
{
    /// <summary>
    /// One byte per slot across 22 slots.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public byte[] robotcapex;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ClientVersion
{
    /// <summary>
    /// Four ints make 16 bytes; the array must have exactly four elements.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
    public int[] version;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CheckInTimeStampNotifyData
{
    /// <summary>
    /// 22 uints make 88 bytes.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public uint[] time;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ExceptionRecoverCardData
{
    /// <summary>
    /// Three bytes.
    /// </summary>
    public byte teamid;
    public byte robotid;
    public byte exception;
}


[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AllClientStatusSync
{
    /// <summary>
    /// 12 bytes, one per slot.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 12)]
    public byte[] status;
}


[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AttackRuneStatus
{
    /// <summary>
    /// Five bytes, then the ushort remainTime at offset 5, then errorCode at offset 7, for 8 bytes
    /// in total, so the two-element array below is 16 bytes.
    /// </summary>
    public byte status;        //启动打击状态：0(Before WarnningTime)未启动、1启动打击未开始、2正在打击
    public byte online;        //在线
    public byte robotID;       //操作者ID
    public byte teamid;
    public byte round;
    public ushort remainTime;  //本回合重置后剩余时间
    public byte errorCode;     //错误信息
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AttackRuneStatusSyncData
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public AttackRuneStatus[] attackRuneStatus;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AttackRuneHitReq
{
    /// <summary>
    /// Single byte, so IDs range from 0 to 255.
    /// </summary>
    public byte attackRuneID;  //打击点ID
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct YawInfoData
{
    /// <summary>
    /// One 4-byte float.
    /// </summary>
    public float yaw;           //角度
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct HPRecover
{
    /// <summary>
    /// A byte, so the value is limited to 0–255.
    /// </summary>
    public byte recoverhp;  // 真实hp
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AmorLife
{
    /// <summary>
    /// 1 + 4 + 4×4 = 21 bytes; AmorLifeNotify below has the same field types in the same order, so
    /// the same 21 bytes can be marshaled into either struct.
    /// </summary>
    public byte amorId;
    public float amor_life;
    public uint golf_count;
    public uint bullet_count;
    public uint collision_count;
    public uint sum_check;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AmorLifeNotify
{
    public byte amorId;
    public float amor_life;
    public uint golf_count;
    public uint bullet_count;
    public uint collision_count;
    public uint sum_check;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BaseDefenceNotify
{
    public byte baseid;
    public byte defenceType;
}

/// <summary>
/// Explicit values start at 1, so 0 matches no member.
/// </summary>
public enum BULLET_TYPE
{
    NORMAL = 1,     //普通子弹
    GOLFBALL = 2,   //高尔夫弹
    STRIKE = 3,     //打击弹
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BuffItem
{
    /// <summary>
    /// Byte then float makes 5 bytes per item, so the eight-item BuffSlot is 40 bytes.
    /// </summary>
    public byte buffId;
    public float cdTime;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BuffSlot
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public BuffItem[] buffArray;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FeipoData
{
    /// <summary>
    /// Three bytes.
    /// </summary>
    public byte teamid;
    public byte robotid;
    public byte feipoid;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct C2S_经济系统_Req_兑换子弹
{
    /// <summary>
    /// Three single-byte fields, so each value is limited to 0–255.
    /// </summary>
    public byte clientid;
    public byte 兑换类型;
    public byte 兑换数量;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct C2S_性能体系_Req_设置性能类型
{
    public byte clientid;
    /// <summary>
    /// ByValTStr with SizeConst = 32 reserves a fixed 32-character buffer. With the default Ansi
    /// character set that is 32 bytes, so the struct totals 1+32+32+1 = 66 bytes. Longer strings
    /// are cut so that at most 31 characters fit before the terminator.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string 目标类型;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string 性能类型;
    public byte 是否设置副武器;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Device_LightEffect_Commond
{
    /// <summary>
    /// Layout is 1+4+1+1+4+4 = 15 bytes; the three uint colour fields follow odd offsets and are
    /// unaligned.
    /// </summary>
    public byte device_id;//设备ID/个数
    public uint device_color; //设备当前颜色
    public byte device_mode;
    public byte device_both;
    public uint RedRgb;
    public uint BlueRgb;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct GroundLightStatusSyncData
{
    /// <summary>
    /// Must be exactly 10 entries, one byte each.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
    public byte[] groundLightStatus;//0x00 未激活 0x01已激活
}
/// <summary>
/// 基地机器人
/// </summary>
public enum BASEDEVICE_LIGHTEFFECT
{
    /// <summary>
    /// Explicit hex values fix the numbers sent for each effect; Invalid is the zero default.
    /// </summary>
    Invalid = 0x00,
    Normal = 0x01,
    TurnLightON = 0x02,
    QuickFlashingLight = 0x03,
    White = 0x04,
}
public enum BASEROBOTDEVCTRL
{
    /// <summary>
    /// SELFCHECK is 0, so a zeroed value means self-check rather than no command.
    /// </summary>
    SELFCHECK = 0x00,
    OPEN = 0x01,
    CLOSE = 0x02,
}
/// <summary>
/// 闪电堡垒灯效
/// </summary>
public enum BLOCKHOUSE_LIGHTEFFECT
{
    /// <summary>
    /// Explicit values from 0x00 to 0x05; Invalid is the zero default.
    /// </summary>
    Invalid = 0x00,
    Yellow_Breathe = 0x01,
    Red = 0x02,
    Blue = 0x03,
    White = 0x04,
    Yellow = 0x05,
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct COUNTRY_CODE_ACK
{
    /// <summary>
    /// Two bytes.
    /// </summary>
    public byte result; // 0 成功 0xFF 失败
    public byte country_code;
}

public enum FlycatCommand
{
    /// <summary>
    /// Values are implicit from 0, so None is the default and Recycle is 3.
    /// </summary>
    None,
    Reset,
    Prepared,
    Recycle
}

public enum FlycatState
{
    /// <summary>
    /// Implicit values from 0, so a zeroed state reads as Running and Error is 4.
    /// </summary>
    Running,
    Resetted,
    PREPARED,
    Recycled,
    Error
}

public enum FlycatControlType
{
    Auto,
    Manual,
}

public enum FlycatErrorLevel
{
    Normal,
    Warning,
    Error,
}

public enum ClientMessageType
{
    /// <summary>
    /// Implicit values 0–5; the 2021 variants take 3–5.
    /// </summary>
    PopMessage,
    MidMessage,
    Marquee,
    PopMessage2021,
    MidMessage2021,
    Marquee2021,
}

public enum FFMPEG_PixFormat
{
    /// <summary>
    /// Implicit values from 0, so the unknown format is the default.
    /// </summary>
    FORMATE_UNKNOE,
    FORMATE_BGR,
    FORMATE_UYVY,
    FORMATE_YUV420,
    FORMATE_BGRA,
    FORMATE_BGRA_FLIP,
}

// 第三方随机出金状态数据(5)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RandomGoldNotify
{
    /// <summary>
    /// Single byte.
    /// </summary>
    public byte resultCode;//结果码 0：执行成功 0xFF：失败
}

// 技术分项分(10)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TechScoreNotify
{
    /// <summary>
    /// 1 + 1 + 3×2 = 8 bytes; hitRate as a byte caps at 255.
    /// </summary>
    public byte robotId;            //机器人ID
    public byte hitRate;            //对方机器人命中率
    public ushort patrolMarking;    //巡逻加蓝积分+操作手指令加蓝积分
    public ushort CriticalRate;     //对方基地击毁点
    public ushort AccuracyOfArmor;  //击中对方装甲板比例
}

// 联合战术分项分(10)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TacticsScoreNotify
{
    /// <summary>
    /// Same 8-byte shape as TechScoreNotify: two bytes followed by three ushorts.
    /// </summary>
    public byte robotId;            //机器人ID
    public byte disguisedAttack;    //伪装攻击基地率
    public ushort trickshot;        //打出1弹3跳数
    public ushort quickCrit;        //快速击杀
    public ushort magazineShooting; //弹匣战法
}
