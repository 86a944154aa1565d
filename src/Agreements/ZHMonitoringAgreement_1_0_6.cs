/*
 * Builds outgoing CAN frames for a device protocol, then checks and decodes the replies. The
 * protocol covers encoding, version, self-check, temperature and gas readings, valve start, fault
 * clearing, and CO and smoke sensitivity. Each operation has three steps: a Create method fixes an
 * extended ID ending in F4FC and a payload, a Verify method checks a reply's ID prefix and exact
 * data length and returns the device number from the ID's final byte, and a Parse method decodes
 * the payload. Parsers index Data without their own length checks, so Verify should run first; an
 * out-of-range index is caught and returned as an exception response. The class has no fields, so
 * calls share no state.
 */
using CanLink.Core.Models;
using System;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;
using SensorTypes = SyneZo.Agreement.Enums.SensorTypes;

namespace SyneZo.Agreement.Agreements
{
    /// <summary>
    /// 监管协议v1.0.6
    /// </summary>
    public class ZHMonitoringAgreement_1_0_6
    {
        #region 私有
        #region 解析
        /// <summary>
        /// 验证扩展ID是否正确
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool ValidateExtendedMsg(CanMessageModel msg)
        {
            // ToString("X") writes uppercase hex with no leading zeros, so the text has eight
            // characters only when the ID is at least 0x10000000; an extended ID such as
            // 0x0A90F4FC gives seven characters and is rejected.
            var strId = msg.ID.ToString("X");

            // Both conditions matter: the Substring(0, 6) and Substring(6, 2) calls that follow
            // rely on the eight-character form, so a standard-frame ID or a short extended ID must
            // stop here.
            if (msg.IsExtended && strId.Length == 8)
                return true;

            return false;
        }

        /// <summary>
        /// 解析扩展响应消息的ID
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="verifyId"></param>
        /// <param name="dataLength"></param>
        /// <returns></returns>
        private AgreementResponse<byte> ParseExtendedResponseId(CanMessageModel msg, string verifyId, int dataLength)
        {
            try
            {
                // The type check runs first so that the prefix comparison below always sees eight
                // hex digits and cannot throw on a short ID.
                if (!this.ValidateExtendedMsg(msg))
                    return new AgreementResponse<byte>(new Exception("消息ID类型不符合"), "");

                // Compares the first six hex digits, that is everything except the final byte,
                // with the expected prefix. String.Equals is ordinal and case-sensitive, and
                // ToString("X") is uppercase, so prefixes must be passed in uppercase, as every
                // Verify method below does.
                if (!msg.ID.ToString("X").Substring(0, 6).Equals(verifyId))
                    return new AgreementResponse<byte>(new Exception("消息ID信息不符合"), "");

                // The length must match exactly, so a longer reply fails just as a shorter one
                // does, even when the parser would read fewer bytes.
                if (msg.Data.Length != dataLength)
                    return new AgreementResponse<byte>(new Exception("消息内容长度不符合"), "");

                // On success the payload is the ID's final byte. Example: 0x11A8F403 becomes
                // "11A8F403", the prefix "11A8F4" matches, and the device number returned is 3.
                return new AgreementResponse<byte>(ParseExtendedMsgId(msg.ID), "消息验证成功");
            }
            catch (Exception ex)
            {
                // A null msg or null Data throws on member access and lands here, so callers get
                // an exception response instead of a thrown error.
                return new AgreementResponse<byte>(ex, "消息验证异常");
            }
        }


        /// <summary>
        /// 解析本设备拓展ID，获取设备编号
        /// </summary>
        /// <param name="msgId"></param>
        /// <returns></returns>
        public byte ParseExtendedMsgId(uint msgId)
        {
            try
            {
                // Takes the last two of the eight hex digits, which for an eight-digit ID is the
                // same as msgId & 0xFF. Example: 0x11ADF40A gives "0A" and returns 10.
                return Convert.ToByte(msgId.ToString("X").Substring(6, 2), 16);
            }
            catch (Exception)
            {
                // An ID with fewer than eight hex digits makes Substring throw, and 0 is returned,
                // the same value as a real final byte of 0x00. Every parser below stores this
                // value as DeviceId.
                return 0;
            }
        }
        #endregion
        #endregion

        #region 建立消息

        /// <summary>
        /// 生成单项编码消息
        /// </summary>
        /// <param name="deviceIndex"></param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteSingleEncodingMsg(byte deviceIndex)
        {
            // The third argument always equals the payload length. This payload carries eight
            // bytes with deviceIndex second; ParseExecuteSingleEncodingMsg later requires the
            // reply's second byte to equal the device number taken from the reply ID.
            var canMsg = CanMessageModel.Create(0x1A90F4FC, new byte[] { 0x01, deviceIndex, 0x03, 0x01, 0x00, 0x00, 0x00, 0x00 }, 8);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读取编码电压消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadEncodingVoltageMsg()
        {
            // One zero byte is sent; the reply is verified for exactly two data bytes, which
            // ParseReadEncodingVoltageMsg reads as one big-endian value.
            var canMsg = CanMessageModel.Create(0x1A91F4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成执行电压编码消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteVoltageEncodingMsg(EncodingByte encodingByte)
        {
            // The voltage goes out high byte first, the same order ParseReadEncodingVoltageMsg
            // splits it into, followed by EncodingId. That parser does not fill EncodingId, so it
            // must be set before an EncodingByte read back is passed here.
            var canMsg = CanMessageModel.Create(0x1A92F4FC, new byte[] { encodingByte.VoltageByteHigh, encodingByte.VoltageByteLow, encodingByte.EncodingId }, 3);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读取版本信息消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadVersionMsg()
        {
            // The reply must hold eight bytes; ParseReadVersionMsg reads the first six as three
            // software numbers and three VersionDate fields.
            var canMsg = CanMessageModel.Create(0x11A8F4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成执行传感器自检消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteSelfCheckMsg()
        {
            // The reply must hold eight bytes, and ParseExecuteSelfCheckMsg reads only the first
            // one, as a set of fault flags.
            var canMsg = CanMessageModel.Create(0x11A7F4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读取传感器类型消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadSensorInfoMsg()
        {
            // The reply must hold eight bytes; ParseReadSensorInfoMsg reads six of them, one per
            // sensor kind, each split into a nibble pair.
            var canMsg = CanMessageModel.Create(0x11ADF4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读取五气温度消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadTemperatureMsg()
        {
            // The five single-byte read requests from here to CreateReadCOMsg differ only in the
            // ID's second byte, A1 to A5. Each reply is verified for eight bytes holding two
            // big-endian bytes per sensor.
            var canMsg = CanMessageModel.Create(0x11A1F4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读取五气烟雾消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadSmokeMsg()
        {
            // Decoded by ParseReadSmokeMsg as raw big-endian integers with no scaling.
            var canMsg = CanMessageModel.Create(0x11A2F4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读取五气酒精消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadAlcoholMsg()
        {
            // Decoded by ParseReadAlcoholMsg, whose scaling depends on the device type supplied
            // with the reply.
            var canMsg = CanMessageModel.Create(0x11A3F4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读取五气氢气消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadHydrogenMsg()
        {
            // Decoded by ParseReadHydrogenMsg as raw big-endian integers.
            var canMsg = CanMessageModel.Create(0x11A4F4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读取五气CO消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadCOMsg()
        {
            // Decoded by ParseReadCOMsg as raw big-endian integers.
            var canMsg = CanMessageModel.Create(0x11A5F4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成分阀启动消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateValveStartMsg()
        {
            // ParseValveStartMsg treats the reply as successful only when its first two bytes are
            // these same two bytes, 0x01 then 0xFE.
            var canMsg = CanMessageModel.Create(0x11A6F4FC, new byte[] { 0x01, 0xFE }, 2);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成清除故障消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateClearFaultMsg()
        {
            // ParseClearFaultMsg reads no data byte from the reply, so this request only needs a
            // reply that passes the eight-byte verification.
            var canMsg = CanMessageModel.Create(0x11A9F4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读CO灵敏度消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadCOSensitivityMsg()
        {
            // This fixed payload carries no device number. The five-byte reply must start with
            // 0x01, 0xFF and the device number, followed by the sensitivity pair.
            var canMsg = CanMessageModel.Create(0x11B1F4FC, new byte[] { 0x01, 0x00 }, 2);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成写CO灵敏度消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateWriteCOSensitivityMsg(byte deviceId, double coSsensitivity)
        {
            // Sensitivity is sent in thousandths as a 16-bit big-endian pair. Example: 1.5 gives
            // 1500, so the high byte is 5 and the low byte is 220 (5 × 256 + 220 = 1500). The value
            // is rounded to the nearest thousandth first. Only values from 0 to 65.535 round-trip.
            var coValue = Math.Round(coSsensitivity * 1000);
            byte highByte = (byte)(coValue / 256);
            byte lowByte = (byte)(coValue % 256);
            // Layout 0x01, 0x00, deviceId, high, low. ParseWriteCOSensitivityMsg expects the reply
            // in the same positions, with 0xFF in place of the 0x00 and the stored value echoed in
            // the last two bytes.
            var canMsg = CanMessageModel.Create(0x11AAF4FC, new byte[] { 0x01, 0x00, deviceId, highByte, lowByte }, 5);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成执行CO零点校准消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteCOZeroCalibrationMsg(byte index = 0)
        {
            // index defaults to 0. The reply is verified for seven bytes: a leading byte, a
            // success flag, the device number and two big-endian thousandths values.
            var canMsg = CanMessageModel.Create(0x11ABF4FC, new byte[] { 0x01, index, 0x01 }, 3);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读取设备类型消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadDeviceTypeMsg()
        {
            // The reply is verified for two bytes, of which ParseReadDeviceTypeMsg decodes only
            // the first, as a type code.
            var canMsg = CanMessageModel.Create(0x11ACF4FC, new byte[] { 0x00 }, 1);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成读烟雾灵敏度消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadSmokeSensitivityMsg(byte deviceIndex)
        {
            // The first byte is a command code: 0x00 read, 0x01 write and 0x02 reset across the
            // three smoke sensitivity messages. Each reply parser expects its own code echoed in
            // Data[0] and deviceIndex echoed in Data[1].
            var canMsg = CanMessageModel.Create(0x11AEF4FC, new byte[] { 0x00, deviceIndex }, 2);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成写烟雾灵敏度消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateWriteSmokeSensitivityMsg(byte deviceIndex, int smokeValue)
        {
            // Splits smokeValue big-endian: 300 gives high byte 1 and low byte 44 (1 × 256 + 44).
            // Only values from 0 to 65535 fit the two bytes.
            byte highByte = (byte)(smokeValue / 256);
            byte lowByte = (byte)(smokeValue % 256);
            var canMsg = CanMessageModel.Create(0x11AFF4FC, new byte[] { 0x01, deviceIndex, highByte, lowByte }, 4);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        /// <summary>
        /// 生成烟雾灵敏度重置默认值消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateSmokeSensitivityResetDefaultMsg(byte deviceIndex)
        {
            // Reset carries only the command code and device index;
            // ParseSmokeSensitivityResetDefaultMsg reads the restored values from the reply.
            var canMsg = CanMessageModel.Create(0x11B0F4FC, new byte[] { 0x02, deviceIndex }, 2);
            return new AgreementResponse<CanMessageModel>(canMsg);
        }

        #endregion

        #region 消息验证

        /// <summary>
        /// 验证单项编码消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyExecuteSingleEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            // Each Verify method passes the first six hex digits of the matching request ID,
            // without the final FC byte, and the exact reply length. Here the length is eight
            // bytes, of which the parser reads the first two.
            return ParseExtendedResponseId(request.RequestData, "1A90F4", 8);
        }

        /// <summary>
        /// 验证读取编码电压消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadEncodingVoltageMsg(AgreementRequest<CanMessageModel> request)
        {
            // Two bytes, exactly the pair ParseReadEncodingVoltageMsg combines into one value.
            return ParseExtendedResponseId(request.RequestData, "1A91F4", 2);
        }
        /// <summary>
        /// 验证执行电压编码消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyExecuteVoltageEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            // Two bytes, the success flag and device echo that ParseExecuteVoltageEncodingMsg
            // checks.
            return ParseExtendedResponseId(request.RequestData, "1A92F4", 2);
        }

        /// <summary>
        /// 验证读取版本信息消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadVersionMsg(AgreementRequest<CanMessageModel> request)
        {
            // Eight bytes are required, although the parser reads only the first six.
            return ParseExtendedResponseId(request.RequestData, "11A8F4",8);
        }

        /// <summary>
        /// 验证执行传感器自检消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyExecuteSelfCheckMsg(AgreementRequest<CanMessageModel> request)
        {
            // Eight bytes, of which only the first carries the fault flags.
            return ParseExtendedResponseId(request.RequestData, "11A7F4",8);
        }

        /// <summary>
        /// 验证读取传感器类型消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadSensorInfoMsg(AgreementRequest<CanMessageModel> request)
        {
            // Eight bytes, of which the parser splits the first six into nibble pairs.
            return ParseExtendedResponseId(request.RequestData, "11ADF4",8);
        }

        /// <summary>
        /// 验证读取五气温度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadTemperatureMsg(AgreementRequest<CanMessageModel> request)
        {
            // Eight bytes, enough for four two-byte sensor values.
            return ParseExtendedResponseId(request.RequestData, "11A1F4",8);
        }

        /// <summary>
        /// 验证读取五气烟雾消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadSmokeMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A2F4",8);
        }

        /// <summary>
        /// 验证读取五气酒精消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadAlcoholMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A3F4",8);
        }

        /// <summary>
        /// 验证读取五气氢气消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadHydrogenMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A4F4",8);
        }

        /// <summary>
        /// 验证读取五气CO消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadCOMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A5F4",8);
        }

        /// <summary>
        /// 验证分阀启动消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyValveStartMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A6F4",8);
        }

        /// <summary>
        /// 验证清除故障消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyClearFaultMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A9F4",8);
        }

        /// <summary>
        /// 验证读CO灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            // Five bytes: status, success flag, device number and the big-endian sensitivity pair.
            return ParseExtendedResponseId(request.RequestData, "11B1F4", 5);
        }

        /// <summary>
        /// 验证写CO灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyWriteCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            // Same five-byte layout as the read reply, so both replies decode the same way.
            return ParseExtendedResponseId(request.RequestData, "11AAF4", 5);
        }

        /// <summary>
        /// 验证执行CO零点校准消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyExecuteCOZeroCalibrationMsg(AgreementRequest<CanMessageModel> request)
        {
            // Seven bytes, so Data[6], the last index ParseExecuteCOZeroCalibrationMsg reads,
            // always exists after this check.
            return ParseExtendedResponseId(request.RequestData, "11ABF4", 7);
        }

        /// <summary>
        /// 验证读取设备类型消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadDeviceTypeMsg(AgreementRequest<CanMessageModel> request)
        {
            // Two bytes, although only the type code in the first is decoded.
            return ParseExtendedResponseId(request.RequestData, "11ACF4", 2);
        }

        /// <summary>
        /// 验证读烟雾灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyReadSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            // Eight bytes; the smoke sensitivity parsers read indexes 0 to 6.
            return ParseExtendedResponseId(request.RequestData, "11AEF4", 8);
        }

        /// <summary>
        /// 验证写烟雾灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifyWriteSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            // Same eight-byte length as the read reply, which the write parser decodes in the same
            // positions.
            return ParseExtendedResponseId(request.RequestData, "11AFF4", 8);
        }

        /// <summary>
        /// 验证烟雾灵敏度重置默认值消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<byte> VerifySmokeSensitivityResetDefaultMsg(AgreementRequest<CanMessageModel> request)
        {
            // Same eight-byte length as the read and write replies.
            return ParseExtendedResponseId(request.RequestData, "11B0F4", 8);
        }

        #endregion

        #region 消息解析

        /// <summary>
        /// 解析单项编码消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<EncodingResult> ParseExecuteSingleEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var canMsg = request.RequestData;
                // The device number comes from the reply ID, not the payload; the payload's copy
                // is compared with it below.
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // 0xFF in the first byte marks success. Any other value is reported as an encoding
                // failure before the device echo is looked at.
                if (canMsg.Data[0] != 0xFF)
                {
                    // Failure responses still carry DeviceId but leave Result at its default, so
                    // the failing device stays known.
                    return new AgreementResponse<EncodingResult>(new EncodingResult
                    {
                        DeviceId = deviceId,
                    }, new Exception("单项编码失败"), "");
                }

                // The echoed device number in Data[1] must equal the final byte of the reply ID.
                if(deviceId != canMsg.Data[1])
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult
                    {
                        DeviceId = deviceId,
                    }, new Exception("单项编码ID异常"), "");
                }

                return new AgreementResponse<EncodingResult>(new EncodingResult
                {
                    Result = true,
                    DeviceId= deviceId
                }, "单项编码成功");
            }
            catch (Exception ex)
            {
                // Reached when Data has fewer than two bytes or RequestData is null, for example
                // when this runs without VerifyExecuteSingleEncodingMsg having checked the length.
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
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // Example: bytes 0x01 and 0xF4 give 1 × 256 + 244 = 500. No status byte is
                // checked, so any two-byte reply decodes as success.
                return new AgreementResponse<EncodingByte>(new EncodingByte
                {
                    DeviceId= deviceId,
                    VoltageByteHigh = canMsg.Data[0],
                    VoltageByteLow = canMsg.Data[1],
                    VoltageValue = canMsg.Data[0] * 256 + canMsg.Data[1],
                }, "编码电压读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingByte>(ex, "编码电压读取异常");
            }
        }

        /// <summary>
        /// 解析执行电压编码消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<EncodingResult> ParseExecuteVoltageEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // Same two checks as single encoding: 0xFF success flag first, then the device
                // echo in Data[1].
                if (canMsg.Data[0] != 0xFF)
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult
                    {
                        DeviceId = deviceId,
                    }, new Exception("执行电压编码失败"), "");
                }
                if (deviceId != canMsg.Data[1])
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult
                    {
                        DeviceId = deviceId,
                    }, new Exception("执行电压编码ID异常"), "");
                }
                return new AgreementResponse<EncodingResult>(new EncodingResult
                {
                    Result = true,
                    DeviceId = deviceId
                }, "执行电压编码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingResult>(ex, "执行电压编码解析异常");
            }
        }

        /// <summary>
        /// 解析读取传感器类型数量消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorTypeInfo> ParseReadSensorInfoMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // Each of the six bytes is split into a nibble pair, and only the first element of
                // each pair is kept. Byte order is temperature, smoke, CO, hydrogen, alcohol, air
                // pressure; this differs from the order the dictionary is filled in below, but
                // entries are matched by key.
                var (tempHigh, tempLow) = CanMsgConvert.ExtractHighAndLowNibbles(canMsg.Data[0]);
                var (smokeHigh, smokeLow) = CanMsgConvert.ExtractHighAndLowNibbles(canMsg.Data[1]);
                var (coHigh, coLow) = CanMsgConvert.ExtractHighAndLowNibbles(canMsg.Data[2]);
                var (hydrogenHigh, hydrogenLow) = CanMsgConvert.ExtractHighAndLowNibbles(canMsg.Data[3]);
                var (alcoholHigh, alcoholLow) = CanMsgConvert.ExtractHighAndLowNibbles(canMsg.Data[4]);
                var (airHigh, airLow) = CanMsgConvert.ExtractHighAndLowNibbles(canMsg.Data[5]);
                // The nested indexer initializer writes into the SensorInfo dictionary the new
                // SensorTypeInfo already holds rather than assigning a new dictionary.
                return new AgreementResponse<SensorTypeInfo>(new SensorTypeInfo
                {
                    DeviceId = deviceId,
                    SensorInfo = { [SensorTypes.Temperature] = tempHigh, [SensorTypes.Smoke] = smokeHigh, [SensorTypes.Alcohol] = alcoholHigh, [SensorTypes.CO] = coHigh, [SensorTypes.Hydrogen] = hydrogenHigh, [SensorTypes.AirPressure] = airHigh }
                }, "获取传感器类型和数量成功");
            }
            catch (Exception ex)
            {
                // An index error here means the reply had fewer than six data bytes.
                return new AgreementResponse<SensorTypeInfo>(ex, "获取传感器类型和数量解析异常");
            }
        }

        /// <summary>
        /// 解析读取版本消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<VersionInfo> ParseReadVersionMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // DeviceId is set first; the three version strings are built in order because
                // VersionComplete joins the other two.
                var result = new VersionInfo
                {
                    DeviceId = deviceId
                };
                // Numbers print in decimal without padding; bytes 4, 0 and 12 give "4.0.12".
                result.VersionSoftware = string.Format("{0}.{1}.{2}", canMsg.Data[0], canMsg.Data[1], canMsg.Data[2]);
                // Each of the next three bytes prints as at least two decimal digits after a
                // literal 20, so 5 becomes 05. A byte above 99 prints three digits and lengthens
                // the string.
                result.VersionDate = string.Format("20{0:00}{1:00}{2:00}", canMsg.Data[3], canMsg.Data[4], canMsg.Data[5]);
                // The two parts are joined with an underscore, so the software part comes first.
                result.VersionComplete = result.VersionSoftware + "_" + result.VersionDate;
                return new AgreementResponse<VersionInfo>(result, "版本解析成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<VersionInfo>(ex, "版本解析异常");
            }
        }

        /// <summary>
        /// 解析执行传感器自检消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<DeviceSelfCheckInfo> ParseExecuteSelfCheckMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // Result starts true and is not changed afterwards; a listed fault is reported
                // through the exception overload instead.
                var result = new DeviceSelfCheckInfo
                {
                    Result = true,
                    DeviceId = deviceId
                };
                // Only Data[0] is read. ByteToBinaryArray, called with true, decides which bit
                // lands at index 0, so check that mapping before reordering the fault texts.
                var statusArray = CanMsgConvert.ByteToBinaryArray(canMsg.Data[0], true);
                // Indexes 0 to 4 are tested, and each flag equal to 1 adds one fault text, so
                // several faults can be listed together; higher indexes are ignored.
                if (statusArray[0] == 1)
                {
                    result.SelfCheckResult.Add("温度传感器故障");
                }
                if (statusArray[1] == 1)
                {
                    result.SelfCheckResult.Add("烟雾传感器故障");
                }
                if (statusArray[2] == 1)
                {
                    result.SelfCheckResult.Add("酒精传感器故障");
                }
                if (statusArray[3] == 1)
                {
                    result.SelfCheckResult.Add("一氧化碳传感器故障");
                }
                if (statusArray[4] == 1)
                {
                    result.SelfCheckResult.Add("氢气传感器故障");
                }
                // Any listed fault turns the response into a failure that still carries the list
                // and DeviceId.
                if(result.SelfCheckResult.Count > 0)
                {
                    return new AgreementResponse<DeviceSelfCheckInfo>(result, new Exception("自检失败"), "");
                }
                return new AgreementResponse<DeviceSelfCheckInfo>(result, "自检成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceSelfCheckInfo>(ex, "自检解析异常");
            }
        }

        /// <summary>
        /// 解析读取五气温度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadTemperatureMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var requestData = request.RequestData;
                CanMessageModel canMsg = requestData.CanMsgInfo;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceId,
                    SensorCount = requestData.SensorCount
                };
                // Each sensor uses two bytes, high first, at 2i and 2i + 1 (i + i is the same
                // index). An eight-byte reply fits four sensors; a SensorCount of five reaches
                // Data[8] and ends in the catch. A count of zero gives an empty list and success.
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // Example: 0x19 and 0x64 give 6500; divided by 100 that is 65.0, and minus 40
                    // it is 25.0. Raw 0 gives -40 and raw 65535 gives 615.35.
                    var tempValue = (canMsg.Data[i + i] * 256 + canMsg.Data[2 * i + 1]) / 100.0 - 40;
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
        /// 解析读取五气烟雾消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadSmokeMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var requestData = request.RequestData;
                CanMessageModel canMsg = requestData.CanMsgInfo;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceId,
                    SensorCount = requestData.SensorCount
                };
                // Same two-byte stepping and four-sensor limit as the temperature parser.
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // Smoke values are stored as raw big-endian integers with no scaling.
                    var tempValue = canMsg.Data[i + i] * 256 + canMsg.Data[2 * i + 1];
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
        /// 解析读取五气酒精消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadAlcoholMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var requestData = request.RequestData;
                CanMessageModel canMsg = requestData.CanMsgInfo;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceId,
                    SensorCount = requestData.SensorCount
                };
                // Same two-byte stepping and four-sensor limit as the temperature parser;
                // DeviceType must be supplied with the request because it selects the scale.
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // Cast to double so the variable can hold the scaled and rounded result below.
                    var tempValue = (double)(canMsg.Data[i + i] * 256 + canMsg.Data[2 * i + 1]);
                    
                    // Four device types scale by 5/4095 and the two ES01 types by 3.3/4095; any
                    // other type keeps the raw number. Example: raw 2048 gives 10240 / 4095 ≈
                    // 2.50061 in the first group and 6758.4 / 4095 ≈ 1.65040 in the second.
                    switch (requestData.DeviceType)
                    {
                        case DeviceTypes.EEM07_M01:
                        case DeviceTypes.EEM07_M05:
                        case DeviceTypes.EEM18_Box:
                        case DeviceTypes.EEM18_M12:
                            tempValue = tempValue * 5 / 4095.00;
                            break;
                        case DeviceTypes.ES01_External:
                        case DeviceTypes.ES01_External_ALDETOR:
                            tempValue = tempValue * 3.3 / 4095.00;
                            break;
                    }
                    // Rounding applies after every branch, so 2.50061 is stored as 2.501 and
                    // 1.65040 as 1.65; raw integers from other types are unchanged.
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
        /// 解析读取五气氢气消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadHydrogenMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var requestData = request.RequestData;
                CanMessageModel canMsg = requestData.CanMsgInfo;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceId,
                    SensorCount = requestData.SensorCount
                };
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // Raw big-endian value, unscaled, like smoke and CO.
                    var tempValue = canMsg.Data[i + i] * 256 + canMsg.Data[2 * i + 1];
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
        /// 解析读取五气CO消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SensorDataInfo> ParseReadCOMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var requestData = request.RequestData;
                CanMessageModel canMsg = requestData.CanMsgInfo;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                var result = new SensorDataInfo
                {
                    DeviceId = deviceId,
                    SensorCount = requestData.SensorCount
                };
                for (int i = 0; i < requestData.SensorCount; i++)
                {
                    // Raw big-endian value with no scaling; the sensitivity stored on the device
                    // is not applied here.
                    var tempValue = canMsg.Data[i + i] * 256 + canMsg.Data[2 * i + 1];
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
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
               
                // Success requires the exact bytes CreateValveStartMsg sent; either byte differing
                // gives a failure carrying only DeviceId.
                if (canMsg.Data[0] != 0x01 || canMsg.Data[1] != 0xFE)
                {
                    return new AgreementResponse<AlarmInfo>(new AlarmInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("分阀启动状态异常"), "");
                }
                return new AgreementResponse<AlarmInfo>(new AlarmInfo
                {
                    Result = true,
                    DeviceId = deviceId
                }, "分阀启动成功");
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
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);

                // No data byte is read, so any reply that reaches this point is reported as a
                // success for the device named in the ID.
                return new AgreementResponse<ClearFaultInfo>(new ClearFaultInfo
                {
                    Result = true,
                    DeviceId = deviceId
                }, "清除故障成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ClearFaultInfo>(ex, "清除故障解析异常");
            }
        }

        /// <summary>
        /// 解析读CO灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<COSensitivityInfo> ParseReadCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // Checks run in this order, and the first mismatch decides the message: the 0x01
                // echo of the request's first byte, then the 0xFF success flag, then the device
                // echo in Data[2].
                if (canMsg.Data[0] != 0x01)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度读取状态异常"), "");
                }
                if (canMsg.Data[1] != 0xFF)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度读取失败"), "");
                }
                if (deviceId != canMsg.Data[2])
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度读取ID异常"), "");
                }
                var highByte = canMsg.Data[3];
                var lowByte = canMsg.Data[4];
                // Example: 0x05 and 0xDC give 1500, which divided by 1000 is 1.5, the inverse of
                // the encoding in CreateWriteCOSensitivityMsg.
                var coValue = (highByte * 256 + lowByte) / 1000.0;
                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                {
                    DeviceId = deviceId,
                    SensitivityValueHigh = highByte,
                    SensitivityValueLow = lowByte,
                    SensitivityValue = coValue
                }, "读取一氧化碳灵敏度读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度读取解析异常");
            }
        }

        /// <summary>
        /// 解析写CO灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<COSensitivityInfo> ParseWriteCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // Same three checks, in the same order, as the read parser; a write reply has the
                // same layout.
                if (canMsg.Data[0] != 0x01)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度写入状态异常"), "");
                }
                if (canMsg.Data[1] != 0xFF)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度写入失败"), "");
                }
                if (deviceId != canMsg.Data[2])
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度写入ID异常"), "");
                }
                var highByte = canMsg.Data[3];
                var lowByte = canMsg.Data[4];
                // The value the device reports as stored is decoded exactly as in the read parser,
                // so it can be compared with the value that was written.
                var coValue = (highByte * 256 + lowByte) / 1000.0;
                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                {
                    DeviceId = deviceId,
                    Result = true,
                    SensitivityValueHigh = highByte,
                    SensitivityValueLow = lowByte,
                    SensitivityValue = coValue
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
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);

                // Data[0] is not checked here; success needs 0xFF in Data[1] and the device echo
                // in Data[2].
                if (canMsg.Data[1] != 0xFF)
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳零点校准失败"), "");
                }
                if (deviceId != canMsg.Data[2])
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳零点校准ID异常"), "");
                }
                // Both values are big-endian thousandths: 0x03 and 0xE8 give 1000, which is 1.0.
                var coValue = (canMsg.Data[3] * 256 + canMsg.Data[4]) / 1000.0;
                var zeroVoltage = (canMsg.Data[5] * 256 + canMsg.Data[6]) / 1000.0;
                return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo
                {
                    DeviceId = deviceId,
                    Result = true,
                    COValue= coValue,
                    ZeroVoltage= zeroVoltage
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
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // EEM07_M01 is the fallback, so code 0x02 and any code outside 0x01 to 0x06, such
                // as 0x00, map to it. This is the same enum ParseReadAlcoholMsg switches on to
                // choose its scale.
                var deviceType = DeviceTypes.EEM07_M01;
                switch (canMsg.Data[0])
                {
                    case 0x01: deviceType = DeviceTypes.EEM07_M05; break;
                    case 0x02: deviceType = DeviceTypes.EEM07_M01; break;
                    case 0x03: deviceType = DeviceTypes.EEM18_Box; break;
                    case 0x04: deviceType = DeviceTypes.ES01_External; break;
                    case 0x05: deviceType = DeviceTypes.EEM18_M12; break;
                    case 0x06: deviceType = DeviceTypes.ES01_External_ALDETOR; break;
                }
                return new AgreementResponse<DeviceTypeInfo>(new DeviceTypeInfo
                {
                    DeviceId = deviceId,
                    DeviceType = deviceType
                }, "读取设备类型成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceTypeInfo>(ex, "读取设备类型解析异常");
            }
        }

        /// <summary>
        /// 解析读烟雾灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SmokeSensitivityInfo> ParseReadSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // The result is filled before the status checks, so failure responses also carry
                // the decoded values. Data[3..4] is a raw big-endian smoke value and Data[5..6] a
                // big-endian sensitivity in thousandths; for example, 0x00 and 0xFA give 0.25.
                var result = new SmokeSensitivityInfo
                {
                    DeviceId = deviceId,
                    SmokeValueHigh = canMsg.Data[3],
                    SmokeValueLow = canMsg.Data[4],
                    SmokeValue = canMsg.Data[3] * 256 + canMsg.Data[4],
                    SensitivityValueHigh = canMsg.Data[5],
                    SensitivityValueLow = canMsg.Data[6],
                    SensitivityValue = (canMsg.Data[5] * 256 + canMsg.Data[6]) / 1000.0
                };
                // Data[0] must echo the read command code 0x00 sent by
                // CreateReadSmokeSensitivityMsg.
                if (canMsg.Data[0] != 0x00)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度读取消息反馈异常"), "");
                }
                // The echoed device index must equal the final byte of the reply ID.
                if (canMsg.Data[1] != deviceId)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度读取消息编码异常"), "");
                }
                // 0xFF marks success. It is tested after the code and index checks, so those
                // mismatches are reported first.
                if (canMsg.Data[2] != 0xFF)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度读取失败"), "");
                }
                return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度读取解析异常");
            }
        }

        /// <summary>
        /// 解析写烟雾灵敏度消息
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public AgreementResponse<SmokeSensitivityInfo> ParseWriteSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // Decoded in the same positions as the read reply, so the values echo what the
                // device now holds.
                var result = new SmokeSensitivityInfo
                {
                    DeviceId = deviceId,
                    SmokeValueHigh = canMsg.Data[3],
                    SmokeValueLow = canMsg.Data[4],
                    SmokeValue = canMsg.Data[3] * 256 + canMsg.Data[4],
                    SensitivityValueHigh = canMsg.Data[5],
                    SensitivityValueLow = canMsg.Data[6],
                    SensitivityValue = (canMsg.Data[5] * 256 + canMsg.Data[6]) / 1000.0
                };
                // Data[0] must echo the write command code 0x01 sent by
                // CreateWriteSmokeSensitivityMsg.
                if (canMsg.Data[0] != 0x01)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度写入消息反馈异常"), "");
                }
                // The echoed device index must equal the final byte of the reply ID.
                if (canMsg.Data[1] != deviceId)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度写入消息编码异常"), "");
                }
                if (canMsg.Data[2] != 0xFF)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度写入失败"), "");
                }
                // Result is set only after all three checks pass.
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
                var canMsg = request.RequestData;
                var deviceId = this.ParseExtendedMsgId(canMsg.ID);
                // Same decoding as the read and write parsers; after a reset these fields hold the
                // values the device reports.
                var result = new SmokeSensitivityInfo
                {
                    DeviceId = deviceId,
                    SmokeValueHigh = canMsg.Data[3],
                    SmokeValueLow = canMsg.Data[4],
                    SmokeValue = canMsg.Data[3] * 256 + canMsg.Data[4],
                    SensitivityValueHigh = canMsg.Data[5],
                    SensitivityValueLow = canMsg.Data[6],
                    SensitivityValue = (canMsg.Data[5] * 256 + canMsg.Data[6]) / 1000.0
                };
                // Data[0] must echo the reset command code 0x02 sent by
                // CreateSmokeSensitivityResetDefaultMsg.
                if (canMsg.Data[0] != 0x02)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度重置默认值消息反馈异常"), "");
                }
                if (canMsg.Data[1] != deviceId)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度重置默认值消息编码异常"), "");
                }
                // 0xFF in Data[2] marks a successful reset; any other value fails while still
                // returning the decoded values.
                if (canMsg.Data[2] != 0xFF)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(result, new Exception("烟雾灵敏度重置默认值失败"), "");
                }
                // Result is set only after all three checks pass, as in the write parser.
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
