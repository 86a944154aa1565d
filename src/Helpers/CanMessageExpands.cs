/*
 * Adds an extension that overwrites a CAN message's identifier, payload, length and extended-frame
 * flag in one call.
 */
using CanLink.Core.Models;

namespace SyneZo.Agreement.Helpers
{
    public static class CanMessageExpands
    {
        public static void Update(this CanMessageModel canMsg, uint id, byte[] data, byte dataLen, bool isExt = false)
        {
            canMsg.ID = id;
            canMsg.Data = data;
            // The length comes from the caller and is not checked against the payload array.
            canMsg.DataLen = dataLen;
            canMsg.IsExtended = isExt;
        }
    }
}
