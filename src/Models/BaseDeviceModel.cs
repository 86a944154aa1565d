namespace SyneZo.Agreement.Models;

/// <summary>
/// 设备模型基类
/// </summary>
public class BaseDeviceModel
{
    /// <summary>
    /// 设备编号（扩展帧ID的最低字节）
    /// </summary>
    public byte DeviceId { get; set; }
}
