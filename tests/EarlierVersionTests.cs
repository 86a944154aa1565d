/*
 * Exercises four versions of the monitoring agreement end to end against hand-built CAN frames.
 * Each reply's extended id is a 24-bit signature shifted left eight bits, with the device id Dev
 * in the low byte, so each verifier can hand Dev back. Each fact builds a request and checks its
 * exact id and payload. It then builds the matching reply and runs it through Verify and Parse via
 * Parsed, which asserts that both succeed. The theory repeats the checks shared by all four
 * versions through delegates bound to one instance per version.
 */
using CanLink.Core;
using CanLink.Core.Models;
using SyneZo.Agreement.Agreements;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Tests;

/// <summary>
/// The protocol versions 1.0.4, 1.0.6, 1.0.7 and 1.0.8 as a caller uses them: build a request,
/// check the reply with the class's own Verify…Msg (which returns the device id), then parse it.
/// </summary>
public class EarlierVersionTests
{
    /// <summary>
    /// Device id placed in the low byte of every reply id built by Reply and Sensors, and expected
    /// back from every successful verifier.
    /// </summary>
    private const byte Dev = 5;

    private static AgreementRequest<T> Req<T>(T data) => new() { RequestData = data };

    /// <summary>A reply from device <see cref="Dev"/>: the signature in the upper 24 bits of the id.</summary>
    private static CanMessageModel Reply(uint signature, params byte[] data) => CanMessageModel.Create((signature << 8) | Dev, data, (byte)data.Length);

    /// <summary>
    /// Sensor replies wrap the frame with the device type and a count of two, matching the two
    /// big-endian 16-bit readings at the front of each eight-byte payload; the last four bytes stay
    /// zero.
    /// </summary>
    private static SensorRequestModel Sensors(uint signature, DeviceTypes type, params byte[] data) =>
        new() { CanMsgInfo = CanFrame.Create((signature << 8) | Dev, data, true), DeviceType = type, SensorCount = 2 };

    /// <summary>
    /// Compares id, length and extended flag as one tuple, so a single failure reports all three;
    /// the payload is compared separately byte for byte.
    /// </summary>
    private static void AssertRequest(AgreementResponse<CanMessageModel> request, uint id, params byte[] data)
    {
        Assert.Equal((id, data.Length, true), (request.Data.ID, (int)request.Data.DataLen, request.Data.IsExtended));
        Assert.Equal(data, request.Data.Data);
    }

    /// <summary>
    /// Both responses are built by the caller before this runs, so a failing Verify is reported
    /// here first, with its exception message as the assertion text.
    /// </summary>
    private static T Parsed<T>(AgreementResponse<byte> verified, AgreementResponse<T> parsed)
    {
        Assert.True(verified.IsSuccess, verified.Exception?.Message);
        Assert.Equal(Dev, verified.Data);
        Assert.True(parsed.IsSuccess, parsed.Exception?.Message);
        return parsed.Data;
    }

    [Fact]
    public void Version104ReadsVersionDeviceTypeCOSensitivityAndAlcohol()
    {
        var agreement = new ZHMonitoringAgreement_1_0_4();
        // Example: signature 0x11A8F4 shifted left by eight is 0x11A8F400, and OR-ing Dev gives
        // 0x11A8F405 as the reply id.
        AssertRequest(agreement.CreateReadVersionMsg(), 0x11A8F5F4, 0x00);
        // Bytes 1,0,4 give the version and 24,6,18 give the date part of "1.0.4_20240618"; month
        // and day are zero-padded to two digits.
        var reply = Reply(0x11A8F4, 1, 0, 4, 24, 6, 18, 0, 0);
        var version = Parsed(agreement.VerifyReadVersionMsg(Req(reply)), agreement.ParseReadVersionMsg(Req(reply)));
        Assert.Equal(("1.0.4_20240618", Dev), (version.VersionComplete, version.DeviceId));

        AssertRequest(agreement.CreateReadDeviceTypeMsg(), 0x11ACF5F4, 0x00);
        reply = Reply(0x11ACF4, 3);
        Assert.Equal(DeviceTypes.EEM18_Box, Parsed(agreement.VerifyReadDeviceTypeMsg(Req(reply)), agreement.ParseReadDeviceTypeMsg(Req(reply))).DeviceType);

        AssertRequest(agreement.CreateReadCOSensitivityMsg(), 0x11AAF5F4, 0, 0, 0, 0, 0);
        // The last two bytes 0x09C4 are 2500, which the test expects as a sensitivity of 2.5.
        reply = Reply(0x11AAF4, 0x00, 0xFF, Dev, 0x09, 0xC4);
        Assert.Equal(2.5, Parsed(agreement.VerifyReadCOSensitivityMsg(Req(reply)), agreement.ParseReadCOSensitivityMsg(Req(reply))).SensitivityValue);
        // The read reply is passed to the write verifier, which must refuse it with the
        // message-type error rather than accept it.
        Assert.Equal("消息类型不符合", agreement.VerifyWriteCOSensitivityMsg(Req(reply)).Exception.Message);

        AssertRequest(agreement.CreateReadAlcoholMsg(), 0x11A3F5F4, 0x00);
        var sensors = Sensors(0x11A3F4, DeviceTypes.EEM18_Box, 0x03, 0xE8, 0x07, 0xD0, 0, 0, 0, 0);
        // Verify takes the bare frame, but Parse needs the device type and sensor count, so it
        // takes the whole sensor request.
        var alcohol = Parsed(agreement.VerifyReadAlcoholMsg(Req<CanMessageModel>(sensors.CanMsgInfo)), agreement.ParseReadAlcoholMsg(Req(sensors)));
        Assert.Equal(Dev, alcohol.DeviceId);
        // For EEM18_Box the raw values 1000 and 2000 give 1.221 and 2.442, equal to raw × 5 / 4095
        // rounded to three places.
        Assert.Equal(new[] { 1.221, 2.442 }, alcohol.SensorValues);

        // Only bit 4 of the first byte is set, so the result lists exactly one fault.
        var faulty = agreement.ParseExecuteSelfCheckMsg(Req(Reply(0x11A7F4, 0b0001_0000, 0, 0, 0, 0, 0, 0, 0)));
        // A failed self-check still returns its Data alongside the exception, so callers can read
        // the fault list.
        Assert.Equal("自检失败", faulty.Exception.Message);
        Assert.Equal(new[] { "氢气传感器故障" }, faulty.Data.SelfCheckResult);
    }

    [Fact]
    public void Version106ReadsVersionDeviceTypeAndScalesAlcoholByIt()
    {
        var agreement = new ZHMonitoringAgreement_1_0_6();
        // Version 1.0.6 sends requests with low half 0xF4FC, where the other versions use 0xF5F4.
        AssertRequest(agreement.CreateReadVersionMsg(), 0x11A8F4FC, 0x00);
        var reply = Reply(0x11A8F4, 1, 0, 6, 24, 11, 2, 0, 0);
        Assert.Equal("1.0.6_20241102", Parsed(agreement.VerifyReadVersionMsg(Req(reply)), agreement.ParseReadVersionMsg(Req(reply))).VersionComplete);

        AssertRequest(agreement.CreateReadDeviceTypeMsg(), 0x11ACF4FC, 0x00);
        reply = Reply(0x11ACF4, 6, 0);
        var type = Parsed(agreement.VerifyReadDeviceTypeMsg(Req(reply)), agreement.ParseReadDeviceTypeMsg(Req(reply))).DeviceType;
        Assert.Equal(DeviceTypes.ES01_External_ALDETOR, type);

        AssertRequest(agreement.CreateReadAlcoholMsg(), 0x11A3F4FC, 0x00);
        // Raw 0x0800 = 2048 and 0x0FFF = 4095 give 1.65 and 3.3 for this device type, equal to raw
        // × 3.3 / 4095 rounded.
        var sensors = Sensors(0x11A3F4, type, 0x08, 0x00, 0x0F, 0xFF, 0, 0, 0, 0);
        var alcohol = Parsed(agreement.VerifyReadAlcoholMsg(Req<CanMessageModel>(sensors.CanMsgInfo)), agreement.ParseReadAlcoholMsg(Req(sensors)));
        Assert.Equal(new[] { 1.65, 3.3 }, alcohol.SensorValues);
        // Changing only the device type on the same frame switches the scale: 2048 and 4095 now
        // give 2.501 and 5.0, equal to raw × 5 / 4095.
        sensors.DeviceType = DeviceTypes.EEM07_M01;
        Assert.Equal(new[] { 2.501, 5.0 }, agreement.ParseReadAlcoholMsg(Req(sensors)).Data.SensorValues);
    }

    [Fact]
    public void Version107ReadsDeviceTypeTemperatureAndSmokeSensitivity()
    {
        var agreement = new ZHMonitoringAgreement_1_0_7();
        AssertRequest(agreement.CreateReadDeviceTypeMsg(), 0x11ACF5F4, 0x00);
        // The second byte selects the auto-encoding type; here 1 is expected to map to
        // Optocoupler.
        var reply = Reply(0x11ACF4, 5, 1);
        var type = Parsed(agreement.VerifyReadDeviceTypeMsg(Req(reply)), agreement.ParseReadDeviceTypeMsg(Req(reply)));
        Assert.Equal((DeviceTypes.EEM18_M12, AutoEncodingTypes.Optocoupler, Dev), (type.DeviceType, type.AutoEncodingType, type.DeviceId));

        AssertRequest(agreement.CreateReadTemperatureMsg(), 0x11A1F5F4, 0x00);
        // Raw 0x1770 = 6000 and 0x0FA0 = 4000 are expected to read as 20.0 and 0.0 degrees.
        var sensors = Sensors(0x11A1F4, type.DeviceType, 0x17, 0x70, 0x0F, 0xA0, 0, 0, 0, 0);
        var temperature = Parsed(agreement.VerifyReadTemperatureMsg(Req<CanMessageModel>(sensors.CanMsgInfo)), agreement.ParseReadTemperatureMsg(Req(sensors)));
        Assert.Equal((Dev, 2), (temperature.DeviceId, temperature.SensorCount));
        Assert.Equal(new[] { 20.0, 0.0 }, temperature.SensorValues);

        // The value 1000 is sent high byte first as 0x03, 0xE8, after the leading 0x01 and the
        // device id.
        AssertRequest(agreement.CreateWriteSmokeSensitivityMsg(Dev, 1000), 0x11AFF5F4, 0x01, Dev, 0x03, 0xE8);
        reply = Reply(0x11AFF4, 0x01, Dev, 0xFF, 0x03, 0xE8, 0x03, 0xE8, 0);
        var smoke = Parsed(agreement.VerifyWriteSmokeSensitivityMsg(Req(reply)), agreement.ParseWriteSmokeSensitivityMsg(Req(reply)));
        Assert.Equal((true, 1000, 1.0), (smoke.Result, smoke.SmokeValue, smoke.SensitivityValue));
        // The status byte 0x00 in place of 0xFF marks a refused write; the response still carries
        // the smoke value 1000 next to the failure message.
        var refused = agreement.ParseWriteSmokeSensitivityMsg(Req(Reply(0x11AFF4, 0x01, Dev, 0x00, 0x03, 0xE8, 0x03, 0xE8, 0)));
        Assert.Equal(("烟雾灵敏度写入失败", 1000), (refused.Exception.Message, refused.Data.SmokeValue));
    }

    [Fact]
    public void Version108ClassifiesRepliesAutoEncodesAndScalesES01M05Alcohol()
    {
        var agreement = new ZHMonitoringAgreement_1_0_8();
        // Auto-encoding uses the fixed id 0x1A20F5F4, which has no device byte; arguments (1, 8)
        // go out as 8 then 1 after 0x02.
        AssertRequest(agreement.CreateAutoEncodingMsg(1, 8), 0x1A20F5F4, 0x02, 8, 1);
        var autoReply = CanMessageModel.Create(0x1A22F5F4, new byte[] { 0xFF, 8, 1, 8, 8 }, 5);
        Assert.True(agreement.VerifyAutoEncodingMsg(Req(autoReply)).IsSuccess);
        Assert.Equal(CanMsgType.AutoEncoding, agreement.VerifyMsgType(Req(autoReply)).Data.Type);
        var auto = agreement.ParseAutoEncodingMsg(Req(autoReply));
        Assert.Equal((true, 8, 1, 8), (auto.Data.Result, auto.Data.Count, auto.Data.StartIndex, auto.Data.EndIndex));
        // The same payload under id 0x1A22F505 fails, because the auto-encoding reply id must end
        // in 0xF4 and not in a device id.
        Assert.False(agreement.VerifyAutoEncodingMsg(Req(Reply(0x1A22F5, 0xFF, 8, 1, 8, 8))).IsSuccess);

        AssertRequest(agreement.CreateReadDeviceTypeMsg(), 0x11ACF5F4, 0x00);
        // Device byte 7 with a second byte of 0 is expected to give ES01_M05 with VoltageDivider.
        var reply = Reply(0x11ACF4, 7, 0);
        var classified = agreement.VerifyMsgType(Req(reply)).Data;
        Assert.Equal((CanMsgType.ReadDeviceType, Dev), (classified.Type, classified.DeviceId));
        var type = Parsed(agreement.VerifyReadDeviceTypeMsg(Req(reply)), agreement.ParseReadDeviceTypeMsg(Req(reply)));
        Assert.Equal((DeviceTypes.ES01_M05, AutoEncodingTypes.VoltageDivider), (type.DeviceType, type.AutoEncodingType));

        AssertRequest(agreement.CreateReadAlcoholMsg(), 0x11A3F5F4, 0x00);
        var sensors = Sensors(0x11A3F4, type.DeviceType, 0x08, 0x00, 0x0F, 0xFF, 0, 0, 0, 0);
        Assert.Equal(CanMsgType.ReadAlcohol, agreement.VerifyMsgType(Req<CanMessageModel>(sensors.CanMsgInfo)).Data.Type);
        var alcohol = Parsed(agreement.VerifyReadAlcoholMsg(Req<CanMessageModel>(sensors.CanMsgInfo)), agreement.ParseReadAlcoholMsg(Req(sensors)));
        Assert.Equal(new[] { 1.65, 3.3 }, alcohol.SensorValues);
    }

    /// <summary>
    /// Rows hold one instance per version, each built when the property is read; each delegate is a
    /// method group bound to that instance.
    /// </summary>
    public static TheoryData<string, Func<AgreementRequest<CanMessageModel>, AgreementResponse<byte>>, Func<AgreementRequest<CanMessageModel>, AgreementResponse<EncodingResult>>,
        Func<AgreementRequest<CanMessageModel>, AgreementResponse<AlarmInfo>>, Func<AgreementRequest<CanMessageModel>, AgreementResponse<EncodingByte>>> Versions
    {
        get
        {
            var v104 = new ZHMonitoringAgreement_1_0_4();
            var v106 = new ZHMonitoringAgreement_1_0_6();
            var v107 = new ZHMonitoringAgreement_1_0_7();
            var v108 = new ZHMonitoringAgreement_1_0_8();
            return new()
            {
                { "1.0.4", v104.VerifyReadVersionMsg, v104.ParseExecuteSingleEncodingMsg, v104.ParseValveStartMsg, v104.ParseReadEncodingVoltageMsg },
                { "1.0.6", v106.VerifyReadVersionMsg, v106.ParseExecuteSingleEncodingMsg, v106.ParseValveStartMsg, v106.ParseReadEncodingVoltageMsg },
                { "1.0.7", v107.VerifyReadVersionMsg, v107.ParseExecuteSingleEncodingMsg, v107.ParseValveStartMsg, v107.ParseReadEncodingVoltageMsg },
                { "1.0.8", v108.VerifyReadVersionMsg, v108.ParseExecuteSingleEncodingMsg, v108.ParseValveStartMsg, v108.ParseReadEncodingVoltageMsg },
            };
        }
    }

    [Theory]
    [MemberData(nameof(Versions))]
    public void VerifyRefusesWrongPrefixLengthOrFrameTypeFailureBytesFailAndVoltageIsHighByteFirst(string version,
        Func<AgreementRequest<CanMessageModel>, AgreementResponse<byte>> verify,
        Func<AgreementRequest<CanMessageModel>, AgreementResponse<EncodingResult>> parse,
        Func<AgreementRequest<CanMessageModel>, AgreementResponse<AlarmInfo>> parseValveStart,
        Func<AgreementRequest<CanMessageModel>, AgreementResponse<EncodingByte>> parseVoltage)
    {
        // The all-zero eight-byte extended reply is accepted first, so each later Update changes
        // just one property and the error points to that change.
        var reply = Reply(0x11A8F4, new byte[8]);
        Assert.Equal(Dev, verify(Req(reply)).Data);
        // Prefix 0x11A9 in place of 0x11A8 breaks only the id check.
        reply.Update(0x11A9F400 | Dev, new byte[8], 8, true);
        Assert.Equal("消息ID信息不符合", verify(Req(reply)).Exception.Message);
        reply.Update(0x11A8F400 | Dev, new byte[7], 7, true);
        Assert.Equal("消息内容长度不符合", verify(Req(reply)).Exception.Message);
        // Without the extended flag, the frame fails the id type check even though id and length
        // match.
        reply.Update(0x11A8F400 | Dev, new byte[8], 8);
        Assert.Equal("消息ID类型不符合", verify(Req(reply)).Exception.Message);

        // First byte 0x00 fails the single encoding, yet DeviceId is still read from the second
        // byte.
        var failed = parse(Req(Reply(0x1A90F4, 0x00, Dev, 0, 0, 0, 0, 0, 0)));
        Assert.Equal("单项编码失败", failed.Exception?.Message);
        Assert.Equal((false, Dev), (failed.Data.Result, failed.Data.DeviceId));
        Assert.True(parse(Req(Reply(0x1A90F4, 0xFF, Dev, 0, 0, 0, 0, 0, 0))).Data.Result, version);

        // The valve start succeeds only when byte 0 is 0x01 and byte 1 is 0xFE; changing either
        // one makes Result false.
        Assert.True(parseValveStart(Req(Reply(0x11A6F4, 0x01, 0xFE, 0, 0, 0, 0, 0, 0))).Data.Result, version);
        Assert.False(parseValveStart(Req(Reply(0x11A6F4, 0x01, 0x00, 0, 0, 0, 0, 0, 0))).Data.Result, version);
        Assert.False(parseValveStart(Req(Reply(0x11A6F4, 0x00, 0xFE, 0, 0, 0, 0, 0, 0))).Data.Result, version);
        // The voltage is read high byte first: 0x10, 0x02 gives 0x1002.
        Assert.Equal(0x1002, parseVoltage(Req(Reply(0x1A91F4, 0x10, 0x02))).Data.VoltageValue);
    }
}
