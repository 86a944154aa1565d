namespace SyneZo.Agreement.Enums;

/// <summary>
/// CAN报文类型
/// </summary>
public enum CanMsgType
{
    /// <summary>
    /// 未知报文
    /// </summary>
    Unknown,
    /// <summary>
    /// 写入条码长度使能
    /// </summary>
    WriteBarcodeEnable,
    /// <summary>
    /// 写入条码结果
    /// </summary>
    WriteBarcodeResult,
    /// <summary>
    /// 读取条码
    /// </summary>
    ReadBarcode,
    /// <summary>
    /// 执行自动编码
    /// </summary>
    AutoEncoding,
    /// <summary>
    /// 执行单个编码
    /// </summary>
    ExecuteSingleEncoding,
    /// <summary>
    /// 读取编码电压
    /// </summary>
    ReadEncodingVoltage,
    /// <summary>
    /// 执行编码电压方式
    /// </summary>
    ExecuteVoltageEncoding,
    /// <summary>
    /// 读取设备版本
    /// </summary>
    ReadVersion,
    /// <summary>
    /// 读取设备类型
    /// </summary>
    ReadDeviceType,
    /// <summary>
    /// 自检
    /// </summary>
    ExecuteSelfCheck,
    /// <summary>
    /// 读取传感器信息
    /// </summary>
    ReadSensorInfo,
    /// <summary>
    /// 清除故障
    /// </summary>
    ClearFault,
    /// <summary>
    /// 阀门启动
    /// </summary>
    ValveStart,
    /// <summary>
    /// 读取温度
    /// </summary>
    ReadTemperature,
    /// <summary>
    /// 读取烟气
    /// </summary>
    ReadSmoke,
    /// <summary>
    /// 读取乙醇
    /// </summary>
    ReadAlcohol,
    /// <summary>
    /// 读取氢气
    /// </summary>
    ReadHydrogen,
    /// <summary>
    /// 读取CO
    /// </summary>
    ReadCO,
    /// <summary>
    /// 读取CO零点校准
    /// </summary>
    ReadCOSensitivity,
    /// <summary>
    /// 写入CO零点校准
    /// </summary>
    WriteCOSensitivity,
    /// <summary>
    /// 执行CO零点校准
    /// </summary>
    ExecuteCOZeroCalibration,
    /// <summary>
    /// 读取烟雾灵敏度参数
    /// </summary>
    ReadSmokeSensitivity,
    /// <summary>
    /// 写入烟雾灵敏度参数
    /// </summary>
    WriteSmokeSensitivity,
    /// <summary>
    /// 烟雾灵敏度参数恢复默认
    /// </summary>
    SmokeSensitivityResetDefault,
    /// <summary>
    /// 读取温湿度信息
    /// </summary>
    ReadTempHumidity,
}
