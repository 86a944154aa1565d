namespace SyneZo.Agreement.Models;

/// <summary>
/// 温湿度
/// </summary>
public class TempHumidityInfo : BaseDeviceModel
{
    /// <summary>
    /// 温度
    /// </summary>
    public double Temperature { get; set; }

    /// <summary>
    /// 湿度
    /// </summary>
    public double Humidity { get; set; }
}
