/*
 * Holds a count for each sensor type as part of a device model.
 */
using System.Collections.Generic;
using SyneZo.Agreement.Enums;

namespace SyneZo.Agreement.Models
{
    public class SensorTypeAndCountInfo : BaseDeviceModel
    {
        /// <summary>
        /// Starts with six sensor types, each mapped to zero, so those keys exist before any count
        /// is written.
        /// </summary>
        private Dictionary<SensorTypes, int> _sensorTypeAndCount = new Dictionary<SensorTypes, int>()
        {
            { SensorTypes.Temperature, 0 },
            { SensorTypes.Smoke, 0 },
            { SensorTypes.Alcohol, 0 },
            { SensorTypes.CO, 0 },
            { SensorTypes.Hydrogen, 0 },
            { SensorTypes.AirPressure, 0 }
        };

        public Dictionary<SensorTypes, int> SensorTypeAndCount
        {
            get { return _sensorTypeAndCount; }
            // Assigning replaces the whole map, seeded keys included.
            set { _sensorTypeAndCount = value; }
        }
    }
}
