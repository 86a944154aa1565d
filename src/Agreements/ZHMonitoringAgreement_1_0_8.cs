/*
 * Builds extended-frame CAN command messages for a monitoring device protocol, and checks and
 * decodes the replies those commands produce. Each Create method packs a fixed ID and a short
 * payload into a CanMessageModel; request IDs are a six-hex-digit prefix ending in F5, shifted
 * left 8, with 0xF4 in the low byte. Replies are recognised by ID >> 8, where the prefix ends in
 * F4 and the low byte holds the device ID, for example request 0x11A8F5F4 and reply 0x11A8F403.
 * VerifyMsgType classifies any reply through the shared _protocolRules table, while each
 * single-command Verify method checks one prefix and payload length through
 * ParseExtendedResponseId. The Parse methods then read Data at fixed byte positions without
 * rechecking its length, so they depend on a Verify check having passed; any out-of-range index is
 * caught and returned as an error response.
 */
using CanLink.Core.Models;
using System;
using System.Collections.Generic;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;
using SensorTypes = SyneZo.Agreement.Enums.SensorTypes;

namespace SyneZo.Agreement.Agreements
{
    /// <summary>
    /// ZH监控协议-1.0.8
    /// </summary>
    public class ZHMonitoringAgreement_1_0_8
    {
        /// <summary>
        /// 协议规则：Key 为消息ID右移8位得到的特征码，Value 包含预期 DataLength、消息类型和描述
        /// </summary>
        private readonly Dictionary<uint, (int DataLength, CanMsgType MsgType, string Description)> _protocolRules = new Dictionary<uint, (int DataLength, CanMsgType MsgType, string Description)>
        {
            { 0x1A22F5, (5,  CanMsgType.AutoEncoding,                 "自动编码") },
            { 0x1A90F4, (8,  CanMsgType.ExecuteSingleEncoding,        "执行单项编码") },
            { 0x1A91F4, (2,  CanMsgType.ReadEncodingVoltage,          "读取编码电压") },
            { 0x1A92F4, (2,  CanMsgType.ExecuteVoltageEncoding,       "执行电压编码") },

            { 0x11A8F4, (8,  CanMsgType.ReadVersion,                  "读取版本信息") },
            { 0x11ACF4, (2,  CanMsgType.ReadDeviceType,               "读取设备类型") },
            { 0x11A7F4, (8,  CanMsgType.ExecuteSelfCheck,             "执行设备自检") },
            { 0x11ADF4, (8,  CanMsgType.ReadSensorInfo,               "读取传感器类型及数量信息") },
            { 0x11A9F4, (8,  CanMsgType.ClearFault,                   "清除故障") },
            { 0x11A6F4, (8,  CanMsgType.ValveStart,                   "分阀启动") },
            { 0x11A1F4, (8,  CanMsgType.ReadTemperature,              "读取温度数据") },
            { 0x11A2F4, (8,  CanMsgType.ReadSmoke,                    "读取烟雾数据") },
            { 0x11A3F4, (8,  CanMsgType.ReadAlcohol,                  "读取酒精数据") },
            { 0x11A4F4, (8,  CanMsgType.ReadHydrogen,                 "读取氢气数据") },
            { 0x11A5F4, (8,  CanMsgType.ReadCO,                       "读取一氧化碳数据") },
            { 0x11B1F4, (5,  CanMsgType.ReadCOSensitivity,            "读取一氧化碳灵敏度") },
            { 0x11AAF4, (5,  CanMsgType.WriteCOSensitivity,           "写入一氧化碳灵敏度") },
            { 0x11ABF4, (7,  CanMsgType.ExecuteCOZeroCalibration,     "执行一氧化碳零点校准") },
            { 0x11AEF4, (8,  CanMsgType.ReadSmokeSensitivity,         "读取烟雾灵敏度") },
            { 0x11AFF4, (8,  CanMsgType.WriteSmokeSensitivity,        "写入烟雾灵敏度") },
            { 0x11B0F4, (8,  CanMsgType.SmokeSensitivityResetDefault, "烟雾灵敏度重置默认值") },
        };


        #region 私有方法
        /// <summary>
        /// 查验扩展消息格式
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool ValidateExtendedMsg(CanMessageModel msg)
        {
            // Both conditions must hold: the frame is flagged extended and its ID is at least
            // 0x10000000. Every request and reply ID built or expected in this class starts with
            // 0x1, so it clears the threshold, while a standard frame or a small extended ID fails
            // here before any prefix comparison or table lookup.
            return msg.IsExtended && (msg.ID >= 0x10000000);
        }

        /// <summary>
        /// 查验扩展消息格式并解析ID
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="verifyId"></param>
        /// <param name="dataLength"></param>
        /// <returns></returns>
        private AgreementResponse<byte> ParseExtendedResponseId(CanMessageModel msg, uint verifyId, int dataLength)
        {
            // Shared by the single-command Verify methods. It returns the device byte on success,
            // or a response carrying an exception that names the first failed check, in the order
            // frame type, ID prefix, payload length.
            try
            {
                if (!ValidateExtendedMsg(msg))
                    return new AgreementResponse<byte>(new Exception("消息ID类型不符合"), string.Empty);

                // Only the bits above the low byte are compared, so any device ID is accepted.
                // Example: reply 0x11A8F403 with verifyId 0x11A8F4 passes, because 0x11A8F403 >> 8
                // = 0x11A8F4.
                if ((msg.ID >> 8) != verifyId)
                    return new AgreementResponse<byte>(new Exception("消息ID信息不符合"), string.Empty);

                // The length must match exactly, so a reply one byte short or long fails even when
                // its ID matched. A null Data array throws at .Length and ends up in the catch
                // below.
                if (msg.Data.Length != dataLength)
                    return new AgreementResponse<byte>(new Exception("消息内容长度不符合"), string.Empty);

                // The byte handed back is the reply ID's low 8 bits, the same value every Parse
                // method reads as DeviceId.
                return new AgreementResponse<byte>(ParseExtendedMsgId(msg.ID), "消息验证成功");
            }
            catch (Exception ex)
            {
                // Any exception, for example one raised by a null message inside
                // ValidateExtendedMsg, is returned in the response rather than thrown to the
                // caller.
                return new AgreementResponse<byte>(ex, "消息验证异常");
            }
        }
        #endregion

        #region 公开方法
        /// <summary>
        /// 解析扩展ID中的设备ID
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public byte ParseExtendedMsgId(uint msgId)
        {
            try
            {
                // Keeps only bits 0–7 of the ID. Example: 0x11A8F403 & 0xFF = 0x03, and 0x1A22F5F4
                // gives 0xF4.
                return (byte)(msgId & 0xFF);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        #endregion


        #region 消息创建-创建指令消息

        /// <summary>
        /// 创建执行单项编码消息
        /// </summary>
        /// <param name="deviceIndex">0xFF表示广播，执行电压编码的最大个数，不能大于64</param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteSingleEncodingMsg(byte deviceIndex)
        {
            // The prefix shifted left 8 and ORed with 0xF4 gives 0x1A90F5F4. The reply is matched
            // on prefix 0x1A90F4 instead, with the device ID in its low byte.
            uint canId = (0x1A90F5 << 8) | 0xF4;
            // Eight-byte payload with the target index in byte 1. ParseExecuteSingleEncodingMsg
            // later compares the reply's Data[1] with the reply ID's low byte.
            byte[] data = new byte[] { 0x01, deviceIndex, 0x03, 0x01, 0x00, 0x00, 0x00, 0x00 };
            // The length argument passed to Create equals the data array's length in every Create
            // method here, so both must change together if a payload changes.
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 8, true), "");
        }
        /// <summary>
        /// 创建读取编码电压消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadEncodingVoltageMsg()
        {
            // The payload is one zero byte. The reply must be 2 bytes, which
            // ParseReadEncodingVoltageMsg reads as a high byte followed by a low byte.
            uint canId = (0x1A91F5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建执行电压编码消息
        /// </summary>
        /// <param name="encodingByte"></param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteVoltageEncodingMsg(EncodingByte encodingByte)
        {
            uint canId = (0x1A92F5 << 8) | 0xF4;
            // The voltage high byte, the voltage low byte and then the encoding ID. The high/low
            // pair uses the same order in which ParseReadEncodingVoltageMsg fills an EncodingByte
            // from Data[0] and Data[1].
            byte[] data = new byte[] { encodingByte.VoltageByteHigh, encodingByte.VoltageByteLow, encodingByte.EncodingId };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 3, true), "");
        }

        /// <summary>
        /// 创建进入或退出调试模式消息
        /// </summary>
        /// <param name="isEnter">true-进入调试模式，false-退出调试模式</param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateEnterDebugModeMsg(bool isEnter)
        {
            // No key in _protocolRules starts with 0x1A23, and no Verify or Parse method here uses
            // that prefix, so VerifyMsgType does not classify frames from this command's family.
            uint canId = (0x1A23F5 << 8) | 0xF4;
            byte typeFlag = (byte)(isEnter ? 0x01 : 0x00);
            byte[] data = new byte[] { typeFlag };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建自动编码消息
        /// </summary>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateAutoEncodingMsg(byte startIndex, byte count)
        {
            // The request prefix 0x1A20F5 differs from the reply that VerifyAutoEncodingMsg
            // requires, which is the full ID 0x1A22F5F4 and not a prefix followed by a device
            // byte.
            uint canId = (0x1A20F5 << 8) | 0xF4;
            // The byte order is mode 0x02, then count, then start index, the reverse of the
            // parameter order. Example: CreateAutoEncodingMsg(1, 10) sends {0x02, 0x0A, 0x01}.
            // ParseAutoEncodingMsg reads the reply's count from Data[1] and its start index from
            // Data[2], the same positions.
            byte[] data = new byte[] { 0x02, count, startIndex };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 3, true), "");
        }

        /// <summary>
        /// 创建读取设备版本号消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadVersionMsg()
        {
            // The reply is 8 bytes. ParseReadVersionMsg turns Data[0..5] into a dotted version
            // string and a date string.
            uint canId = (0x11A8F5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建执行设备自检消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteSelfCheckMsg()
        {
            // The reply is 8 bytes. Its Data[0] holds the per-sensor fault flags that
            // ParseExecuteSelfCheckMsg reads.
            uint canId = (0x11A7F5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建读取传感器类型及数量消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadSensorInfoMsg()
        {
            // The reply is 8 bytes. ParseReadSensorInfoMsg reads Data[0..5], one byte per sensor
            // type.
            uint canId = (0x11ADF5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建读取温度消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadTemperatureMsg()
        {
            // The reading commands for temperature, smoke, alcohol, hydrogen and CO differ only in
            // their prefix. Each reply is 8 bytes holding up to four two-byte readings.
            uint canId = (0x11A1F5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建读取烟雾消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadSmokeMsg()
        {
            // The reply is decoded into raw 16-bit counts, with no scaling, by ParseReadSmokeMsg.
            uint canId = (0x11A2F5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建读取酒精消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadAlcoholMsg()
        {
            // ParseReadAlcoholMsg scales this reply according to the DeviceType supplied by the
            // caller.
            uint canId = (0x11A3F5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建读取氢气消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadHydrogenMsg()
        {
            // ParseReadHydrogenMsg decodes this reply into raw counts.
            uint canId = (0x11A4F5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建读取CO消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadCOMsg()
        {
            // ParseReadCOMsg decodes this reply into raw counts, unlike the /1000 scaling used for
            // CO sensitivity.
            uint canId = (0x11A5F5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建分阀启动消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateValveStartMsg()
        {
            // The pair 0x01, 0xFE is exactly what ParseValveStartMsg expects back in Data[0] and
            // Data[1]. Any other echo is reported as a fault.
            uint canId = (0x11A6F5 << 8) | 0xF4;
            byte[] data = new byte[2] { 0x01, 0xFE };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 2, true), "");
        }

        /// <summary>
        /// 创建清除故障消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateClearFaultMsg()
        {
            // ParseClearFaultMsg does not inspect the reply payload, so any reply that passes
            // VerifyClearFaultMsg (8 bytes) counts as success.
            uint canId = (0x11A9F5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建读取CO灵敏度消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadCOSensitivityMsg()
        {
            // Byte 0 is 0x01, which ParseReadCOSensitivityMsg requires to come back in the reply's
            // Data[0].
            uint canId = (0x11B1F5 << 8) | 0xF4;
            byte[] data = new byte[2] { 0x01, 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 2, true), "");
        }

        /// <summary>
        /// 创建写入CO灵敏度消息
        /// </summary>
        /// <param name="deviceId"></param>
        /// <param name="coSsensitivity"></param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateWriteCOSensitivityMsg(byte deviceId, double coSsensitivity)
        {
            uint canId = (0x11AAF5 << 8) | 0xF4;
            // The sensitivity is scaled by 1000 and rounded to a whole count. Math.Round without a
            // mode rounds midpoints to the even integer. Example: 1.234 becomes 1234.
            double coCenv = Math.Round(coSsensitivity * 1000);
            // The division happens in double, so the byte cast drops the fraction. Example: 1234 /
            // 256 = 4.82 gives a high byte of 4, and 1234 % 256 gives a low byte of 210 (0xD2); 4
            // * 256 + 210 = 1234.
            byte coCenvH = (byte)(coCenv / 256);
            byte coCenvL = (byte)(coCenv % 256);
            // The layout is 0x01, 0x00, device ID, high byte, low byte. ParseWriteCOSensitivityMsg
            // expects the same positions in the reply, except that Data[1] must be 0xFF there.
            byte[] data = new byte[5] { 0x01, 0x00, deviceId, coCenvH, coCenvL };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 5, true), "");
        }

        /// <summary>
        /// 创建执行CO零点校准消息
        /// </summary>
        /// <param name="index">校零序号</param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteCOZeroCalibrationMsg(byte index = 0x00)
        {
            uint canId = (0x11ABF5 << 8) | 0xF4;
            // The bytes are 0x01, index, 0x01. ParseExecuteCOZeroCalibrationMsg does not compare
            // the reply with index; it checks Data[1] for 0xFF and Data[2] against the reply ID's
            // low byte.
            byte[] data = new byte[3] { 0x01, index, 0x01 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 3, true), "");
        }

        /// <summary>
        /// 创建读取设备类型和自动编码方式消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadDeviceTypeMsg()
        {
            // The reply is 2 bytes, a device type code and an auto-encoding mode, which
            // ParseReadDeviceTypeMsg maps to enums.
            uint canId = (0x11ACF5 << 8) | 0xF4;
            byte[] data = new byte[1] { 0x00 };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 1, true), "");
        }

        /// <summary>
        /// 创建读取烟雾灵敏度消息
        /// </summary>
        /// <param name="deviceIndex">从0开始的序号</param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadSmokeSensitivityMsg(byte deviceIndex)
        {
            uint canId = (0x11AEF5 << 8) | 0xF4;
            // Byte 0 is 0x00 for a read. The write and reset commands put 0x01 and 0x02 in the
            // same slot, and each smoke-sensitivity Parse method checks its own code in the
            // reply's Data[0].
            byte[] data = new byte[2] { 0x00, deviceIndex };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 2, true), "");
        }

        /// <summary>
        /// 创建写入烟雾灵敏度消息
        /// </summary>
        /// <param name="deviceIndex">从0开始的序号</param>
        /// <param name="smokeValue"></param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateWriteSmokeSensitivityMsg(byte deviceIndex, int smokeValue)
        {
            uint canId = (0x11AFF5 << 8) | 0xF4;
            // Integer division and remainder split the value into two bytes. Example: 1000 gives a
            // high byte of 3 and a low byte of 232, since 3 * 256 + 232 = 1000.
            byte smokeValueH = (byte)(smokeValue / 256);
            byte smokeValueL = (byte)(smokeValue % 256);
            // The request is four bytes, while the reply is 8. The reply is parsed with the smoke
            // value's high/low pair at Data[3] and Data[4], in the same order as here.
            byte[] data = new byte[4] { 0x01, deviceIndex, smokeValueH, smokeValueL };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 4, true), "");
        }

        /// <summary>
        /// 创建烟雾灵敏度重置默认值消息
        /// </summary>
        /// <param name="deviceIndex">从0开始的序号</param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateSmokeSensitivityResetDefaultMsg(byte deviceIndex)
        {
            uint canId = (0x11B0F5 << 8) | 0xF4;
            // 0x02 marks a reset. ParseSmokeSensitivityResetDefaultMsg requires 0x02 back in
            // Data[0].
            byte[] data = new byte[2] { 0x02, deviceIndex };
            return new AgreementResponse<CanMessageModel>(CanMessageModel.Create(canId, data, 2, true), "");
        }
        #endregion


        #region 消息验证-验证指令响应消息

        /// <summary>
        /// 验证消息类型
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<VerifiedMsgInfo> VerifyMsgType(AgreementRequest<CanMessageModel> request)
        {
            // Classifies a reply without knowing which command it answers. There is no try/catch
            // here, so a null request, a null message or a null Data array propagates as an
            // exception instead of becoming an error response.
            var msg = request.RequestData;

            if (!ValidateExtendedMsg(msg))
                return new AgreementResponse<VerifiedMsgInfo>(new Exception("消息ID类型不符合"), string.Empty);

            // The table key is the ID with its low byte removed. Example: 0x11A1F407 gives
            // 0x11A1F4, which maps to ReadTemperature with an expected length of 8 and device
            // 0x07.
            uint extractId = (msg.ID >> 8);
            // Auto-encoding is the only table key ending in F5. Its reply ID is the fixed value
            // 0x1A22F5F4, so for that entry DeviceId comes out as 0xF4.
            if (_protocolRules.TryGetValue(extractId, out var rule))
            {
                // Length is checked only after the prefix is known, because the table gives each
                // command its own size: 2, 5, 7 or 8 bytes.
                if (msg.Data.Length != rule.DataLength)
                    return new AgreementResponse<VerifiedMsgInfo>(new Exception($"{rule.Description} 长度不符合，预期 {rule.DataLength}"), string.Empty);

                // The same low-byte extraction that ParseExtendedMsgId performs.
                byte deviceId = (byte)(msg.ID & 0xFF);
                return new AgreementResponse<VerifiedMsgInfo>(new VerifiedMsgInfo { Type = rule.MsgType, DeviceId = deviceId }, "验证成功");
            }
            else
            {
                // The unmatched prefix is printed in uppercase hex without a 0x marker, for
                // example 1A23F4.
                return new AgreementResponse<VerifiedMsgInfo>(new Exception($"未知的消息特征码: {extractId:X}"), string.Empty);
            }

        }

        /// <summary>
        /// 验证执行单项编码消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyExecuteSingleEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // Each single-command Verify method passes the reply prefix and length that
            // _protocolRules lists for its command, so it accepts exactly the frames that
            // VerifyMsgType would map to that command.
            return ParseExtendedResponseId(msg, 0x1A90F4, 8);
        }

        /// <summary>
        /// 验证读取电压编码消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadEncodingVoltageMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // The reply is two bytes: the voltage high byte and the voltage low byte.
            return ParseExtendedResponseId(msg, 0x1A91F4, 2);
        }

        /// <summary>
        /// 验证执行编码方式消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyExecuteVoltageEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // The reply is two bytes: a status in Data[0] and the echoed device ID in Data[1], as
            // ParseExecuteVoltageEncodingMsg reads them.
            return ParseExtendedResponseId(msg, 0x1A92F4, 2);
        }

        /// <summary>
        /// 验证自动编码方式消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse VerifyAutoEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                if (!ValidateExtendedMsg(msg))
                    return new AgreementResponse(new Exception("消息ID类型不符合"), string.Empty);

                // The whole ID is compared, not ID >> 8, so the low byte must also be 0xF4. Unlike
                // the other Verify methods, this one returns no device byte.
                if (msg.ID != ((0x1A22F5 << 8) | 0xF4))
                    return new AgreementResponse(new Exception("消息ID信息不符合"), string.Empty);

                // Five bytes: status, count, start index, end index and success count, as
                // ParseAutoEncodingMsg reads them.
                if (msg.Data.Length != 5)
                    return new AgreementResponse(new Exception("消息内容长度不符合"), string.Empty);

                return new AgreementResponse("消息验证成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse(ex, "消息验证异常");
            }
        }

        /// <summary>
        /// 验证读取版本信息消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadVersionMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // The reply must be 8 bytes, though ParseReadVersionMsg reads only Data[0..5].
            return ParseExtendedResponseId(msg, 0x11A8F4, 8);
        }

        /// <summary>
        /// 验证读取执行设备自检消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyExecuteSelfCheckMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // The length is checked here; ParseExecuteSelfCheckMsg uses only Data[0].
            return ParseExtendedResponseId(msg, 0x11A7F4, 8);
        }

        /// <summary>
        /// 验证读取传感器类型和数量消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadSensorInfoMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11ADF4, 8);
        }

        /// <summary>
        /// 验证读取温度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadTemperatureMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // The four-reading replies for temperature, smoke, alcohol, hydrogen and CO are all
            // checked for exactly 8 bytes.
            return ParseExtendedResponseId(msg, 0x11A1F4, 8);
        }

        /// <summary>
        /// 验证读取烟雾消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadSmokeMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11A2F4, 8);
        }

        /// <summary>
        /// 验证读取酒精消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadAlcoholMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11A3F4, 8);
        }

        /// <summary>
        /// 验证读取氢气消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadHydrogenMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11A4F4, 8);
        }

        /// <summary>
        /// 验证读取CO消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadCOMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11A5F4, 8);
        }
        /// <summary>
        /// 验证分阀启动消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyValveStartMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11A6F4, 8);
        }

        /// <summary>
        /// 验证清除故障消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyClearFaultMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11A9F4, 8);
        }

        /// <summary>
        /// 验证读取CO灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // Five bytes: status 0x01, result 0xFF, device ID, then the value's high and low
            // bytes.
            return ParseExtendedResponseId(msg, 0x11B1F4, 5);
        }

        /// <summary>
        /// 验证写入CO灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyWriteCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11AAF4, 5);
        }

        /// <summary>
        /// 验证执行CO零点校准消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyExecuteCOZeroCalibrationMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // Seven bytes: two status bytes, the device ID, the CO value pair and the zero-voltage
            // pair.
            return ParseExtendedResponseId(msg, 0x11ABF4, 7);
        }

        /// <summary>
        /// 验证读取设备类型和自动编码方式消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadDeviceTypeMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // Two bytes: the device type code and the auto-encoding mode.
            return ParseExtendedResponseId(msg, 0x11ACF4, 2);
        }

        /// <summary>
        /// 验证读取烟雾灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            // The three smoke-sensitivity replies share one 8-byte layout: operation code, device
            // index, 0xFF status, smoke pair, sensitivity pair. Data[7] is not read.
            return ParseExtendedResponseId(msg, 0x11AEF4, 8);
        }

        /// <summary>
        /// 验证写入烟雾灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyWriteSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11AFF4, 8);
        }

        /// <summary>
        /// 验证烟雾灵敏度重置默认值消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifySmokeSensitivityResetDefaultMsg(AgreementRequest<CanMessageModel> request)
        {
            var msg = request.RequestData;
            return ParseExtendedResponseId(msg, 0x11B0F4, 8);
        }


        #endregion

        #region 响应解析-解析响应数据消息

        /// <summary>
        /// 解析单项消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<EncodingResult> ParseExecuteSingleEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                // The device ID comes from the reply frame's low byte, not from the payload.
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                // Data[0] must be 0xFF for success. On failure the response still carries
                // DeviceId, but Result is not set.
                if (msg.Data[0] != 0xFF)
                    return new AgreementResponse<EncodingResult>(new EncodingResult { DeviceId = deviceIndex }, new Exception("单项编码失败"), string.Empty);

                // The payload must echo the same ID as the frame's low byte. A mismatch is
                // reported separately from an encoding failure.
                if (deviceIndex != msg.Data[1])
                    return new AgreementResponse<EncodingResult>(new EncodingResult { DeviceId = deviceIndex }, new Exception("单项编码ID异常"), string.Empty);

                return new AgreementResponse<EncodingResult>(new EncodingResult { Result = true, DeviceId = deviceIndex }, "单项编码成功");
            }
            catch (Exception ex)
            {
                // Exceptions, such as indexing a Data array shorter than two bytes, return an
                // error response with no EncodingResult.
                return new AgreementResponse<EncodingResult>(ex, "单项编码解析异常");
            }

        }

        /// <summary>
        /// 解析读取编码电压消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<EncodingByte> ParseReadEncodingVoltageMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                
                // Data[0] is the high-order part and Data[1] the low-order part: Data = {0x12,
                // 0x34} gives 0x12 * 256 + 0x34 = 4660 (0x1234).
                return new AgreementResponse<EncodingByte>(new EncodingByte
                {
                    DeviceId = deviceIndex,
                    VoltageByteHigh = msg.Data[0],
                    VoltageByteLow = msg.Data[1],
                    VoltageValue = msg.Data[0] * 256 + msg.Data[1]
                }, "编码电压读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingByte>(ex, "编码电压读取异常");
            }
        }

        /// <summary>
        /// 解析执行电压编码方式消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<EncodingResult> ParseExecuteVoltageEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                // These are the same two checks as for single encoding: status 0xFF first, then
                // Data[1] against the ID's low byte. The 2-byte reply holds nothing else.
                if (msg.Data[0] != 0xFF)
                    return new AgreementResponse<EncodingResult>(new EncodingResult { DeviceId = deviceIndex }, new Exception("执行电压编码失败"), string.Empty);
                if (deviceIndex != msg.Data[1])
                    return new AgreementResponse<EncodingResult>(new EncodingResult { DeviceId = deviceIndex }, new Exception("执行电压编码ID异常"), string.Empty);

                return new AgreementResponse<EncodingResult>(new EncodingResult { Result = true, DeviceId = deviceIndex }, "执行电压编码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingResult>(ex, "执行电压编码解析异常");
            }
        }

        /// <summary>
        /// 解析自动编码方式消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<AutoEncodingResult> ParseAutoEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                // The reply ID carries no device byte, so the result comes from the payload alone.
                // Data[0] equal to 0xFF sets Result, followed by count, start index, end index and
                // success count.
                var result = new AutoEncodingResult()
                {
                    Result = msg.Data[0] == 0xFF,
                    Count = msg.Data[1],
                    StartIndex = msg.Data[2],
                    EndIndex = msg.Data[3],
                    SuccessCount = msg.Data[4],
                };
                // On failure the decoded counts are still returned alongside the exception, so
                // fields such as SuccessCount remain available.
                if (result.Result != true)
                    return new AgreementResponse<AutoEncodingResult>(result, new Exception("自动编码失败"), string.Empty);

                return new AgreementResponse<AutoEncodingResult>(result, "自动编码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<AutoEncodingResult>(ex, "自动编码解析异常");
            }
        }

        /// <summary>
        /// 解析读取传感器类型和数量消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorTypeInfo> ParseReadSensorInfoMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                // Bytes 0–5 are taken in the order temperature, smoke, CO, hydrogen, alcohol, air
                // pressure. Alcohol comes from Data[4] and CO from Data[2], which differs from the
                // order of the assignments below. Data[6] and Data[7] are not read.
                var tc = msg.Data[0].ExtractHighAndLowNibbles();
                var sc = msg.Data[1].ExtractHighAndLowNibbles();

                var coc = msg.Data[2].ExtractHighAndLowNibbles();
                var hc = msg.Data[3].ExtractHighAndLowNibbles();

                var ac = msg.Data[4].ExtractHighAndLowNibbles();
                var apc = msg.Data[5].ExtractHighAndLowNibbles();
                // Only the High part of each pair is stored as that sensor type's count. The
                // nested initializer sets entries on the collection that the new SensorTypeInfo
                // already holds, rather than assigning a new one, so SensorInfo must be non-null
                // after construction.
                return new AgreementResponse<SensorTypeInfo>(new SensorTypeInfo
                {
                    DeviceId = deviceIndex,
                    SensorInfo =
                    {
                        [SensorTypes.Temperature] = tc.High,
                        [SensorTypes.Smoke] = sc.High,
                        [SensorTypes.Alcohol] = ac.High,
                        [SensorTypes.CO] = coc.High,
                        [SensorTypes.Hydrogen] = hc.High,
                        [SensorTypes.AirPressure] = apc.High,
                    },
                }, "获取传感器类型和数量成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorTypeInfo>(ex, "获取传感器类型和数量解析异常");
            }
        }

        /// <summary>
        /// 解析读取设备版本消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<VersionInfo> ParseReadVersionMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                var vInfo = new VersionInfo
                {
                    DeviceId = deviceIndex
                };
                // Bytes 0–2 are printed as plain decimals joined by dots, so 1, 2, 3 gives 1.2.3.
                vInfo.VersionSoftware = $"{msg.Data[0]}.{msg.Data[1]}.{msg.Data[2]}";
                // A literal 20 is followed by bytes 3–5, each in the 00 custom format. That pads
                // each byte to at least two digits (5 becomes 05, 12 stays 12), and a byte above
                // 99 prints three digits, which lengthens the string.
                vInfo.VersionDate = $"20{msg.Data[3]:00}{msg.Data[4]:00}{msg.Data[5]:00}";
                // The complete string joins the version and the date string with an underscore.
                vInfo.VersionComplete = $"{vInfo.VersionSoftware}_{vInfo.VersionDate}";
                return new AgreementResponse<VersionInfo>(vInfo, "版本解析成功");

            }
            catch (Exception ex)
            {
                return new AgreementResponse<VersionInfo>(ex, "版本解析异常");
            }
        }

        /// <summary>
        /// 解析执行设备自检消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<DeviceSelfCheckInfo> ParseExecuteSelfCheckMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                var result = new DeviceSelfCheckInfo
                {
                    Result = true,
                    DeviceId = deviceIndex,
                };
                // ByteToBinaryArray is called with true, and its first five entries are read as
                // fault flags in the order temperature, smoke, alcohol, CO, hydrogen. Any later
                // entries are ignored.
                var ssList = msg.Data[0].ByteToBinaryArray(true);
                if (ssList[0] == 1) result.SelfCheckResult.Add("温度传感器故障");
                if (ssList[1] == 1) result.SelfCheckResult.Add("烟雾传感器故障");
                if (ssList[2] == 1) result.SelfCheckResult.Add("酒精传感器故障");
                if (ssList[3] == 1) result.SelfCheckResult.Add("一氧化碳传感器故障");
                if (ssList[4] == 1) result.SelfCheckResult.Add("氢气传感器故障");
                // Any flagged sensor turns the response into an error that still carries the full
                // list of fault texts.
                if (result.SelfCheckResult.Count > 0)
                    return new AgreementResponse<DeviceSelfCheckInfo>(result, new Exception("自检失败"), string.Empty);

                return new AgreementResponse<DeviceSelfCheckInfo>(result, "自检成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceSelfCheckInfo>(ex, "自检解析异常");
            }
        }

        /// <summary>
        /// 解析读取温度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadTemperatureMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                // Reading replies arrive wrapped in SensorRequestModel because decoding uses a
                // SensorCount taken from the caller rather than from the frame; alcohol decoding
                // also uses the caller's DeviceType.
                var requestData = request.RequestData;
                CanMessageModel msg = requestData.CanMsgInfo;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceIndex,
                    SensorCount = requestData.SensorCount
                };
                // Each sensor occupies two bytes, high byte first, at Data[2i] and Data[2i+1], so
                // an 8-byte reply holds at most four readings. A larger SensorCount indexes past
                // the array and the catch returns no partial list. A zero count yields an empty
                // list.
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // The raw value is divided by 100 and then reduced by 40. Example: 0x1B, 0x58
                    // gives 7000, so 70.00 − 40 = 30.0, and a raw 0 gives −40.0.
                    double tempValue = ((msg.Data[i * 2] * 256) + msg.Data[(2 * i) + 1]) / 100.0 - 40;
                    result.SensorValues.Add(tempValue);
                }
                return new AgreementResponse<SensorDataInfo>(result, "获取温度数据成功");

            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "温度数据解析异常");
            }
        }

        /// <summary>
        /// 解析读取烟雾消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadSmokeMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var requestData = request.RequestData;
                CanMessageModel msg = requestData.CanMsgInfo;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceIndex,
                    SensorCount = requestData.SensorCount
                };
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // Smoke readings are stored as the raw 16-bit count, 0–65535, with no scaling.
                    int tempValue = ((msg.Data[i * 2] * 256) + msg.Data[(2 * i) + 1]);
                    result.SensorValues.Add(tempValue);
                }
                return new AgreementResponse<SensorDataInfo>(result, "获取烟雾数据成功");

            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "烟雾数据解析异常");
            }
        }

        /// <summary>
        /// 解析读取酒精消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadAlcoholMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var requestData = request.RequestData;
                CanMessageModel msg = requestData.CanMsgInfo;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceIndex,
                    SensorCount = requestData.SensorCount
                };
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // This is the raw 16-bit count before any device-specific scaling.
                    double tempValue = ((msg.Data[i * 2] * 256) + msg.Data[(2 * i) + 1]);
                    // Scaling depends on DeviceType. Types not listed below, such as unrecognised
                    // values, keep the raw count, which is still rounded.
                    switch (requestData.DeviceType)
                    {
                        case DeviceTypes.EEM07_M01:
                        case DeviceTypes.EEM07_M05:
                        case DeviceTypes.EEM18_Box:
                        case DeviceTypes.EEM18_M12:
                            // For these device types, a raw value of 4095 maps to 5. Example: 2048
                            // * 5 / 4095 ≈ 2.50061, which the rounding below turns into 2.501.
                            tempValue = (tempValue * 5) / 4095.0;
                            break;
                        case DeviceTypes.ES01_External:
                        case DeviceTypes.ES01_External_ALDETOR:
                        case DeviceTypes.ES01_M05:
                            // For the ES01 types, 2048 * 3.3 / 4095 ≈ 1.6504, which
                            // rounds to 1.65 below.
                            tempValue = (tempValue * 3.3) / 4095.0;
                            break;
                    }
                    // Math.Round with a digit count uses midpoint-to-even by default.
                    tempValue = Math.Round(tempValue, 3);
                    result.SensorValues.Add(tempValue);
                }
                return new AgreementResponse<SensorDataInfo>(result, "获取酒精数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "酒精数据解析异常");
            }
        }

        /// <summary>
        /// 解析读取氢气消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadHydrogenMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var requestData = request.RequestData;
                CanMessageModel msg = requestData.CanMsgInfo;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceIndex,
                    SensorCount = requestData.SensorCount
                };
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // Hydrogen readings are raw counts, decoded exactly like smoke readings.
                    int tempValue = ((msg.Data[i * 2] * 256) + msg.Data[(2 * i) + 1]);
                    result.SensorValues.Add(tempValue);

                }
                return new AgreementResponse<SensorDataInfo>(result, "获取氢气数据成功");

            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "氢气数据解析异常");
            }
        }

        /// <summary>
        /// 解析读取一氧化碳消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadCOMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var requestData = request.RequestData;
                CanMessageModel msg = requestData.CanMsgInfo;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceIndex,
                    SensorCount = requestData.SensorCount
                };
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // CO readings also stay as raw counts; only the CO sensitivity and calibration
                    // parsers divide by 1000.
                    int tempValue = ((msg.Data[i * 2] * 256) + msg.Data[(2 * i) + 1]);
                    result.SensorValues.Add(tempValue);

                }
                return new AgreementResponse<SensorDataInfo>(result, "获取一氧化碳数据成功");

            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "一氧化碳数据解析异常");
            }
        }

        /// <summary>
        /// 解析分阀启动消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<AlarmInfo> ParseValveStartMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                // Both bytes must match the request payload 0x01, 0xFE. If either differs, the
                // response reports a valve-start fault that still carries DeviceId.
                if (msg.Data[0] != 0x01 || msg.Data[1] != 0xFE)
                    return new AgreementResponse<AlarmInfo>(new AlarmInfo { DeviceId = deviceIndex }, new Exception("分阀启动状态异常"), string.Empty);

                return new AgreementResponse<AlarmInfo>(new AlarmInfo { Result = true, DeviceId = deviceIndex }, "分阀启动成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<AlarmInfo>(ex, "分阀启动解析异常");
            }
        }

        /// <summary>
        /// 解析清除故障消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<ClearFaultInfo> ParseClearFaultMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                // No payload field is checked, so success depends only on RequestData being
                // readable.
                return new AgreementResponse<ClearFaultInfo>(new ClearFaultInfo { Result = true, DeviceId = deviceIndex }, "清除故障成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ClearFaultInfo>(ex, "清除故障解析异常");
            }
        }

        /// <summary>
        /// 解析读取CO灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<COSensitivityInfo> ParseReadCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                // Data[0] must echo the 0x01 sent by CreateReadCOSensitivityMsg. The checks run in
                // the order status, 0xFF result, device ID, and the first failure decides the
                // error.
                if (msg.Data[0] != 0x01)
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceIndex }, new Exception("一氧化碳灵敏度读取状态异常"), string.Empty);

                if (msg.Data[1] != 0xFF)
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceIndex }, new Exception("一氧化碳灵敏度读取失败"), string.Empty);

                if (deviceIndex != msg.Data[2])
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceIndex }, new Exception("一氧化碳灵敏度读取ID异常"), string.Empty);

                byte valueH = msg.Data[3];
                byte valueL = msg.Data[4];
                // This reverses the write scaling: 0x04, 0xD2 gives 1234, and 1234 / 1000 = 1.234.
                // Result is not set on this read path.
                double value = (valueH * 256 + valueL) / 1000d;
                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                {
                    DeviceId = deviceIndex,
                    SensitivityValueHigh = valueH,
                    SensitivityValueLow = valueL,
                    SensitivityValue = value,
                }, "读取一氧化碳灵敏度读取成功");



            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度读取解析异常");
            }
        }

        /// <summary>
        /// 解析写入CO灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<COSensitivityInfo> ParseWriteCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                // The layout and checks match the read reply, and Data[0] is again 0x01 because
                // the write request also starts with 0x01. Unlike the read parser, this one sets
                // Result to true on success.
                if (msg.Data[0] != 0x01)
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceIndex }, new Exception("一氧化碳灵敏度写入状态异常"), string.Empty);

                if (msg.Data[1] != 0xFF)
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceIndex }, new Exception("一氧化碳灵敏度写入失败"), string.Empty);

                if (deviceIndex != msg.Data[2])
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceIndex }, new Exception("一氧化碳灵敏度写入ID异常"), string.Empty);

                byte valueH = msg.Data[3];
                byte valueL = msg.Data[4];
                // The same high/low / 1000 decoding is used, so a successful reply can be compared
                // with the value passed to CreateWriteCOSensitivityMsg after its rounding.
                double value = (valueH * 256 + valueL) / 1000d;
                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                {
                    DeviceId = deviceIndex,
                    Result = true,
                    SensitivityValueHigh = valueH,
                    SensitivityValueLow = valueL,
                    SensitivityValue = value,
                }, "写入一氧化碳灵敏度成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度写入解析异常");
            }
        }

        /// <summary>
        /// 解析执行CO零点校准消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<COZeroCalibrationInfo> ParseExecuteCOZeroCalibrationMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                // Data[0] is not checked. Success requires 0xFF in Data[1] and the device ID
                // echoed in Data[2].
                if (msg.Data[1] != 0xFF)
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceIndex }, new Exception("一氧化碳零点校准失败"), string.Empty);

                if (deviceIndex != msg.Data[2])
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceIndex }, new Exception("一氧化碳零点校准ID异常"), string.Empty);

                // Both pairs are high/low counts divided by 1000. Example: 0x01, 0xF4 gives 500,
                // which becomes 0.5.
                double value = (msg.Data[3] * 256 + msg.Data[4]) / 1000d;
                double zeroVoltage = (msg.Data[5] * 256 + msg.Data[6]) / 1000d;

                return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo
                {
                    DeviceId = deviceIndex,
                    Result = true,
                    COValue = value,
                    ZeroVoltage = zeroVoltage,
                }, "一氧化碳零点校准成功");

            }
            catch (Exception ex)
            {
                return new AgreementResponse<COZeroCalibrationInfo>(ex, "一氧化碳零点校准解析异常");
            }
        }

        /// <summary>
        /// 解析读取设备类型消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<DeviceTypeInfo> ParseReadDeviceTypeMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                // EEM07_M01 is both the mapping for code 0x02 and the fallback, so an unlisted
                // code such as 0x00 or 0x08 gives the same result as 0x02. Code 0x01 maps to
                // EEM07_M05.
                var deviceType = DeviceTypes.EEM07_M01;
                switch (msg.Data[0])
                {
                    case 0x01:
                        deviceType = DeviceTypes.EEM07_M05;
                        break;
                    case 0x02:
                        deviceType = DeviceTypes.EEM07_M01;
                        break;
                    case 0x03:
                        deviceType = DeviceTypes.EEM18_Box;
                        break;
                    case 0x04:
                        deviceType = DeviceTypes.ES01_External;
                        break;
                    case 0x05:
                        deviceType = DeviceTypes.EEM18_M12;
                        break;
                    case 0x06:
                        deviceType = DeviceTypes.ES01_External_ALDETOR;
                        break;
                    case 0x07:
                        deviceType = DeviceTypes.ES01_M05;
                        break;
                }

                // Only 0x00 and 0x01 are known modes; any other value in Data[1] leaves None.
                var autoEncodingType = AutoEncodingTypes.None;
                switch (msg.Data[1])
                {
                    case 0x00:
                        autoEncodingType = AutoEncodingTypes.VoltageDivider;
                        break;
                    case 0x01:
                        autoEncodingType = AutoEncodingTypes.Optocoupler;
                        break;
                }


                return new AgreementResponse<DeviceTypeInfo>(new DeviceTypeInfo
                {
                    DeviceId = deviceIndex,
                    DeviceType = deviceType,
                    AutoEncodingType = autoEncodingType
                }, "读取设备类型成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceTypeInfo>(ex, "读取设备类型解析异常");
            }
        }

        /// <summary>
        /// 解析读取烟雾灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SmokeSensitivityInfo> ParseReadSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);

                // The values are decoded before the status checks, so every failure response still
                // returns the smoke and sensitivity readings. Example: Data[3..6] = 0x03, 0xE8,
                // 0x01, 0xF4 gives SmokeValue 1000 and SensitivityValue 0.5.
                var result = new SmokeSensitivityInfo
                {
                    DeviceId = deviceIndex,
                    SmokeValueHigh = msg.Data[3],
                    SmokeValueLow = msg.Data[4],
                    SmokeValue = msg.Data[3] * 256 + msg.Data[4],
                    SensitivityValueHigh = msg.Data[5],
                    SensitivityValueLow = msg.Data[6],
                    SensitivityValue = (msg.Data[5] * 256 + msg.Data[6]) / 1000d,
                };
                // The checks run in order: operation code 0x00, matching the read request; Data[1]
                // equal to the reply ID's low byte; then 0xFF status. Result is not set on this
                // read path.
                if (msg.Data[0] != 0x00)
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度读取消息反馈异常"), string.Empty);

                if (msg.Data[1] != deviceIndex)
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度读取消息编码异常"), string.Empty);

                if (msg.Data[2] != 0xFF)
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度读取失败"), string.Empty);

                return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度读取解析异常");
            }
        }

        /// <summary>
        /// 解析写入烟雾灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SmokeSensitivityInfo> ParseWriteSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);

                var result = new SmokeSensitivityInfo
                {
                    DeviceId = deviceIndex,
                    SmokeValueHigh = msg.Data[3],
                    SmokeValueLow = msg.Data[4],
                    SmokeValue = msg.Data[3] * 256 + msg.Data[4],
                    SensitivityValueHigh = msg.Data[5],
                    SensitivityValueLow = msg.Data[6],
                    SensitivityValue = (msg.Data[5] * 256 + msg.Data[6]) / 1000d,
                };
                // The operation code must be 0x01, the first byte CreateWriteSmokeSensitivityMsg
                // sends. The index and 0xFF status checks follow in the same order as for the read
                // reply.
                if (msg.Data[0] != 0x01)
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度写入消息反馈异常"), string.Empty);

                if (msg.Data[1] != deviceIndex)
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度写入消息编码异常"), string.Empty);

                if (msg.Data[2] != 0xFF)
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度写入失败"), string.Empty);
                // Result is set only after all three checks pass. Failure paths return the decoded
                // values without it.
                result.Result = true;
                return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度写入成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度写入解析异常");
            }
        }

        /// <summary>
        /// 解析烟雾灵敏度重置默认值消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SmokeSensitivityInfo> ParseSmokeSensitivityResetDefaultMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msg = request.RequestData;
                var deviceIndex = ParseExtendedMsgId(msg.ID);
                var result = new SmokeSensitivityInfo
                {
                    DeviceId = deviceIndex,
                    SmokeValueHigh = msg.Data[3],
                    SmokeValueLow = msg.Data[4],
                    SmokeValue = msg.Data[3] * 256 + msg.Data[4],
                    SensitivityValueHigh = msg.Data[5],
                    SensitivityValueLow = msg.Data[6],
                    SensitivityValue = (msg.Data[5] * 256 + msg.Data[6]) / 1000d,
                };
                // The operation code must be 0x02, the byte CreateSmokeSensitivityResetDefaultMsg
                // sends. The device index and 0xFF status are checked afterwards.
                if (msg.Data[0] != 0x02)
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度重置默认值消息反馈异常"), string.Empty);

                if (msg.Data[1] != deviceIndex)
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度重置默认值消息编码异常"), string.Empty);

                if (msg.Data[2] != 0xFF)
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度重置默认值失败"), string.Empty);
                // As with the write reply, Result is set only when every check passed, and the
                // returned values are the ones the device reports after the reset.
                result.Result = true;
                return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度重置默认值成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度重置默认值解析异常");
            }
        }

        #endregion

    }
}
