/*
 * Builds, checks and decodes the CAN extended frames that this monitoring protocol exchanges with
 * a device. The Create methods return request frames with fixed IDs ending in F5F4. The Verify
 * methods check that a reply's ID prefix and payload length fit the command. The Parse methods
 * turn the payload into result models. In every reply the device is identified by the low byte of
 * the frame ID. The Parse methods index Data without checking its length, so a reply is expected
 * to pass its Verify method first. The class holds no fields, so every result depends only on the
 * arguments passed in.
 */
using CanLink.Core.Models;
using System;
using SyneZo.Agreement.Models;
using SensorTypes = SyneZo.Agreement.Enums.SensorTypes;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Enums;

namespace SyneZo.Agreement.Agreements
{
    /// <summary>
    /// Can监控协议
    /// </summary>
    public class ZHMonitoringAgreement_1_0_7
    {
        #region [私有方法]
        /// <summary>
        /// 验证消息是否是Can监控协议
        /// </summary>
        /// <param name="msg"></param>
        /// <returns>返回是否符合</returns>
        private bool ValidateExtendedMsg(CanMessageModel msg)
        {
            // A frame passes only when both conditions hold. A standard frame with any ID fails,
            // and so does an extended frame such as 0x0FFFFFFF.
            if (msg.IsExtended && msg.ID >= 0x10000000u)
            {
                //有些项目的扩展帧是猫头鹰协议的,所以用大于判断
                return true;
            }
            return false;
        }

        /// <summary>
        /// 解析Can监控协议麦头
        /// </summary>
        /// <param name="msg">Can消息</param>
        /// <param name="verifyId">消息ID前缀</param>
        /// <param name="dataLength">消息内容长度</param>
        /// <returns></returns>
        private AgreementResponse<byte> ParseExtendedResponseId(CanMessageModel msg, uint verifyId, int dataLength)
        {
            // Shared by every Verify method. The checks run in a fixed order: frame kind, then ID
            // prefix, then exact payload length. The first failing check decides the error
            // message. The returned byte is the device number, so on success the caller gets it
            // without decoding the ID again.
            try
            {
                if (!ValidateExtendedMsg(msg))
                {
                    return new AgreementResponse<byte>(new Exception("消息ID类型不符合"), "");
                }
                // Shifting right by 8 drops the device byte and leaves the command prefix. For
                // example, reply ID 0x11A1F407 shifted gives 0x11A1F4, which matches the
                // temperature prefix. The matching request 0x11A1F5F4 shifted gives 0x11A1F5, so a
                // request echoed back on the bus does not pass as a reply.
                if (msg.ID >> 8 != verifyId)
                {
                    return new AgreementResponse<byte>(new Exception("消息ID信息不符合"), "");
                }
                // The length must match exactly, not just be at least as long. An 8-byte frame
                // sent where 5 bytes are expected is rejected even though it holds enough data.
                if (msg.Data.Length != dataLength)
                {
                    return new AgreementResponse<byte>(new Exception("消息内容长度不符合"), "");
                }
                // The payload length has been checked at this point, so the Parse method that
                // follows can index up to dataLength - 1 safely.
                return new AgreementResponse<byte>(ParseExtendedMsgId(msg.ID), "消息验证成功");
            }
            catch (Exception ex)
            {
                // An exception raised during the checks, such as one from a null message, is
                // returned as a failed response and is not passed up to the caller.
                return new AgreementResponse<byte>(ex, "消息验证异常");
            }
        }
        #endregion

        #region [基础方法]
        /// <summary>
        /// 解析Can监控协议消息ID
        /// </summary>
        /// <param name="msgId">消息ID</param>
        /// <returns></returns>
        public byte ParseExtendedMsgId(uint msgId)
        {
            try
            {
                // Keeps only the low 8 bits of the ID. For example, 0x11A1F407 gives 7. Every
                // Parse method uses this byte as DeviceId and compares it with the device number
                // echoed in the payload.
                return (byte)(msgId & 0xFF);
            }
            catch (Exception)
            {
                return 0;
            }
        }
        #endregion

        #region [创建消息方法]
        /// <summary>
        /// 创建单项编码消息
        /// </summary>
        /// <param name="deviceIndex">设备编号</param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteSingleEncodingMsg(byte deviceIndex)
        {
            // Payload bytes are 1, the target device number, 3, 1, then four zeros.
            // ParseExecuteSingleEncodingMsg later checks that the reply echoes this device number
            // in Data[1]. The reply is verified against prefix 0x1A90F4 with 8 bytes.
            CanMessageModel info = CanMessageModel.Create(0x1A90F5F4u, new byte[8] { 1, deviceIndex, 3, 1, 0, 0, 0, 0 }, 8, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取编码电压消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadEncodingVoltageMsg()
        {
            // The one-byte request is answered with a 2-byte reply: the voltage high byte, then
            // the low byte. ParseReadEncodingVoltageMsg reads these bytes.
            CanMessageModel info = CanMessageModel.Create(0x1A91F5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建执行电压编码消息
        /// </summary>
        /// <param name="encodingByte">电压数据</param>
        public AgreementResponse<CanMessageModel> CreateExecuteVoltageEncodingMsg(EncodingByte encodingByte)
        {
            // The byte order is high byte, low byte, then encoding id, which matches the order
            // that ParseReadEncodingVoltageMsg produces. A value read from one device can
            // therefore be written back unchanged.
            CanMessageModel info = CanMessageModel.Create(0x1A92F5F4u, new byte[3] { encodingByte.VoltageByteHigh, encodingByte.VoltageByteLow, encodingByte.EncodingId }, 3, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取设备版本消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadVersionMsg()
        {
            // The read and execute builders that follow all send a single zero byte, and they
            // differ only in the command part of the ID. The reply prefix is the request ID with
            // its low two bytes F5F4 replaced by F4, followed by the device byte.
            CanMessageModel info = CanMessageModel.Create(0x11A8F5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建执行自检消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteSelfCheckMsg()
        {
            CanMessageModel info = CanMessageModel.Create(0x11A7F5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取设备保信息消息(读取传感器类型和数量)
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadSensorInfoMsg()
        {
            // The 8-byte reply carries one byte per sensor kind in Data[0] to Data[5].
            // ParseReadSensorInfoMsg decodes these bytes.
            CanMessageModel info = CanMessageModel.Create(0x11ADF5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取温度消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadTemperatureMsg()
        {
            // The temperature reply and the other sensor readings are decoded with a sensor count
            // supplied by the caller in SensorRequestModel, not taken from the frame itself.
            CanMessageModel info = CanMessageModel.Create(0x11A1F5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取烟雾消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadSmokeMsg()
        {
            CanMessageModel info = CanMessageModel.Create(0x11A2F5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取酒精消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadAlcoholMsg()
        {
            CanMessageModel info = CanMessageModel.Create(0x11A3F5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取氢气消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadHydrogenMsg()
        {
            CanMessageModel info = CanMessageModel.Create(0x11A4F5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取一氧化碳消息
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateReadCOMsg()
        {
            CanMessageModel info = CanMessageModel.Create(0x11A5F5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建启动分阀
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateValveStartMsg()
        {
            // The payload 1, 0xFE is also what ParseValveStartMsg expects to see echoed in the
            // first two bytes of the reply.
            CanMessageModel info = CanMessageModel.Create(0x11A6F5F4u, new byte[2] { 1, 0xFE }, 2, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建清除故障
        /// </summary>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateClearFaultMsg()
        {
            // ParseClearFaultMsg checks no payload bytes. Any reply that passes
            // VerifyClearFaultMsg counts as success.
            CanMessageModel info = CanMessageModel.Create(0x11A9F5F4u, new byte[1] { 0 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取一氧化碳灵敏度消息
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadCOSensitivityMsg()
        {
            // Leading 0x01 is the same first byte that ParseReadCOSensitivityMsg expects back in
            // the reply's Data[0].
            CanMessageModel info = CanMessageModel.Create(0x11B1F5F4u, new byte[2] { 0x01, 0x00 }, 2, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建写入一氧化碳灵敏度消息
        /// </summary>
        /// <param name="deviceId">设备id</param>
        /// <param name="coSsensitivity">灵敏度</param>
        public AgreementResponse<CanMessageModel> CreateWriteCOSensitivityMsg(byte deviceId, double coSsensitivity)
        {
            // Sensitivity is sent in thousandths, split into high and low bytes. For example 1.5
            // becomes 1500, giving high 5 (1500/256 = 5.86, truncated) and low 220 (1500 % 256).
            // The scaled value is rounded to a whole number, so 1.2346 is sent as 1235. Only results
            // from 0 to 65535 fit the two bytes.
            var sensitivityValue = Math.Round(coSsensitivity * 1000);
            //高八位字节
            byte highHex = (byte)(sensitivityValue / 256);
            //低八位字节
            byte lowHex = (byte)(sensitivityValue % 256);
            // The payload is 0x01, 0x00, the device id, then the high and low bytes. The 5-byte
            // reply is read back by ParseWriteCOSensitivityMsg at the same positions, with 0xFF in
            // Data[1] marking success.
            CanMessageModel info = CanMessageModel.Create(0x11AAF5F4u, new byte[5] { 0x01, 0x00, deviceId, highHex, lowHex }, 5, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建执行一氧化碳零点校准消息
        /// </summary>
        /// <param name="index">序号 为1~10，0为统一校准</param>
        public AgreementResponse<CanMessageModel> CreateExecuteCOZeroCalibrationMsg(byte index = 0)
        {
            // An index of 1 to 10 selects one sensor, and the default 0 calibrates all of them.
            // The reply is 7 bytes: a 0xFF status, the device id, then two-byte CO and voltage
            // values.
            CanMessageModel info = CanMessageModel.Create(0x11ABF5F4u, new byte[3] { 0x01, index, 0x01 }, 3, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取设备类型和后续编码方式
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadDeviceTypeMsg()
        {
            // The 2-byte reply holds a device type code in Data[0] and an auto-encoding code in
            // Data[1]. ParseReadDeviceTypeMsg maps both.
            CanMessageModel info = CanMessageModel.Create(0x11ACF5F4u, new byte[1] { 0x00 }, 1, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建读取烟雾灵敏度消息
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadSmokeSensitivityMsg(byte deviceIndex)
        {
            // The first byte selects the sub-operation: 0x00 reads, 0x01 writes and 0x02 resets.
            // Each reply parser checks that its code is echoed in Data[0].
            CanMessageModel info = CanMessageModel.Create(0x11AEF5F4u, new byte[2] { 0x00, deviceIndex }, 2, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建写入烟雾灵敏度消息
        /// </summary>
        /// <param name="deviceIndex">设备index</param>
        /// <param name="smokeValue">烟雾值</param>
        public AgreementResponse<CanMessageModel> CreateWriteSmokeSensitivityMsg(byte deviceIndex, int smokeValue)
        {
            //高八位字节
            byte highHex = (byte)(smokeValue / 256);
            //低八位字节
            byte lowHex = (byte)(smokeValue % 256);
            // smokeValue is split into high and low bytes. For example, 1000 gives high 3 (1000 /
            // 256 = 3.9, truncated) and low 232 (1000 % 256). Only values from 0 to 65535 fit the
            // two bytes.
            CanMessageModel info = CanMessageModel.Create(0x11AFF5F4u, new byte[4] { 0x01, deviceIndex, highHex, lowHex }, 4, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <summary>
        /// 创建烟雾灵敏度重置默认消息
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateSmokeSensitivityResetDefaultMsg(byte deviceIndex)
        {
            // The reset request carries only the sub-operation code and the device number. The
            // reply still returns the smoke value and sensitivity that take effect after the
            // reset.
            CanMessageModel info = CanMessageModel.Create(0x11B0F5F4u, new byte[2] { 0x02, deviceIndex }, 2, true);
            return new AgreementResponse<CanMessageModel>(info, "");
        }

        /// <inheritdoc/>
        public AgreementResponse<CanMessageModel> CreateAutoEncodingMsg(byte startIndex, byte count)
        {
            // This method and ParseAutoEncodingMsg throw instead of returning a failed
            // AgreementResponse. A caller must catch the exception or avoid calling them for this
            // protocol.
            throw new NotSupportedException();
        }
        /// <inheritdoc/>
        public AgreementResponse<AutoEncodingResult> ParseAutoEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region  [验证消息方法]
        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyExecuteSingleEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            // This is the only Verify check for single encoding, and it requires the full 8-byte
            // reply even though the parse reads just Data[0] and Data[1].
            return ParseExtendedResponseId(request.RequestData, 0x1A90F4u, 8);
        }
        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadEncodingVoltageMsg(AgreementRequest<CanMessageModel> request)
        {
            // The 2 bytes are exactly the voltage high and low bytes that
            // ParseReadEncodingVoltageMsg combines.
            return ParseExtendedResponseId(request.RequestData, 0x1A91F4u, 2);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyExecuteVoltageEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            // This 2-byte reply holds the 0xFF status and the echoed device number that
            // ParseExecuteVoltageEncodingMsg checks.
            return ParseExtendedResponseId(request.RequestData, 0x1A92F4u, 2);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadVersionMsg(AgreementRequest<CanMessageModel> request)
        {
            // ParseReadVersionMsg uses Data[0] to Data[5] of this 8-byte reply.
            return ParseExtendedResponseId(request.RequestData, 0x11A8F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyExecuteSelfCheckMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, 0x11A7F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadSensorInfoMsg(AgreementRequest<CanMessageModel> request)
        {
            // ParseReadSensorInfoMsg reads Data[0] to Data[5] of this 8-byte reply.
            return ParseExtendedResponseId(request.RequestData, 0x11ADF4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadTemperatureMsg(AgreementRequest<CanMessageModel> request)
        {
            // An 8-byte sensor reply holds at most four two-byte readings. This limits the
            // SensorCount that the matching Parse method can decode from one frame.
            return ParseExtendedResponseId(request.RequestData, 0x11A1F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadSmokeMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, 0x11A2F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadAlcoholMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, 0x11A3F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadHydrogenMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, 0x11A4F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadCOMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, 0x11A5F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyValveStartMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, 0x11A6F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyClearFaultMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, 0x11A9F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            // A CO sensitivity reply is 5 bytes: status, 0xFF result, device id, then the value
            // high and low bytes.
            return ParseExtendedResponseId(request.RequestData, 0x11B1F4u, 5);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyWriteCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            // Has the same 5-byte layout as the read reply, so both use the same byte positions.
            return ParseExtendedResponseId(request.RequestData, 0x11AAF4u, 5);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyExecuteCOZeroCalibrationMsg(AgreementRequest<CanMessageModel> request)
        {
            // A zero calibration reply is 7 bytes, and ParseExecuteCOZeroCalibrationMsg reads up
            // to Data[6].
            return ParseExtendedResponseId(request.RequestData, 0x11ABF4u, 7);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadDeviceTypeMsg(AgreementRequest<CanMessageModel> request)
        {
            // The 2 bytes are the device type code and the auto-encoding code.
            return ParseExtendedResponseId(request.RequestData, 0x11ACF4u, 2);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyReadSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            // The read, write and reset smoke sensitivity replies all use 8 bytes, and their
            // parsers read Data[0] to Data[6].
            return ParseExtendedResponseId(request.RequestData, 0x11AEF4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifyWriteSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, 0x11AFF4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse<byte> VerifySmokeSensitivityResetDefaultMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, 0x11B0F4u, 8);
        }

        /// <inheritdoc/>
        public AgreementResponse VerifyAutoEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            // Like the other unsupported members, this throws to the caller instead of returning a
            // failed response.
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public AgreementResponse<VerifiedMsgInfo> VerifyMsgType(AgreementRequest<CanMessageModel> request)
        {
            // Because this throws, a reply's command cannot be identified generically here.
            // Callers must pick the specific Verify method that matches the request they sent.
            throw new NotSupportedException();
        }
        #endregion

        #region [解析消息方法]

        /// <inheritdoc/>
        public AgreementResponse<EncodingResult> ParseExecuteSingleEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // 0xFF in Data[0] is the device's success flag. Any other value fails, and
                // DeviceId is still filled so the caller knows which device refused.
                if (msg.Data[0] != 0xFF)
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult()
                    {
                        DeviceId = deviceId
                    }, new Exception("单项编码失败"), "");
                }
                // The device number echoed in the payload must equal the low byte of the frame ID.
                // A mismatch means the frame came from a different device than its ID claims.
                if (deviceId != msg.Data[1])
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult()
                    {
                        DeviceId = deviceId
                    }, new Exception("单项编码ID异常"), "");
                }
                // Result is true only when both checks pass. The earlier returns leave Result at
                // its default.
                return new AgreementResponse<EncodingResult>(new EncodingResult()
                {
                    Result = true,
                    DeviceId = deviceId
                }, "单项编码成功");
            }
            catch (Exception ex)
            {
                // If Data is shorter than 2 bytes, the index error ends up here as a failed
                // response.
                return new AgreementResponse<EncodingResult>(ex, "单项编码解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<EncodingByte> ParseReadEncodingVoltageMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                // No status byte is checked. Any reply that gets this far is reported as a
                // successful read.
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // The combined value treats Data[0] as the high-order byte. For example
                // Data[0]=0x10 and Data[1]=0x02 give 4096 + 2 = 4098.
                var info = new EncodingByte()
                {
                    DeviceId = deviceId,
                    VoltageByteHigh = msg.Data[0],
                    VoltageByteLow = msg.Data[1],
                    VoltageValue = msg.Data[0] * 256 + msg.Data[1]
                };
                // Both raw bytes are kept next to the combined value, so
                // CreateExecuteVoltageEncodingMsg can resend them unchanged.
                return new AgreementResponse<EncodingByte>(info, "编码电压读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingByte>(ex, "编码电压读取异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<EncodingResult> ParseExecuteVoltageEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // Uses the same 0xFF status and device-echo checks as single encoding, applied to
                // the 2-byte voltage encoding reply.
                if (msg.Data[0] != 0xFF)
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult()
                    {
                        DeviceId = deviceId
                    }, new Exception("执行电压编码失败"), "");
                }
                if (deviceId != msg.Data[1])
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult()
                    {
                        DeviceId = deviceId
                    }, new Exception("执行电压编码ID异常"), "");
                }
                return new AgreementResponse<EncodingResult>(new EncodingResult()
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

        /// <inheritdoc/>
        public AgreementResponse<SensorTypeInfo> ParseReadSensorInfoMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // Each payload byte is split by ExtractHighAndLowNibbles, and only the first
                // element of each returned pair is stored in SensorInfo. The byte order is
                // temperature, smoke, CO, hydrogen, alcohol, then air pressure, which differs from
                // the order the dictionary entries are written in below.
                var (temp, tempLen) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data[0]);
                var (smoke, smokeLen) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data[1]);
                var (co, coLen) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data[2]);
                var (hydrogen, hydrogenLen) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data[3]);
                var (alcohol, alcoholLen) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data[4]);
                var (airPressure, airPressureLen) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data[5]);
                // SensorInfo = { ... } without new assigns entries into the dictionary the
                // SensorTypeInfo instance already holds. It depends on that property being
                // non-null after construction.
                return new AgreementResponse<SensorTypeInfo>(new SensorTypeInfo()
                {
                    DeviceId = deviceId,
                    SensorInfo =
                    {
                        [SensorTypes.Temperature]=temp,
                        [SensorTypes.Smoke]=smoke,
                        [SensorTypes.Alcohol]= alcohol,
                        [SensorTypes.CO]=co,
                        [SensorTypes.Hydrogen]=hydrogen,
                        [SensorTypes.AirPressure]=airPressure,
                    }
                }, "获取传感器类型和数量成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorTypeInfo>(ex, "获取传感器类型和数量解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<VersionInfo> ParseReadVersionMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                VersionInfo info = new VersionInfo()
                {
                    DeviceId = deviceId
                };
                // The first three bytes become a dotted version. For example, bytes 1, 2, 3 give
                // "1.2.3".
                info.VersionSoftware = "" + msg.Data[0] + "." + msg.Data[1] + "." + msg.Data[2];
                // Each of Data[3] to Data[5] is formatted with at least two digits, so a
                // single-digit byte gets a leading zero. The string "20" is put in front of the
                // three parts.
                info.VersionDate = "20" + string.Format("{0:00}{1:00}{2:00}", msg.Data[3], msg.Data[4], msg.Data[5]);
                // The full string joins the software version and the date part with an underscore.
                info.VersionComplete = info.VersionSoftware + "_" + info.VersionDate;
                return new AgreementResponse<VersionInfo>(info, "版本解析成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<VersionInfo>(ex, "版本解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<DeviceSelfCheckInfo> ParseExecuteSelfCheckMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                DeviceSelfCheckInfo info = new DeviceSelfCheckInfo()
                {
                    Result = true,
                    DeviceId = deviceId
                };
                // Only the first five entries of the array returned for Data[0] are checked. Each
                // entry equal to 1 adds the fault text for one sensor.
                int[] hexArray = CanMsgConvert.ByteToBinaryArray(msg.Data[0], true);
                if (hexArray[0] == 1) info.SelfCheckResult.Add("温度传感器故障");
                if (hexArray[1] == 1) info.SelfCheckResult.Add("烟雾传感器故障");
                if (hexArray[2] == 1) info.SelfCheckResult.Add("酒精传感器故障");
                if (hexArray[3] == 1) info.SelfCheckResult.Add("一氧化碳传感器故障");
                if (hexArray[4] == 1) info.SelfCheckResult.Add("氢气传感器故障");
                // Result stays true even when faults were found. Failure is signalled only by the
                // exception attached to the response, while the fault list is still returned in
                // info.
                if (info.SelfCheckResult.Count > 0)
                {
                    return new AgreementResponse<DeviceSelfCheckInfo>(info, new Exception("自检失败"), "");
                }
                return new AgreementResponse<DeviceSelfCheckInfo>(info, "自检成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceSelfCheckInfo>(ex, "自检解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<SensorDataInfo> ParseReadTemperatureMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel sensor = request.RequestData;
                CanMessageModel msg = sensor.CanMsgInfo;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                SensorDataInfo info = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    SensorCount = sensor.SensorCount
                };
                // The loop count comes from the caller's SensorCount, not from the frame. With an
                // 8-byte payload, a count above 4 indexes past the end, and the catch below turns
                // that into a failed response.
                for (int i = 0; i < sensor.SensorCount; i++)
                {
                    // Reading i uses bytes 2i (high) and 2i + 1 (low), divided by 100 with an
                    // offset of 40 subtracted. For example, 0x17, 0x70 gives 6000, then 60.0, then
                    // 20.0.
                    double value = ((msg.Data[i + i] * 256) + (msg.Data[(2 * i) + 1])) / 100.0 - 40;
                    info.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(info, "获取温度数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "温度数据解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<SensorDataInfo> ParseReadSmokeMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel sensor = request.RequestData;
                CanMessageModel msg = sensor.CanMsgInfo;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                SensorDataInfo info = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    SensorCount = sensor.SensorCount
                };
                for (int i = 0; i < sensor.SensorCount; i++)
                {
                    // Smoke readings are the raw 16-bit value with no scaling. The same layout is
                    // used for hydrogen and CO.
                    double value = (msg.Data[i + i] * 256) + (msg.Data[(2 * i) + 1]);
                    info.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(info, "获取烟雾数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "烟雾数据解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<SensorDataInfo> ParseReadAlcoholMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel sensor = request.RequestData;
                CanMessageModel msg = sensor.CanMsgInfo;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                SensorDataInfo info = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    SensorCount = sensor.SensorCount
                };
                for (int i = 0; i < sensor.SensorCount; i++)
                {
                    // The raw 16-bit reading is scaled to volts only for the device types listed
                    // in the switch. Other types keep the raw count, rounded to 3 decimals.
                    double value = (msg.Data[i + i] * 256) + (msg.Data[(2 * i) + 1]);
                    // For example, a raw 2048 gives 2048 × 5 / 4095 = 2.501 V on the first group
                    // of types, and 2048 × 3.3 / 4095 = 1.65 V on the ES01 types.
                    switch (sensor.DeviceType)
                    {
                        case DeviceTypes.EEM07_M01:
                        case DeviceTypes.EEM07_M05:
                        case DeviceTypes.EEM18_M12:
                        case DeviceTypes.EEM18_Box:
                            //5V系统下后端计算结构：电压值（V）=（10位数字量）*5V/4095；
                            value = value * 5.0 / 4095;
                            break;
                        case DeviceTypes.ES01_External:
                        case DeviceTypes.ES01_External_ALDETOR:
                            //3.3V系统下后端计算结构：电压值（V）=（10位数字量）*3.3V/4095
                            value = value * 3.3 / 4095;
                            break;
                    }
                    // Rounding runs after the scaling, so every stored value, scaled or not, has
                    // at most three decimals.
                    value = Math.Round(value, 3);
                    info.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(info, "获取酒精数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "酒精数据解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<SensorDataInfo> ParseReadHydrogenMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel sensor = request.RequestData;
                CanMessageModel msg = sensor.CanMsgInfo;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                SensorDataInfo info = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    SensorCount = sensor.SensorCount
                };
                for (int i = 0; i < sensor.SensorCount; i++)
                {
                    double value = (msg.Data[i + i] * 256) + (msg.Data[(2 * i) + 1]);
                    info.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(info, "获取氢气数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "氢气数据解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<SensorDataInfo> ParseReadCOMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel sensor = request.RequestData;
                CanMessageModel msg = sensor.CanMsgInfo;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                SensorDataInfo info = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    SensorCount = sensor.SensorCount
                };
                for (int i = 0; i < sensor.SensorCount; i++)
                {
                    // The CO concentration is stored raw, unlike the sensitivity values, which are
                    // divided by 1000.
                    double value = (msg.Data[i + i] * 256) + (msg.Data[(2 * i) + 1]);
                    info.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(info, "获取一氧化碳数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "一氧化碳数据解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<AlarmInfo> ParseValveStartMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // The reply must echo the exact two bytes sent by CreateValveStartMsg. Any other
                // pair fails, and DeviceId is still filled in.
                if (msg.Data[0] != 1 || msg.Data[1] != 0xFE)
                {
                    return new AgreementResponse<AlarmInfo>(new AlarmInfo()
                    {
                        DeviceId = deviceId
                    }, new Exception("分阀启动状态异常"), "");
                }
                return new AgreementResponse<AlarmInfo>(new AlarmInfo()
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

        /// <inheritdoc/>
        public AgreementResponse<ClearFaultInfo> ParseClearFaultMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // Success depends only on the frame having passed its Verify step. No payload byte
                // is inspected.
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

        /// <inheritdoc/>
        public AgreementResponse<COSensitivityInfo> ParseReadCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // Data[0] must echo the 0x01 sent in the request. A different value is reported as
                // a status error before the 0xFF result byte is looked at.
                if (msg.Data[0] != 1)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度读取状态异常"), "");
                }
                // 0xFF in Data[1] means the device completed the read. Any other value fails here.
                if (msg.Data[1] != 0xFF)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度读取失败"), "");
                }
                // The payload device id must match the low byte of the frame ID, as in the other
                // parsers.
                if (deviceId != msg.Data[2])
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度读取ID异常"), "");
                }
                //8位浓度值高8位
                byte valueHigh = msg.Data[3];
                //8位浓度值低8位
                byte valueLow = msg.Data[4];
                // The value is in thousandths, the inverse of CreateWriteCOSensitivityMsg. For
                // example, 0x05, 0xDC gives 1500 / 1000 = 1.5. This read response does not set
                // Result.
                double value = (valueHigh * 256 + valueLow) / 1000.0;
                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                {
                    DeviceId = deviceId,
                    SensitivityValueHigh = valueHigh,
                    SensitivityValueLow = valueLow,
                    SensitivityValue = value
                }, "读取一氧化碳灵敏度读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度读取解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<COSensitivityInfo> ParseWriteCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // Runs the same three checks as the read parser. Only this write parse sets Result
                // to true on success.
                if (msg.Data[0] != 1)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度写入状态异常"), "");
                }
                if (msg.Data[1] != 0xFF)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度写入失败"), "");
                }
                if (deviceId != msg.Data[2])
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳灵敏度写入ID异常"), "");
                }
                //8位浓度值高8位
                byte valueHigh = msg.Data[3];
                //8位浓度值低8位
                byte valueLow = msg.Data[4];
                // Decodes the value the device reports back after the write, which can be compared
                // with the value that was sent.
                double value = (valueHigh * 256 + valueLow) / 1000.0;
                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo
                {
                    DeviceId = deviceId,
                    Result = true,
                    SensitivityValueHigh = valueHigh,
                    SensitivityValueLow = valueLow,
                    SensitivityValue = value
                }, "写入一氧化碳灵敏度成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度写入解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<COZeroCalibrationInfo> ParseExecuteCOZeroCalibrationMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // Data[0] is not checked here. The 0xFF status is in Data[1] and the device id is
                // in Data[2].
                if (msg.Data[1] != 0xFF)
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳零点校准失败"), "");
                }
                if (deviceId != msg.Data[2])
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo
                    {
                        DeviceId = deviceId
                    }, new Exception("一氧化碳零点校准ID异常"), "");
                }
                // Both the CO value and the zero voltage are two-byte values in thousandths. For
                // example, 0x03, 0xE8 gives 1.0.
                double coValue = (msg.Data[3] * 256 + msg.Data[4]) / 1000.0;
                double voltage = (msg.Data[5] * 256 + msg.Data[6]) / 1000.0;
                return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo
                {
                    DeviceId = deviceId,
                    Result = true,
                    COValue = coValue,
                    ZeroVoltage = voltage
                }, "一氧化碳零点校准成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COZeroCalibrationInfo>(ex, "一氧化碳零点校准解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<DeviceTypeInfo> ParseReadDeviceTypeMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // EEM07_M01 is the fallback for any code outside 1 to 6, and code 2 also maps to
                // it. The returned type therefore cannot tell code 2 apart from an unknown code.
                DeviceTypes deviceType = DeviceTypes.EEM07_M01;
                switch (msg.Data[0])
                {
                    case 1:
                        deviceType = DeviceTypes.EEM07_M05;
                        break;
                    case 2:
                        deviceType = DeviceTypes.EEM07_M01;
                        break;
                    case 3:
                        deviceType = DeviceTypes.EEM18_Box;
                        break;
                    case 4:
                        deviceType = DeviceTypes.ES01_External;
                        break;
                    case 5:
                        deviceType = DeviceTypes.EEM18_M12;
                        break;
                    case 6:
                        deviceType = DeviceTypes.ES01_External_ALDETOR;
                        break;
                }
                // Only 0 and 1 are mapped. Any other byte leaves the encoding type as None.
                AutoEncodingTypes autoEncodingType = AutoEncodingTypes.None;
                switch (msg.Data[1])
                {
                    case 0:
                        autoEncodingType = AutoEncodingTypes.VoltageDivider;
                        break;
                    case 1:
                        autoEncodingType = AutoEncodingTypes.Optocoupler;
                        break;
                }
                return new AgreementResponse<DeviceTypeInfo>(new DeviceTypeInfo
                {
                    DeviceId = deviceId,
                    DeviceType = deviceType,
                    AutoEncodingType = autoEncodingType
                }, "读取设备类型成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceTypeInfo>(ex, "读取设备类型解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<SmokeSensitivityInfo> ParseReadSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                // The info is filled before the status checks, so even a failed response carries
                // the decoded values. The smoke value is raw, while the sensitivity value is in
                // thousandths.
                SmokeSensitivityInfo info = new SmokeSensitivityInfo()
                {
                    DeviceId = deviceId,
                    SmokeValueHigh = msg.Data[3],
                    SmokeValueLow = msg.Data[4],
                    SmokeValue = msg.Data[3] * 256 + msg.Data[4],
                    SensitivityValueHigh = msg.Data[5],
                    SensitivityValueLow = msg.Data[6],
                    SensitivityValue = (msg.Data[5] * 256 + msg.Data[6]) / 1000.0
                };
                // 0 is the read sub-operation code sent by CreateReadSmokeSensitivityMsg. Write
                // expects 1 and reset expects 2 here.
                if (msg.Data[0] != 0)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(info, new Exception("烟雾灵敏度读取消息反馈异常"), "");
                }
                // The echoed device number comes before the 0xFF result byte, the reverse of the
                // CO sensitivity layout.
                if (msg.Data[1] != deviceId)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(info, new Exception("烟雾灵敏度读取消息编码异常"), "");
                }
                if (msg.Data[2] != 0xFF)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(info, new Exception("烟雾灵敏度读取失败"), "");
                }
                return new AgreementResponse<SmokeSensitivityInfo>(info, "烟雾灵敏度读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度读取解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<SmokeSensitivityInfo> ParseWriteSmokeSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                SmokeSensitivityInfo info = new SmokeSensitivityInfo()
                {
                    DeviceId = deviceId,
                    SmokeValueHigh = msg.Data[3],
                    SmokeValueLow = msg.Data[4],
                    SmokeValue = msg.Data[3] * 256 + msg.Data[4],
                    SensitivityValueHigh = msg.Data[5],
                    SensitivityValueLow = msg.Data[6],
                    SensitivityValue = (msg.Data[5] * 256 + msg.Data[6]) / 1000.0
                };
                // Same layout as the read reply, but Data[0] must be 1, the write sub-operation
                // code.
                if (msg.Data[0] != 1)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(info, new Exception("烟雾灵敏度写入消息反馈异常"), "");
                }
                if (msg.Data[1] != deviceId)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(info, new Exception("烟雾灵敏度写入消息编码异常"), "");
                }
                if (msg.Data[2] != 0xFF)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(info, new Exception("烟雾灵敏度写入失败"), "");
                }
                // The write and reset parses set Result. The read parse signals success only by
                // the absence of an exception.
                info.Result = true;
                return new AgreementResponse<SmokeSensitivityInfo>(info, "烟雾灵敏度写入成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度写入解析异常");
            }
        }

        /// <inheritdoc/>
        public AgreementResponse<SmokeSensitivityInfo> ParseSmokeSensitivityResetDefaultMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                CanMessageModel msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.ID);
                SmokeSensitivityInfo info = new SmokeSensitivityInfo()
                {
                    DeviceId = deviceId,
                    SmokeValueHigh = msg.Data[3],
                    SmokeValueLow = msg.Data[4],
                    SmokeValue = msg.Data[3] * 256 + msg.Data[4],
                    SensitivityValueHigh = msg.Data[5],
                    SensitivityValueLow = msg.Data[6],
                    SensitivityValue = (msg.Data[5] * 256 + msg.Data[6]) / 1000.0
                };
                // 2 is the reset sub-operation code sent by CreateSmokeSensitivityResetDefaultMsg.
                if (msg.Data[0] != 2)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(info, new Exception("烟雾灵敏度重置默认值消息反馈异常"), "");
                }
                if (msg.Data[1] != deviceId)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(info, new Exception("烟雾灵敏度重置默认值消息编码异常"), "");
                }
                if (msg.Data[2] != 0xFF)
                {
                    return new AgreementResponse<SmokeSensitivityInfo>(info, new Exception("烟雾灵敏度重置默认值失败"), "");
                }
                info.Result = true;
                return new AgreementResponse<SmokeSensitivityInfo>(info, "烟雾灵敏度重置默认值成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度重置默认值解析异常");
            }
        }
        #endregion

        #region [未列入消息方法,不推荐使用]

        /// <inheritdoc/>
        public AgreementResponse<CanMessageModel> CreateWriteBarcodeLenMsg(byte barcodeLength)
        {
            // Every member in this region throws NotSupportedException, so barcode and debug-mode
            // operations are not available through this protocol class.
            throw new NotSupportedException();
        }
        /// <inheritdoc/>
        public AgreementResponse<CanMessageModel[]> CreateWriteBarcodeMsg(string barcode)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public AgreementResponse<CanMessageModel> CreateReadBarcodeMsg(byte deviceIndex)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public AgreementResponse<CanMessageModel> CreateEnterDebugModeMsg(bool isEnter)
        {
            throw new NotSupportedException();
        }
        /// <inheritdoc/>
        public AgreementResponse<ResultDeviceModel> ParseWriteBarcodeEnableMsg(AgreementRequest<CanMessageModel> request)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public AgreementResponse<ResultDeviceModel> ParseWriteBarcodeResultMsg(AgreementRequest<CanMessageModel> request)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public AgreementResponse<ReadBarcodeInfo> ParseReadBarcodeMsg(AgreementRequest<CanMessageModel[]> request)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
