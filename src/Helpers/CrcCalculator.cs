/*
 * Computes CRCs bit by bit, with no lookup table, for a fixed set of standards. Each standard is a
 * width, polynomial, initial value, reflection flag and final XOR. Calculate runs one MSB-first
 * shift register for all of them; for reflected standards it bit-reverses each input byte and the
 * final register. CalculateBytes turns the result into width/8 bytes, high byte first, and Verify
 * compares those bytes with the ones supplied.
 */
namespace SyneZo.Agreement.Helpers;

/// <summary>
/// CRC计算，参数见 <see cref="CrcStandard"/>
/// </summary>
public static class CrcCalculator
{
    /// <summary>
    /// 各标准的参数：位宽、多项式、初始值、输入输出是否反转、结果异或值
    /// </summary>
    private static readonly Dictionary<CrcStandard, (int Width, ulong Poly, ulong Init, bool Reflected, ulong XorOut)> _standards = new()
    {
        { CrcStandard.Crc8, (8, 0x07, 0x00, false, 0x00) },
        { CrcStandard.Crc8Itu, (8, 0x07, 0x00, false, 0x55) },
        { CrcStandard.Crc16Ibm, (16, 0x8005, 0x0000, true, 0x0000) },
        { CrcStandard.Crc16Ccitt, (16, 0x1021, 0xFFFF, false, 0x0000) },
        { CrcStandard.Crc16Xmodem, (16, 0x1021, 0x0000, false, 0x0000) },
        { CrcStandard.Crc16Modbus, (16, 0x8005, 0xFFFF, true, 0x0000) },
        { CrcStandard.Crc32, (32, 0x04C11DB7, 0xFFFFFFFF, true, 0xFFFFFFFF) },
        { CrcStandard.Crc64Ecma, (64, 0x42F0E1EBA9EA3693, 0, false, 0) },
    };

    /// <summary>
    /// 计算CRC值
    /// </summary>
    public static ulong Calculate(CrcStandard standard, byte[] data)
    {
        // A standard missing from the dictionary makes the indexer throw KeyNotFoundException.
        var (width, poly, init, reflected, xorOut) = _standards[standard];
        ulong topBit = 1UL << (width - 1);
        // Width 64 needs its own case: C# masks a ulong shift count to six bits, so 1UL << 64 is 1
        // and the mask would become 0.
        ulong mask = width == 64 ? ulong.MaxValue : (1UL << width) - 1;
        ulong crc = init;
        foreach (byte b in data)
        {
            // Each byte is XORed into the top 8 bits of the register. For reflected standards the
            // byte is bit-reversed first, so the same MSB-first loop serves both kinds.
            crc ^= (reflected ? Reflect(b, 8) : b) << (width - 8);
            for (int i = 0; i < 8; i++)
            {
                crc = (crc & topBit) != 0 ? (crc << 1) ^ poly : crc << 1;
            }
            // The left shifts push bits above the width for 8- and 16-bit standards, so masking
            // after each byte keeps the register at width bits.
            crc &= mask;
        }
        // On empty data the loop is skipped: Crc16Ccitt gives its init 0xFFFF, and Crc32 gives
        // Reflect(0xFFFFFFFF) ^ 0xFFFFFFFF = 0.
        return ((reflected ? Reflect(crc, width) : crc) ^ xorOut) & mask;
    }

    /// <summary>
    /// 计算CRC值并转为字节，高字节在前（位宽/8 个字节）
    /// </summary>
    public static byte[] CalculateBytes(CrcStandard standard, byte[] data)
    {
        int width = _standards[standard].Width;
        ulong crc = Calculate(standard, data);
        byte[] bytes = new byte[width / 8];
        for (int i = 0; i < bytes.Length; i++)
        {
            // Shifts put the most significant byte first: a 16-bit value 0x31C3 becomes {0x31,
            // 0xC3}.
            bytes[i] = (byte)(crc >> (8 * (bytes.Length - 1 - i)));
        }
        return bytes;
    }

    /// <summary>
    /// 校验数据的CRC字节
    /// </summary>
    public static bool Verify(CrcStandard standard, byte[] data, byte[] crc)
    {
        // The comparison also needs equal lengths, so a 2-byte crc never matches a 4-byte Crc32
        // result.
        return CalculateBytes(standard, data).SequenceEqual(crc);
    }

    private static ulong Reflect(ulong value, int bits)
    {
        ulong result = 0;
        for (int i = 0; i < bits; i++)
        {
            // Bit i of value moves to bit bits-1-i; for example, Reflect(0x01, 8) is 0x80.
            result = (result << 1) | ((value >> i) & 1);
        }
        return result;
    }
}
