/*
 * 帧校验：CRC-8/SMBUS (多项式0x07，初值0x00，不反转) 与 CRC-16/KERMIT (多项式0x1021反转即0x8408，初值0x0000)。
 * 机器人网关V3帧、遥控器V1帧、学生PC与自定义控制器的A5帧都用这一对校验。
 */
public static class CRCCheck
{
    /// <summary>
    /// MSB-first CRC-8 over data[offset, offset+len). Each byte is XORed into the register, which
    /// is then shifted left eight times, XORing 0x07 whenever the bit shifted out was 1. There is
    /// no final XOR, and len 0 returns 0.
    /// </summary>
    public static byte GetCRC8(byte[] data, int offset, int len)
    {
        byte crc = 0;
        for (int i = offset; i < offset + len; i++)
        {
            crc ^= data[i];
            for (int bit = 0; bit < 8; bit++)
            {
                crc = (byte)((crc & 0x80) != 0 ? (crc << 1) ^ 0x07 : crc << 1);
            }
        }
        return crc;
    }

    public static ushort GetCRC16(byte[] data, int offset, int len)
    {
        ushort crc = 0;
        for (int i = offset; i < offset + len; i++)
        {
            crc ^= data[i];
            for (int bit = 0; bit < 8; bit++)
            {
                // This is the LSB-first form. The register shifts right and XORs 0x8408 whenever
                // the bit shifted out was 1. The start value is 0 and there is no final XOR.
                crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0x8408 : crc >> 1);
            }
        }
        return crc;
    }
}

//学生PC与自定义控制器串口的校验，从缓冲区开头算起
public static class CRCCheck_StudentSerialPort
{
    /// <summary>
    /// The long length is cast to int, so it must fit in int. The start offset is always 0.
    /// </summary>
    public static byte GetCRC8(byte[] data, long len)
    {
        return CRCCheck.GetCRC8(data, 0, (int)len);
    }

    public static ushort GetCRC16(byte[] data, long len)
    {
        return CRCCheck.GetCRC16(data, 0, (int)len);
    }
}
