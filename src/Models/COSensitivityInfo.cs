namespace SyneZo.Agreement.Models;

/// <summary>
/// 一氧化碳灵敏度
/// </summary>
public class COSensitivityInfo : ResultDeviceModel
{
    /// <summary>
    /// 灵敏度高字节
    /// </summary>
    public byte SensitivityValueHigh { get; set; }

    /// <summary>
    /// 灵敏度低字节
    /// </summary>
    public byte SensitivityValueLow { get; set; }

    /// <summary>
    /// 灵敏度值
    /// </summary>
    public double SensitivityValue { get; set; }
}
