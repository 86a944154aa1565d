using System.Collections.Generic;

namespace SyneZo.Agreement.Models
{
    /// <summary>
    /// 传感器监测参数回复报文模型
    /// </summary>
    public class SensorResponseModel : BaseDeviceModel
    {
        /// <summary>
        /// 传感器数量
        /// </summary>
        public int SensorCount { get; set; } = 0;
        /// <summary>
        /// 传感器测量值列表(数量与SensorCount一致)
        /// </summary>
        public List<double> SensorValues { get; set; } = new List<double>();
    }
}
