namespace SyneZo.Agreement.Models;

/// <summary>
/// 版本信息
/// </summary>
public class VersionInfo : BaseDeviceModel
{
    /// <summary>
    /// 软件版本
    /// </summary>
    public string VersionSoftware { get; set; }

    /// <summary>
    /// 版本日期
    /// </summary>
    public string VersionDate { get; set; }

    /// <summary>
    /// 完整版本（软件版本_日期）
    /// </summary>
    public string VersionComplete { get; set; }
}
