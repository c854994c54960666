//机器人网关协议号与ProtoDef协议号互相转换
public static class RobotProtoIDConvertor
{
    //机器人侧的命令号即ProtoDef中机器人与裁判系统之间的协议号(1-99)，范围外或未定义的返回0
    private const int MAX_ROBOT_CMD_ID = 100;

    /// <summary>
    /// Passes the ID through unchanged when valid; 0, 100 and above, and any 1–99 ID that
    /// ProtoDef.GetType maps to null all return 0.
    /// </summary>
    public static int GetProtoDefCmdID(int robotCmdID)
    {
        if (robotCmdID <= 0 || robotCmdID >= MAX_ROBOT_CMD_ID || ProtoDef.GetType(robotCmdID) == null)
        {
            return 0;
        }
        return robotCmdID;
    }

    /// <summary>
    /// Reuses the same check, so both directions accept exactly the same IDs.
    /// </summary>
    public static int GetRobotCmdID(int protoDefCmdID)
    {
        return GetProtoDefCmdID(protoDefCmdID);
    }
}
