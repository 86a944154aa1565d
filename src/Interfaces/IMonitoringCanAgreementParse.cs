/*
 * Turns received CAN replies into typed results, one parser per command, each taking an
 * AgreementRequest and returning an AgreementResponse of a result model. Most parsers read a
 * single frame; the barcode read takes an array and the five sensor reads take a
 * SensorRequestModel. Related commands share a result type, so the read, write and reset replies
 * of one setting come back in the same shape.
 */
using CanLink.Core;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Interfaces;

public interface IMonitoringCanAgreementParse
{
    #region 数据报文解析

    #region >>> 0x0C 烧录与编码指令 <<<

    /// <summary>
    /// 写入条码-启用(0X0C)
    /// </summary>
    AgreementResponse<ResultDeviceModel> ParseWriteBarcodeEnableMsg(AgreementRequest<CanFrame> request);

    /// <summary>
    /// 写入条码-结果(0X0C)
    /// </summary>
    AgreementResponse<ResultDeviceModel> ParseWriteBarcodeResultMsg(AgreementRequest<CanFrame> request);

    /// <summary>
    /// Takes every frame of the reply at once, so callers gather the full set before calling.
    /// </summary>
    AgreementResponse<ReadBarcodeInfo> ParseReadBarcodeMsg(AgreementRequest<CanFrame[]> request);

    /// <summary>
    /// Shares EncodingResult with ParseExecuteVoltageEncodingMsg, so both encoding paths report in
    /// one shape.
    /// </summary>
    AgreementResponse<EncodingResult> ParseExecuteSingleEncodingMsg(AgreementRequest<CanFrame> request);

    /// <summary>
    /// Returns an EncodingByte, the type CreateExecuteVoltageEncodingMsg accepts, which lets a
    /// value read here feed the next voltage-encoding request.
    /// </summary>
    AgreementResponse<EncodingByte> ParseReadEncodingVoltageMsg(AgreementRequest<CanFrame> request);

    AgreementResponse<EncodingResult> ParseExecuteVoltageEncodingMsg(AgreementRequest<CanFrame> request);

    #endregion >>> 0x0C 烧录与编码指令 <<<

    #region >>> 0x26C 自动编码指令 <<<

    AgreementResponse<AutoEncodingResult> ParseAutoEncodingMsg(AgreementRequest<CanFrame> request);

    #endregion >>> 0x26C 自动编码指令 <<<

    #region >>> 0x370 探测器读取 <<<

    AgreementResponse<SensorTypeInfo> ParseReadSensorInfoMsg(AgreementRequest<CanFrame> request);

    #endregion >>> 0x370 探测器读取 <<<

    #region >>> 0x900 读取版本信息指令 <<<

    AgreementResponse<VersionInfo> ParseReadVersionMsg(AgreementRequest<CanFrame> request);

    #endregion >>> 0x900 读取版本信息指令 <<<

    #region >>> 0x664 自检指令 <<<

    AgreementResponse<DeviceSelfCheckInfo> ParseExecuteSelfCheckMsg(AgreementRequest<CanFrame> request);

    #endregion >>> 0x664 自检指令 <<<

    #region >>> 0x380 报警传感器数据查询 <<<

    /// <summary>
    /// All five sensor reads take a SensorRequestModel instead of a frame and return the same
    /// SensorDataInfo type.
    /// </summary>
    AgreementResponse<SensorDataInfo> ParseReadTemperatureMsg(AgreementRequest<SensorRequestModel> request);

    AgreementResponse<SensorDataInfo> ParseReadSmokeMsg(AgreementRequest<SensorRequestModel> request);

    AgreementResponse<SensorDataInfo> ParseReadAlcoholMsg(AgreementRequest<SensorRequestModel> request);

    AgreementResponse<SensorDataInfo> ParseReadHydrogenMsg(AgreementRequest<SensorRequestModel> request);

    AgreementResponse<SensorDataInfo> ParseReadCOMsg(AgreementRequest<SensorRequestModel> request);

    #endregion >>> 0x380 报警传感器数据查询 <<<

    #region >>> 0x3B0 紧急启阀指令 <<<

    /// <summary>
    /// The valve start reply is parsed into AlarmInfo, not a type named after the valve command.
    /// </summary>
    AgreementResponse<AlarmInfo> ParseValveStartMsg(AgreementRequest<CanFrame> request);

    #endregion >>> 0x3B0 紧急启阀指令 <<<

    #region >>> 0x3B4 故障解除指令 <<<

    AgreementResponse<ClearFaultInfo> ParseClearFaultMsg(AgreementRequest<CanFrame> request);

    #endregion >>> 0x3B4 故障解除指令 <<<

    #region >>> 0x3E4 灵敏度查询 CO <<<

    /// <summary>
    /// Read and write replies for CO sensitivity both yield COSensitivityInfo, so one handler can
    /// serve either.
    /// </summary>
    AgreementResponse<COSensitivityInfo> ParseReadCOSensitivityMsg(AgreementRequest<CanFrame> request);

    #endregion >>> 0x3E4 灵敏度查询 CO <<<

    #region >>> 灵敏度修改 CO <<<

    AgreementResponse<COSensitivityInfo> ParseWriteCOSensitivityMsg(AgreementRequest<CanFrame> request);

    #endregion >>> 灵敏度修改 CO <<<

    #region >>> CO报警器零点校准指令 <<<

    AgreementResponse<COZeroCalibrationInfo> ParseExecuteCOZeroCalibrationMsg(AgreementRequest<CanFrame> request);

    #endregion >>> CO报警器零点校准指令 <<<

    #region >>> 纯通信类 <<<

    AgreementResponse<DeviceTypeInfo> ParseReadDeviceTypeMsg(AgreementRequest<CanFrame> request);
    #endregion 纯通信类

    #region <<< 2.1.23.读取指定烟雾报警器灵敏度值 >>>

    /// <summary>
    /// 2.1.23.读取指定烟雾报警器灵敏度值
    /// </summary>
    AgreementResponse<SmokeSensitivityInfo> ParseReadSmokeSensitivityMsg(AgreementRequest<CanFrame> request);
    #endregion <<< 2.1.23.读取指定烟雾报警器灵敏度值 >>>

    #region <<< 2.1.21.修改指定烟雾报警器灵敏度值 >>>

    /// <summary>
    /// 2.1.21.修改指定烟雾报警器灵敏度值
    /// </summary>
    AgreementResponse<SmokeSensitivityInfo> ParseWriteSmokeSensitivityMsg(AgreementRequest<CanFrame> request);
    #endregion <<< 2.1.21.修改指定烟雾报警器灵敏度值 >>>

    #region <<< 2.1.25.指定烟雾报警器灵敏度值恢复默认值 >>>

    /// <summary>
    /// 2.1.25.指定烟雾报警器灵敏度值恢复默认值
    /// </summary>
    AgreementResponse<SmokeSensitivityInfo> ParseSmokeSensitivityResetDefaultMsg(AgreementRequest<CanFrame> request);
    #endregion <<< 2.1.25.指定烟雾报警器灵敏度值恢复默认值 >>>

    #endregion 数据报文解析
}
