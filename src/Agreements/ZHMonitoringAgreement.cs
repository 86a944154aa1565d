/*
 * Holds the shared frame checks: VerifyMsgType uses ValidateExtendedMsg, and the parsers take a
 * device number from an ID's low byte through ParseExtendedMsgId.
 */
using CanLink.Core;
using SyneZo.Agreement.Enums;
using SyneZo.Agreement.Helpers;
using SyneZo.Agreement.Interfaces;
using SyneZo.Agreement.Models;

namespace SyneZo.Agreement.Agreements
{
    public partial class ZHMonitoringAgreement : IMonitoringCanAgreement
    {
        /// <summary>
        /// 验证是否为标准29位扩展帧
        /// </summary>
        private bool ValidateExtendedMsg(CanFrame msg)
        {
            // Requires both the extended flag and an ID of at least 0x10000000.
            return msg.IsExtended && msg.Id >= 0x10000000;
        }

        /// <summary>
        /// 解析扩展帧 ID 中的设备唯一单字节编号。
        /// </summary>
        public byte ParseExtendedMsgId(uint msgId) => (byte)(msgId & 0xFF);

    }
}
