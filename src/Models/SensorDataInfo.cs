using SyneZo.Agreement.Enums;

namespace SyneZo.Agreement.Models;

/// <summary>
/// 传感器数据
/// </summary>
public class SensorDataInfo : SensorResponseModel
{
    /// <summary>
    /// 设备类型
    /// </summary>
    public DeviceTypes DeviceType { get; set; }
}
