/*
 * Builds the outgoing CAN frames for monitoring-device commands, each returned inside an
 * AgreementResponse. Every builder yields one frame except the barcode write, which yields an
 * array. Several builders take a device index to address one unit, while others take no arguments
 * at all. ParseExtendedMsgId works the other way, reducing a received identifier to a single byte.
 */
using CanLink.Core;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Interfaces;

public interface IMonitoringCanAgreementCreate
{
    /// <summary>
    /// Narrows a 32-bit message identifier to one byte.
    /// </summary>
    byte ParseExtendedMsgId(uint msgId);

    #region 数据报文创建

    #region >>> 0x0C 烧录与编码指令 <<<

    /// <param name="barcodeLength">条码长度，实际长度x2</param>
    AgreementResponse<CanFrame> CreateWriteBarcodeLenMsg(byte barcodeLength);

    /// <param name="barcode">条码内容，长度必须是偶数，写入处理时，建议每次2个字符切分</param>
    AgreementResponse<CanFrame[]> CreateWriteBarcodeMsg(string barcode);

    /// <summary>
    /// Addresses one device by index; its reply is parsed from a frame array rather than a single
    /// frame.
    /// </summary>
    AgreementResponse<CanFrame> CreateReadBarcodeMsg(byte deviceIndex);

    AgreementResponse<CanFrame> CreateExecuteSingleEncodingMsg(byte deviceIndex);

    AgreementResponse<CanFrame> CreateReadEncodingVoltageMsg();

    AgreementResponse<CanFrame> CreateExecuteVoltageEncodingMsg(EncodingByte encodingByte);

    #endregion >>> 0x0C 烧录与编码指令 <<<

    #region >>> 0x250 进入调试模式 <<<
    /// <summary>
    /// One builder serves both directions: true asks to enter debug mode, false to leave it.
    /// </summary>
    AgreementResponse<CanFrame> CreateEnterDebugModeMsg(bool isEnter);
    #endregion >>> 0x250 进入调试模式 <<<

    #region >>> 0x26C 自动编码指令 <<<

    /// <summary>
    /// Start index and count are both bytes, so each is limited to the range 0 to 255.
    /// </summary>
    AgreementResponse<CanFrame> CreateAutoEncodingMsg(byte startIndex, byte count);

    #endregion >>> 0x26C 自动编码指令 <<<

    #region >>> 0x370 探测器读取 <<<

    AgreementResponse<CanFrame> CreateReadSensorInfoMsg();

    #endregion >>> 0x370 探测器读取 <<<

    #region >>> 0x900 读取版本信息指令 <<<

    AgreementResponse<CanFrame> CreateReadVersionMsg();

    #endregion >>> 0x900 读取版本信息指令 <<<

    #region >>> 0x664 自检指令 <<<

    AgreementResponse<CanFrame> CreateExecuteSelfCheckMsg();

    #endregion >>> 0x664 自检指令 <<<

    #region >>> 0x380 报警传感器数据查询 <<<

    /// <summary>
    /// Each of the five sensor queries has its own builder, while their replies are parsed from a
    /// SensorRequestModel rather than a raw frame.
    /// </summary>
    AgreementResponse<CanFrame> CreateReadTemperatureMsg();

    AgreementResponse<CanFrame> CreateReadSmokeMsg();

    AgreementResponse<CanFrame> CreateReadAlcoholMsg();

    AgreementResponse<CanFrame> CreateReadHydrogenMsg();

    AgreementResponse<CanFrame> CreateReadCOMsg();

    #endregion >>> 0x380 报警传感器数据查询 <<<

    #region >>> 0x3B0 紧急启阀指令 <<<

    AgreementResponse<CanFrame> CreateValveStartMsg();

    #endregion >>> 0x3B0 紧急启阀指令 <<<

    #region >>> 0x3B4 故障解除指令 <<<

    AgreementResponse<CanFrame> CreateClearFaultMsg();

    #endregion >>> 0x3B4 故障解除指令 <<<

    #region >>> 0x3E4 灵敏度查询 CO <<<

    AgreementResponse<CanFrame> CreateReadCOSensitivityMsg();

    #endregion >>> 0x3E4 灵敏度查询 CO <<<

    #region >>> 灵敏度修改 CO <<<

    /// <summary>
    /// The sensitivity arrives as a double; how it is scaled into frame bytes is left to the
    /// implementation.
    /// </summary>
    AgreementResponse<CanFrame> CreateWriteCOSensitivityMsg(byte deviceIndex, double coSensitivity);

    #endregion >>> 灵敏度修改 CO <<<

    #region >>> CO报警器零点校准指令 <<<

    /// <summary>
    /// Callers that omit the argument address device index 0.
    /// </summary>
    AgreementResponse<CanFrame> CreateExecuteCOZeroCalibrationMsg(byte deviceIndex = 0);

    #endregion >>> CO报警器零点校准指令 <<<

    #region >>> 纯通信类 <<<

    AgreementResponse<CanFrame> CreateReadDeviceTypeMsg();

    #endregion 纯通信类

    #region <<< 2.1.23.读取指定烟雾报警器灵敏度值 >>>

    /// <summary>
    /// 2.1.23.读取指定烟雾报警器灵敏度值
    /// </summary>
    AgreementResponse<CanFrame> CreateReadSmokeSensitivityMsg(byte deviceIndex);
    #endregion <<< 2.1.23.读取指定烟雾报警器灵敏度值 >>>

    #region <<< 2.1.21.修改指定烟雾报警器灵敏度值 >>>

    /// <summary>
    /// 2.1.21.修改指定烟雾报警器灵敏度值
    /// </summary>
    AgreementResponse<CanFrame> CreateWriteSmokeSensitivityMsg(byte deviceIndex, int smokeValue);
    #endregion <<< 2.1.21.修改指定烟雾报警器灵敏度值 >>>

    #region <<< 2.1.25.指定烟雾报警器灵敏度值恢复默认值 >>>

    /// <summary>
    /// 2.1.25.指定烟雾报警器灵敏度值恢复默认值
    /// </summary>
    AgreementResponse<CanFrame> CreateSmokeSensitivityResetDefaultMsg(byte deviceIndex);
    #endregion <<< 2.1.25.指定烟雾报警器灵敏度值恢复默认值 >>>
    #endregion 数据报文创建
}
