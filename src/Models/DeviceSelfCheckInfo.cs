namespace SyneZo.Agreement.Models;

/// <summary>
/// 设备自检结果
/// </summary>
public class DeviceSelfCheckInfo : ResultDeviceModel
{
    /// <summary>
    /// 故障描述
    /// </summary>
    public List<string> SelfCheckResult { get; } = new List<string>();
}
