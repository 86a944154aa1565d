namespace SyneZo.Agreement.Models;

/// <summary>
/// 传感器类型及数量
/// </summary>
public class SensorTypeInfo : BaseDeviceModel
{
    /// <summary>
    /// 每种传感器的数量
    /// </summary>
    public Dictionary<Enums.SensorTypes, int> SensorInfo { get; } = new Dictionary<Enums.SensorTypes, int>();
}
