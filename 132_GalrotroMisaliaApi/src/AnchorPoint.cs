namespace Galrotro.MisaliaApi {
    /// <summary>
    /// Implements an anchor point.
    /// </summary>
    public class AnchorPoint : Contracts.IAnchorPoint {
        /// <summary>
        /// Defines the timer value.
        /// </summary>
        public int Latency {
            // No unit or range is enforced here; any int is stored as given.
            get;
            set;
        }

        /// <summary>
        /// Defines the server response pattern.
        /// </summary>
        public string ResponsePattern {
            get;
            set;
        }
        
        /// <summary>
        /// Defines the FQDN.
        /// </summary>
        public string Server {
            get;
            set;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        public override string ToString() {
            // Returns a fixed placeholder, so logging an anchor point shows none of its settings.
            return "TBD";
        }
    }
}
