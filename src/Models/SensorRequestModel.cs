using CanLink.Core;
using SyneZo.Agreement.Enums;

namespace SyneZo.Agreement.Models;

/// <summary>
/// 传感器数据解析请求
/// </summary>
public class SensorRequestModel
{
    /// <summary>
    /// 收到的传感器数据报文
    /// </summary>
    public CanFrame CanMsgInfo { get; set; }

    /// <summary>
    /// 设备类型
    /// </summary>
    public DeviceTypes DeviceType { get; set; }

    /// <summary>
    /// 传感器数量
    /// </summary>
    public int SensorCount { get; set; }

    /// <summary>
    /// Voc算法
    /// </summary>
    public VocAlgorithm VocAlgorithm { get; set; }
}
