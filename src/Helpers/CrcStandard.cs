namespace SyneZo.Agreement.Helpers;

/// <summary>
/// CRC校验的标准
/// <para>https://crccalc.com</para>
/// </summary>
public enum CrcStandard
{
    /// <summary>
    /// CRC-8
    /// <para>多项式: 0x07</para>
    /// <para>初始值: 0x00</para>
    /// </summary>
    Crc8,
    /// <summary>
    /// CRC-8/ITU
    /// <para>多项式: 0x07</para>
    /// <para>初始值: 0x00</para>
    /// </summary>
    Crc8Itu,
    /// <summary>
    /// CRC-16/IBM 
    /// <para>多项式: 0x8005</para>
    /// <para>初始值: 0x0000</para>
    /// </summary>
    Crc16Ibm,
    /// <summary>
    /// CRC-16/CCITT-FALSE
    /// <para>多项式: 0x1021</para>
    /// <para>初始值: 0xFFFF</para>
    /// </summary>
    Crc16Ccitt,
    /// <summary>
    /// CRC-16/XMODEM
    /// <para>多项式: 0x1021</para>
    /// <para>初始值: 0x0000</para>
    /// </summary>
    Crc16Xmodem,
    /// <summary>
    /// CRC-16/MODBUS
    /// <para>多项式: 0x8005</para>
    /// <para>初始值: 0xFFFF</para>
    /// </summary>
    Crc16Modbus,
    /// <summary>
    /// CRC-32
    /// <para>多项式: 0x04C11DB7</para>
    /// <para>初始值: 0xFFFFFFFF</para>
    /// </summary>
    Crc32,
    /// <summary>
    /// CRC-64/ECMA
    /// <para>多项式:0x42F0E1EBA9EA3693</para>
    /// <para>初始值: 0</para>
    /// </summary>
    Crc64Ecma,
}
