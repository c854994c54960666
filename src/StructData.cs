/*
 * Fixed binary layouts for packets exchanged with robots, arena devices and servers. Every struct
 * is sequential with Pack = 1, so Marshal.SizeOf and the field offsets follow the packed byte
 * order with no padding. Small structs nest inside larger ones: T_HEADER holds T_ROBOT and
 * T_MODULE, and robot_status_t holds system_status_t and gps_data_t. ByValArray fields give each
 * struct a constant marshalled size whatever its managed array holds. The enums here are int-based
 * and no field has an enum type, so a value must be cast to fit a byte or integer field.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

/// <summary>
/// module_propert_t, robot_property_t, T_MODULE and T_ROBOT share the same 2-byte layout (type,
/// then id), so one can be reinterpreted as another byte for byte.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct module_propert_t
{
    public byte type;
    public byte id;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct robot_property_t
{
    public byte type;
    public byte id;
}


/// <summary>
/// 21 bytes; the first 20 match system_status_t field for field, and the last byte is cap where
/// system_status_t has reserved bytes instead.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct module_errorcode
{
    public byte power;
    public byte rfid0;
    public byte rfid1;
    public byte camera;
    public byte blood0;
    public byte blood1;
    public byte shooterDetect0;
    public byte shooterDetect1;
    public byte shooterDetect2;
    public byte uwb;
    public byte armor0;
    public byte armor1;
    public byte armor2;
    public byte armor3;
    public byte armor4;
    public byte armor5;
    public byte armor6;
    public byte armor7;
    public byte armor8;
    public byte armor9;
    public byte cap;
}

/// <summary>
/// 23 bytes in all: twenty status bytes followed by the reserved block.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct system_status_t
{
    public byte power;
    public byte rfid0;
    public byte rfid1;
    public byte camera;
    public byte blood0;
    public byte blood1;
    public byte shooterDetect0;
    public byte shooterDetect1;
    public byte shooterDetect2;
    public byte uwb;
    public byte armor0;
    public byte armor1;
    public byte armor2;
    public byte armor3;
    public byte armor4;
    public byte armor5;
    public byte armor6;
    public byte armor7;
    public byte armor8;
    public byte armor9;
    /// <summary>
    /// reserved must hold exactly three elements when marshalled, and the struct counts three bytes
    /// for it in any case.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public byte[] reserved;
}
/// <summary>
/// 20 bytes: four 4-byte floats followed by four single bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct gps_data_t
{
    public float x;
    public float y;
    public float z;
    public float compass;
    public byte anchor_mask;
    public byte wifi_en;
    public byte rsv0;
    public byte rsv1;
}
/// <summary>
/// 66 bytes: hp takes offsets 0–1, so the four floats start unaligned at offset 2, rssi sits at 18,
/// hwID at 19–22, status at 23–45 and gps at 46–65.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct robot_status_t
{
    public ushort hp;
    public float voltage;
    public float current;
    public float chassisPower;
    public float powerBuffer;
    public byte rssi;
    public UInt32 hwID;
    public system_status_t status;
    public gps_data_t gps;
}

/// <summary>
/// Wraps robot_status_t unchanged, so its marshalled bytes equal the 66-byte inner struct.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct pkg_robot_status_t
{
    public robot_status_t status;
}
//拓展状态数据
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct hp_change_detail_val
{
    //被子弹打中
    public int bybullet;
    //被高尔夫打中
    public int bygolf;
    //被导弹打中
    public int bymissile;
    //超速
    public int byoverspeed;
    //超射击频率
    public int byoverfreq;
    //超功率
    public int byoverpower;
    //超热量
    public int byoverheat;
    //超出模块离线时间
    public int bymoduleoffline;
    //惩罚
    public int bypunish;
    //击杀
    public int bykill;
    //撞击掉血
    public int bycrash;
    //wifi断联
    public int bywifioffline;
    //所有途径损失
    public int all;
}
/// <summary>
/// 40 bytes of floats; unlike hp_change_detail_val it has one byattack in place of bybullet, bygolf
/// and bymissile, and no all field.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct hp_change_detail_pct
{
    //被子弹打中
    public float byattack;
    //超速
    public float byoverspeed;
    //超射击频率
    public float byoverfreq;
    //超功率
    public float byoverpower;
    //超热量
    public float byoverheat;
    //超出模块离线时间
    public float bymoduleoffline;
    //惩罚
    public float bypunish;
    //击杀
    public float bykill;
    //撞击掉血
    public float bycrash;
    //wifi断联
    public float bywifioffline;
}

//队伍信息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TeamInfo
{
    //总血量
    public UInt32 TotalHP;
    //当前血量
    public UInt32 CurrentHP;
    //一级警告次数
    public UInt16 Warning1Count;
    //二级警告次数
    public UInt16 Warning2Count;
    //三级警告次数
    public UInt16 Warning3Count;
    //累计损失血量
    public UInt16 TotalHurt;
    //大弹丸剩余量
    public Int16 BigBulletAvailableNum;
    //大弹丸定额发放量
    public Int16 BigBulletQuotaNum;
    //大弹丸可购买量
    public Int16 BigBulletCanBuyNum;
    //小弹丸剩余量
    public Int16 SmallBulletAvailableNum;
    //小弹丸定额发放量
    public Int16 SmallBulletQuotaNum;
    //小弹丸可购买量
    public Int16 SmallBulletCanBuyNum;
    //空中支援次数
    public UInt16 AirSupportNum;
    //血包数量
    public UInt32 血包数量;
    //中心增益点能量
    public UInt32 中心增益点能量;
    //金币数量
    public Int32 金币数量;

    /// <summary>
    /// TeamInfo totals 46 bytes with TotalCoins at offsets 42–45; the bullet counts are signed
    /// Int16 (−32768 to 32767), while the warning counters are unsigned.
    /// </summary>
    public Int32 TotalCoins;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TechChanllengeStudentDataFromApp
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] data_arr;
}

/// <summary>
/// Six 64-byte blocks back to back, 384 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TechStudentDataSyncToClient
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public TechChanllengeStudentDataFromApp[] studentData;
}
/// <summary>
/// The device-to-server payload is 64 bytes, while TechSeverToDevice_t is 32, so the two directions
/// cannot share a buffer layout.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TechDeviceToServer_t
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] userData;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TechSeverToDevice_t
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] userData;
}




[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct baseShellControl
{
    public byte base_shell_control;
    public byte reserved0;
    public byte reserved2;
}



/// <summary>
/// Always 64 bytes, whatever length of text it carries.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct chat_message
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] messages;
}

/// <summary>
/// 3 bytes; hit_type starts unaligned at offset 1.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct energy_armor_hit_upload_t
{
    public byte armor_id;
    public UInt16 hit_type;
}



/// <summary>
/// 7 bytes: ctrl_mode at 0, rotate_speed at 1–4, pos_deg at 5–6.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct energy_set_arm_rotate
{
    public byte ctrl_mode;
    public float rotate_speed;
    public UInt16 pos_deg;
}

// 能量机关控制点亮模块
public enum arm_effect_enum
{
    // 灯效关闭
    EFFECT_OFF = 0,
    // 常亮灯效
    EFFECT_CONSTANTLY_BRIGHT = 1,
    // 上升箭头灯效
    EFFECT_RISING_ARROW = 2,
    //装甲板充能灯效
    EFFECT_CHARGE = 3,
    //装甲板开始充能灯效
    EFFECT_GAMEBUFF_BAR = 4,
    //装甲板被击中灯效
    EFFECT_FLICK = 5,
}
/// <summary>
/// Values 0 to 2; storing one in a byte field takes a cast from this int-based enum.
/// </summary>
public enum energy_ctrl_mode_enum
{
    ARM_CTRL_STOP = 0,
    ARM_CTRL_SPEED = 1,
    ARM_CTRL_POS = 2,
}

/// <summary>
/// 11 bytes: two UInt32 colour fields, one effect byte, then ext_var at offsets 9–10.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct energy_light
{
	public UInt32 armor_color;
    public UInt32 arm_color;
    public byte effect;
    public UInt16 ext_var;
}

/// <summary>
/// Five 11-byte energy_light entries, 55 bytes; lights must hold five elements when marshalled.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct energy_set_arm_light
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
    public energy_light[] lights;
}

/// <summary>
/// 39 bytes: curhp and maxhp at 0–7, level at 8, lightEffectMask at 9–12, the three float pairs at
/// 13–36 and guardstatus at 37–38.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct robots_data_sync
{
    public Int32 curhp;
    public Int32 maxhp;
    public byte level;
    /// <summary>
    /// The lightEffect_t values are single bits up to 0x200, so several fit in one 32-bit mask. For
    /// example, DEFENCE_BUFF | ROBOT_WARNING gives 0x101. That enum has no Flags attribute, so
    /// ToString on such a combination prints 257.
    /// </summary>
    public UInt32 lightEffectMask;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public float[] shooter_heat;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public float[] shooterHeatThres;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public float[] curHeatCool;

    public UInt16 guardstatus;
}

// 特效功能掩码
public enum lightEffect_t
{
    // 防御增益
    LIGHTEFFECT_DEFENCE_BUFF = 0x00000001,
    // 攻击增益1
    LIGHTEFFECT_ATTACK_BUFF1 = 0x00000002,
    // 攻击增益2
    LIGHTEFFECT_ATTACK_BUFF2 = 0x00000004,
    // 占点增益
    LIGHTEFFECT_BEGAIN_BUFF = 0x00000008,
    // 机器人死亡
    LIGHTEFFECT_ROBOT_DEAD = 0x00000010,
    // 惩罚死亡
    LIGHTEFFECT_ROBOT_PUNISH_DEAD = 0x00000020,
    // 机器人复活
    LIGHTEFFECT_ROBOT_REGAINNING = 0x00000040,
    // 免疫模式
    LIGHTEFFECT_GOD_MODE = 0x00000080,
    // 机器人发出警告
    LIGHTEFFECT_ROBOT_WARNING = 0x00000100,
    //一血
    LIGHTEFFECT_FIRST_BLOOD = 0x00000200,
}


[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct syncTimeInfo
{
    public UInt64 recv_timestamp; // us
    public UInt64 trans_timestamp;// us ;
}


[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct tMagazineUpStatus
{
    public UInt16 priManazineStatus;
    public UInt16 subManazineStatus;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct magazine_t
{
    public tMagazineDownLinkData down_data;
    public tMagazineUpLinkData up_data;
    public UInt16 total_bullets;
    public UInt16 real_total_bullets;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct tRobotOnAttackRuneRFID
{
    public byte AttackBuffID;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct tMagazineUpLinkData
{
    public UInt16 bullets;
    public byte status;
    public byte resvered1;
}

/// <summary>
/// 6 bytes; passtime follows the 16-bit gameProgress at offset 2, so it is not 4-byte aligned.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct tTimeCounterLinkData
{
    // 比赛进程 0x00: 未开始非准备 0x01：准备 0x02：自检 0x03: 5s倒计时 0x04: 正式比赛阶段 0x05：结算阶段
    public UInt16 gameProgress;
    // 比赛进程已进行时间 单位s
    public float passtime;
}


[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct vtm_speed_sync
{
    public int clientid;
    public int current_freq;
    public int tx_connect;
    public int current_speed_rate;
    public int current_tx_temperature;
}


// warning [1b]
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct WarningNotify
{
    /// <summary>
    /// The whole struct is seven single-byte fields, 7 bytes.
    /// </summary>
    public byte type;   //0:裁判系统交互机报警信息 1:视觉信息处理模块报警 2:伏羲报警信息
    public byte team;   //0:红色车错误 1：蓝色车错误 2：通信错误
    public byte robotID;
    public byte leftcredit;
    public byte hpChangePercent;
    public byte maskTimeSelf;
    public byte maskTimeOthers;
}
/// <summary>
/// 10 bytes: speed at offset 2 and angle at offset 6.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct WeaponFireNotify
{
    public byte robotid;
    public byte bullet_type; //0:弹丸，1:导弹，2:高尔夫
    public float speed;
    public float angle;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T_MODULE
{
    public byte type;
    public byte id;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T_ROBOT
{
    public byte type;
    public byte id;
}

/// <summary>
/// 14 bytes: flag 0, length 1–2, seq_num 3–4, robot 5–6, receiver 7–8, sender 9–10, cmd_Id 11–12,
/// crc8 13. T_TAIL adds 2 more, so header and tail together take 16 bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T_HEADER
{
    public byte flag;
    public UInt16 length;
    public UInt16 seq_num;
    public T_ROBOT robot;
    public T_MODULE receiver;
    public T_MODULE sender;
    public UInt16 cmd_Id;
    public byte crc8;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T_TAIL
{
    public UInt16 checkSum;
}

//伏羲各类检测时间数据定义
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TestTimeDelayClientRecord
{
    public UInt32 seqnum;
}

/// <summary>
/// 380 bytes: seq at 0–3, curTime at 4–11 and 368 data bytes from offset 12.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TestTimeDelayClientData
{
    public UInt32 seq;
    public Int64 curTime;
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 368)]
    public byte[] data;
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TestTimeDelayClientComplete
{
    public UInt32 count;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TestModeAckData
{
    public byte TestMode;
}

//伏羲修改协议1.0 v1 版本开始
//帧头文件结构
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T_V1_SOF_VERSION
{
	public byte flag;
	public BRIREREL_PRO_VER_LEN_T v1; 
}
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct T_V1_HEADER{
	public T_V1_SOF_VERSION sof;
	public byte crc8;
	public BRIREREL_PRO_MOUDLE_T sender;
	public BRIREREL_PRO_MOUDLE_T receiver;
	public UInt16 seqnum;
	public BRIREREL_PRO_CMD_TYPE_T cmd_type;
	public BRIREREL_PRO_CMD_T cmd_set_id;
}
//V1新加校验和
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct V1_CRC
{
	public UInt16 crc;
}

//伏羲1.2专有的数据结构
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct VideoHeartBeat
{
	[MarshalAs(UnmanagedType.ByValArray, SizeConst = 54)]
	public byte[] heart_beat_data;
}
#region 整队图片交互
/// <summary>
/// Always 10005 bytes: TeamID at 0, dataLen at 1–4 and the full 10000-byte logodata buffer,
/// whatever dataLen holds.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TeamLogoNotify
{
    public byte TeamID;
    public Int32 dataLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10000)]
    public byte[] logodata;
}

#endregion
/// <summary>
/// Red is 0 and Blue takes the next value, 1.
/// </summary>
public enum TeamType
{
    Red = 0,
    Blue
}
/// <summary>
/// Implicit values: Close 0, Freeze 1, Running 2, Opend 3.
/// </summary>
public enum SiloSatusType
{
    Close,
    Freeze,
    Running,
    Opend
}

//客户端/整队端请求数据包
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SiloDevStatusSyncData
{
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public SiloDevStatus[] silotDevStatus;
};

#region 场地灯光控制应答数据包
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SiteLight_Ack_Report
{
    /// <summary>
    /// 0、白色封场
    /// 1、红蓝比分备赛界面
    /// 2、裁判系统确认界面
    /// 3、系统自检中
    /// 4、比赛结算界面
    /// 5、比赛进场动效
    /// 6、比赛开始
    /// 7、开局30秒倒计时
    /// 8、裁判系统请求恢复
    /// 9、暂停比赛
    /// 10、加赛等待
    /// 
    /// 客户端发布不需要填此状态
    /// </summary>
    public byte state;
}
#endregion


[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SiloEnvDoorOpenCloseNotify
{
    public byte TeamID;
    public byte DoorState;
    public byte DoorOpenCnt;
}

/// <summary>
/// 1040 bytes: team_id 0–3, team_name 4–259, team_draw 260–267, emblem 268–523, college_name
/// 524–779, college_logo 780–1035, score 1036–1039. The text fields are raw byte arrays, so the
/// marshaller does no text conversion and the reader decodes them.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TeamNameAndLogo
{
    public int team_id;
    //uft8字符串
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] team_name;
    //rgb三元组，面部彩绘
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
    public byte[] team_draw;
    //uft8路径
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] emblem;
    //uft8字符串
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] college_name;
    //uft8路径
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]
    public byte[] college_logo;
    public int score;
}

//多方对抗赛队伍信息结构体，需要与整队保持一致
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TeamNameAndLogos
{
    /// <summary>
    /// 2117 bytes: isLocal 1, totalRound and currentRound 4 each, seven Int32 records (28) and two
    /// 1040-byte TeamNameAndLogo entries (2080).
    /// </summary>
    public byte isLocal;
    public int totalRound;
    public int currentRound;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
    public int[] records;
    /// <summary>
    /// teamsInfo must hold two elements, each with its inner arrays at their declared lengths, for
    /// marshalling to give this fixed layout.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public TeamNameAndLogo[] teamsInfo;
}
