namespace Galrotro.DeviceAccess.Jalnetia
{
    /// <summary>
    /// Setters are internal, so descriptions are only built inside this assembly and read
    /// elsewhere.
    /// </summary>
    internal class MobileDeviceDescription
    {
        #region Properties (5) 

        public string DeviceInstanceId { get; internal set; }

        public string FriendlyName { get; internal set; }

        public string Imei { get; internal set; }

        public string Manufacturer { get; internal set; }

        public string Model { get; internal set; }

        #endregion Properties 

        #region Methods (1) 

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // Null properties format as empty text, so the output keeps all five labelled fields
            // even for a partly filled description.
            return string.Format("[DeviceInstanceId={0};FriendlyName={1};Imei={2};Manufacturer={3};Model={4}]",
                DeviceInstanceId, FriendlyName, Imei, Manufacturer, Model);
        }

        #endregion Methods 
    }
}
