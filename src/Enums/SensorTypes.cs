namespace SyneZo.Agreement.Enums;

/// <summary>
/// 传感器类型（按传感器基准顺序1-7）
/// </summary>
public enum SensorTypes
{
    /// <summary>
    /// 温度传感器
    /// </summary>
    Temperature,
    /// <summary>
    /// 烟气传感器
    /// </summary>
    Smoke,
    /// <summary>
    /// 乙醇传感器
    /// </summary>
    Alcohol,
    /// <summary>
    /// 一氧化碳传感器
    /// </summary>
    CO,
    /// <summary>
    /// 氢气传感器
    /// </summary>
    Hydrogen,
    /// <summary>
    /// 气压传感器
    /// </summary>
    AirPressure,
    /// <summary>
    /// 温湿度传感器
    /// </summary>
    TempHumidity,
}
