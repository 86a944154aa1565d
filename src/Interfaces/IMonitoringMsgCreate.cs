using CanLink.Core;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Interfaces;

/// <summary>
/// 监控报文创建
/// </summary>
public interface IMonitoringMsgCreate
{
    /// <summary>
    /// 报文解析，解析功能码(默认为CAN 2.0B 扩展帧)
    /// </summary>
    /// <param name="msgId"> CAN 协议ID</param>
    /// <returns>功能码</returns>
    byte ParseExtendedMsgId(uint msgId);
    #region 条码操作
    /// <summary>
    /// 创建写入条码长度报文，01FE10F3
    /// </summary>
    /// <param name="barcodeLength">条码长度</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateWriteBarcodeLenMsg(byte barcodeLength);
    /// <summary>
    /// 创建写入条码报文
    /// </summary>
    /// <param name="barcode">条码</param>
    /// <returns></returns>
    AgreementResponse<CanFrame[]> CreateWriteBarcodeMsg(string barcode);
    /// <summary>
    /// 创建读取条码报文
    /// <para>③ 发送条码，01FE10F2</para>
    /// </summary>
    /// <param name="deviceIndex">设备序号（1-16，0xFF表示广播模式）</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadBarcodeMsg(byte deviceIndex);
    #endregion
    #region 编码操作
    /// <summary>
    /// 创建执行单个编码报文，02FE108E
    /// </summary>
    /// <param name="deviceIndex">电池包从BMU序号（1-16）</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateExecuteSingleEncodingMsg(byte deviceIndex);
    /// <summary>
    /// 创建读取编码电压报文，06FE1001
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadEncodingVoltageMsg();
    /// <summary>
    /// 创建执行电压编码报文，06FE108D
    /// </summary>
    /// <param name="encodingByte">编码字节方案</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateExecuteVoltageEncodingMsg(EncodingByte encodingByte);
    /// <summary>
    /// 创建进入调试模式报文，06FE10D0
    /// </summary>
    /// <param name="isEnter">true进入调试模式，false退出调试模式</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateEnterDebugModeMsg(bool isEnter);
    /// <summary>
    /// 创建自动编码报文
    /// <para>④ 主程序自动编码，04FE108D</para>
    /// </summary>
    /// <param name="startIndex">开始从站站号（默认载荷字节01）</param>
    /// <param name="count">连续运行的包数（默认载荷字节02）</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateAutoEncodingMsg(byte startIndex, byte count);
    #endregion
    #region 基础功能
    /// <summary>
    /// 创建读取传感器信息报文, 06FE1010
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadSensorInfoMsg();
    /// <summary>
    /// 创建读取版本报文，06FE10F0
    /// <para>⑥ 读取版本报文17 - 0x10F0 - 主站读版本（主站→设备）</para>
    /// <para>CAN ID：06FE10F0</para>
    /// <para>核心说明：设备自动补发：软件版本（ASCII 编码）、硬件版本（ASCII 编码），按标准拆分并通过 CAN 报文返回，主站需按格式解析，属于版本模块专用协议</para>
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadVersionMsg();
    /// <summary>
    /// 创建执行设备自检报文
    /// <para>⑦ 自检功能报文18 - 0x10F8 - 自检（主站→设备）</para>
    /// <para>CAN ID：06FE10F8</para>
    /// <para>核心说明：属于指令型报文，无复杂数据域，主站发送后执行自检流程，设备按需返回自检结果，是以太网协议中的校准自检功能</para>
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateExecuteSelfCheckMsg();
    /// <summary>
    /// 创建读取温度报文，06FE1100
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadTemperatureMsg();
    /// <summary>
    /// 创建读取烟气报文，06FE1101
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadSmokeMsg();
    /// <summary>
    /// 创建读取乙醇报文，06FE1102
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadAlcoholMsg();
    /// <summary>
    /// 创建读取氢气报文，06FE1103
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadHydrogenMsg();
    /// <summary>
    /// 创建读取CO报文，06FE1104
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadCOMsg();
    /// <summary>
    /// 创建阀门启动报文，06FE1030
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateValveStartMsg();
    /// <summary>
    /// 创建清除故障报文，06FE1011
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateClearFaultMsg();
    /// <summary>
    /// 创建读取CO零点校准报文，06FE1104
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadCOSensitivityMsg();
    /// <summary>
    /// 创建写入CO零点校准报文
    /// </summary>
    /// <param name="deviceIndex">设备序号（1-16，0xFF表示广播模式）</param>
    /// <param name="coSensitivity">CO零点值</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateWriteCOSensitivityMsg(byte deviceIndex, double coSensitivity);
    /// <summary>
    /// 创建执行CO零点校准报文
    /// </summary>
    /// <param name="deviceIndex">设备序号（1-16，0xFF表示广播模式）</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateExecuteCOZeroCalibrationMsg(byte deviceIndex = 0);
    /// <summary>
    /// 创建执行CO恢复默认报文
    /// </summary>
    /// <param name="deviceIndex">设备序号（1-16，0xFF表示广播模式）</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateExecuteCOZeroResetMsg(byte deviceIndex = 0);
    /// <summary>
    /// 创建读取设备类型报文，06FE10F7
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadDeviceTypeMsg();
    /// <summary>
    /// 创建读取烟雾灵敏度参数报文
    /// </summary>
    /// <param name="deviceIndex">设备序号（1-16，0xFF表示广播模式）</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadSmokeSensitivityMsg(byte deviceIndex);
    /// <summary>
    /// 创建写入烟雾灵敏度参数报文
    /// </summary>
    /// <param name="deviceIndex">设备序号（1-16，0xFF表示广播模式）</param>
    /// <param name="smokeValue">烟雾灵敏度，公式：smokeValue / multiple = smokeValue / 1024</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateWriteSmokeSensitivityMsg(byte deviceIndex, int smokeValue);
    /// <summary>
    /// 创建烟雾灵敏度参数恢复默认
    /// </summary>
    /// <param name="deviceIndex">设备序号（1-16，0xFF表示广播模式）</param>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateSmokeSensitivityResetDefaultMsg(byte deviceIndex);
    /// <summary>
    /// 创建读取温湿度信息报文
    /// </summary>
    /// <returns></returns>
    AgreementResponse<CanFrame> CreateReadTempHumidityMsg();
    #endregion
}
