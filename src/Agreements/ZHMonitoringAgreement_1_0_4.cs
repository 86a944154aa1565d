/*
 * Builds and decodes the CAN extended-frame messages for one set of monitoring-device commands,
 * with a Create, a Verify and a Parse method for each command. A Create method returns a request
 * frame whose ID ends in F5F4. The matching Verify method takes the device's reply and checks
 * three things: that it is an extended frame with an eight-hex-digit ID, that the first six hex
 * digits match the command's reply prefix ending in F4, and that the data length is the expected
 * one. Parse then reads the device id from the last two hex digits of the ID and decodes the data
 * bytes. Parse methods do not repeat the length checks, so a frame that is too short makes them
 * throw, and the catch returns that exception inside the response. Command results travel in an
 * AgreementResponse holding data, an exception, or both.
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
    /// CAN协议 V1.0.4
    /// </summary>
    public class ZHMonitoringAgreement_1_0_4
    {
        #region private

        /// <summary>
        /// 验证是否是扩展帧类型的消息
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool ValidateExtendedMsg(CanMessageModel msg)
        {
            
            // ToString("X") gives uppercase hex without leading zeros, so the length is 8 only
            // when the ID is at least 0x10000000. Every ID built or expected in this class starts
            // with the digit 1; for example, 0x11A1F401 gives "11A1F401".
            string strId = msg.ID.ToString("X"); 
            if (msg.IsExtended && strId.Length==8)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Shared first step of every Verify method. It returns the device id taken from the reply
        /// ID, or an exception response naming the first check that failed: frame type, then the ID
        /// prefix (verifyId "11A1F4" accepts 0x11A1F403), then the exact data length. Any exception
        /// thrown inside is also returned as a failed response.
        /// </summary>
        private AgreementResponse<byte> ParseExtendedResponseId(CanMessageModel msg,string verifyId, int dataLength)
        {
            try
            {
                // Runs first so that the six-character Substring below always works on an
                // eight-character string.
                if (!ValidateExtendedMsg(msg))
                {
                    return new AgreementResponse<byte>(new Exception("消息ID类型不符合"), "");
                }

                //保留部分为F4,设备标识符高位为0
                if (!msg.ID.ToString("X").Substring(0, 6).Equals(verifyId))
                {
                    return new AgreementResponse<byte>(new Exception("消息ID信息不符合"), "");
                }

                // This is an exact match, not a minimum, because the Parse methods index the data
                // bytes without bounds checks and rely on this length.
                if (msg.Data.Length != dataLength)
                {
                    return new AgreementResponse<byte>(new Exception($"消息内容长度不符合"), "");
                }

                // Reached only for an eight-digit ID, so the two device digits are present; for
                // 0x11A1F403 the result is 3.
                var id = ParseExtendedMsgId(msg.ID);
                return new AgreementResponse<byte>(id, "消息验证成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<byte>(ex, "消息验证异常");
            }
        }
        #endregion


        /// <summary>
        /// Reads the device id from hex digits 7 and 8 of the ID; for example, 0x1A90F40C gives
        /// "1A90F40C" and so 0x0C = 12. An ID with fewer than eight hex digits makes Substring
        /// throw, and the method then returns 0. Parse methods call this without
        /// ValidateExtendedMsg, so they depend on Verify having run.
        /// </summary>
        public byte ParseExtendedMsgId(uint msgId)
        {
            try
            {
                var msgIdStr = msgId.ToString("X");
                return Convert.ToByte(msgIdStr.Substring(6, 2), 16);

            }
            catch (Exception)
            {
                return 0;
            }
          
        }


        #region 单项编码 



        /// <summary>
        /// 单项编码模拟量传感器
        /// </summary>
        /// <param name="deviceIndex"></param>
        /// <returns></returns>
        public AgreementResponse<CanMessageModel> CreateExecuteSingleEncodingMsg(byte deviceIndex)
        {
            // Request IDs end in F5F4, while the replies checked in Verify carry F4 followed by
            // the device id in the last byte.
            uint messageId = 0x1A90F5F4;
            // Eight data bytes with the target device index in byte 1; the other constant bytes
            // are sent as they stand.
            var bytes = new byte[] { 0x01, deviceIndex, 0x03, 0x01, 0x00, 0x00, 0x00, 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 8, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }

        /// <summary>
        /// The reply must be eight bytes long, and its ID must start with 1A90F4.
        /// </summary>
        public AgreementResponse<byte> VerifyExecuteSingleEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
           return ParseExtendedResponseId(request.RequestData,"1A90F4",8);
        }

        /// <summary>
        /// Success needs byte 0 to be 0xFF and byte 1 to equal the device id from the reply ID.
        /// Each failure still returns an EncodingResult carrying the device id next to the
        /// exception, so the caller knows which device answered.
        /// </summary>
        public AgreementResponse<EncodingResult> ParseExecuteSingleEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            { 
                var msgModel = request.RequestData;

                var deviceId = ParseExtendedMsgId(msgModel.ID);
              
                if (msgModel.Data[0] !=0xff)
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult { DeviceId = deviceId }, new Exception("单项编码失败"), "");
                }

                // Ties the acknowledgement to the replying device: for reply ID 0x1A90F405,
                // Data[1] must be 5.
                if (deviceId != msgModel.Data[1])
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult { DeviceId = deviceId }, new Exception("单项编码ID异常"), "");
                }

                var res = new EncodingResult { Result = true, DeviceId = deviceId };

                return new AgreementResponse<EncodingResult>(res, "单项编码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingResult>(ex, "单项编码解析异常");
            }
        }


        #endregion


        #region 读取编码电压


        /// <summary>
        /// Asks for the encoding voltage. The request carries one zero byte, and
        /// VerifyReadEncodingVoltageMsg demands exactly two bytes back, the high and low voltage
        /// bytes.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadEncodingVoltageMsg()
        {
            uint messageId = 0x1A91F5F4;
            var bytes = new byte[] {0x00};
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyReadEncodingVoltageMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "1A91F4", 2);
        }

        /// <summary>
        /// Returns the voltage both as its two raw bytes and as the combined value. The same
        /// EncodingByte type is the input of CreateExecuteVoltageEncodingMsg, which sends
        /// VoltageByteHigh and VoltageByteLow in this same order.
        /// </summary>
        public AgreementResponse<EncodingByte> ParseReadEncodingVoltageMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData; 
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                // Data[0] is the high byte. For example, bytes 0x10, 0x02 give 16 * 256 + 2 = 4098.
                var res = new EncodingByte { DeviceId = deviceId, VoltageByteHigh = msgModel.Data[0], VoltageByteLow = msgModel.Data[1], VoltageValue = msgModel.Data[0] * 256 + msgModel.Data[1] };

                return new AgreementResponse<EncodingByte>(res, "编码电压读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingByte>(ex, "编码电压读取异常");
            }
        }


        #endregion



        #region 电压编码


        /// <summary>
        /// Sends three bytes: the high voltage byte, the low voltage byte, then EncodingId. For a
        /// voltage value of 4098 this is 0x10, 0x02, followed by the id.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateExecuteVoltageEncodingMsg(EncodingByte encodingByte)
        {
            uint messageId = 0x1A92F5F4;
            var bytes = new byte[] { encodingByte.VoltageByteHigh, encodingByte.VoltageByteLow, encodingByte.EncodingId };
            var msgModel = CanMessageModel.Create(messageId, bytes, 3, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        /// <summary>
        /// Unlike the single-encoding reply, this reply is two bytes long, which is just enough for
        /// the two checks in ParseExecuteVoltageEncodingMsg.
        /// </summary>
        public AgreementResponse<byte> VerifyExecuteVoltageEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "1A92F4", 2);
        }

        /// <summary>
        /// Same acceptance rule as single encoding: byte 0 must be 0xFF, and byte 1 must equal the
        /// id in the reply ID.
        /// </summary>
        public AgreementResponse<EncodingResult> ParseExecuteVoltageEncodingMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;

                var deviceId = ParseExtendedMsgId(msgModel.ID);

                if (msgModel.Data[0] != 0xff)
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult { DeviceId = deviceId }, new Exception("执行电压编码失败"), "");
                }

                if (deviceId != msgModel.Data[1])
                {
                    return new AgreementResponse<EncodingResult>(new EncodingResult { DeviceId = deviceId }, new Exception("执行电压编码ID异常"), "");
                }

                var res = new EncodingResult { Result = true, DeviceId = deviceId };

                return new AgreementResponse<EncodingResult>(res, "执行电压编码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingResult>(ex, "执行电压编码解析异常");
            }
        }


        #endregion



        #region 读取版本信息


        /// <summary>
        /// The version, self-check, sensor, valve, fault and CO commands use IDs starting with 11A
        /// instead of 1A9. They follow the same pattern: an F5F4 request and a reply of F4 plus the
        /// device id.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadVersionMsg()
        {
            uint messageId = 0x11A8F5F4;
            var bytes = new byte[] { 0x00};
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyReadVersionMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A8F4", 8);
        }

        /// <summary>
        /// Decodes bytes 0 to 5 of the eight-byte reply into a software version, a date-style
        /// string and their combination.
        /// </summary>
        public AgreementResponse<VersionInfo> ParseReadVersionMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                var versionInfo = new VersionInfo { DeviceId = deviceId };
                // Plain decimal with no padding: bytes 1, 0, 4 give "1.0.4", and a byte of 12
                // stays "12".
                versionInfo.VersionSoftware = $"{msgModel.Data[0]}.{msgModel.Data[1]}.{msgModel.Data[2]}";
                // Each of bytes 3 to 5 is padded to at least two decimal digits, and the text is
                // prefixed with "20", so a byte of 7 contributes "07". A byte above 99 adds three
                // digits and lengthens the string.
                versionInfo.VersionDate = $"20{msgModel.Data[3].ToString("00")}{msgModel.Data[4].ToString("00")}{msgModel.Data[5].ToString("00")}";
                versionInfo.VersionComplete = versionInfo.VersionSoftware + "_" + versionInfo.VersionDate;
                return new AgreementResponse<VersionInfo>(versionInfo, "版本解析成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<VersionInfo>(ex, "版本解析异常");
            }
        }

        #endregion


        #region 执行自检

        /// <summary>
        /// Starts a self-check. The reply's byte 0 carries the fault flags read by
        /// ParseExecuteSelfCheckMsg.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateExecuteSelfCheckMsg()
        {
            uint messageId = 0x11A7F5F4;
            var bytes = new byte[] { 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");

        }


        public AgreementResponse<byte> VerifyExecuteSelfCheckMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A7F4", 8);
        }

        /// <summary>
        /// Adds one fault text for each flag set among the first five entries of the bit array
        /// built from byte 0. Any fault turns the answer into a failure response that still carries
        /// the filled DeviceSelfCheckInfo, so the caller can show the list. With none of the five
        /// flags set, it is a plain success.
        /// </summary>
        public AgreementResponse<DeviceSelfCheckInfo> ParseExecuteSelfCheckMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                var deviceSelfCheckInfo = new DeviceSelfCheckInfo { Result = true, DeviceId = deviceId };
                // Which bit of the byte lands at index 0 is decided inside ByteToBinaryArray with
                // the argument true, so the mapping of the fault texts below depends on that
                // helper.
                int[] status = CanMsgConvert.ByteToBinaryArray(msgModel.Data[0], true);
                if (status[0] == 1)
                {
                    deviceSelfCheckInfo.SelfCheckResult.Add("温度传感器故障");
                }
                if (status[1] == 1)
                {
                    deviceSelfCheckInfo.SelfCheckResult.Add("烟雾传感器故障");
                }
                if (status[2] == 1)
                {
                    deviceSelfCheckInfo.SelfCheckResult.Add("酒精传感器故障");
                }
                if (status[3] == 1)
                {
                    deviceSelfCheckInfo.SelfCheckResult.Add("一氧化碳传感器故障");
                }
                if (status[4] == 1)
                {
                    deviceSelfCheckInfo.SelfCheckResult.Add("氢气传感器故障");
                }
                // Result was set to true above and is not changed here; a failure is carried by
                // the exception instead.
                if (deviceSelfCheckInfo.SelfCheckResult.Count > 0)
                {
                    return new AgreementResponse<DeviceSelfCheckInfo>(deviceSelfCheckInfo,new Exception("自检失败"), "");
                }
                return new AgreementResponse<DeviceSelfCheckInfo>(deviceSelfCheckInfo, "自检成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceSelfCheckInfo>(ex, "自检解析异常");
            }
        }


        #endregion

        #region 读取传感器类型和数量

        /// <summary>
        /// Asks which sensor kinds the device carries and how many of each.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadSensorInfoMsg()
        {
            uint messageId = 0x11ADF5F4;
            var bytes = new byte[] { 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyReadSensorInfoMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11ADF4", 8);
        }

        /// <summary>
        /// Splits bytes 0 to 5 into nibbles and stores the high part of each under one sensor type.
        /// In byte order the types are temperature, smoke, CO, hydrogen, alcohol, air pressure. The
        /// initializer below lists them in a different order: alcohol comes from byte 4 and CO from
        /// byte 2.
        /// </summary>
        public AgreementResponse<SensorTypeInfo> ParseReadSensorInfoMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                (byte xHigh, byte xLow) = CanMsgConvert.ExtractHighAndLowNibbles(msgModel.Data[0]);
                (byte yHigh, byte yLow) = CanMsgConvert.ExtractHighAndLowNibbles(msgModel.Data[1]);
                (byte zHigh, byte zLow) = CanMsgConvert.ExtractHighAndLowNibbles(msgModel.Data[2]);
                (byte wHigh, byte wLow) = CanMsgConvert.ExtractHighAndLowNibbles(msgModel.Data[3]);
                (byte vHigh, byte vLow) = CanMsgConvert.ExtractHighAndLowNibbles(msgModel.Data[4]);
                (byte uHigh, byte uLow) = CanMsgConvert.ExtractHighAndLowNibbles(msgModel.Data[5]);
                // The indexer entries inside SensorInfo = { ... } write into the dictionary
                // instance that SensorTypeInfo already holds rather than assigning a new one. Each
                // key is written once.
                var res = new SensorTypeInfo
                {
                    DeviceId = deviceId,
                    SensorInfo = {
                        [SensorTypes.Temperature] = xHigh,
                        [SensorTypes.Smoke] = yHigh,
                        [SensorTypes.Alcohol] = vHigh,
                        [SensorTypes.CO] = zHigh,
                        [SensorTypes.Hydrogen] = wHigh,
                        [SensorTypes.AirPressure] = uHigh,

                    }

                };


                return new AgreementResponse<SensorTypeInfo>(res, "获取传感器类型和数量成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorTypeInfo>(ex, "获取传感器类型和数量解析异常");
            }
        }


        #endregion


        #region 读取温度


        /// <summary>
        /// Reads the temperature sensors; the reply has to be a full eight-byte frame.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadTemperatureMsg()
        {
            uint messageId = 0x11A1F5F4;
            var bytes = new byte[] { 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyReadTemperatureMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A1F4", 8);
        }

        /// <summary>
        /// Unlike most Parse methods, this takes a SensorRequestModel. Its SensorCount says how
        /// many two-byte readings to decode from the frame in CanMsgInfo.
        /// </summary>
        public AgreementResponse<SensorDataInfo> ParseReadTemperatureMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var reqModel = request.RequestData;
                CanMessageModel msgModel = reqModel.CanMsgInfo;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                var res = new SensorDataInfo { DeviceId = deviceId,SensorCount=reqModel.SensorCount };
                // Reading i occupies bytes 2i and 2i+1 (Data[i + i] is the same index as Data[2 *
                // i]), so an eight-byte frame holds at most four readings. A SensorCount above 4
                // indexes past the end and throws, and the catch returns a failed response. A
                // count of 0 yields an empty list.
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // A big-endian value in hundredths, offset by 40: bytes 0x19, 0x64 give 6500,
                    // then 65.00, then 25.0. A raw 0 maps to -40.0.
                    var tempValue = ((msgModel.Data[i + i] * 256) + msgModel.Data[2 * i + 1]) / 100.0 - 40.0;
                    res.SensorValues.Add(tempValue);
                }
                return new AgreementResponse<SensorDataInfo>(res, "获取温度数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "温度数据解析异常");
            }
        }

        #endregion


        #region 读取烟雾

        /// <summary>
        /// Smoke, hydrogen and CO reads use the same request shape and the same
        /// two-bytes-per-sensor reply layout as temperature.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadSmokeMsg()
        {
            uint messageId = 0x11A2F5F4;
            var bytes = new byte[] { 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyReadSmokeMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A2F4", 8);
        }

        public AgreementResponse<SensorDataInfo> ParseReadSmokeMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var reqModel = request.RequestData;
                CanMessageModel msgModel = reqModel.CanMsgInfo;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                var res = new SensorDataInfo { DeviceId = deviceId,SensorCount=reqModel.SensorCount };
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // A raw big-endian value with no scaling: bytes 0x01, 0x2C give 300.
                    var tempValue = ((msgModel.Data[i + i] * 256) + msgModel.Data[2 * i + 1]);
                    res.SensorValues.Add(tempValue);
                }
                return new AgreementResponse<SensorDataInfo>(res, "获取烟雾数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "烟雾数据解析异常");
            }
        }

        #endregion


        #region 读取酒精

        /// <summary>
        /// Reads the alcohol sensors; the reply uses the same eight-byte, two-bytes-per-sensor
        /// layout.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadAlcoholMsg()
        {
            uint messageId = 0x11A3F5F4;
            var bytes = new byte[] { 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyReadAlcoholMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A3F4", 8);
        }

        public AgreementResponse<SensorDataInfo> ParseReadAlcoholMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var reqModel = request.RequestData;
                CanMessageModel msgModel = reqModel.CanMsgInfo;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                var res = new SensorDataInfo { DeviceId = deviceId,SensorCount=reqModel.SensorCount };
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // The raw value is divided by 1000 and multiplied by 1.221: raw 1000 gives
                    // 1.221, and raw 2000 gives 2.442.
                    var tempValue = ((msgModel.Data[i + i] * 256) + msgModel.Data[2 * i + 1]) / 1000.0 * 1.221;
                    res.SensorValues.Add(tempValue);
                }
                return new AgreementResponse<SensorDataInfo>(res, "获取酒精数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "酒精数据解析异常");
            }
        }

        #endregion

        #region 读取氢气

        /// <summary>
        /// Reads the hydrogen sensors; ParseReadHydrogenMsg returns unscaled raw values.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadHydrogenMsg()
        {
            uint messageId = 0x11A4F5F4;
            var bytes = new byte[] { 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyReadHydrogenMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A4F4", 8);
        }

        public AgreementResponse<SensorDataInfo> ParseReadHydrogenMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var reqModel = request.RequestData;
                CanMessageModel msgModel = reqModel.CanMsgInfo;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                var res = new SensorDataInfo { DeviceId = deviceId,SensorCount=reqModel.SensorCount };
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // Unscaled, like smoke: bytes 0x00, 0x64 give 100.
                    var tempValue = ((msgModel.Data[i + i] * 256) + msgModel.Data[2 * i + 1]);
                    res.SensorValues.Add(tempValue);
                }
                return new AgreementResponse<SensorDataInfo>(res, "获取氢气数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "氢气数据解析异常");
            }
        }

        #endregion


        #region 读取CO


        /// <summary>
        /// Reads the CO sensors; ParseReadCOMsg returns unscaled raw values.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadCOMsg()
        {
            uint messageId = 0x11A5F5F4;
            var bytes = new byte[] { 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyReadCOMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A5F4", 8);
        }

        public AgreementResponse<SensorDataInfo> ParseReadCOMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                var reqModel = request.RequestData;
                CanMessageModel msgModel = reqModel.CanMsgInfo;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                var res = new SensorDataInfo { DeviceId = deviceId, SensorCount = reqModel.SensorCount };
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    var tempValue = ((msgModel.Data[i + i] * 256) + msgModel.Data[2 * i + 1]);
                    res.SensorValues.Add(tempValue);
                }
                return new AgreementResponse<SensorDataInfo>(res, "获取一氧化碳数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "一氧化碳数据解析异常");
            }
        }

        #endregion


        #region 启动分阀


        /// <summary>
        /// Sends the bytes 0x01, 0xFE. ParseValveStartMsg counts the start as done only when the
        /// reply repeats exactly these two bytes.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateValveStartMsg()
        {
            uint messageId = 0x11A6F5F4;
            var bytes = new byte[] { 0x01, 0xFE };
            var msgModel = CanMessageModel.Create(messageId, bytes, 2, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        /// <summary>
        /// The reply must still be eight bytes long, even though only bytes 0 and 1 are checked.
        /// </summary>
        public AgreementResponse<byte> VerifyValveStartMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A6F4", 8);
        }

        public AgreementResponse<AlarmInfo> ParseValveStartMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);

                // Either byte differing is enough to report an abnormal valve state; for example,
                // 0x01, 0x00 fails.
                if (msgModel.Data[0] !=0x01|| msgModel.Data[1] !=0xfe)
                {
                    return new AgreementResponse<AlarmInfo>(new AlarmInfo { DeviceId = deviceId }, new Exception("分阀启动状态异常"), "");
                }

                var res = new AlarmInfo { Result = true, DeviceId = deviceId };

                return new AgreementResponse<AlarmInfo>(res, "分阀启动成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<AlarmInfo>(ex, "分阀启动解析异常");
            }
        }


        #endregion


        #region 清除故障


        /// <summary>
        /// Clears stored faults with a single zero byte.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateClearFaultMsg()
        {
            uint messageId = 0x11A9F5F4;
            var bytes = new byte[] { 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyClearFaultMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11A9F4", 8);
        }

        /// <summary>
        /// No data byte is inspected: any reply that passed VerifyClearFaultMsg is reported as
        /// success with Result set to true.
        /// </summary>
        public AgreementResponse<ClearFaultInfo> ParseClearFaultMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                var res = new ClearFaultInfo { Result = true, DeviceId = deviceId };
                return new AgreementResponse<ClearFaultInfo>(res, "清除故障成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ClearFaultInfo>(ex, "清除故障解析异常");
            }
        }

        #endregion


        #region 读取一氧化碳传感器灵敏度

        /// <summary>
        /// Reads the CO sensitivity. The write request uses the same message ID 0x11AAF5F4, and
        /// byte 0 tells the two apart: 0x00 for read, 0x01 for write. The reply is expected to
        /// carry the same marker.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadCOSensitivityMsg()
        {
            uint messageId = 0x11AAF5F4;
            var bytes = new byte[] { 0x00, 0x00, 0x00, 0x00, 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 5, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }

        /// <summary>
        /// After the shared checks on ID prefix 11AAF4 and a five-byte length, byte 0 must be 0x00.
        /// This keeps a write reply, which shares the ID, from being accepted here.
        /// </summary>
        public AgreementResponse<byte> VerifyReadCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            var res = ParseExtendedResponseId(request.RequestData, "11AAF4", 5);
            if (!res.IsSuccess)
            {
                // A failed shared check is passed on unchanged, so its message names the first
                // check that failed.
                return res;
            }
            if (request.RequestData.Data[0] != 0x00)
            {
                res = new AgreementResponse<byte>(new Exception($"消息类型不符合"), "");
            }
            return res;
        }

        /// <summary>
        /// Checks run in order: byte 0 must be the read marker 0x00, byte 1 the 0xFF success flag,
        /// and byte 2 the device id from the ID. Only then are bytes 3 and 4 decoded. Each
        /// rejection still returns a COSensitivityInfo carrying the device id.
        /// </summary>
        public AgreementResponse<COSensitivityInfo> ParseReadCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);

                if (msgModel.Data[0] != 0x00)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceId }, new Exception("一氧化碳灵敏度读取状态异常"), "");
                }

                if (msgModel.Data[1] != 0xff)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceId }, new Exception("一氧化碳灵敏度读取失败"), "");
                }


                // For reply ID 0x11AAF407, byte 2 must be 7.
                if (deviceId != msgModel.Data[2])
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceId }, new Exception("一氧化碳灵敏度读取ID异常"), "");
                }

                var H = msgModel.Data[3];
                var L = msgModel.Data[4];
                // Big-endian thousandths: H = 9 and L = 196 give 2500, so 2.5.
                var sensitivityValue = (H * 256 + L) / 1000.0;

                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceId, SensitivityValueHigh = H, SensitivityValueLow = L, SensitivityValue = sensitivityValue }, "读取一氧化碳灵敏度读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度读取解析异常");
            }
        }
        #endregion

        #region 写入一氧化碳传感器灵敏度 

        /// <summary>
        /// Builds the write request: byte 0 is the write marker 0x01, byte 1 is 0x00, byte 2 is the
        /// device index, and bytes 3 and 4 hold the value.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateWriteCOSensitivityMsg(byte deviceIndex,double coSensitivity)
        {
            uint messageId = 0x11AAF5F4;
            // The sensitivity is sent as thousandths split into a high and low byte. For example,
            // 2.5 becomes 2500, so H = 9 and L = 196 (0xC4). Only values from 0 to 65.535 fit in
            // two bytes, and the value is rounded to the nearest 0.001.
            var sensitivity = Math.Round(coSensitivity * 1000);
            // Casting the double to byte drops the fraction, so 2500 / 256 = 9.77 becomes 9.
            byte H =(byte)( sensitivity / 256);
            byte L = (byte)(sensitivity % 256);
            var bytes = new byte[] { 0x01, 0x00, deviceIndex, H, L };
            var msgModel = CanMessageModel.Create(messageId, bytes, 5, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }

        /// <summary>
        /// Same as the read check, except that byte 0 must be the write marker 0x01.
        /// </summary>
        public AgreementResponse<byte> VerifyWriteCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
           var res= ParseExtendedResponseId(request.RequestData, "11AAF4", 5);
            if (!res.IsSuccess)
            {
                return res;
            }
            if (request.RequestData.Data[0] != 0x01)
            {
                res = new AgreementResponse<byte>(new Exception($"消息类型不符合"), "");
            }
            return res;
        }

        /// <summary>
        /// Accepts the write when the reply carries the write marker, the 0xFF success flag and the
        /// matching device id. It then decodes bytes 3 and 4 as the stored sensitivity (0x09, 0xC4
        /// give 2.5), so the caller can compare it with the value sent.
        /// </summary>
        public AgreementResponse<COSensitivityInfo> ParseWriteCOSensitivityMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);

                if (msgModel.Data[0] != 0x01)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceId }, new Exception("一氧化碳灵敏度写入状态异常"), "");
                }

                if (msgModel.Data[1] != 0xff)
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceId }, new Exception("一氧化碳灵敏度写入失败"), "");
                }


                if (deviceId != msgModel.Data[2])
                {
                    return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceId }, new Exception("一氧化碳灵敏度写入ID异常"), "");
                }

                var H = msgModel.Data[3];
                var L = msgModel.Data[4];
                var sensitivityValue = (H * 256 + L) / 1000.0;

                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo { DeviceId = deviceId, Result = true, SensitivityValueHigh = H, SensitivityValueLow = L, SensitivityValue = sensitivityValue }, "写入一氧化碳灵敏度成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度写入解析异常");
            }
        }


        #endregion


        #region 读取一氧化碳传感器零点校准标志


        /// <summary>
        /// Reads the CO zero-calibration data with a three-byte request whose byte 0 is 0x00.
        /// Calibration uses the same ID with byte 0 set to 0x01.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadCOZeroMsg()
        {
            uint messageId = 0x11ABF5F4;
            var bytes = new byte[] { 0x00,00,00};
            var msgModel = CanMessageModel.Create(messageId, bytes, 3, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }

        /// <summary>
        /// The reply has to be seven bytes: marker, success flag, device id, then two big-endian
        /// value pairs.
        /// </summary>
        public AgreementResponse<byte> VerifyReadCOZeroMsg(AgreementRequest<CanMessageModel> request)
        {
            var res = ParseExtendedResponseId(request.RequestData, "11ABF4", 7);
            if (!res.IsSuccess)
            {
                return res;
            }
            // Rejects a calibration reply (byte 0 = 0x01), which shares this ID and length.
            if (request.RequestData.Data[0] != 0x00)
            {
                res = new AgreementResponse<byte>(new Exception($"消息类型不符合"), "");
            }
            return res;
        }

        /// <summary>
        /// Checks the read marker, the 0xFF flag and the device id in that order before decoding
        /// bytes 3 to 6.
        /// </summary>
        public AgreementResponse<COZeroCalibrationInfo> ParseReadCOZeroMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);

                if (msgModel.Data[0] != 0x00)
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceId }, new Exception("一氧化碳零点读取状态异常"), "");
                }

                if (msgModel.Data[1] != 0xff)
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceId }, new Exception("一氧化碳零点读取失败"), "");
                }


                if (deviceId != msgModel.Data[2])
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceId }, new Exception("一氧化碳零点读取ID异常"), "");
                }

                
                // Both pairs are thousandths: bytes 0x01, 0xF4 give 500, so 0.5.
                var coValue = (msgModel.Data[3] * 256 + msgModel.Data[4])/1000.0;
                var zeroVoltage = (msgModel.Data[5] * 256 + msgModel.Data[6]) / 1000.0;

                return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceId,Result=true, COValue = coValue, ZeroVoltage=zeroVoltage }, "一氧化碳零点读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COZeroCalibrationInfo>(ex, "一氧化碳零点读取解析异常");
            }
        }

        #endregion


        #region 执行一氧化碳传感器零点校准

        /// <summary>
        /// Runs zero calibration. index defaults to 0 and is sent in byte 1, between the 0x01
        /// marker and a trailing 0x01.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateExecuteCOZeroCalibrationMsg(byte index=0)
        {
            uint messageId = 0x11ABF5F4;
            var bytes = new byte[] { 0x01,index, 0x01 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 3, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }

        /// <summary>
        /// Same seven-byte reply as the zero read, told apart by byte 0 being 0x01.
        /// </summary>
        public AgreementResponse<byte> VerifyExecuteCOZeroCalibrationMsg(AgreementRequest<CanMessageModel> request)
        {
            var res = ParseExtendedResponseId(request.RequestData, "11ABF4", 7);
            if (!res.IsSuccess)
            {
                return res;
            }
            if (request.RequestData.Data[0] != 0x01)
            {
                res = new AgreementResponse<byte>(new Exception($"消息类型不符合"), "");
            }
            return res;
        }

        /// <summary>
        /// Mirrors ParseReadCOZeroMsg with the calibration marker 0x01. After the three checks,
        /// bytes 3 to 6 are decoded the same way and returned with Result set to true.
        /// </summary>
        public AgreementResponse<COZeroCalibrationInfo> ParseExecuteCOZeroCalibrationMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);

                if (msgModel.Data[0] != 0x01)
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceId }, new Exception("一氧化碳零点校准状态异常"), "");
                }

                if (msgModel.Data[1] != 0xff)
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceId }, new Exception("一氧化碳零点校准失败"), "");
                }


                if (deviceId != msgModel.Data[2])
                {
                    return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceId }, new Exception("一氧化碳零点校准ID异常"), "");
                }


                var coValue = (msgModel.Data[3] * 256 + msgModel.Data[4])  / 1000.0;
                var zeroVoltage = (msgModel.Data[5] * 256 + msgModel.Data[6])  / 1000.0;

                return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo { DeviceId = deviceId,Result=true, COValue = coValue, ZeroVoltage = zeroVoltage }, "一氧化碳零点校准成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COZeroCalibrationInfo>(ex, "一氧化碳零点校准解析异常");
            }
        }

        #endregion


        #region 读取设备类型


        /// <summary>
        /// Reads the device type; VerifyReadDeviceTypeMsg expects a single reply byte.
        /// </summary>
        public AgreementResponse<CanMessageModel> CreateReadDeviceTypeMsg()
        {
            uint messageId = 0x11ACF5F4;
            var bytes = new byte[] { 0x00 };
            var msgModel = CanMessageModel.Create(messageId, bytes, 1, true);
            return new AgreementResponse<CanMessageModel>(msgModel, "");
        }


        public AgreementResponse<byte> VerifyReadDeviceTypeMsg(AgreementRequest<CanMessageModel> request)
        {
            return ParseExtendedResponseId(request.RequestData, "11ACF4", 1);
        }

        /// <summary>
        /// Maps byte 0 to a device type: 0x01 gives EEM07_M05, 0x02 gives EEM07_M01, and 0x03 gives
        /// EEM18_Box.
        /// </summary>
        public AgreementResponse<DeviceTypeInfo> ParseReadDeviceTypeMsg(AgreementRequest<CanMessageModel> request)
        {
            try
            {
                var msgModel = request.RequestData;
                var deviceId = ParseExtendedMsgId(msgModel.ID);
                // This default is kept for any other code, so an unlisted byte such as 0x00 still
                // returns success with EEM07_M01.
                var deviceType = DeviceTypes.EEM07_M01;
                switch (msgModel.Data[0])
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
                }
                return new AgreementResponse<DeviceTypeInfo>(new DeviceTypeInfo { DeviceId = deviceId, DeviceType = deviceType }, "读取设备类型成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceTypeInfo>(ex, "读取设备类型解析异常");
            }
        }


        #endregion
    }

    
}
