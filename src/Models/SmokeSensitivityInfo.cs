namespace SyneZo.Agreement.Models;

/// <summary>
/// 烟雾灵敏度
/// </summary>
public class SmokeSensitivityInfo : ResultDeviceModel
{
    /// <summary>
    /// 烟雾值高字节
    /// </summary>
    public byte SmokeValueHigh { get; set; }

    /// <summary>
    /// 烟雾值低字节
    /// </summary>
    public byte SmokeValueLow { get; set; }

    /// <summary>
    /// 烟雾值
    /// </summary>
    public int SmokeValue { get; set; }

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
