//图传协议号与ProtoDef协议号互相转换
public static class Video2019ProtoIDConvertor {

	/// <summary>
	/// Indexed by ProtoDef command id minus offset, holding the video-link number; unset slots stay
	/// 0.
	/// </summary>
	private static int[] m_arr;
	private static int offset;

	static Video2019ProtoIDConvertor ()
	{
		m_arr = new int[20];
		offset = 400;

		m_arr [ProtoDef.CMD_ID_QUERY_COUNTRY_CODE - offset] = 97;
		m_arr [ProtoDef.CMD_ID_SET_COUNTRY_CODE - offset] = 96;
		m_arr [ProtoDef.CMD_ID_SET_FREQ_ID - offset] = 13;
		m_arr [ProtoDef.CMD_ID_QUERY_FREQ_ID - offset] = 65;
		m_arr [ProtoDef.CMD_ID_HEART_BEAT - offset] = 64;
		m_arr [ProtoDef.CMD_ID_RESTART - offset] = 85;
		m_arr [ProtoDef.CMD_ID_RECV_CUSTOM_DATA - offset] = 98;
		m_arr [ProtoDef.CMD_ID_SEND_CUSTOM_DATA - offset] = 99;
	}

	public static int GetProtoDefCmdID (int videoCmdID)
	{
		// Linear reverse lookup starting at slot 1; the first matching slot wins, and 0 means no
		// mapping was found.
		for (int i = 1; i < m_arr.Length; i++) {
			if (m_arr [i] == videoCmdID) {
				return i + offset;
			}
		}
		return 0;
	}

	public static int GetVideoCmdID (int protoDefCmdID)
	{
		// Only ids 401 to 419 map to a slot; anything else, or an unset slot in range, yields 0.
		if (protoDefCmdID <= offset) {
			return 0;
		}
		if (protoDefCmdID >= offset + m_arr.Length) {
			return 0;
		}
		return m_arr [protoDefCmdID - offset];
	}
}
