/*
 * Builds request frames for a monitoring device on a CAN bus and decodes the replies into result
 * models, each wrapped in an AgreementResponse. The Create methods each return one frame with a
 * fixed ID and a small payload, except the barcode write, which returns four data frames and a CRC
 * frame. An incoming frame goes first to VerifyMsgType, which finds its message type and device ID
 * in the read-only _protocolRules table. The matching Parse method then decodes the payload.
 * Parsers catch exceptions, such as reading past a short payload, and return them inside the
 * response instead of throwing. The sensor-value parsers also need the device type, VOC algorithm
 * and sensor count, which ParseReadDeviceTypeMsg and ParseReadSensorInfoMsg produce.
 */
using CanLink.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;
using SensorTypes = SyneZo.Agreement.Enums.SensorTypes;

namespace SyneZo.Agreement.Agreements
{
    public class ZHMonitoringAgreement_1_0_9 : IMonitoringCanAgreement
    {
        /// <summary>
        /// Accepts a frame only when it is extended and its ID is at least 0x10000000, so bit 28 of
        /// the 29-bit extended ID must be set. Every key in _protocolRules, shifted left by 8 bits,
        /// lands at or above this bound, so no known reply is rejected here.
        /// </summary>
        private bool ValidateExtendedMsg(CanFrame msg) {
            if (!msg.IsExtended || msg.Id < 0x10000000)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Takes the low 8 bits of the frame ID as the device ID. For example, 0x11A1F403 gives
        /// 0x03. Every parser that reports a DeviceId uses this, and several compare it against a
        /// device ID echoed in the payload.
        /// </summary>
        public byte ParseExtendedMsgId(uint msgId)
        {
            return (byte)(msgId & 0xFF);
        }

        /// <summary>
        /// The payload is a single byte holding the barcode length. CreateWriteBarcodeMsg does not
        /// send the length, so this frame is built on its own.
        /// </summary>
        public AgreementResponse<CanFrame> CreateWriteBarcodeLenMsg(byte barcodeLength)
        {
            CanFrame canFrame = CanFrame.Create(0x11C1F5F4, [barcodeLength], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// Returns five frames: four 8-byte chunks of a fixed 32-byte barcode block, then a CRC
        /// frame. ParseReadBarcodeMsg rebuilds and checks the same 32-byte layout on the read side.
        /// </summary>
        public AgreementResponse<CanFrame[]> CreateWriteBarcodeMsg(string barcode)
        {
            uint canId = 0x11C2F5F4;

            // Indexes 0–3 hold the data chunks and index 4 holds the CRC frame.
            CanFrame[] canFrames = new CanFrame[5];

            // Encoding.ASCII replaces characters outside ASCII with '?', so such characters are
            // not kept. A null barcode throws here, and this method does not catch it.
            byte[] barcodeBytes = Encoding.ASCII.GetBytes(barcode);
            // The block is always 32 bytes. A shorter barcode is padded with zero bytes and
            // anything past 32 bytes is dropped. For example, "AB123" fills bytes 0–4 and leaves
            // bytes 5–31 at zero.
            byte[] barcodeBytes32 = new byte[32];
            Buffer.BlockCopy(barcodeBytes, 0, barcodeBytes32, 0, Math.Min(barcodeBytes.Length, 32));

            // Chunk i carries block bytes i*8 to i*8+7. For example, chunk 2 carries bytes 16–23.
            for (int i = 0; i < 4; i++) {
                byte[] msg = new byte[8];

                Buffer.BlockCopy(barcodeBytes32, i * 8, msg, 0, 8);

                // Adding i * 0x10000 steps the third byte of the ID. This gives 0x11C2F5F4,
                // 0x11C3F5F4, 0x11C4F5F4 and 0x11C5F5F4 for chunks 0–3.
                canFrames[i] = CanFrame.Create(canId + (uint)(i * 0x10000), msg, true);
            }
            // The CRC covers all 32 padded bytes, not just the barcode characters, so trailing
            // zeros affect the checksum. The reader verifies it over the same 32 bytes.
            byte[] crcSingle = CrcCalculator.CalculateBytes(CrcStandard.Crc16Modbus, barcodeBytes32);
            // The CRC frame uses the ID that follows the last data chunk. Its payload is whatever
            // CrcCalculator returns for CRC-16/Modbus.
            canFrames[4] = CanFrame.Create(0x11C6F5F4, crcSingle, true);
            return new AgreementResponse<CanFrame[]>(canFrames, "");
        }

        /// <summary>
        /// The reply comes back as six frames: a length frame, four 8-byte groups and a 2-byte
        /// checksum, as the ReadBarcode entries in _protocolRules show. ParseReadBarcodeMsg takes
        /// all six together.
        /// </summary>
        public AgreementResponse<CanFrame> CreateReadBarcodeMsg(byte deviceIndex)
        {
            CanFrame canFrame = CanFrame.Create(0x11CAF5F4, [deviceIndex], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// The payload is always 8 bytes, with the device index at byte 1.
        /// ParseExecuteSingleEncodingMsg expects the reply to echo that device at byte 1.
        /// </summary>
        public AgreementResponse<CanFrame> CreateExecuteSingleEncodingMsg(byte deviceIndex)
        {
            CanFrame canFrame = CanFrame.Create(0x1A90F5F4, [0x01, deviceIndex, 0x03, 0x01, 0, 0, 0, 0], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateReadEncodingVoltageMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x1A91F5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// Sends the voltage high byte, then the low byte, then the encoding ID. This is the same
        /// high-then-low order ParseReadEncodingVoltageMsg uses to fill EncodingByte.
        /// </summary>
        public AgreementResponse<CanFrame> CreateExecuteVoltageEncodingMsg(EncodingByte encodingByte)
        {
            CanFrame canFrame = CanFrame.Create(0x1A92F5F4, [encodingByte.VoltageByteHigh, encodingByte.VoltageByteLow, encodingByte.EncodingId], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateEnterDebugModeMsg(bool isEnter)
        {
            // Maps true to 1 and false to 0 in the only payload byte.
            byte status = (byte)(isEnter ? 0x01 : 0x00);
            CanFrame canFrame = CanFrame.Create(0x1A23F5F4, [status], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// The payload puts count before startIndex, the reverse of the parameter order. Reply
        /// frames of type AutoEncoding are matched in _protocolRules under key 0x1A22F5, not under
        /// this request's ID shifted right by 8.
        /// </summary>
        public AgreementResponse<CanFrame> CreateAutoEncodingMsg(byte startIndex, byte count)
        {
            CanFrame canFrame = CanFrame.Create(0x1A20F5F4, [0x02, count, startIndex], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// Like the other read and execute requests that take no arguments, this sends a single
        /// zero byte as the payload. Only the frame ID tells the requests apart.
        /// </summary>
        public AgreementResponse<CanFrame> CreateReadVersionMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11A8F5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateExecuteSelfCheckMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11A7F5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateReadSensorInfoMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11ADF5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateReadTemperatureMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11A1F5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateReadSmokeMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11A2F5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateReadAlcoholMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11A3F5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateReadHydrogenMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11A4F5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateReadCOMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11A5F5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// The reply has to echo these same two bytes, 0x01 and 0xFE, or ParseValveStartMsg reports
        /// a failure.
        /// </summary>
        public AgreementResponse<CanFrame> CreateValveStartMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11A6F5F4, [0x01, 0xFE], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateClearFaultMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11A9F5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// Byte 0 is 0x01 here. ParseReadCOSensitivityMsg expects the reply to repeat 0x01 at byte
        /// 0 and carry 0xFF at byte 1.
        /// </summary>
        public AgreementResponse<CanFrame> CreateReadCOSensitivityMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11B1F5F4, [0x01, 0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// Scales the sensitivity by 1000 and splits it into a big-endian 16-bit field. For
        /// example, 1.234 becomes 1234, sent as high byte 4 and low byte 210, since 4*256 + 210 =
        /// 1234. The field can only hold scaled values 0–65535, which is 0 to 65.535 before
        /// scaling.
        /// </summary>
        public AgreementResponse<CanFrame> CreateWriteCOSensitivityMsg(byte deviceId, double coSsensitivity)
        {
            // Math.Round with no mode rounds a midpoint to the even neighbour, so 0.0025*1000
            // gives 2, not 3.
            double value = Math.Round(coSsensitivity * 1000);
            // This is double division, and the cast to byte drops the fraction. So 1234/256 = 4.82
            // gives 4.
            byte high = (byte)(value / 0x100);
            byte low = (byte)(value % 0x100);
            CanFrame canFrame = CanFrame.Create(0x11AAF5F4, [0x01, 0x00, deviceId, high, low], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// index defaults to 0. The reply is parsed by ParseExecuteCOZeroCalibrationMsg, which
        /// reads the calibrated values from bytes 3–6.
        /// </summary>
        public AgreementResponse<CanFrame> CreateExecuteCOZeroCalibrationMsg(byte index = 0)
        {
            CanFrame canFrame = CanFrame.Create(0x11ABF5F4, [0x01, index, 0x01], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateReadDeviceTypeMsg()
        {
            CanFrame canFrame = CanFrame.Create(0x11ACF5F4, [0x00], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// Byte 0 is the operation code. Read is 0x00, write is 0x01 and reset is 0x02. Each
        /// matching parser requires its reply to echo that same code at byte 0.
        /// </summary>
        public AgreementResponse<CanFrame> CreateReadSmokeSensitivityMsg(byte deviceIndex)
        {
            CanFrame canFrame = CanFrame.Create(0x11AEF5F4, [0x00, deviceIndex], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// Splits an integer into high and low bytes using integer division. For example, 600
        /// becomes 2 and 88, since 2*256 + 88 = 600. Values are meant to lie in 0–65535.
        /// </summary>
        public AgreementResponse<CanFrame> CreateWriteSmokeSensitivityMsg(byte deviceIndex, int smokeValue)
        {
            byte high = (byte)(smokeValue / 256);
            byte low = (byte)(smokeValue % 256);
            CanFrame canFrame = CanFrame.Create(0x11AFF5F4, [0x01, deviceIndex, high, low], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        public AgreementResponse<CanFrame> CreateSmokeSensitivityResetDefaultMsg(byte deviceIndex)
        {
            // Sends opcode 0x02 with the device index. ParseSmokeSensitivityResetDefaultMsg reads
            // the restored smoke and sensitivity values from bytes 3–6 of the reply.
            CanFrame canFrame = CanFrame.Create(0x11B0F5F4, [0x02, deviceIndex], true);

            return new AgreementResponse<CanFrame>(canFrame, "");
        }

        /// <summary>
        /// The first step for any incoming frame. It returns the message type and device ID that
        /// decide which Parse method to call, or an exception response if the frame is not
        /// extended, its ID prefix is unknown, or its length does not match.
        /// </summary>
        public AgreementResponse<VerifiedMsgInfo> VerifyMsgType(AgreementRequest<CanFrame> request)
        {
            CanFrame msg = request.RequestData;

            if (!ValidateExtendedMsg(msg))
            {
                return new AgreementResponse<VerifiedMsgInfo>(new Exception("消息ID类型不符合"));
            }

            // Drops the low byte, which holds the device ID, so a single rule covers every device.
            // For example, 0x11A1F403 >> 8 = 0x11A1F4, which is the temperature data rule.
            uint topId = msg.Id >> 8;

            if (_protocolRules.TryGetValue(topId, out var rule))
            {
                // The length must match exactly. A longer or shorter payload is rejected, and the
                // rule's description is used in the error text.
                if (msg.Data.Span.Length != rule.Length)
                {
                    return new AgreementResponse<VerifiedMsgInfo>(new Exception($"{rule.Description} 长度不符合，预期 {rule.Length}"));
                }

                // Same low-byte extraction as ParseExtendedMsgId. Several keys share
                // CanMsgType.ReadBarcode, so for barcode replies the type alone does not say which
                // of the six frames arrived.
                byte deviceId = (byte)(msg.Id & 0xFF);

                return new AgreementResponse<VerifiedMsgInfo>(new VerifiedMsgInfo
                {
                    Type = rule.Type,
                    DeviceId = deviceId
                }, "验证成功");
            }

            // The unknown prefix is shown in hexadecimal, without the device byte.
            return new AgreementResponse<VerifiedMsgInfo>(new Exception($"未知的消息特征码: {topId:X}"));
        }

        /// <summary>
        /// Reports success only when byte 0 is 0xFF and byte 1 equals the device ID from the frame
        /// ID. Either failure still returns the EncodingResult with Result set to false, not an
        /// exception.
        /// </summary>
        public AgreementResponse<EncodingResult> ParseExecuteSingleEncodingMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                EncodingResult result = new EncodingResult()
                {
                    DeviceId = deviceId,
                    Result = true
                };

                // 0xFF at byte 0 is the success marker. Any other value counts as a failure before
                // the device check runs.
                if (msg.Data.Span[0] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<EncodingResult>(result, "单项编码失败");
                }

                if (deviceId != msg.Data.Span[1])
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

        /// <summary>
        /// Does not check any status byte. Any payload of two or more bytes is read as a voltage,
        /// and a shorter one throws inside the try block and comes back as an exception response.
        /// </summary>
        public AgreementResponse<EncodingByte> ParseReadEncodingVoltageMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                EncodingByte enbyte = new EncodingByte()
                {
                    DeviceId = deviceId
                };
                enbyte.VoltageByteHigh = msg.Data.Span[0];
                enbyte.VoltageByteLow = msg.Data.Span[1];
                // Byte 0 is weighted by 256 here. For example, bytes 0x10, 0x02 give 4096 + 2 =
                // 4098.
                enbyte.VoltageValue = msg.Data.Span[0] * 256 + msg.Data.Span[1];
                return new AgreementResponse<EncodingByte>(enbyte, "编码电压读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<EncodingByte>(ex, "读取编码电压解析异常");
            }
        }

        /// <summary>
        /// Uses the same checks as ParseExecuteSingleEncodingMsg: 0xFF at byte 0, then the device
        /// ID echoed at byte 1. Only the result messages differ.
        /// </summary>
        public AgreementResponse<EncodingResult> ParseExecuteVoltageEncodingMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                EncodingResult result = new EncodingResult()
                {
                    DeviceId = deviceId,
                    Result = true
                };

                if (msg.Data.Span[0] != 0xFF)
                {
                    result.Result = false;
                    return new AgreementResponse<EncodingResult>(result, "执行电压编码失败");
                }

                if (deviceId != msg.Data.Span[1])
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

        /// <summary>
        /// Result is true only when three things hold: byte 0 is 0xFF, the count at byte 1 equals
        /// the success count at byte 4, and the index range at bytes 2–3 spans exactly count
        /// devices. Unlike the other parsers, no DeviceId is taken from the frame ID.
        /// </summary>
        public AgreementResponse<AutoEncodingResult> ParseAutoEncodingMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;

                // FF(0) 08(1) 00(2) 07(3) 08(4)
                // 检测到(index+1)个，编码(index)~(index+7), 编码成功8个(index+8)
                AutoEncodingResult encodingResult = new AutoEncodingResult
                {
                    Result = msg.Data.Span[0] == 0xFF && msg.Data.Span[1] == msg.Data.Span[4] && ((msg.Data.Span[3] - msg.Data.Span[2] + 1) == msg.Data.Span[1]),
                    Count = msg.Data.Span[1],
                    StartIndex = msg.Data.Span[2],
                    EndIndex = msg.Data.Span[3],
                    SuccessCount = msg.Data.Span[4]
                };

                return new AgreementResponse<AutoEncodingResult>(encodingResult, encodingResult.Result ? "自动编码成功" : "自动编码失败");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<AutoEncodingResult>(ex, "自动编码解析异常");
            }
        }

        /// <summary>
        /// Reads six payload bytes in a fixed order: temperature, smoke, CO, hydrogen, alcohol and
        /// air pressure. Each byte is split into a pair, and only the first element of each pair is
        /// stored, as the count. The second element and bytes 6–7 are not used.
        /// </summary>
        public AgreementResponse<SensorTypeInfo> ParseReadSensorInfoMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                var (tempCount, temapType) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[0]);
                var (smokeCount, smokeType) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[1]);
                var (coCount, coType) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[2]);
                var (hydrogenCount, hydrogenType) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[3]);
                var (alcoholCount, alcoholType) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[4]);
                var (airpressureCount, airpressureType) = CanMsgConvert.ExtractHighAndLowNibbles(msg.Data.Span[5]);

                // The nested initializer calls Add on the SensorInfo dictionary the model already
                // holds. Each sensor type appears once, so no duplicate-key exception arises.
                SensorTypeInfo requestResult = new SensorTypeInfo()
                {
                    DeviceId = deviceId,
                    SensorInfo =
                    {
                        {SensorTypes.Temperature, tempCount},
                        {SensorTypes.Smoke, smokeCount},
                        {SensorTypes.Alcohol, alcoholCount },
                        {SensorTypes.CO, coCount},
                        {SensorTypes.Hydrogen, hydrogenCount},
                        {SensorTypes.AirPressure, airpressureCount}
                    }
                };
                return new AgreementResponse<SensorTypeInfo>(requestResult, "获取传感器类型和数量成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorTypeInfo>(ex, "获取传感器类型和数量解析异常");
            }
        }

        /// <summary>
        /// Builds the version from bytes 0–2 in decimal with dots, so bytes 2, 3, 4 give "2.3.4".
        /// Bytes 3–5 each print as at least two digits after a "20" prefix. VersionComplete joins
        /// the two parts with an underscore.
        /// </summary>
        public AgreementResponse<VersionInfo> ParseReadVersionMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                VersionInfo versions = new VersionInfo()
                {
                    DeviceId = deviceId
                };

                versions.VersionSoftware = $"{msg.Data.Span[0]}.{msg.Data.Span[1]}.{msg.Data.Span[2]}";
                // The :00 format pads single digits, so 5 prints as "05". A byte of 100 or more
                // prints three digits and makes the string longer.
                versions.VersionDate = $"20{msg.Data.Span[3]:00}{msg.Data.Span[4]:00}{msg.Data.Span[5]:00}";
                versions.VersionComplete = versions.VersionSoftware + "_" + versions.VersionDate;

                return new AgreementResponse<VersionInfo>(versions, "版本解析成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<VersionInfo>(ex, "版本解析异常");
            }
        }

        /// <summary>
        /// Reads fault flags from byte 0 only. Which bit each array element holds depends on
        /// ByteToBinaryArray and its second argument. Elements 0–4 map to temperature, smoke,
        /// alcohol, CO and hydrogen faults. Result ends up true only when none of them is 1.
        /// </summary>
        public AgreementResponse<DeviceSelfCheckInfo> ParseExecuteSelfCheckMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                DeviceSelfCheckInfo enbyte = new DeviceSelfCheckInfo()
                {
                    Result = true,
                    DeviceId = deviceId
                };

                // Only the first five elements are checked. Any other set bits in byte 0 do not
                // affect Result.
                int[] result = CanMsgConvert.ByteToBinaryArray(msg.Data.Span[0], true);

                if (result[0] == 1)
                {
                    enbyte.SelfCheckResult.Add("温度传感器故障");
                }

                if (result[1] == 1)
                {
                    enbyte.SelfCheckResult.Add("烟雾传感器故障");
                }

                if (result[2] == 1)
                {
                    enbyte.SelfCheckResult.Add("酒精传感器故障");
                }

                if (result[3] == 1)
                {
                    enbyte.SelfCheckResult.Add("一氧化碳传感器故障");
                }

                if (result[4] == 1)
                {
                    enbyte.SelfCheckResult.Add("氢气传感器故障");
                }

                // Replaces the initial true, so Result reflects the collected faults and not the
                // starting value.
                enbyte.Result = enbyte.SelfCheckResult.Count == 0;

                return new AgreementResponse<DeviceSelfCheckInfo>(enbyte, enbyte.Result ? "自检成功" : "自检失败");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceSelfCheckInfo>(ex, "自检解析异常");
            }
        }

        /// <summary>
        /// Reads SensorCount readings, each a big-endian pair at bytes 2i and 2i+1. The count comes
        /// from the request model, not the frame. With an 8-byte frame, a count above 4 reads past
        /// the payload and returns an exception response.
        /// </summary>
        public AgreementResponse<SensorDataInfo> ParseReadTemperatureMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                CanFrame msg = reqModel.CanMsgInfo;

                byte deviceId = ParseExtendedMsgId(msg.Id);

                SensorDataInfo requestResult = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    DeviceType = reqModel.DeviceType,
                    SensorCount = reqModel.SensorCount
                };

                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // Raw / 100 - 40, so 0x1F40 = 8000 gives 80 - 40 = 40.00, and a raw 0 gives
                    // -40. i + i and 2 * i give the same offset.
                    double value = (msg.Data.Span[i + i] * 256 + msg.Data.Span[2 * i + 1]) / 100d - 40;
                    value = Math.Round(value, 2);
                    requestResult.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(requestResult, "获取温度数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "温度数据解析异常");
            }
        }

        public AgreementResponse<SensorDataInfo> ParseReadSmokeMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                CanFrame msg = reqModel.CanMsgInfo;

                byte deviceId = ParseExtendedMsgId(msg.Id);

                SensorDataInfo requestResult = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    DeviceType = reqModel.DeviceType,
                    SensorCount = reqModel.SensorCount
                };

                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // Smoke readings are stored as the raw 16-bit value with no scaling. For
                    // example, 0x01 0x2C gives 300.
                    double value = (msg.Data.Span[i + i] * 256 + msg.Data.Span[2 * i + 1]);
                    requestResult.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(requestResult, "获取烟雾数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "烟雾数据解析异常");
            }
        }

        public AgreementResponse<SensorDataInfo> ParseReadAlcoholMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                CanFrame msg = reqModel.CanMsgInfo;

                byte deviceId = ParseExtendedMsgId(msg.Id);

                SensorDataInfo requestResult = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    DeviceType = reqModel.DeviceType,
                    SensorCount = reqModel.SensorCount
                };

                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // Scales the raw 16-bit value by the VOC algorithm. One maps 4095 to 5 and Two
                    // maps 4095 to 3.3. Any other enum value leaves the raw number. For example,
                    // raw 2048 gives 2.501 with One and 1.65 with Two after rounding to 3 places.
                    double value = msg.Data.Span[i + i] * 256 + msg.Data.Span[2 * i + 1];
                    switch (reqModel.VocAlgorithm)
                    {
                        case VocAlgorithm.One:
                            value = value * 5 / 4095;
                            break;
                        case VocAlgorithm.Two:
                            value = value * 3.3000 / 4095;
                            break;
                    }
                    value = Math.Round(value, 3);
                    requestResult.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(requestResult, "获取酒精数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "酒精数据解析异常");
            }
        }

        public AgreementResponse<SensorDataInfo> ParseReadHydrogenMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                CanFrame msg = reqModel.CanMsgInfo;

                byte deviceId = ParseExtendedMsgId(msg.Id);

                SensorDataInfo requestResult = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    DeviceType = reqModel.DeviceType,
                    SensorCount = reqModel.SensorCount
                };

                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // Hydrogen readings are stored raw, two big-endian bytes per sensor, with no
                    // offset or scale.
                    double value = (msg.Data.Span[i + i] * 256 + msg.Data.Span[2 * i + 1]);
                    requestResult.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(requestResult, "获取氢气数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "氢气数据解析异常");
            }
        }

        public AgreementResponse<SensorDataInfo> ParseReadCOMsg(AgreementRequest<SensorRequestModel> request)
        {
            try
            {
                SensorRequestModel reqModel = request.RequestData;
                CanFrame msg = reqModel.CanMsgInfo;

                byte deviceId = ParseExtendedMsgId(msg.Id);

                SensorDataInfo requestResult = new SensorDataInfo()
                {
                    DeviceId = deviceId,
                    DeviceType = reqModel.DeviceType,
                    SensorCount = reqModel.SensorCount
                };

                for (int i = 0; i < reqModel.SensorCount; i++)
                {
                    // CO readings are also stored raw. Only temperature and alcohol values are
                    // scaled in this class.
                    double value = (msg.Data.Span[i + i] * 256 + msg.Data.Span[2 * i + 1]);
                    requestResult.SensorValues.Add(value);
                }
                return new AgreementResponse<SensorDataInfo>(requestResult, "获取一氧化碳数据成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SensorDataInfo>(ex, "一氧化碳数据解析异常");
            }
        }

        public AgreementResponse<AlarmInfo> ParseValveStartMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                AlarmInfo enbyte = new AlarmInfo()
                {
                    DeviceId = deviceId,
                    Result = true
                };

                // Success requires the reply to repeat the request payload exactly: 0x01 at byte 0
                // and 0xFE at byte 1.
                if (msg.Data.Span[0] != 0x01 || msg.Data.Span[1] != 0xFE)
                {
                    enbyte.Result = false;
                    return new AgreementResponse<AlarmInfo>(enbyte, "分阀启动失败");
                }

                return new AgreementResponse<AlarmInfo>(enbyte, "分阀启动成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<AlarmInfo>(ex, "分阀启动解析异常");
            }
        }

        /// <summary>
        /// Does not read the payload. Any frame whose ID can be read produces Result true with the
        /// device ID from its low byte.
        /// </summary>
        public AgreementResponse<ClearFaultInfo> ParseClearFaultMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                ClearFaultInfo enbyte = new ClearFaultInfo()
                {
                    Result = true,
                    DeviceId = deviceId
                };

                return new AgreementResponse<ClearFaultInfo>(enbyte, "清除故障成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ClearFaultInfo>(ex, "清除故障解析异常");
            }
        }

        /// <summary>
        /// Checks in this order: status 0x01 at byte 0, success 0xFF at byte 1, then the device
        /// echo at byte 2. It then decodes bytes 3–4 as sensitivity × 1000, the inverse of
        /// CreateWriteCOSensitivityMsg. For example, 4 and 210 give 1234 / 1000 = 1.234.
        /// </summary>
        public AgreementResponse<COSensitivityInfo> ParseReadCOSensitivityMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                COSensitivityInfo requestResult = new COSensitivityInfo()
                {
                    DeviceId = deviceId,
                    Result = true
                };

                if (msg.Data.Span[0] != 0x01)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(requestResult, "一氧化碳灵敏度读取状态异常");
                }

                if (msg.Data.Span[1] != 0xFF)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(requestResult, "一氧化碳灵敏度读取失败");
                }

                if (deviceId != msg.Data.Span[2])
                {
                    requestResult.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(requestResult, "一氧化碳灵敏度读取ID异常");
                }

                byte High = msg.Data.Span[3];
                byte Low = msg.Data.Span[4];
                double sensitivityValue = (High * 256 + Low) / 1000d;

                // On success it returns a new object that also carries the raw high and low bytes,
                // so callers can resend them without rounding.
                return new AgreementResponse<COSensitivityInfo>(new COSensitivityInfo()
                {
                    DeviceId = deviceId,
                    Result = true,
                    SensitivityValueHigh = High,
                    SensitivityValueLow = Low,
                    SensitivityValue = sensitivityValue
                }, "一氧化碳灵敏度读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度读取解析异常");
            }
        }

        /// <summary>
        /// Uses the same three checks and decoding as the read reply. The sensitivity in bytes 3–4
        /// is the device's report of the stored value.
        /// </summary>
        public AgreementResponse<COSensitivityInfo> ParseWriteCOSensitivityMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                COSensitivityInfo requestResult = new COSensitivityInfo()
                {
                    DeviceId = deviceId,
                    Result = true
                };

                if (msg.Data.Span[0] != 0x01)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(requestResult, "一氧化碳灵敏度写入状态异常");
                }

                if (msg.Data.Span[1] != 0xFF)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(requestResult, "一氧化碳灵敏度写入失败");
                }

                if (deviceId != msg.Data.Span[2])
                {
                    requestResult.Result = false;
                    return new AgreementResponse<COSensitivityInfo>(requestResult, "一氧化碳灵敏度写入ID异常");
                }

                byte High = msg.Data.Span[3];
                byte Low = msg.Data.Span[4];
                double sensitivityValue = (High * 256 + Low) / 1000d;

                return new AgreementResponse<COSensitivityInfo>(
                    new COSensitivityInfo()
                    {
                        DeviceId = deviceId,
                        Result = true,
                        SensitivityValueHigh = High,
                        SensitivityValueLow = Low,
                        SensitivityValue = sensitivityValue
                    }, "写入一氧化碳灵敏度成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COSensitivityInfo>(ex, "一氧化碳灵敏度写入解析异常");
            }
        }

        /// <summary>
        /// Byte 0 is not checked. Byte 1 must be 0xFF and byte 2 must echo the device ID. The rule
        /// length of 7 covers the two scaled fields at bytes 3–4 and 5–6.
        /// </summary>
        public AgreementResponse<COZeroCalibrationInfo> ParseExecuteCOZeroCalibrationMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                COZeroCalibrationInfo requestResult = new COZeroCalibrationInfo()
                {
                    DeviceId = deviceId,
                    Result = true
                };

                if (msg.Data.Span[1] != 0xFF)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<COZeroCalibrationInfo>(requestResult, "一氧化碳零点校准失败");
                }

                if (deviceId != msg.Data.Span[2])
                {
                    requestResult.Result = false;
                    return new AgreementResponse<COZeroCalibrationInfo>(requestResult, "一氧化碳零点校准ID异常");
                }

                double coSensitivityValue = (msg.Data.Span[3] * 256 + msg.Data.Span[4]) / 1000d;
                // Both fields are big-endian and divided by 1000. For example, 0x01 0xF4 = 500
                // gives 0.5.
                double zeroVoltage = (msg.Data.Span[5] * 256 + msg.Data.Span[6]) / 1000d;

                return new AgreementResponse<COZeroCalibrationInfo>(
                    new COZeroCalibrationInfo()
                    {
                        DeviceId = deviceId,
                        Result = true,
                        COValue = coSensitivityValue,
                        ZeroVoltage = zeroVoltage
                    }, "一氧化碳零点校准成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<COZeroCalibrationInfo>(ex, "一氧化碳零点校准解析异常"); ;
            }
        }

        public AgreementResponse<DeviceTypeInfo> ParseReadDeviceTypeMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                // These defaults cover codes not listed below. An unknown code gives the same
                // result as code 0x02, so the two cannot be told apart afterwards.
                DeviceTypes deviceType = DeviceTypes.EEM07_M01;
                VocAlgorithm vocAlgorithm = VocAlgorithm.One;
                // Only codes 0x04, 0x06 and 0x07 select VocAlgorithm.Two. ParseReadAlcoholMsg
                // later uses that value to choose the 3.3 scale over the 5 scale.
                switch (msg.Data.Span[0])
                {
                    case 0x01:
                        deviceType = DeviceTypes.EEM07_M05;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 0x02:
                        deviceType = DeviceTypes.EEM07_M01;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 0x03:
                        deviceType = DeviceTypes.EEM18_Box;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 0x04:
                        deviceType = DeviceTypes.ES01_External;
                        vocAlgorithm = VocAlgorithm.Two;
                        break;
                    case 0x05:
                        deviceType = DeviceTypes.EEM18_M12;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 0x06:
                        deviceType = DeviceTypes.ES01_External_ALDETOR;
                        vocAlgorithm = VocAlgorithm.Two;
                        break;
                    case 0x07:
                        deviceType = DeviceTypes.ES01_M05;
                        vocAlgorithm = VocAlgorithm.Two;
                        break;
                    case 0x08:
                        deviceType = DeviceTypes.EEM23_M01;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                    case 0x09:
                        deviceType = DeviceTypes.EEM23_M03;
                        vocAlgorithm = VocAlgorithm.One;
                        break;
                }

                AutoEncodingTypes autoEncodingType = AutoEncodingTypes.None;
                // Byte 1 selects the auto-encoding method. 0 means voltage divider and 1 means
                // optocoupler. Any other value stays None.
                switch (msg.Data.Span[1])
                {
                    case 0x00:
                        autoEncodingType = AutoEncodingTypes.VoltageDivider;
                        break;
                    case 0x01:
                        autoEncodingType = AutoEncodingTypes.Optocoupler;
                        break;
                }

                DeviceTypeInfo enbyte = new DeviceTypeInfo()
                {
                    DeviceId = deviceId,
                    DeviceType = deviceType,
                    VocAlgorithm = vocAlgorithm,
                    AutoEncodingType = autoEncodingType
                };

                return new AgreementResponse<DeviceTypeInfo>(enbyte, "读取设备类型成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<DeviceTypeInfo>(ex, "读取设备类型解析异常");
            }
        }

        /// <summary>
        /// Fills the decoded values before the status checks, so failure responses still carry
        /// whatever bytes 3–6 held. Smoke is raw and sensitivity is divided by 1000. The checks
        /// then require opcode 0x00 at byte 0, the device ID at byte 1 and 0xFF at byte 2, in that
        /// order.
        /// </summary>
        public AgreementResponse<SmokeSensitivityInfo> ParseReadSmokeSensitivityMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                SmokeSensitivityInfo requestResult = new SmokeSensitivityInfo()
                {
                    DeviceId = deviceId,
                    Result = true
                };

                requestResult.SmokeValueHigh = msg.Data.Span[3];
                requestResult.SmokeValueLow = msg.Data.Span[4];
                requestResult.SmokeValue = msg.Data.Span[3] * 256 + msg.Data.Span[4];

                requestResult.SensitivityValueHigh = msg.Data.Span[5];
                requestResult.SensitivityValueLow = msg.Data.Span[6];
                requestResult.SensitivityValue = (msg.Data.Span[5] * 256 + msg.Data.Span[6]) / 1000d;


                if (msg.Data.Span[0] != 0x00)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度读取消息反馈异常");
                }

                if (msg.Data.Span[1] != deviceId)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度读取消息编码异常");
                }

                if (msg.Data.Span[2] != 0xFF)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度读取失败");
                }

                return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度读取成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度读取解析异常");
            }
        }

        /// <summary>
        /// Same layout as the read reply, but byte 0 must echo the write opcode 0x01 sent by
        /// CreateWriteSmokeSensitivityMsg.
        /// </summary>
        public AgreementResponse<SmokeSensitivityInfo> ParseWriteSmokeSensitivityMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                SmokeSensitivityInfo requestResult = new SmokeSensitivityInfo()
                {
                    DeviceId = deviceId,
                    Result = true
                };

                requestResult.SmokeValueHigh = msg.Data.Span[3];
                requestResult.SmokeValueLow = msg.Data.Span[4];
                requestResult.SmokeValue = msg.Data.Span[3] * 256 + msg.Data.Span[4];

                requestResult.SensitivityValueHigh = msg.Data.Span[5];
                requestResult.SensitivityValueLow = msg.Data.Span[6];
                requestResult.SensitivityValue = (msg.Data.Span[5] * 256 + msg.Data.Span[6]) / 1000d;


                if (msg.Data.Span[0] != 0x01)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度写入消息反馈异常");
                }

                if (msg.Data.Span[1] != deviceId)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度写入消息编码异常");
                }

                if (msg.Data.Span[2] != 0xFF)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度写入失败");
                }

                return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度写入成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度写入解析异常");
            }
        }

        /// <summary>
        /// Same layout again, with byte 0 expected to be the reset opcode 0x02. Bytes 3–6 give the
        /// values the device reports after the reset.
        /// </summary>
        public AgreementResponse<SmokeSensitivityInfo> ParseSmokeSensitivityResetDefaultMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                SmokeSensitivityInfo requestResult = new SmokeSensitivityInfo()
                {
                    DeviceId = deviceId,
                    Result = true
                };

                requestResult.SmokeValueHigh = msg.Data.Span[3];
                requestResult.SmokeValueLow = msg.Data.Span[4];
                requestResult.SmokeValue = msg.Data.Span[3] * 256 + msg.Data.Span[4];

                requestResult.SensitivityValueHigh = msg.Data.Span[5];
                requestResult.SensitivityValueLow = msg.Data.Span[6];
                requestResult.SensitivityValue = (msg.Data.Span[5] * 256 + msg.Data.Span[6]) / 1000d;


                if (msg.Data.Span[0] != 0x02)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度重置默认值消息反馈异常");
                }

                if (msg.Data.Span[1] != deviceId)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度重置默认值消息编码异常");
                }

                if (msg.Data.Span[2] != 0xFF)
                {
                    requestResult.Result = false;
                    return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度重置默认值失败");
                }

                return new AgreementResponse<SmokeSensitivityInfo>(requestResult, "烟雾灵敏度重置默认值成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<SmokeSensitivityInfo>(ex, "烟雾灵敏度重置默认值解析异常");
            }
        }

        /// <summary>
        /// Byte 0 equal to 0xFF means writing is allowed. Any other value returns Result false with
        /// the not-allowed message, not an exception.
        /// </summary>
        public AgreementResponse<ResultDeviceModel> ParseWriteBarcodeEnableMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                ResultDeviceModel enbyte = new ResultDeviceModel()
                {
                    Result = true,
                    DeviceId = deviceId
                };

                if (msg.Data.Span[0] != 0xFF)
                {
                    enbyte.Result = false;
                    return new AgreementResponse<ResultDeviceModel>(enbyte, "禁止写入条码");

                }

                return new AgreementResponse<ResultDeviceModel>(enbyte, "允许写入条码");

            }
            catch (Exception ex)
            {
                return new AgreementResponse<ResultDeviceModel>(ex, "写入条码使能消息解析异常");
            }
        }

        /// <summary>
        /// Uses the same 0xFF test at byte 0 as the enable reply. Only the success and failure
        /// messages differ.
        /// </summary>
        public AgreementResponse<ResultDeviceModel> ParseWriteBarcodeResultMsg(AgreementRequest<CanFrame> request)
        {
            try
            {
                CanFrame msg = request.RequestData;
                byte deviceId = ParseExtendedMsgId(msg.Id);

                ResultDeviceModel enbyte = new ResultDeviceModel()
                {
                    Result = true,
                    DeviceId = deviceId
                };

                if (msg.Data.Span[0] != 0xFF)
                {
                    enbyte.Result = false;
                    return new AgreementResponse<ResultDeviceModel>(enbyte, "写入条码失败");
                }

                return new AgreementResponse<ResultDeviceModel>(enbyte, "写入条码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ResultDeviceModel>(ex, "写入条码使能消息解析异常");
            }
        }

        /// <summary>
        /// Expects exactly six frames in this order: a length frame, four 8-byte data groups, then
        /// the CRC frame. It uses array positions, not frame IDs, so the caller must keep that
        /// order.
        /// </summary>
        public AgreementResponse<ReadBarcodeInfo> ParseReadBarcodeMsg(AgreementRequest<CanFrame[]> request)
        {
            try
            {
                ReadBarcodeInfo result = new ReadBarcodeInfo()
                {
                    Result = true,
                };
                // Any other count fails with Result false before any frame is read. This avoids
                // indexing past a short array.
                if (request.RequestData.Length != 6)
                {
                    result.Result = false;
                    return new AgreementResponse<ReadBarcodeInfo>(result, "读取条码消息数量异常");
                }

                var msg = request.RequestData;

                byte deviceId = ParseExtendedMsgId(msg[0].Id);
                result.DeviceId = deviceId;

                byte[] messageArray = new byte[32];
                // Copies frames 1–4 into 32 bytes, 8 bytes each. A data frame shorter than 8 bytes
                // makes Array.Copy throw, which is returned as an exception response.
                for (int i = 1; i < 5; i++)
                {
                    Array.Copy(msg[i].Data.ToArray(), 0, messageArray, (i - 1) * 8, 8);
                }

                // Checks CRC-16/Modbus over all 32 bytes against frame 5's payload. This matches
                // the 32-byte block the write side hashes.
                result.Result = CrcCalculator.Verify(CrcStandard.Crc16Modbus, messageArray, msg[5].Data.ToArray());
                if (!result.Result)
                {
                    return new AgreementResponse<ReadBarcodeInfo>(result, "读取条码消息校验失败");
                }

                // The length comes from byte 0 of the first frame, which drops the zero padding.
                // For example, 5 keeps bytes 0–4. A length of 0 gives an empty barcode, and a
                // length above 32 makes Array.Copy throw, which is caught.
                byte[] barcodeArray = new byte[msg[0].Data.Span[0]];
                Array.Copy(messageArray, barcodeArray, barcodeArray.Length);

                result.Barcode = Encoding.ASCII.GetString(barcodeArray);

                return new AgreementResponse<ReadBarcodeInfo>(result, "读取条码成功");
            }
            catch (Exception ex)
            {
                return new AgreementResponse<ReadBarcodeInfo>(ex, "读取条码消息解析异常");
            }
        }

        /// <summary>
        /// Keyed by frame ID shifted right by 8. Each entry gives the exact payload length, the
        /// message type and the description that VerifyMsgType uses in its length error. It is
        /// built once per instance and only read afterwards.
        /// </summary>
        private readonly Dictionary<uint, (int Length, CanMsgType Type, string Description)> _protocolRules =
        new()
        {
            { 0x11C1F4, (1, CanMsgType.WriteBarcodeEnable, "写入条码使能") },
            { 0x11C6F4, (1, CanMsgType.WriteBarcodeResult, "写入条码结果") },
            { 0x11CAF4, (1, CanMsgType.ReadBarcode, "读取条码长度") },
            { 0x11CBF4, (8, CanMsgType.ReadBarcode, "读取条码信息组1") },
            { 0x11CCF4, (8, CanMsgType.ReadBarcode, "读取条码信息组2") },
            { 0x11CDF4, (8, CanMsgType.ReadBarcode, "读取条码信息组3") },
            { 0x11CEF4, (8, CanMsgType.ReadBarcode, "读取条码信息组4") },
            { 0x11CFF4, (2, CanMsgType.ReadBarcode, "读取条码信息校验码") },
            { 0x1A22F5, (5, CanMsgType.AutoEncoding, "自动编码") },
            { 0x1A90F4, (8, CanMsgType.ExecuteSingleEncoding, "执行单项编码") },
            { 0x1A91F4, (2, CanMsgType.ReadEncodingVoltage, "读取编码电压") },
            { 0x1A92F4, (2, CanMsgType.ExecuteVoltageEncoding, "执行电压编码") },
            { 0x11A8F4, (8, CanMsgType.ReadVersion, "读取版本信息") },
            { 0x11ACF4, (2, CanMsgType.ReadDeviceType, "读取设备类型") },
            { 0x11A7F4, (8, CanMsgType.ExecuteSelfCheck, "执行设备自检") },
            { 0x11ADF4, (8, CanMsgType.ReadSensorInfo, "读取传感器类型及数量信息") },
            { 0x11A9F4, (8, CanMsgType.ClearFault, "清除故障") },
            { 0x11A6F4, (8, CanMsgType.ValveStart, "分阀启动") },
            { 0x11A1F4, (8, CanMsgType.ReadTemperature, "读取温度数据") },
            { 0x11A2F4, (8, CanMsgType.ReadSmoke, "读取烟雾数据") },
            { 0x11A3F4, (8, CanMsgType.ReadAlcohol, "读取酒精数据") },
            { 0x11A4F4, (8, CanMsgType.ReadHydrogen, "读取氢气数据") },
            { 0x11A5F4, (8, CanMsgType.ReadCO, "读取一氧化碳数据") },
            { 0x11B1F4, (5, CanMsgType.ReadCOSensitivity, "读取一氧化碳灵敏度") },
            { 0x11AAF4, (5, CanMsgType.WriteCOSensitivity, "写入一氧化碳灵敏度") },
            { 0x11ABF4, (7, CanMsgType.ExecuteCOZeroCalibration, "执行一氧化碳零点校准") },
            { 0x11AEF4, (8, CanMsgType.ReadSmokeSensitivity, "读取烟雾灵敏度") },
            { 0x11AFF4, (8, CanMsgType.WriteSmokeSensitivity, "写入烟雾灵敏度") },
            { 0x11B0F4, (8, CanMsgType.SmokeSensitivityResetDefault, "烟雾灵敏度重置默认值") }
        };
    }
}
