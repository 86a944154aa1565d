namespace SyneZo.Agreement.Models;

/// <summary>
/// 分阀启动结果
/// </summary>
public class AlarmInfo : ResultDeviceModel
{
}
