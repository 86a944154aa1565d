namespace SyneZo.Agreement.Models;

/// <summary>
/// 编码电压
/// </summary>
public class EncodingByte : BaseDeviceModel
{
    /// <summary>
    /// 电压第一字节
    /// </summary>
    public byte VoltageByteHigh { get; set; }

    /// <summary>
    /// 电压第二字节
    /// </summary>
    public byte VoltageByteLow { get; set; }

    /// <summary>
    /// 电压值
    /// </summary>
    public int VoltageValue { get; set; }

    /// <summary>
    /// 编码编号
    /// </summary>
    public byte EncodingId { get; set; }
}
