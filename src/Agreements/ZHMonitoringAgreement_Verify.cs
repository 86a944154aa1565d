/*
 * Classifies an incoming CAN frame before it is parsed. VerifyMsgType first requires an extended
 * frame with a high enough ID. It then drops the ID's low byte to form a signature, looks that up
 * in _protocolRules and checks the payload length against the rule. On a match it returns the
 * message type and the device number from that low byte; a frame that fails any step comes back as
 * an exception response that states the reason.
 */
using System;
using System.Collections.Generic;
using CanLink.Core;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Agreements
{
    public partial class ZHMonitoringAgreement : IMonitoringMsgVerify
    {
        /// <summary>
        /// 协议规则映射表：CAN ID, (长度, 类型, 名称)
        /// </summary>
        private readonly Dictionary<uint, (int Length, CanMsgType Type, string Name)> _protocolRules = new()
        {
            // 条码相关
            { 0x11C1F4, (1, CanMsgType.WriteBarcodeEnable, "写入条码使能") },
            { 0x11C6F4, (1, CanMsgType.WriteBarcodeResult, "写入条码结果") },
            { 0x11CAF4, (1, CanMsgType.ReadBarcode, "读取条码长度") },
            { 0x11CBF4, (8, CanMsgType.ReadBarcode, "读取条码信息组1") },
            { 0x11CCF4, (8, CanMsgType.ReadBarcode, "读取条码信息组2") },
            { 0x11CDF4, (8, CanMsgType.ReadBarcode, "读取条码信息组3") },
            { 0x11CEF4, (8, CanMsgType.ReadBarcode, "读取条码信息组4") },
            { 0x11CFF4, (2, CanMsgType.ReadBarcode, "读取条码信息校验码") },

            // 自动编码相关
            { 0x1A22F5, (5, CanMsgType.AutoEncoding, "自动编码") },

            // 电子编码过程
            { 0x1A90F4, (8, CanMsgType.ExecuteSingleEncoding, "执行单项编码") },
            { 0x1A91F4, (2, CanMsgType.ReadEncodingVoltage, "读取编码电压") },
            { 0x1A92F4, (2, CanMsgType.ExecuteVoltageEncoding, "执行电压编码") },

            // 响应消息 - 读取设备信息
            { 0x11A8F4, (8, CanMsgType.ReadVersion, "读取版本信息") },
            { 0x11ACF4, (2, CanMsgType.ReadDeviceType, "读取设备类型") },

            // 设备操作
            { 0x11A7F4, (8, CanMsgType.ExecuteSelfCheck, "执行设备自检") },
            { 0x11ADF4, (8, CanMsgType.ReadSensorInfo, "读取传感器类型及数量信息") },
            { 0x11A9F4, (8, CanMsgType.ClearFault, "清除故障") },
            { 0x11A6F4, (8, CanMsgType.ValveStart, "分阀启动") },

            // 传感器数据
            { 0x11A1F4, (8, CanMsgType.ReadTemperature, "读取温度数据") },
            { 0x11A2F4, (8, CanMsgType.ReadSmoke, "读取烟雾数据") },
            { 0x11A3F4, (8, CanMsgType.ReadAlcohol, "读取酒精数据") },
            { 0x11A4F4, (8, CanMsgType.ReadHydrogen, "读取氢气数据") },
            { 0x11A5F4, (8, CanMsgType.ReadCO, "读取一氧化碳数据") },
            { 0x11B2F4, (8, CanMsgType.ReadTempHumidity, "温湿度测试") },

            // 系统维护
            { 0x11B1F4, (5, CanMsgType.ReadCOSensitivity, "读取一氧化碳灵敏度") },
            { 0x11AAF4, (5, CanMsgType.WriteCOSensitivity, "写入一氧化碳灵敏度") },
            { 0x11ABF4, (7, CanMsgType.ExecuteCOZeroCalibration, "执行一氧化碳零点校准") },
            { 0x11AEF4, (8, CanMsgType.ReadSmokeSensitivity, "读取烟雾灵敏度") },
            { 0x11AFF4, (8, CanMsgType.WriteSmokeSensitivity, "写入烟雾灵敏度") },
            { 0x11B0F4, (8, CanMsgType.SmokeSensitivityResetDefault, "烟雾灵敏度重置默认值") }
        };

        public AgreementResponse<VerifiedMsgInfo> VerifyMsgType(AgreementRequest<CanFrame> request)
        {
            CanFrame msg = request.RequestData;
            // Standard frames and IDs below 0x10000000 are rejected before any table lookup.
            if (!ValidateExtendedMsg(msg))
            {
                return new AgreementResponse<VerifiedMsgInfo>(new Exception("消息ID类型不符合"));
            }

            // 1. 提取特征码 (高21位) & 2. 提取设备号 (最后8位)
            uint signature = msg.Id >> 8;
            
            // 3. 数据长度校验
            if (_protocolRules.TryGetValue(signature, out var rule))
            {
                // The payload length must match the rule exactly. The six barcode read IDs all map
                // to ReadBarcode, so the type alone doesn't say which of those frames arrived.
                if (msg.Data.Span.Length != rule.Length)
                {
                    return new AgreementResponse<VerifiedMsgInfo>(new Exception($"{rule.Name} 长度不符合，预期 {rule.Length}"));
                }

                // For ID 0x11A1F405 the signature is 0x11A1F4 (temperature data, expected length
                // 8) and the device number is 5, the same byte ParseExtendedMsgId returns.
                byte deviceId = (byte)(msg.Id & 0xFF);
                return new AgreementResponse<VerifiedMsgInfo>(new VerifiedMsgInfo() { Type = rule.Type , DeviceId = deviceId }, msg: "验证成功");
            }

            // A signature missing from the table is reported in hexadecimal, without the device
            // byte.
            return new AgreementResponse<VerifiedMsgInfo>(new Exception($"未知的消息特征码: {signature:X}"));
        }
    }
}
