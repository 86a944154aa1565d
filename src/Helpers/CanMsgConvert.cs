namespace SyneZo.Agreement.Helpers;

/// <summary>
/// CAN报文数据转换
/// </summary>
public static class CanMsgConvert
{
    /// <summary>
    /// 字节转十六进制字符串，如 "01 AB FF"
    /// </summary>
    /// <param name="data">数据</param>
    /// <param name="length">转换的字节数</param>
    public static string ByteArrayToHexString(ReadOnlySpan<byte> data, int length)
    {
        return string.Join(" ", data[..length].ToArray().Select(b => b.ToString("X2")));
    }

    /// <summary>
    /// 字节转8位二进制数组
    /// </summary>
    /// <param name="value">字节</param>
    /// <param name="isLowBitFirst">true：索引 i 为第 i 位；false：索引 0 为最高位</param>
    public static int[] ByteToBinaryArray(this byte value, bool isLowBitFirst)
    {
        int[] bits = new int[8];
        for (int i = 0; i < 8; i++)
        {
            bits[isLowBitFirst ? i : 7 - i] = (value >> i) & 1;
        }
        return bits;
    }

    /// <summary>
    /// 数值低16位转两个字节，高字节在前
    /// </summary>
    public static byte[] ConvertIntToTwoBytes(uint value)
    {
        return new byte[] { (byte)(value >> 8), (byte)value };
    }

    /// <summary>
    /// 拆分字节的高4位与低4位
    /// </summary>
    public static (byte High, byte Low) ExtractHighAndLowNibbles(this byte value)
    {
        return ((byte)(value >> 4), (byte)(value & 0x0F));
    }
}
