/*
 * Snapshot of a device's network registration, read through the mobile broadband API, plus a way
 * to change the registration mode. SetMbnRegistration fills every field from the live interface
 * and marks the snapshot valid. The copy constructor duplicates all values and shares only the
 * manager reference, so a caller can keep an earlier snapshot and compare it with a later one
 * through IsEqual. SetRegisterMode sends its request through the manager's function library for
 * the stored device id and does not update the snapshot.
 */
using System.Text;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Network registration of a device as last read. A copy keeps the values of the moment it was
    /// made, so it can be compared with a later read through IsEqual.
    /// </summary>
    public class MbbRegistration : IMbbRegistration
    {
        /// <summary>
        /// Copies share this reference, and only SetRegisterMode uses it.
        /// </summary>
        private readonly MbbManager m_mbbManager;

        /// <summary>
        /// Until SetMbnRegistration runs, the strings are empty and IsValid is false.
        /// </summary>
        internal MbbRegistration(MbbManager manager)
        {
            this.m_mbbManager = manager;
            this.DeviceId = string.Empty;
            this.ProviderId = string.Empty;
            this.ProviderName = string.Empty;
            this.RoamingText = string.Empty;
            this.Error = MbnError.E_MBN_OK;
        }

        /// <summary>
        /// This is a field-by-field copy. Later reads into the source leave it unchanged, because
        /// each property there is reassigned rather than mutated.
        /// </summary>
        public MbbRegistration(MbbRegistration registration)
        {
            this.m_mbbManager = registration.m_mbbManager;
            this.DeviceId = registration.DeviceId;
            this.ProviderId = registration.ProviderId;
            this.ProviderName = registration.ProviderName;
            this.RoamingText = registration.RoamingText;
            this.RegisterState = registration.RegisterState;
            this.RegisterMode = registration.RegisterMode;
            this.AvailableDataClasses = registration.AvailableDataClasses;
            this.CurrentDataClass = registration.CurrentDataClass;
            this.IsValid = registration.IsValid;
            this.Error = registration.Error;
        }

        /// <summary>
        /// Each getter calls into the device interface. If one throws, the fields already assigned
        /// keep their new values, and IsValid and Error are not touched.
        /// </summary>
        internal void SetMbnRegistration(IMbnRegistration registration)
        {
            this.DeviceId = ((IMbnInterface)registration).InterfaceID;
            this.RegisterState = (MbbRegisterState)registration.GetRegisterState();
            this.RegisterMode = (MbbRegisterMode)registration.GetRegisterMode();
            this.ProviderId = registration.GetProviderID();
            this.ProviderName = registration.GetProviderName();
            this.RoamingText = registration.GetRoamingText();
            this.AvailableDataClasses = (MbbDataClass)registration.GetAvailableDataClasses();
            this.CurrentDataClass = (MbbDataClass)registration.GetCurrentDataClass();
            this.IsValid = true;
            this.Error = MbnError.E_MBN_OK;
        }

        public string DeviceId { get; private set; }
        public string ProviderId { get; private set; }
        public string ProviderName { get; private set; }
        public string RoamingText { get; private set; }
        public MbbRegisterState RegisterState { get; private set; }
        public MbbRegisterMode RegisterMode { get; private set; }
        public MbbDataClass AvailableDataClasses { get; private set; }
        public MbbDataClass CurrentDataClass { get; private set; }
        public bool IsValid { get; internal set; }
        public MbnError Error { get; internal set; }

        /// <summary>
        /// The stored DeviceId decides the target, so the request goes to the device of the last
        /// SetMbnRegistration; before that, it goes out with an empty device id.
        /// </summary>
        public ulong SetRegisterMode(MbbRegisterMode registerMode, string providerId, MbbDataClass dataClass)
        {
            return this.m_mbbManager.FunctionLib.SetRegisterMode(this.DeviceId, registerMode, providerId, dataClass);
        }

        /// <summary>
        /// True when every value read from the device is the same in both registrations.
        /// </summary>
        public bool IsEqual(MbbRegistration registration)
        {
            // Strings are compared with ordinal ==, so a difference in case counts as unequal. A
            // null argument gives false.
            return registration != null
                && this.DeviceId == registration.DeviceId
                && this.ProviderId == registration.ProviderId
                && this.ProviderName == registration.ProviderName
                && this.RoamingText == registration.RoamingText
                && this.RegisterState == registration.RegisterState
                && this.RegisterMode == registration.RegisterMode
                && this.AvailableDataClasses == registration.AvailableDataClasses
                && this.CurrentDataClass == registration.CurrentDataClass
                && this.IsValid == registration.IsValid
                && this.Error == registration.Error;
        }

        /// <summary>
        /// DeviceId, RoamingText and AvailableDataClasses are left out of the text.
        /// </summary>
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("MbbRegistration => ");
            sb.Append("ProviderId:"); sb.Append(this.ProviderId);
            sb.Append("; ProviderName:"); sb.Append(this.ProviderName);
            sb.Append("; RegisterState:"); sb.Append(this.RegisterState);
            sb.Append("; RegisterMode:"); sb.Append(this.RegisterMode);
            sb.Append("; CurrentDataClass:"); sb.Append(this.CurrentDataClass);
            sb.Append("; IsValid:"); sb.Append(this.IsValid);
            sb.Append("; Error:"); sb.Append(this.Error);
            return sb.ToString();
        }
    }
}
