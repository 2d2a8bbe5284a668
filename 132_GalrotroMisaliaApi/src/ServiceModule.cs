using System;
using Galrotro.MisaliaApi.Contracts;

namespace Galrotro.MisaliaApi {
    /// <summary>
    /// Represents a service module.
    /// </summary>
    public class ServiceModule : IServiceModule {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public ServiceModule() {
            // A module built with the default constructor auto-connects, auto-disconnects and is
            // always visible, but starts disabled with index 0.
            AutoConnect = true;
            AutoDisconnect = true;
            Visible = ModuleVisibility.AlwaysVisible;
        }

        /// <summary>
        /// Sets all and every value of the parameters.
        /// </summary>
        /// <param name="bearer">Initial value of the ModuleType property.</param>
        /// <param name="enabled">Initial value of the Enabled property.</param>
        /// <param name="visible">Initial value for the Visible property.</param>
        /// <param name="autoConnect">Initial value for the AutoConnect property.</param>
        /// <param name="autoDisconnect">Initial value for the AutoDisconnect property.</param>
        /// <param name="index">Initial value of the Index property.</param>
        internal ServiceModule(RankModuleType bearer, bool enabled, ModuleVisibility visible, bool autoConnect, bool autoDisconnect, int index) {
            // Expanded is left false here as well.
            ModuleType = bearer;
            Enabled = enabled;
            Visible = visible;
            AutoConnect = autoConnect;
            AutoDisconnect = autoDisconnect;
            Index = index;
        }

        /// <summary>
        /// Sets all and every parameters.
        /// </summary>
        /// <param name="sm">Pointer to the object that will be cloned.</param>
        public ServiceModule(ServiceModule sm) {
            // Index and Expanded are not copied, so the copy starts with index 0 and not expanded;
            // callers that need the order must set Index afterwards.
            ModuleType = sm.ModuleType;
            Enabled = sm.Enabled;
            AutoConnect = sm.AutoConnect;
            AutoDisconnect = sm.AutoDisconnect;
            Visible = sm.Visible;
        }

        /// <summary>
        /// Retrieves the Carrier module AutoConnect flag.
        /// </summary>
        /// <value>true: Connect when detecting coverage.</value>
        public bool AutoConnect {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the Carrier module AutoDisconnect flag.
        /// </summary>
        /// <value>true: Disconnect when losing coverage.</value>
        public bool AutoDisconnect {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the Carrier module enable flag.
        /// </summary>
        /// <value>true: Carrier module is considered in the relative priority list.</value>
        public bool Enabled {
            get;
            set;
        }

        /// <summary>
        /// Returns true if the item's expandable flag is set to expanded.
        /// </summary>
        public bool Expanded {
            get;
            set;
        }

        /// <summary>
        /// Retrieves the Carrier module priority.
        /// </summary>
        /// <value>Carrier module absolute priority: 0 is higher.</value>
        public int Index {
            // Lower values rank first; BearerTypes sorts ascending on this value.
            get;
            set;
        }

        /// <summary>
        /// Retrieves the enum value for this ModuleType.
        /// </summary>
        public RankModuleType ModuleType {
            get;
            set; 
        }

        /// <summary>
        /// Retrieves the Carrier module visibility flag.
        /// </summary>
        /// <value>true: Carrier module item is initially visible.</value>
        public ModuleVisibility Visible {
            get;
            set;
        }

        /// <summary>
        /// Prints out the item.
        /// </summary>
        /// <returns>Object instance value as string.</returns>
        public override string ToString() {
            // Both enum values are formatted by name.
            return string.Format("Index={0}  ModuleType={1} Enabled={2} AutoConnect={3} AutoDisconnect={4} Expanded={5} Visible={6}",
                Index.ToString(),
                ModuleType,
                Enabled.ToString(),
                AutoConnect.ToString(),
                AutoDisconnect.ToString(),
                Expanded.ToString(),
                Visible);
        }
    }
}
