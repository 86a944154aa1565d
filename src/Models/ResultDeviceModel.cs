namespace SyneZo.Agreement.Models;

/// <summary>
/// 带执行结果的设备模型
/// </summary>
public class ResultDeviceModel : BaseDeviceModel
{
    /// <summary>
    /// 执行结果
    /// </summary>
    public bool Result { get; set; }
}
