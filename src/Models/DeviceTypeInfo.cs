using SyneZo.Agreement.Enums;

namespace SyneZo.Agreement.Models;

/// <summary>
/// 设备类型信息
/// </summary>
public class DeviceTypeInfo : BaseDeviceModel
{
    /// <summary>
    /// 设备类型
    /// </summary>
    public DeviceTypes DeviceType { get; set; }

    /// <summary>
    /// Voc算法
    /// </summary>
    public VocAlgorithm VocAlgorithm { get; set; }

    /// <summary>
    /// 自动编码类型
    /// </summary>
    public AutoEncodingTypes AutoEncodingType { get; set; }
}
