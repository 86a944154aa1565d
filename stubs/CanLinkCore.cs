// Stand-in for the CanLink.Core CAN adapter library, which no package registry serves.
// It holds only the members this project calls: a CAN frame, the bit rates and the channel
// a frame is sent on.

namespace CanLink.Core
{
    /// <summary>
    /// One CAN frame: an 11- or 29-bit identifier and up to 8 data bytes.
    /// </summary>
    public readonly struct CanFrame
    {
        private CanFrame(uint id, byte[] data, bool isExtended)
        {
            Id = id;
            Data = data;
            IsExtended = isExtended;
        }

        public uint Id { get; }

        public ReadOnlyMemory<byte> Data { get; }

        public byte DataLength => (byte)Data.Length;

        public bool IsExtended { get; }

        public static CanFrame Create(uint id, byte[] data, bool isExtended)
        {
            return new CanFrame(id, data, isExtended);
        }
    }

    /// <summary>
    /// CAN bus bit rates.
    /// </summary>
    public enum CanBaudRate
    {
        Kbps125,
        Kbps250,
        Kbps500,
        Kbps800,
        Mbps1
    }

    /// <summary>
    /// A CAN channel that frames are sent on.
    /// </summary>
    public interface ICanChannel
    {
        Task SendAsync(CanFrame frame);

        Task UpdateBaudRateAsync(CanBaudRate baudRate);
    }
}

namespace CanLink.Core.Models
{
    /// <summary>
    /// The older, mutable form of a CAN frame.
    /// </summary>
    public class CanMessageModel
    {
        public uint ID { get; set; }

        public byte[] Data { get; set; }

        public byte DataLen { get; set; }

        public bool IsExtended { get; set; }

        public static CanMessageModel Create(uint id, byte[] data, byte dataLen, bool isExtended = true)
        {
            return new CanMessageModel { ID = id, Data = data, DataLen = dataLen, IsExtended = isExtended };
        }

        public static implicit operator CanMessageModel(CanFrame frame)
        {
            return Create(frame.Id, frame.Data.ToArray(), frame.DataLength, frame.IsExtended);
        }
    }
}
