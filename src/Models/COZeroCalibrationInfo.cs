namespace SyneZo.Agreement.Models;

/// <summary>
/// 一氧化碳零点校准结果
/// </summary>
public class COZeroCalibrationInfo : ResultDeviceModel
{
    /// <summary>
    /// 一氧化碳值
    /// </summary>
    public double COValue { get; set; }

    /// <summary>
    /// 零点电压
    /// </summary>
    public double ZeroVoltage { get; set; }
}
