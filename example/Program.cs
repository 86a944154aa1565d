// Builds two requests with ZHMonitoringAgreement and decodes a sample reply to each, then flashes
// the firmware file given on the command line to the simulated node from stubs/.
using CanLink.Core;
using Stubs;
using SyneZo.Agreement.Agreements;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;

// Anything other than exactly one argument prints the usage line and exits with code 1 before any
// frame is built.
if (args.Length != 1)
{
    Console.WriteLine("usage: dotnet run --project example -- <firmware file (.s19, or any other file as .bin)>");
    return 1;
}

var agreement = new ZHMonitoringAgreement();
// Req wraps any payload in the AgreementRequest shape that every Verify and Parse call takes.
AgreementRequest<T> Req<T>(T data) => new AgreementRequest<T> { RequestData = data };
// Prints the id as eight hex digits, enough for a 29-bit extended id, followed by exactly
// DataLength bytes in hex.
void Show(string name, CanFrame frame) =>
    Console.WriteLine($"{name}: ID {frame.Id:X8} [{CanMsgConvert.ByteArrayToHexString(frame.Data.Span, frame.DataLength)}]");

Show("read version request", agreement.CreateReadVersionMsg().Data);
// The lowest id byte, 0x03, is the device id that VerifyMsgType reports; the upper 24 bits,
// 0x11A8F4, are the reply signature.
var versionReply = CanFrame.Create(0x11A8F403, new byte[] { 1, 1, 0, 26, 12, 13, 0, 0 }, true);
Show("sample reply", versionReply);
var type = agreement.VerifyMsgType(Req(versionReply)).Data;
// The first six data bytes carry the software version and its date; the two trailing zeros are not
// part of the version string.
var version = agreement.ParseReadVersionMsg(Req(versionReply));
Console.WriteLine($"  {type.Type} from device {type.DeviceId}: {version.Message}, version {version.Data.VersionComplete}");

Show("read temperature request", agreement.CreateReadTemperatureMsg().Data);
var temperatureReply = CanFrame.Create(0x11A1F403, new byte[] { 0x1A, 0x0A, 0x17, 0x70, 0, 0, 0, 0 }, true);
Show("sample reply", temperatureReply);
type = agreement.VerifyMsgType(Req(temperatureReply)).Data;
// Readings are two bytes each, and the sensor count tells the parser how many to take. With 2,
// only bytes 0 to 3 are read, and the pair 0x1A, 0x0A is the one CurrentProtocolTests expects as
// 26.66 °C.
var temperature = agreement.ParseReadTemperatureMsg(Req(new SensorRequestModel { CanMsgInfo = temperatureReply, SensorCount = 2 }));
Console.WriteLine($"  {type.Type} from device {type.DeviceId}: {temperature.Message}, {string.Join(" °C, ", temperature.Data.SensorValues)} °C");

const uint nodeAddress = 100;
var node = new SimulatedCanNode(nodeAddress);
// The loader is chosen only by the extension, ignoring case; any file not ending in .s19 is
// flashed as a raw .bin image.
ICanBootloader loader = Path.GetExtension(args[0]).Equals(".s19", StringComparison.OrdinalIgnoreCase)
    ? new CanBootloaderS19(node)
    : new CanBootloaderBin(node);
// This must be set before CanBootloader runs: with Receiver null the node's replies complete
// without reaching the loader.
node.Receiver = loader.ProcessCanMessage;
loader.LogEvent = (msg, level) => Console.WriteLine($"[{level}] {msg}");
// The channel argument is ignored; "0.#" prints at most one decimal, e.g. 25.6%.
loader.ProgressEvent = (channel, progress) => Console.WriteLine($"progress: {progress:0.#}%");

Console.WriteLine($"flashing {args[0]} with {loader.GetType().Name} to the simulated node {nodeAddress}");
var response = await loader.CanBootloader(new BootloaderConfigModel { SelFirmwareFilePath = args[0], WriteDeviceNode = nodeAddress });
// IsSuccess means Exception is null, so the exception message is read only on the failure branch.
Console.WriteLine($"success: {response.IsSuccess}, message: {response.Message}{(response.IsSuccess ? "" : $" ({response.Exception.Message})")}");
// The process exit code is 0 only when flashing succeeded.
return response.IsSuccess ? 0 : 1;
