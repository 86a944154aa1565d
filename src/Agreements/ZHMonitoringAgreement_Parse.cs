/*
 * Decodes reply frames from the monitoring device into typed result models. Most parsers take one
 * frame from the AgreementRequest and get the device number from the ID's low byte through
 * ParseExtendedMsgId. They then check status and echo bytes in the payload and decode two-byte
 * values as big-endian (high * 256 + low). A failed check sets Result to false and still returns
 * the partly filled model with a failure message. Any exception, such as reading past the end of a
 * short payload or a null request, is caught and returned as an exception response instead. The
 * sensor data parsers take a SensorRequestModel that supplies the sensor count, device type and
 * alcohol scaling, values of the kind ParseReadSensorInfoMsg and ParseReadDeviceTypeMsg decode.
 * ParseReadBarcodeMsg needs six frames in a fixed order.
 */
using System;
using System.Linq;
using System.Text;
using CanLink.Core;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;
using SensorTypes = SyneZo.Agreement.Enums.SensorTypes;

namespace SyneZo.Agreement.Agreements
{
    public partial class ZHMonitoringAgreement : IMonitoringMsgParse
    {
        #region 单项编码过程
        /// <summary>
        /// 解析单项编码消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的单项编码消息</returns>
        public AgreementResponse<EncodingResult> ParseExecuteSingleEncodingMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                // A null request or a payload shorter than two bytes throws here or below and ends
                // in the catch, so the caller always gets a response object.
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                EncodingResult result = new EncodingResult { DeviceId = deviceIndex, Result = true };
                // Byte 0 must be 0xFF for success; any other value reports failure before the ID
                // echo is checked.
                if (msg.Data.Span[0] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<EncodingResult>(result, "单项编码失败");
                }

                // Byte 1 must repeat the device number taken from the ID, so a reply whose payload
                // names another device is rejected even when byte 0 says success.
                if (deviceIndex != msg.Data.Span[1])
                {
                    result.Result = false;
                    return new AgreementResponse<EncodingResult>(result, "单项编码ID异常");
                }

                return new AgreementResponse<EncodingResult>(result, "单项编码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingResult>(ex, "单项编码解析异常");
            }
        }
        #endregion
        

        #region 读取编码电压信号
        /// <summary>
        /// 解析读取编码电压信号消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取编码电压信号消息</returns>
        public AgreementResponse<EncodingByte> ParseReadEncodingVoltageMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                EncodingByte encodingByte = new EncodingByte { DeviceId = deviceIndex };
                // No status byte is checked. Both raw bytes are kept beside the combined value
                // because CreateExecuteVoltageEncodingMsg sends VoltageByteHigh and VoltageByteLow
                // out again in that order.
                encodingByte.VoltageByteHigh = msg.Data.Span[0];
                encodingByte.VoltageByteLow = msg.Data.Span[1];
                // For example, bytes 0x10 and 0x02 give 16 * 256 + 2 = 4098.
                encodingByte.VoltageValue = msg.Data.Span[0] * 256 + msg.Data.Span[1];

                return new AgreementResponse<EncodingByte>(encodingByte, "编码电压读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingByte>(ex, "读取编码电压解析异常");
            }
        }
        #endregion

        #region 执行电压编码
        /// <summary>
        /// 解析执行电压编码消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的执行电压编码消息</returns>
        public AgreementResponse<EncodingResult> ParseExecuteVoltageEncodingMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                EncodingResult result = new EncodingResult { DeviceId = deviceIndex, Result = true };
                // These are the same two checks as the single encoding reply: status 0xFF in byte
                // 0, then the device echo in byte 1.
                if (msg.Data.Span[0] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<EncodingResult>(result, "执行电压编码失败");
                }

                if (deviceIndex != msg.Data.Span[1])
                {
                    result.Result = false;
                    return new AgreementResponse<EncodingResult>(result, "执行电压编码ID异常");
                }

                return new AgreementResponse<EncodingResult>(result, "执行电压编码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingResult>(ex, "执行电压编码解析异常");
            }
        }
        #endregion

        #region 自动编码
        /// <summary>
        /// 解析自动编码消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的自动编码消息</returns>
        public AgreementResponse<AutoEncodingResult> ParseAutoEncodingMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                // The device number from the ID isn't read, because the reply describes the whole
                // encoded range rather than one device.
                AutoEncodingResult result = new AutoEncodingResult();
                // Success needs three things: 0xFF in byte 0, a success count in byte 4 equal to
                // the count in byte 1, and a range from byte 2 to byte 3 inclusive that spans
                // exactly that count. For start 1, end 10, count 10 and success count 10 the
                // result is true; a success count of 9 makes it false. The bytes become int before
                // subtracting, so an end below the start gives a negative span and fails rather
                // than wrapping.
                result.Result = msg.Data.Span[0] == 0xFF &&
                                msg.Data.Span[1] == msg.Data.Span[4] &&
                                (msg.Data.Span[3] - msg.Data.Span[2] + 1) == msg.Data.Span[1];
                // These fields are filled even when Result is false, so the caller still sees the
                // reported range and how many devices succeeded.
                result.Count = msg.Data.Span[1];
                result.StartIndex = msg.Data.Span[2];
                result.EndIndex = msg.Data.Span[3];
                result.SuccessCount = msg.Data.Span[4];

                return new AgreementResponse<AutoEncodingResult>(result, result.Result ? "自动编码成功" : "自动编码失败");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<AutoEncodingResult>(ex, "自动编码解析异常");
            }
        }
        #endregion

        #region 获取版本信息
        /// <summary>
        /// 解析获取传感器类型和数量消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的传感器类型和数量消息</returns>
        public AgreementResponse<SensorTypeInfo> ParseReadSensorInfoMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                var sensorInfo = new SensorTypeInfo { DeviceId = deviceIndex };
                // Payload bytes 0 to 6 belong in turn to t, sd, co, hr, voc, fp and th. All seven
                // bytes must be present, or the read throws into the catch.
                var t   = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[0]);
                var sd  = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[1]);
                var co  = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[2]);
                var hr  = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[3]);
                var voc = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[4]);
                var fp  = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[5]);
                var th  = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[6]);

                // Only the first element of each nibble pair is stored, and the second is dropped.
                // The assignments don't follow payload order (voc, from byte 4, feeds Alcohol
                // before co from byte 2 feeds CO), so match each key to its variable, not its
                // position.
                sensorInfo.SensorInfo[SensorTypes.Temperature] = t.Item1;
                sensorInfo.SensorInfo[SensorTypes.Smoke] = sd.Item1;
                sensorInfo.SensorInfo[SensorTypes.Alcohol] = voc.Item1;
                sensorInfo.SensorInfo[SensorTypes.CO] = co.Item1;
                sensorInfo.SensorInfo[SensorTypes.Hydrogen] = hr.Item1;
                sensorInfo.SensorInfo[SensorTypes.AirPressure] = fp.Item1;
                sensorInfo.SensorInfo[SensorTypes.TempHumidity] = th.Item1;

                return new AgreementResponse<SensorTypeInfo>(sensorInfo, "获取传感器类型和数量成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorTypeInfo>(ex, "获取传感器类型和数量解析异常");
            }
        }

        /// <summary>
        /// 解析读取版本信息消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取版本信息消息</returns>
        public AgreementResponse<VersionInfo> ParseReadVersionMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);
                VersionInfo result = new VersionInfo { DeviceId = deviceIndex };
                // Needs at least six payload bytes: three version bytes, then three date bytes.
                byte[] bytes = new byte[3] { msg.Data.Span[0], msg.Data.Span[1] , msg.Data.Span[2] };
                // Characters are used only when all three bytes are at least 0x30, the ASCII code
                // of '0'. Bytes 0x31 0x32 0x33 give "1.2.3", and raw 1, 2, 3 also give "1.2.3". A
                // mix such as 0x31, 2, 0x33 falls back to numbers and gives "49.2.51".
                result.VersionSoftware = (bytes[0] >= 0x30 && bytes[1] >= 0x30 && bytes[2] >= 0x30) ? $"{(char)bytes[0]}.{(char)bytes[1]}.{(char)bytes[2]}" : $"{bytes[0]}.{bytes[1]}.{bytes[2]}";
                // Each date byte is printed in decimal with at least two digits, so a byte of 5
                // becomes "05". The string is "20" followed by the three pairs, and a byte above
                // 99 adds a third digit.
                result.VersionDate = $"20{msg.Data.Span[3]:00}{msg.Data.Span[4]:00}{msg.Data.Span[5]:00}";
                result.VersionComplete = result.VersionSoftware + "_" + result.VersionDate;

                return new AgreementResponse<VersionInfo>(result, "版本解析成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<VersionInfo>(ex, "版本解析异常");
            }
        }
        #endregion

        #region 一键自检
        /// <summary>
        /// 解析执行设备自检消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的执行设备自检消息</returns>
        public AgreementResponse<DeviceSelfCheckInfo> ParseExecuteSelfCheckMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                DeviceSelfCheckInfo result = new DeviceSelfCheckInfo() { Result = true, DeviceId = deviceIndex};
                // Entries 0 to 4 of the array built from byte 0 each stand for one sensor fault,
                // in the order temperature, smoke, alcohol, CO and hydrogen. Later entries are
                // ignored. Which bit of the byte lands in entry 0 depends on ByteToBinaryArray and
                // its second argument.
                var resultBytes = CanMsgConvert.ByteToBinaryArray(msg.Data.Span[0], true);
                if (resultBytes[0] == 1)
                {
                    result.SelfCheckResult.Add("温度传感器故障");
                }
                if (resultBytes[1] == 1)
                {
                    result.SelfCheckResult.Add("烟雾传感器故障");
                }
                if (resultBytes[2] == 1)
                {
                    result.SelfCheckResult.Add("酒精传感器故障");
                }
                if (resultBytes[3] == 1)
                {
                    result.SelfCheckResult.Add("一氧化碳传感器故障");
                }
                if (resultBytes[4] == 1)
                {
                    result.SelfCheckResult.Add("氢气传感器故障");
                }

                // This overwrites the initial true: the self-check passes only when no fault was
                // added.
                result.Result = result.SelfCheckResult.Count == 0;

                return new AgreementResponse<DeviceSelfCheckInfo>(result, result.Result ? "自检成功" : "自检失败");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceSelfCheckInfo>(ex, "自检解析异常");
            }
        }
        #endregion

        #region 获取不同类型传感器数据
        #region 温度
        /// <summary>
        /// 解析读取温度消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取温度消息</returns>
        public AgreementResponse<SensorDataInfo> ParseReadTemperatureMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                // The frame arrives inside SensorRequestModel, whose SensorCount sets how many
                // two-byte readings are taken.
                CanFrame msg = reqModel.CanMsgInfo;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                SensorDataInfo sensorValue = new SensorDataInfo() { DeviceId = deviceIndex, DeviceType = reqModel.DeviceType, SensorCount = reqModel.SensorCount};
                // Each sensor uses two bytes, so an 8-byte frame holds at most four readings. A
                // larger SensorCount reads past the payload and ends in the catch, and a count of
                // 0 gives an empty value list.
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // Span[i + i] is the same index as 2 * i, the high byte. The raw value is
                    // hundredths of a degree offset by 40: bytes 0x17 0x70 give 6000, so 60.00 -
                    // 40 = 20.00, and a raw 0 gives -40.00.
                    double value = ((msg.Data.Span[i + i] * 256) + msg.Data.Span[2 * i + 1]) / 100.0 - 40.0;
                    value = Math.Round(value, 2);
                    sensorValue.SensorValues.Add(value);
                }

                return new AgreementResponse<SensorDataInfo>(sensorValue, "获取温度数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "温度数据解析异常");
            }
        }
        #endregion

        #region 烟雾
        /// <summary>
        /// 解析读取烟雾消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取烟雾消息</returns>
        public AgreementResponse<SensorDataInfo> ParseReadSmokeMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                CanFrame msg = reqModel.CanMsgInfo;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                SensorDataInfo sensorValue = new SensorDataInfo() { DeviceId = deviceIndex, DeviceType = reqModel.DeviceType, SensorCount = reqModel.SensorCount };
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // Smoke readings stay raw big-endian integers with no scaling.
                    int value = (msg.Data.Span[i + i] * 256) + msg.Data.Span[2 * i + 1];
                    sensorValue.SensorValues.Add(value);
                }

                return new AgreementResponse<SensorDataInfo>(sensorValue, "获取烟雾数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "烟雾数据解析异常");
            }
        }
        #endregion

        #region 酒精
        /// <summary>
        /// 解析读取酒精消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取酒精消息</returns>
        public AgreementResponse<SensorDataInfo> ParseReadAlcoholMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                CanFrame msg = reqModel.CanMsgInfo;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                SensorDataInfo sensorValue = new SensorDataInfo() { DeviceId = deviceIndex, DeviceType = reqModel.DeviceType, SensorCount = reqModel.SensorCount };
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // The raw reading is scaled by VocAlgorithm, which ParseReadDeviceTypeMsg
                    // derives from the device type code.
                    double value = (msg.Data.Span[i + i] * 256) + msg.Data.Span[2 * i + 1];
                    // One maps a raw 4095 to 5.0 and Two maps it to 3.3; any other enum value
                    // leaves the raw count. With One, raw 2048 gives 2048 * 5.0 / 4095 ≈ 2.50061,
                    // which the rounding below turns into 2.501.
                    switch (reqModel.VocAlgorithm)
                    {
                        case VocAlgorithm.One:
                            value = value * 5.0 / 4095.0;
                            break;
                        case VocAlgorithm.Two:
                            value = value * 3.3 / 4095.0;
                            break;
                    }
                    value = Math.Round(value, 3);
                    sensorValue.SensorValues.Add(value);
                }

                return new AgreementResponse<SensorDataInfo>(sensorValue, "获取酒精数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "酒精数据解析异常");
            }
        }
        #endregion

        #region 氢气
        /// <summary>
        /// 解析读取氢气消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取氢气消息</returns>
        public AgreementResponse<SensorDataInfo> ParseReadHydrogenMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                CanFrame msg = reqModel.CanMsgInfo;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                SensorDataInfo sensorValue = new SensorDataInfo() { DeviceId = deviceIndex, DeviceType = reqModel.DeviceType, SensorCount = reqModel.SensorCount };
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // Hydrogen readings stay raw, as smoke readings do.
                    int value = (msg.Data.Span[i + i] * 256) + msg.Data.Span[2 * i + 1];
                    sensorValue.SensorValues.Add(value);
                }

                return new AgreementResponse<SensorDataInfo>(sensorValue, "获取氢气数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "氢气数据解析异常");
            }
        }
        #endregion

        #region 一氧化碳
        /// <summary>
        /// 解析读取一氧化碳消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取一氧化碳消息</returns>
        public AgreementResponse<SensorDataInfo> ParseReadCOMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                CanFrame msg = reqModel.CanMsgInfo;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                SensorDataInfo sensorValue = new SensorDataInfo() { DeviceId = deviceIndex, DeviceType = reqModel.DeviceType, SensorCount = reqModel.SensorCount };
                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // CO readings stay raw, as smoke readings do.
                    int value = (msg.Data.Span[i + i] * 256) + msg.Data.Span[2 * i + 1];
                    sensorValue.SensorValues.Add(value);
                }

                return new AgreementResponse<SensorDataInfo>(sensorValue, "获取一氧化碳数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "一氧化碳数据解析异常");
            }
        }
        #endregion
        #endregion

        #region 启动分阀
        /// <summary>
        /// 解析启动分阀消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的启动分阀消息</returns>
        public AgreementResponse<AlarmInfo> ParseValveStartMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                AlarmInfo result = new AlarmInfo { DeviceId = deviceIndex, Result = true };
                // Success only when the reply repeats the 01 FE pair that CreateValveStartMsg
                // sends.
                if (msg.Data.Span[0] != 0x01 || msg.Data.Span[1] != 0xFE)
                {
                    result.Result = false;
                    return new AgreementResponse<AlarmInfo>(result, "分阀启动失败");
                }

                return new AgreementResponse<AlarmInfo>(result, "分阀启动成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<AlarmInfo>(ex, "分阀启动解析异常");
            }
        }
        #endregion

        #region 清除故障
        /// <summary>
        /// 解析清除故障消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的清除故障消息</returns>
        public AgreementResponse<ClearFaultInfo> ParseClearFaultMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                // The payload isn't read, so any frame with a readable ID gives Result true. Only
                // an exception, such as a null request, produces a failure response.
                ClearFaultInfo result = new ClearFaultInfo { Result = true, DeviceId = deviceIndex };
                return new AgreementResponse<ClearFaultInfo>(result, "清除故障成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ClearFaultInfo>(ex, "清除故障解析异常");
            }
        }
        #endregion

        #region 一氧化碳灵敏度
        /// <summary>
        /// 解析读取一氧化碳灵敏度消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取一氧化碳灵敏度消息</returns>
        public AgreementResponse<COSensitivityInfo> ParseReadCOSensitivityMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                COSensitivityInfo result = new COSensitivityInfo { DeviceId = deviceIndex, Result = true };
                // The checks run in order: byte 0 must be the 1 that CreateReadCOSensitivityMsg
                // sends, byte 1 must be 0xFF, and byte 2 must match the device number. The first
                // mismatch returns with its own message.
                if (msg.Data.Span[0] != 1)
                {
                    result.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(result, "一氧化碳灵敏度读取状态异常");
                }

                if (msg.Data.Span[1] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(result, "一氧化碳灵敏度读取失败");
                }

                if (deviceIndex != msg.Data.Span[2])
                {
                    result.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(result, "一氧化碳灵敏度读取ID异常");
                }


                byte high = msg.Data.Span[3];
                byte low = msg.Data.Span[4];
                // The value is in thousandths: bytes 0x04 0xD2 give 1234, read as 1.234. This is
                // the inverse of the scaling in CreateWriteCOSensitivityMsg.
                double coSensitivityValue = (high * 256 + low) / 1000.0;

                // On success a fresh model is returned; the result object built above is used only
                // for the failure returns.
                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo()
                {
                    DeviceId = deviceIndex,
                    Result = true,
                    SensitivityValueHigh = high,
                    SensitivityValueLow = low,
                    SensitivityValue = coSensitivityValue
                }, "一氧化碳灵敏度读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度读取解析异常");
            }
        }

        /// <summary>
        /// 解析写入一氧化碳灵敏度消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的写入一氧化碳灵敏度消息</returns>
        public AgreementResponse<COSensitivityInfo> ParseWriteCOSensitivityMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                COSensitivityInfo result = new COSensitivityInfo { DeviceId = deviceIndex, Result = true };
                // The check order matches the read parser, with byte 0 matching the 1 that
                // CreateWriteCOSensitivityMsg sends.
                if (msg.Data.Span[0] != 1)
                {
                    result.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(result, "一氧化碳灵敏度写入状态异常");
                }

                if (msg.Data.Span[1] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(result, "一氧化碳灵敏度写入失败");
                }

                if (deviceIndex != msg.Data.Span[2])
                {
                    result.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(result, "一氧化碳灵敏度写入ID异常");
                }


                byte high = msg.Data.Span[3];
                byte low = msg.Data.Span[4];
                // Same thousandths scaling: a successful write reports back the value the device
                // holds in bytes 3 and 4.
                double coSensitivityValue = (high * 256 + low) / 1000.0;

                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo()
                {
                    DeviceId = deviceIndex,
                    Result = true,
                    SensitivityValueHigh = high,
                    SensitivityValueLow = low,
                    SensitivityValue = coSensitivityValue
                }, "写入一氧化碳灵敏度成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度写入解析异常");
            }
        }
        #endregion


        #region 一氧化碳零点校准
        /// <summary>
        /// 解析执行一氧化碳零点校准消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的执行一氧化碳零点校准消息</returns>
        public AgreementResponse<COZeroCalibrationInfo> ParseExecuteCOZeroCalibrationMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                COZeroCalibrationInfo result = new COZeroCalibrationInfo { DeviceId = deviceIndex, Result = true };
              
                // Byte 0 isn't read. Success needs 0xFF in byte 1 and the device echo in byte 2.
                if (msg.Data.Span[1] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<COZeroCalibrationInfo>(result, "一氧化碳零点校准失败");
                }

                if (deviceIndex != msg.Data.Span[2])
                {
                    result.Result = false;
                    return new AgreementResponse<COZeroCalibrationInfo>(result, "一氧化碳零点校准ID异常");
                }

                // The reply needs seven bytes. Both values are thousandths: bytes 0x01 0xF4 give
                // 500, read as 0.5.
                double coValue = (msg.Data.Span[3] * 256 + msg.Data.Span[4]) / 1000.0;
                double zeroVoltage = (msg.Data.Span[5] * 256 + msg.Data.Span[6]) / 1000.0;

                return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo()
                {
                    DeviceId = deviceIndex,
                    Result = true,
                    COValue = coValue,
                    ZeroVoltage = zeroVoltage
                }, "一氧化碳零点校准成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COZeroCalibrationInfo>(ex, "一氧化碳零点校准解析异常");
            }
        }

        /// <summary>
        /// 解析执行一氧化碳零点校准重置消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的执行一氧化碳零点校准重置消息</returns>
        public AgreementResponse<COZeroCalibrationInfo> ParseExecuteCOZeroResetMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                COZeroCalibrationInfo result = new COZeroCalibrationInfo { DeviceId = deviceIndex, Result = true };
              
                // The checks and layout are the same as in the calibration parser above.
                if (msg.Data.Span[1] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<COZeroCalibrationInfo>(result, "一氧化碳零点重置失败");
                }

                if (deviceIndex != msg.Data.Span[2])
                {
                    result.Result = false;
                    return new AgreementResponse<COZeroCalibrationInfo>(result, "一氧化碳零点重置ID异常");
                }

                double coValue = (msg.Data.Span[3] * 256 + msg.Data.Span[4]) / 1000.0;
                double zeroVoltage = (msg.Data.Span[5] * 256 + msg.Data.Span[6]) / 1000.0;

                return new AgreementResponse<COZeroCalibrationInfo>(new COZeroCalibrationInfo()
                {
                    DeviceId = deviceIndex, 
                    Result = true,
                    COValue = coValue,
                    ZeroVoltage = zeroVoltage
                }, "一氧化碳零点重置成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COZeroCalibrationInfo>(ex, "一氧化碳零点重置解析异常");
            }
        }
        #endregion

        #region 设备类型
        /// <summary>
        /// 解析读取设备类型消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取设备类型消息</returns>
        public AgreementResponse<DeviceTypeInfo> ParseReadDeviceTypeMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);
                // These defaults stay in place for an unknown code in byte 0, so codes outside 1
                // to 10 report the same type and algorithm as code 2.
                DeviceTypes deviceType = DeviceTypes.EEM07_M01;
                VocAlgorithm vocAlgorithm = VocAlgorithm.One;
                // Only codes 4, 6 and 7 select VocAlgorithm.Two; every other listed code uses One.
                // ParseReadAlcoholMsg scales alcohol readings according to this choice.
                switch (msg.Data.Span[0])
                {
                    case 1:
                        deviceType = DeviceTypes.EEM07_M05;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 2:
                        deviceType = DeviceTypes.EEM07_M01;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 3:
                        deviceType = DeviceTypes.EEM18_Box;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 4:
                        deviceType = DeviceTypes.ES01_External;
                        vocAlgorithm = VocAlgorithm.Two;
                        break;
                    case 5:
                        deviceType = DeviceTypes.EEM18_M12;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 6:
                        deviceType = DeviceTypes.ES01_External_ALDETOR;
                        vocAlgorithm = VocAlgorithm.Two;
                        break;
                    case 7:
                        deviceType = DeviceTypes.ES01_M05;
                        vocAlgorithm = VocAlgorithm.Two;
                        break;
                    case 8:
                        deviceType = DeviceTypes.EEM23_M01;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 9:
                        deviceType = DeviceTypes.EEM23_M03;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 10:
                        deviceType = DeviceTypes.EEM22_M01;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    default:
                        break;
                }

                AutoEncodingTypes autoEncodingTypes = AutoEncodingTypes.None;
                // Byte 1 picks the auto-encoding method: 0 is VoltageDivider, 1 is Optocoupler,
                // and anything else leaves None.
                switch (msg.Data.Span[1])
                {
                    case 0:
                        autoEncodingTypes = AutoEncodingTypes.VoltageDivider;
                        break;
                    case 1:
                        autoEncodingTypes = AutoEncodingTypes.Optocoupler;
                        break;
                    default:
                        break;
                }

                DeviceTypeInfo result = new DeviceTypeInfo() 
                { 
                    DeviceId = deviceIndex , 
                    DeviceType = deviceType ,
                    VocAlgorithm = vocAlgorithm,
                    AutoEncodingType = autoEncodingTypes
                };

                return new AgreementResponse<DeviceTypeInfo>(result, "读取设备类型成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceTypeInfo>(ex, "读取设备类型解析异常");
            }
        }
        #endregion

        #region 烟雾灵敏度
        /// <summary>
        /// 解析读取烟雾灵敏度消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取烟雾灵敏度消息</returns>
        public AgreementResponse<SmokeSensitivityInfo> ParseReadSmokeSensitivityMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                SmokeSensitivityInfo result = new SmokeSensitivityInfo { DeviceId = deviceIndex, Result = true };
                // The values are decoded before the status checks, so the model carries them even
                // when Result ends up false. The smoke value is raw, and the sensitivity is in
                // thousandths: bytes 0x03 0xE8 give 1.0.
                result.SmokeValueHigh  = msg.Data.Span[3];
                result.SmokeValueLow   = msg.Data.Span[4];
                result.SmokeValue = msg.Data.Span[3] * 256 + msg.Data.Span[4];
                result.SensitivityValueHigh = msg.Data.Span[5];
                result.SensitivityValueLow  = msg.Data.Span[6];
                result.SensitivityValue = (msg.Data.Span[5] * 256 + msg.Data.Span[6]) / 1000.0;
                // Byte 0 must be 0, the read code sent by CreateReadSmokeSensitivityMsg. Then byte
                // 1 must be the device number and byte 2 must be 0xFF, checked in that order.
                if (msg.Data.Span[0] != 0)
                {
                    result.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度读取消息反馈异常");
                }

                if (msg.Data.Span[1] != deviceIndex)
                {
                    result.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度读取消息编码异常");
                }

                if (msg.Data.Span[2] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度读取失败");
                }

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
        /// <param name="request">请求数据</param>
        /// <returns>解析后的写入烟雾灵敏度消息</returns>
        public AgreementResponse<SmokeSensitivityInfo> ParseWriteSmokeSensitivityMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                SmokeSensitivityInfo result = new SmokeSensitivityInfo { DeviceId = deviceIndex, Result = true };
                // The layout is the same as the read reply: smoke value in bytes 3 and 4,
                // sensitivity in bytes 5 and 6, filled before the checks.
                result.SmokeValueHigh = msg.Data.Span[3];
                result.SmokeValueLow = msg.Data.Span[4];
                result.SmokeValue = msg.Data.Span[3] * 256 + msg.Data.Span[4];
                result.SensitivityValueHigh = msg.Data.Span[5];
                result.SensitivityValueLow = msg.Data.Span[6];
                result.SensitivityValue = (msg.Data.Span[5] * 256 + msg.Data.Span[6]) / 1000.0;
                // Byte 0 must be 1, the write code from CreateWriteSmokeSensitivityMsg; the
                // remaining checks match the read parser.
                if (msg.Data.Span[0] != 1)
                {
                    result.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度写入消息反馈异常");
                }

                if (msg.Data.Span[1] != deviceIndex)
                {
                    result.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度写入消息编码异常");
                }

                if (msg.Data.Span[2] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度写入失败");
                }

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
        /// <param name="request">请求数据</param>
        /// <returns>解析后的烟雾灵敏度重置默认值消息</returns>
        public AgreementResponse<SmokeSensitivityInfo> ParseSmokeSensitivityResetDefaultMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                SmokeSensitivityInfo result = new SmokeSensitivityInfo { DeviceId = deviceIndex, Result = true };
                // The same value layout again, so after a reset the model carries the device's
                // default values.
                result.SmokeValueHigh = msg.Data.Span[3];
                result.SmokeValueLow = msg.Data.Span[4];
                result.SmokeValue = msg.Data.Span[3] * 256 + msg.Data.Span[4];
                result.SensitivityValueHigh = msg.Data.Span[5];
                result.SensitivityValueLow = msg.Data.Span[6];
                result.SensitivityValue = (msg.Data.Span[5] * 256 + msg.Data.Span[6]) / 1000.0;
                // Byte 0 must be 2, the reset code from CreateSmokeSensitivityResetDefaultMsg.
                if (msg.Data.Span[0] != 2)
                {
                    result.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度重置默认值消息反馈异常");
                }

                if (msg.Data.Span[1] != deviceIndex)
                {
                    result.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度重置默认值消息编码异常");
                }

                if (msg.Data.Span[2] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度重置默认值失败");
                }

                return new AgreementResponse<SmokeSensitivityInfo>(result, "烟雾灵敏度重置默认值成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度重置默认值解析异常");
            }
        }
        #endregion

        #region 温湿度
        /// <summary>
        /// 解析读取温湿度消息
        /// </summary>
        /// <param name="request">请求数据</param>
        /// <returns>解析后的读取温湿度消息</returns>
        public AgreementResponse<TempHumidityInfo> ParseReadTempHumidityMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                // Only four bytes are read, and no status byte is checked.
                TempHumidityInfo result = new TempHumidityInfo { DeviceId = deviceIndex };
                // Both values are unsigned tenths with no offset: bytes 0x01 0x2C give 300, read
                // as 30.0, so the range is 0 to 6553.5.
                result.Temperature = ((msg.Data.Span[0] * 256) + msg.Data.Span[1])/ 10.0;
                result.Humidity = ((msg.Data.Span[2] * 256) + msg.Data.Span[3])/ 10.0;

                return new AgreementResponse<TempHumidityInfo>(result, "温湿度测试成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<TempHumidityInfo>(ex, "温湿度测试解析异常");
            }
        }
        #endregion


        #region 写入条码
        //解析使能消息
        public AgreementResponse<ResultDeviceModel> ParseWriteBarcodeEnableMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                ResultDeviceModel result = new ResultDeviceModel { Result = true, DeviceId = deviceIndex };
                // 0xFF in byte 0 means the device allows the barcode write; any other value
                // reports the write as refused.
                if (msg.Data.Span[0] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<ResultDeviceModel>(result, "禁止写入条码");
                }

                return new AgreementResponse<ResultDeviceModel>(result, "允许写入条码");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ResultDeviceModel>(ex, "写入条码使能消息解析异常");
            }  
        }

        //解析结果消息
        public AgreementResponse<ResultDeviceModel> ParseWriteBarcodeResultMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceIndex = ParseExtendedMsgId(msg.Id);

                ResultDeviceModel result = new ResultDeviceModel { Result = true, DeviceId = deviceIndex };
                // 0xFF in byte 0 means the barcode was written; any other value reports failure.
                if (msg.Data.Span[0] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<ResultDeviceModel>(result, "写入条码失败");
                }

                return new AgreementResponse<ResultDeviceModel>(result, "写入条码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ResultDeviceModel>(ex, "写入条码使能消息解析异常");
            }
        }
        #endregion

        #region 读取条码
        public AgreementResponse<ReadBarcodeInfo> ParseReadBarcodeMsg(AgreementRequest<CanFrame[]> request)
        {
            try
            {
                ReadBarcodeInfo result = new ReadBarcodeInfo() {Result = true };
                // Exactly six frames are required: the length frame, four 8-byte data frames and
                // the CRC frame. They are read by position, so they must come in that order. The
                // verify table lists the six matching reply IDs, all with type ReadBarcode.
                if (request.RequestData.Length != 6)
                {
                    result.Result = false;
                    return new AgreementResponse<ReadBarcodeInfo>(result, "读取条码消息数量异常");
                }

                var msgs = request.RequestData;
                // The device number comes from the first frame only.
                byte deviceIndex = ParseExtendedMsgId(msgs[0].Id);
                result.DeviceId = deviceIndex;
                byte[] barcodeData = new byte[32];
                for (int i = 1; i < 5; i++)
                {
                    // Each data frame needs at least 8 bytes, or BlockCopy throws into the catch.
                    // Frame i fills bytes (i - 1) * 8 to (i - 1) * 8 + 7 of the buffer.
                    Buffer.BlockCopy(msgs[i].Data.ToArray(), 0, barcodeData, (i - 1) * 8, 8);
                }

                // The CRC covers all 32 bytes including padding, just as CreateWriteBarcodeMsg
                // computes it. The barcode is decoded only after this check passes.
                result.Result = CrcCalculator.Verify(CrcStandard.Crc16Modbus, barcodeData, msgs[5].Data.ToArray());
                if (!result.Result)
                {
                    return new AgreementResponse<ReadBarcodeInfo>(result, "读取条码消息校验失败");
                }

                // Byte 0 of the first frame is the barcode length. A length of 0 gives an empty
                // string, and a length above 32 makes BlockCopy throw into the catch. For length 3
                // and a buffer starting 41 42 43 00, the result is "ABC".
                byte[] barcodeBytes = new byte[msgs[0].Data.Span[0]];
                Buffer.BlockCopy(barcodeData, 0, barcodeBytes, 0, barcodeBytes.Length);
                result.Barcode = Encoding.ASCII.GetString(barcodeBytes);

                return new AgreementResponse<ReadBarcodeInfo>(result, "读取条码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ReadBarcodeInfo>(ex, "读取条码消息解析异常");
            }
        }
        #endregion
    }
}
