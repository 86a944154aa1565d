// Stand-in for the firmware node on the CAN bus that the bootloaders flash, a device these machines
// don't have. It is the ICanChannel a bootloader sends on, answers from its own state, and hands its
// replies to Receiver (set it to the bootloader's ProcessCanMessage).
// .bin protocol: ids pack the decimal digits of node * 10 + command into hex nibbles; replies go out
// on command 8. S19 protocol: start on 0x1B00F5F4, commands on 0x1B01F5F4, replies on 0x1B01F4F5.

using System.Text;
using CanLink.Core;

namespace Stubs
{
    public class SimulatedCanNode : ICanChannel
    {
        private const uint S19StartId = 0x1B00F5F4;
        private const uint S19CommandId = 0x1B01F5F4;
        private const uint S19ResponseId = 0x1B01F4F5;

        private readonly uint _address;
        private readonly SortedDictionary<int, byte[]> _blocks = new SortedDictionary<int, byte[]>();
        private readonly List<byte> _blockData = new List<byte>();
        private readonly StringBuilder _record = new StringBuilder();
        private bool _isWriteMode;
        private bool _isS19Started;
        private int _blockIndex;
        private int _blockLength;

        public SimulatedCanNode(uint address)
        {
            _address = address;
        }

        /// <summary>Receives every frame the node sends.</summary>
        public Func<CanFrame, Task> Receiver { get; set; }

        /// <summary>Every frame sent to the node, in order.</summary>
        public List<CanFrame> Received { get; } = new List<CanFrame>();

        /// <summary>The bit rates the channel was switched to, in order.</summary>
        public List<CanBaudRate> BaudRates { get; } = new List<CanBaudRate>();

        /// <summary>True while the application runs, false in write mode.</summary>
        public bool IsApplicationRunning => !_isWriteMode;

        /// <summary>The .bin image: the blocks that passed their CRC, in block order.</summary>
        public byte[] Image => _blocks.Values.SelectMany(block => block).ToArray();

        /// <summary>The S-records that were written and passed their checks.</summary>
        public List<string> S19Records { get; } = new List<string>();

        public Task UpdateBaudRateAsync(CanBaudRate baudRate)
        {
            BaudRates.Add(baudRate);
            return Task.CompletedTask;
        }

        public async Task SendAsync(CanFrame frame)
        {
            Received.Add(frame);
            byte[] data = frame.Data.ToArray();
            if (frame.Id == S19StartId && data.SequenceEqual(new byte[] { 0xAA, 0xAA }))
            {
                _isS19Started = true;
            }
            else if (frame.Id == S19CommandId && _isS19Started)
            {
                await HandleS19(data);
            }
            else if (TryUnpack(frame.Id, out uint value) && value / 10 == _address)
            {
                await HandleBin(value % 10, data);
            }
        }

        private async Task HandleBin(uint command, byte[] data)
        {
            switch (command)
            {
                case 3:
                    byte mode = (byte)(_isWriteMode ? 0x55 : 0xAA);
                    await ReplyBin(0, 1, 2, 0, mode, mode, mode, mode);
                    break;
                case 5 when data.Length == 4 && data.All(b => b == 0x55):
                    _isWriteMode = true;
                    break;
                case 5 when data.Length == 4 && data.All(b => b == 0xAA):
                    _isWriteMode = false;
                    break;
                case 0 when _isWriteMode:
                    _blocks.Clear();
                    await ReplyBin();
                    break;
                case 1 when _isWriteMode:
                    _blockIndex = (data[1] << 8) | data[2];
                    _blockLength = (data[4] << 24) | (data[5] << 16) | (data[6] << 8) | data[7];
                    _blockData.Clear();
                    await ReplyBin();
                    break;
                case 2 when _isWriteMode && _blockData.Count < _blockLength:
                    _blockData.AddRange(data.Take(_blockLength - _blockData.Count));
                    if (_blockData.Count == _blockLength)
                    {
                        byte[] block = _blockData.Take(_blockLength - 2).ToArray();
                        if (Crc16Xmodem(block) == ((_blockData[^2] << 8) | _blockData[^1]))
                        {
                            _blocks[_blockIndex] = block;
                            await ReplyBin();
                        }
                    }
                    break;
            }
        }

        private async Task HandleS19(byte[] data)
        {
            switch (data)
            {
                case [0xFF]:
                    await Reply(S19ResponseId, 0xC3);
                    break;
                case [0xFE]:
                    string record = _record.ToString();
                    _record.Clear();
                    if (IsValidSRecord(record))
                    {
                        S19Records.Add(record);
                        await Reply(S19ResponseId, 0xC2);
                        await Reply(S19ResponseId, 0xC3);
                    }
                    break;
                case [0xFB]:
                    _isS19Started = false;
                    await Reply(S19ResponseId, 0xC1);
                    break;
                default:
                    _record.Append(Encoding.ASCII.GetString(data));
                    await Reply(S19ResponseId, 0xC3);
                    break;
            }
        }

        private Task ReplyBin(params byte[] data)
        {
            return Reply(Pack(_address * 10 + 8), data);
        }

        private Task Reply(uint id, params byte[] data)
        {
            return Receiver?.Invoke(CanFrame.Create(id, data, true)) ?? Task.CompletedTask;
        }

        /// <summary>
        /// Packs the decimal digits of a value into hex nibbles; 1238 gives 0x1238.
        /// </summary>
        private static uint Pack(uint value)
        {
            return ((value / 1000) << 12) | (((value / 100) % 10) << 8) | (((value / 10) % 10) << 4) | (value % 10);
        }

        private static bool TryUnpack(uint id, out uint value)
        {
            value = (id >> 12) * 1000 + ((id >> 8) & 0xF) * 100 + ((id >> 4) & 0xF) * 10 + (id & 0xF);
            return Pack(value) == id;
        }

        /// <summary>
        /// An S-record is 'S', a type digit, then hex bytes: a count of the bytes after it, the
        /// address and data, and a checksum that makes the low byte of their sum 0xFF.
        /// </summary>
        private static bool IsValidSRecord(string record)
        {
            if (record.Length < 4 || record[0] != 'S' || !char.IsDigit(record[1]))
            {
                return false;
            }

            try
            {
                byte[] bytes = Convert.FromHexString(record.AsSpan(2));
                return bytes[0] == bytes.Length - 1 && bytes.Sum(b => b) % 256 == 0xFF;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        private static int Crc16Xmodem(byte[] data)
        {
            int crc = 0;
            foreach (byte b in data)
            {
                crc ^= b << 8;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 0x8000) != 0 ? ((crc << 1) ^ 0x1021) & 0xFFFF : (crc << 1) & 0xFFFF;
                }
            }
            return crc;
        }
    }
}
