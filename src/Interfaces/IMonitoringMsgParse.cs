using CanLink.Core;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Interfaces;

/// <summary>
/// 监控报文解析
/// </summary>
public interface IMonitoringMsgParse
{
    #region 条码操作
    /// <summary>
    /// 解析创建写入条码长度使能报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<ResultDeviceModel> ParseWriteBarcodeEnableMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析写入条码报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<ResultDeviceModel> ParseWriteBarcodeResultMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析读取条码长度报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<ReadBarcodeInfo> ParseReadBarcodeMsg(AgreementRequest<CanFrame[]> request);
    #endregion
    #region 编码操作
    /// <summary>
    /// 解析执行单个编码报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<EncodingResult> ParseExecuteSingleEncodingMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析读取编码电压报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<EncodingByte> ParseReadEncodingVoltageMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析执行电压编码报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<EncodingResult> ParseExecuteVoltageEncodingMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析自动编码报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<AutoEncodingResult> ParseAutoEncodingMsg(AgreementRequest<CanFrame> request);
    #endregion
    #region 基础功能
    /// <summary>
    /// 解析读取传感器信息
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<SensorTypeInfo> ParseReadSensorInfoMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析获取版本报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<VersionInfo> ParseReadVersionMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析执行设备自检报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<DeviceSelfCheckInfo> ParseExecuteSelfCheckMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析读取温度报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<SensorDataInfo> ParseReadTemperatureMsg(AgreementRequest<SensorRequestModel> request);
    /// <summary>
    /// 解析读取烟气报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<SensorDataInfo> ParseReadSmokeMsg(AgreementRequest<SensorRequestModel> request);
    /// <summary>
    /// 解析读取乙醇报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<SensorDataInfo> ParseReadAlcoholMsg(AgreementRequest<SensorRequestModel> request);
    /// <summary>
    /// 解析读取氢气报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<SensorDataInfo> ParseReadHydrogenMsg(AgreementRequest<SensorRequestModel> request);
    /// <summary>
    /// 解析读取CO报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<SensorDataInfo> ParseReadCOMsg(AgreementRequest<SensorRequestModel> request);
    /// <summary>
    /// 解析阀门启动报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<AlarmInfo> ParseValveStartMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析清除故障报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<ClearFaultInfo> ParseClearFaultMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析读取CO零点校准报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<COSensitivityInfo> ParseReadCOSensitivityMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析写入CO零点校准报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<COSensitivityInfo> ParseWriteCOSensitivityMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析执行CO零点校准报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<COZeroCalibrationInfo> ParseExecuteCOZeroCalibrationMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析执行CO恢复默认报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<COZeroCalibrationInfo> ParseExecuteCOZeroResetMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析读取设备类型报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<DeviceTypeInfo> ParseReadDeviceTypeMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析读取烟雾灵敏度参数报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<SmokeSensitivityInfo> ParseReadSmokeSensitivityMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析写入烟雾灵敏度参数报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<SmokeSensitivityInfo> ParseWriteSmokeSensitivityMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析烟雾灵敏度参数恢复默认报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<SmokeSensitivityInfo> ParseSmokeSensitivityResetDefaultMsg(AgreementRequest<CanFrame> request);
    /// <summary>
    /// 解析读取温湿度报文
    /// </summary>
    /// <param name="request"></param>
    /// <returns></returns>
    AgreementResponse<TempHumidityInfo> ParseReadTempHumidityMsg(AgreementRequest<CanFrame> request);
    #endregion
}
