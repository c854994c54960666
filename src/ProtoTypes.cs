/*
 * Declares the binary message layouts shared with the match server, field devices and robot links.
 * Every type uses Sequential layout with Pack = 1, so fields sit back to back with no padding and
 * a type's byte size is the sum of its fields. ByValArray attributes give inline arrays a fixed
 * length, which Marshal.SizeOf always counts in full. ResultDataInfo, AirplaneStatusNotify and
 * SupplySync are classes and can therefore be null; the rest are structs. Many types declare no
 * fields.
 */
using System.Runtime.InteropServices;

#region 比赛同步数据
//机器人实时同步数据(ServerSync内 22个)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotSyncData
{
    /// <summary>
    /// Byte offsets: curhp 0, x/y/z/compass 4-19, the nine shooter floats 20-55, curPower 56,
    /// cachePower 60, custom data 64-75, mask 76, curExp 77, rtsDmgData 81. The size from offset 81
    /// on depends on hp_change_detail_val. The k-th element in the sync array pairs with the k-th
    /// robot from ClientDataManager.GetRobotDataIterator.
    /// </summary>
    public int curhp;
    public float x;
    public float y;
    public float z;
    public float compass;
    public float curSmallSpeed1;
    public float curSmallHeatEnergy1;
    public float curSmallFreq1;
    public float curSmallSpeed2;
    public float curSmallHeatEnergy2;
    public float curSmallFreq2;
    public float curBigSpeed;
    public float curBigHeatEnergy;
    public float curBigFreq;
    public float curPower;
    public float cachePower;
    public float coustomData1;
    public float coustomData2;
    public float coustomData3;
    /// <summary>
    /// mask is a single byte, so every field after it starts off a 4-byte boundary. Reading them
    /// relies on the packed layout.
    /// </summary>
    public byte mask;
    public float curExp;
    public hp_change_detail_val rtsDmgData;
    public int byAttackTotal;
    public byte murderId;
    public byte warningCredit;
    public int bigBulletsShootCnt;
    public int smallShootNum1;
    public int smallShootNum2;
    public int bigLeftBulletCnt;
    public int smallLeftBulletsNum1;
    public int smallLeftBulletsNum2;
    public int current_performance_point;
    public byte hpLevel;
    public byte chassisPowerLevel;
    public byte shootSpeedLevel;
}

//机器人上限数据(ServerBaseSync内 22个)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotBaseSyncData
{
    /// <summary>
    /// 53 bytes in total: fixHp 0-3, nine floats 4-39, level at 40, then fixExpUpgradeNeed at 41,
    /// curRebornCD at 45 and expOffer at 49.
    /// </summary>
    public int fixHp;
    public float fixSmallHeatEnergy;
    public float fixSmallHeatEnergy2;
    public float fixBigHeatEnergy;
    public float fixSmallSpeed;
    public float fixSmallSpeed2;
    public float fixBigSpeed;
    public float fixPower;
    public float fixPowerBufferRecoverable;
    public float fixPowerBufferUnrecoverable;
    public byte level;
    public float fixExpUpgradeNeed;
    public float curRebornCD;
    public float expOffer;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ServerBaseSync
{
    /// <summary>
    /// 22 × 53 = 1166 bytes, one entry per robot.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public RobotBaseSyncData[] robotsBaseSyncData;
}

//机器人通用数据(FirstSync内)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotFirstData
{
}

//机器人状态指示
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotStatusNotify
{
    /// <summary>
    /// Nine bytes. RobotStatus stores the same names as bool and uint, so copying across needs a
    /// conversion per field.
    /// </summary>
    public byte robotUserId;
    public byte connState;
    public byte joinState;
    public byte survivalState;
    public byte deathSubState;
    public byte moduleOnline;
    public byte batteryLow;
    public byte wifiWeak;
    public byte idConflict;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MapAngleOffset
{
    public float yawOffset;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ServerVersion
{
    /// <summary>
    /// A fixed 64-byte field; Marshal.SizeOf counts all 64 bytes whatever they hold.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
    public byte[] version;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ClientHeartBeatData
{
    public byte clientid;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ClientHeartBeatDataAck
{
}

/// <summary>
/// Has no fields, yet ClientDataManager keeps a sundryInfo field of this type. As a struct, that
/// field is never null.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SundryInfo
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct PerformanceSync
{
    public byte hero;
    public byte infantry;
}
#endregion

#region 队伍信息
//队伍名称(GB2312编码的Base64 JSON)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct S1ProtoTeamInfoNotify
{
    /// <summary>
    /// 4096 bytes inline. No length field travels with the data.
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4096)]
    public byte[] data;
}

//校徽图片(GB2312编码的Base64)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct S1ProtoTeamLogoNotify
{
    /// <summary>
    /// teamid at 0, dataLen at 1 (an unaligned int), data from 5, for 10005 bytes in total. The
    /// array is always 10000 long when marshalled, and dataLen is the count kept beside it.
    /// </summary>
    public byte teamid;
    public int dataLen;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10000)]
    public byte[] data;
}
#endregion

#region 比赛事件通知
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct HitNotify
{
    /// <summary>
    /// Three bytes. hit_type takes HitType codes; for example, 4 (DART_HIT) is below DamageType.MAX
    /// 5, while 5 is not.
    /// </summary>
    public byte robot_id;
    public byte hit_type;
    public byte armorNumber;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotDeathNotify
{
    /// <summary>
    /// Five bytes. deathReason uses the RobotDeathReason codes.
    /// </summary>
    public byte robotid_death;
    public byte robotid_killer;
    public byte deathReason;
    public byte bFirstBlood;
    public byte kill_count;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotResurgenceNotify
{
    public byte robotId;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotUpgradeNotify
{
    public byte robotId;
    public byte curLevel;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct KickOffRobotNotify
{
    /// <summary>
    /// reason takes KickOffGameReason 1~4, and KickOffReason.CHANGE_ROLE 5 continues the same
    /// range.
    /// </summary>
    public byte robotID;
    public byte reason;
}

//跑马灯消息
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ShowMessage
{
    /// <summary>
    /// teamid, then msg_enum (Assets.Script.Game.MarqueeType 1~19), then 128 parameter bytes, for
    /// 130 bytes in total.
    /// </summary>
    public byte teamid;
    public byte msg_enum;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 128)]
    public byte[] msg_params;
}

//比赛结果
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ResultRobotInfo
{
    public int totalAttack;
}

/// <summary>
/// A class, so ClientDataManager.ResultInfo stays null until a result is assigned. Layout: GameID
/// 0, winner 4, gameOverReasonID 5, total_round 6, then 22 × 4-byte attack totals from offset 10,
/// for 98 bytes in total.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class ResultDataInfo
{
    public int GameID;
    public byte winner;
    public byte gameOverReasonID;
    public int total_round;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public ResultRobotInfo[] RobotsInfo;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct OverLimitNotify
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct first_blood
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BuffNotify
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct JudgeMessage
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct GameFinish
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AddBulletNotify
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct KillAchievementData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct LineupWarning
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MissileHitNotify
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MissleInfoNotify
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MissleOverSpeedNotify
{
}

//断线重连数据(buff列表)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ReLoginDataSync
{
    /// <summary>
    /// role_uid takes 8 bytes, followed by 16 fixed buff slots. No count field says how many slots
    /// are in use.
    /// </summary>
    public ulong role_uid;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
    public BuffDataSync[] buffs;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RFIDNotify
{
    /// <summary>
    /// Ten bytes. type, area and data0-5 match RFIDData field for field, the same fields
    /// RFIDDataCompare checks; s0id and flag have no counterpart there.
    /// </summary>
    public byte s0id;
    public byte flag;
    public byte type;
    public byte area;
    public byte data0;
    public byte data1;
    public byte data2;
    public byte data3;
    public byte data4;
    public byte data5;
}
#endregion

#region 空中支援
//飞机状态(客户端保存后判空)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class AirplaneStatusNotify
{
    /// <summary>
    /// A class, so redAirplaneStatus and blueAirplaneStatus stay null until received. Layout:
    /// robotid 0, energy 1, isFire 5, then six ints from offset 6, for 30 bytes in total.
    /// </summary>
    public byte robotid;
    public int energy;
    public byte isFire;
    public int curbullet;
    public int maxbullet;
    public int fixshoottime;
    public int curshoottime;
    public int cdleft;
    public int countleft;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AirplaneCtrlReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AirportSync
{
    public byte envId;
}
#endregion

#region 场地设备
//能量机关
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RuneSync
{
    /// <summary>
    /// runeId 0, state (PowerRune.PowerRuneStatus) at 1 as a uint, time at 5, availble_countdown at
    /// 9, for 13 bytes. RuneNotify below carries its state in one byte.
    /// </summary>
    public byte runeId;
    public uint state;
    public int time;
    public int availble_countdown;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RuneNotify
{
    public byte runeId;
    public byte state;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RuneControl
{
}

//电梯
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ElevatorNotify
{
    public ushort state;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ElevatorSync
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SafetySync
{
}

//补给站(客户端保存后判空)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public class SupplySync
{
    /// <summary>
    /// A class. ClientDataManager creates these with new, so their rfid_robotIdArr is null until
    /// data is copied in. Layout: three bytes, usableBullets at 3, six robot ids at 7-12, for 13
    /// bytes in total.
    /// </summary>
    public byte supplyId;
    public byte state;
    public byte readyBox;
    public int usableBullets;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public byte[] rfid_robotIdArr;
}

//飞镖发射站
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SiloDevStatus
{
    /// <summary>
    /// online 0, door_status 1, silo_cooldown 2, speed 6, missileCount 8, opened_time_count 9,
    /// countdown_time 10, for 14 bytes in total.
    /// </summary>
    public byte online;
    public byte door_status;
    public float silo_cooldown;
    public ushort speed;
    public byte missileCount;
    public byte opened_time_count;
    public float countdown_time;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SiloCtrlReq
{
    public byte teamid;
    public byte controlCode;
    public byte target;
}

//基地护盾
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SHIELDDATA
{
    /// <summary>
    /// Two ints followed by two byte flags, for 10 bytes. Each shield value has a separate
    /// has-shield flag.
    /// </summary>
    public int redShield;
    public int blueShield;
    public byte redHasShield;
    public byte blueHasShield;
}

//资源岛
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct IslandEnergyData
{
    /// <summary>
    /// Four floats at 0-15, captureId 16, islandFreeze 17, then robotsArr at 18-39 with 22 one-byte
    /// entries, for 40 bytes in total.
    /// </summary>
    public float red_cacheEnergy;
    public float blue_cacheEnergy;
    public float red_tempEnergy;
    public float blue_tempEnergy;
    public byte captureId;
    public byte islandFreeze;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 22)]
    public byte[] robotsArr;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct IslandNotify
{
    public byte team;
    public byte enable;
}

//RFID区域
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RFIDAreaInfo
{
    public byte enable;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RFIDSync
{
    /// <summary>
    /// RFIDAreaInfo is one byte, so RFIDSync is 4 bytes: baseArea[0..1] followed by
    /// outpostArea[0..1].
    /// </summary>
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public RFIDAreaInfo[] baseArea;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
    public RFIDAreaInfo[] outpostArea;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RFIDEffectSync
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MagazineStatusSyncData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MotoDoorDevStatusSyncData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct OutpostDeviceStatusSync
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RecoverCardStatus
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ServerMapSync
{
}
#endregion

#region 地图标记与雷达
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MapClickInfoNotify
{
    /// <summary>
    /// 24 bytes: teamid 0, isSendAll 1, robotid 2-7, type 8, mode 9, ascii 10, screen_x 11,
    /// screen_y 13, map_x 15, map_y 19, enemy_id 23.
    /// </summary>
    public byte teamid;
    public byte isSendAll;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
    public byte[] robotid;
    public byte type;
    public byte mode;
    public byte ascii;
    public ushort screen_x;
    public ushort screen_y;
    public float map_x;
    public float map_y;
    public byte enemy_id;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RaderInfoToClient
{
    /// <summary>
    /// One id byte and three floats, for 13 bytes.
    /// </summary>
    public byte targetRobotID;
    public float targetPosX;
    public float targetPosY;
    public float torwardAngle;
}
#endregion

#region 经济与性能体系
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MineralExchangeNotify
{
    /// <summary>
    /// teamId, mineralType, then an int value at offset 2, for 6 bytes.
    /// </summary>
    public byte teamId;
    public byte mineralType;
    public int value;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct MineralInfoSync
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct S2C_经济系统_Notify_数据
{
    public byte clientid;
    public byte type;
    public int money;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct S2C_经济系统_Ack_兑换子弹
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct S2C_设备上电状态_Notify
{
    public byte clientid;
    public byte 底盘通电状态;
    public byte 发射机构通电状态;
    public byte 云台通电状态;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct S2C_性能体系_Notify_数据
{
    /// <summary>
    /// clientid, followed by three inline elements. A default value, as set by
    /// RobotUIData.ClearData, leaves data null.
    /// </summary>
    public byte clientid;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
    public 性能体系_数据[] data;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct S2C_性能体系_Ack_设置性能类型
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct S2C_中心增益点_Notify_添加血包
{
    public byte teamid;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct S2C_中心增益点_Notify_状态切换
{
    public byte state;
}
#endregion

#region 服务器与其他端
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotConnectStatusSync
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ICRAResultSync
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ServerLogNotify
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct GameResultUploadToGameSys
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SchoolNameTolog
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SchoolNameToScreenCap
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Screen_Heart_Tick
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ServerUIMessage
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ConfirmResendOrder
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotHurtData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotExpAddData
{
}

//ai接口
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AILoginReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AILogoutReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AICtrlReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AIDataSync
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AIRoboEmer
{
}

//技术体系
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TechRoboCtrlReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TechRoboEmer
{
}
#endregion

#region 大能量机关与场地灯效
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct tMagazineDownLinkData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct tMainBuffUpLinkData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct tMainBuffDownLinkData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct baseShellStatus
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct HeartBeat
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct LightEffectBlockHouse
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct LightEffectRecoverPoint
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct LightEffectBaseDevice
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct LightEffectHeartBeat
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct energy_state_upload_t
{
}
#endregion

#region 补给站设备
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SetSupplyStateReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplyReport
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplyReloadReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplyReloadAck
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplyFreedReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplyFreedAck
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplyExportReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplyExportAck
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplyClearScaleReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct SupplyClearScaleAck
{
}
#endregion

#region 飞机自动泊车
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AirPlaneParkingControl
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AirplaneParkingStatus
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AirplaneParkingAck
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AirplaneParkingCalib
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct AirPlaneParkLed
{
}
#endregion

#region 电梯与安全系统
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ElevatorReport
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ElevatorReq_ControlAll
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ElevatorReq_ControlSingle
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct LiftControlReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct LiftReport
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct LiftAck
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FlycatControlReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FlycatReport
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct FlycatAck
{
}
#endregion

#region 机器人链路(学生端通讯)
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotLoginReq
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotLoginAck
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct student_custom
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct weapon_fire_event_t
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct CONTROL_CMD_T
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct on_hit_event_t
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct order_server_event_t
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotRfidData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotInitCfgTab
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct QueryRobotInfoResult
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotResultAck
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotBuffAck
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotMoudleLife
{
}

//图传时延测试
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TestTimeDelayDownData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TestTimeDelayDownRecord
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TestTimeDelayUpStartAck
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TestTimeDelayUpData
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TestTimeDelayUpRecord
{
}
#endregion

#region 帧头与输入设备
//V3帧头 crc8在最后一个字节
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ProtoV3Header
{
    /// <summary>
    /// flag 0, datalen 1-2, seqnum 3-4, robot from offset 5. The sizes of T_ROBOT and T_MODULE
    /// decide where protoid and the final crc8 byte fall.
    /// </summary>
    public byte flag;
    public ushort datalen;
    public ushort seqnum;
    public T_ROBOT robot;
    public T_MODULE receiver;
    public ushort protoid;
    public byte crc8;
}

//V1帧头组成部分
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BRIREREL_PRO_VER_LEN_T
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BRIREREL_PRO_MOUDLE_T
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BRIREREL_PRO_CMD_TYPE_T
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct BRIREREL_PRO_CMD_T
{
}

//键鼠输入 RC:串口 TC:图传
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Input_Device_Status_RC
{
    /// <summary>
    /// 12 bytes: mouse_x/y/z 0-5, buttons at 6 and 7, keyboard_value 8-9, reserved 10-11. The TC
    /// type has the same layout, but as separate types neither converts to the other implicitly.
    /// </summary>
    public short mouse_x;
    public short mouse_y;
    public short mouse_z;
    public byte left_button_down;
    public byte right_button_down;
    public ushort keyboard_value;
    public ushort reserved;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct Input_Device_Status_TC
{
    public short mouse_x;
    public short mouse_y;
    public short mouse_z;
    public byte left_button_down;
    public byte right_button_down;
    public ushort keyboard_value;
    public ushort reserved;
}
#endregion

#region 配置与限制
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ShooterLimit
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct HeatLimit
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct ShooterFreqLimit
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct VectorPhysic
{
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct RobotHPData
{
}

//用户id对应的机器人类型与编号
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct UserDef
{
    /// <summary>
    /// 6 bytes: userid 0-3, type 4, id 5.
    /// </summary>
    public int userid;
    public byte type;
    public byte id;

    /// <summary>
    /// Assigns all three fields, as a struct constructor must.
    /// </summary>
    public UserDef(int _userid, byte _type, byte _id)
    {
        userid = _userid;
        type = _type;
        id = _id;
    }
}
#endregion
