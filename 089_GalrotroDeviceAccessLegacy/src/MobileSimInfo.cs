namespace Galrotro.DeviceAccess.Legacy
{
    using Galrotro.Common;
    using Galrotro.Data;
    using Galrotro.DeviceAccess.Contracts;

    /// <summary>
    /// Represents information about the SIM in the card.
    /// </summary>
	internal class MobileSimInfo : 
                                   IL1MobileSimInfo,
                                   IL1MobileSimInfoAboutIdentity,
                                   IL1MobileSimInfoAboutAttempts,
                                   IL1MobileSimInfoAboutStatus			
    {

        /// <summary>
        /// Gets or sets the presumed home network operator 
        /// identifier in the IL1MobileSimInfoAboutIdentity interface
        /// </summary>
        public string HomeOpId { get; internal set; }

        /// <summary>
        /// Gets or sets the logical card ICC identifier 
        /// in the IL1MobileSimInfoAboutIdentity interface
        /// </summary>
        public string IccId { get; internal set; }

        /// <summary>
        /// Gets or sets the logical card IMSI 
        /// in the IL1MobileSimInfoAboutIdentity interface
        /// </summary>
        public string Imsi { get; internal set; }

        /// <summary>
        /// Gets or sets the logical card MSISDN 
        /// in the IL1MobileSimInfoAboutIdentity interface
        /// </summary>
        public string Msisdn { get; internal set; }

        /// <summary>
        /// Gets or sets the last privacy annotation 
        /// for the identity (the logical SIM security type) 
        /// in the IL1MobileSimInfoAboutIdentity interface
        /// </summary>
        public SimSecurity Security { get; internal set; }

        /// <summary>
        /// Recorded when the identity values last changed.
        /// </summary>
        public long IdentityChangeTicks { get; internal set; }

        /// <summary>
        /// Gets or sets the PIN attempts remaining indicator 
        /// in the IL1MobileSimInfoAboutAttempts interface
        /// </summary>
        public int PinAttemptsRemaining { get; internal set; }

        /// <summary>
        /// Gets or sets the Unlock PIN attempts remaining indicator 
        /// in the IL1MobileSimInfoAboutAttempts interface
        /// </summary>
        public int PukAttemptsRemaining { get; internal set; }

        /// <summary>
        /// Gets or sets the Additional PIN attempts remaining indicator 
        /// in the IL1MobileSimInfoAboutAttempts interface
        /// </summary>
        public int Pin2AttemptsRemaining { get; internal set; }

        /// <summary>
        /// Gets or sets the Additional Unlock PIN attempts remaining indicator 
        /// in the IL1MobileSimInfoAboutAttempts interface
        /// </summary>
        public int Puk2AttemptsRemaining { get; internal set; }

        /// <summary>
        /// Recorded when the remaining-attempts counters last changed.
        /// </summary>
        public long AttemptsChangeTicks { get; internal set; }

        /// <summary>
        /// Gets or sets the mobile SIM status 
        /// in the IL1MobileSimInfoAboutStatus interface
        /// </summary>
        public L1SimStatus Status { get; internal set; }

        /// <summary>
        /// Recorded when Status last changed.
        /// </summary>
        public long StatusChangeTicks { get; internal set; }
        
        /// <summary>
        /// Returns the string summary of the information
        /// </summary>
        /// <returns>The string summary</returns>
        public override string ToString()
        {
            // Identity values such as the IMSI and ICC id appear in this text in full. The labels
            // continue across calls, as in MobileNetworkInfo.
            System.Text.StringBuilder buf = new System.Text.StringBuilder("[HomeOpId=");
            buf.AppendFormat("{0};IccId={1};Imsi={2};Msisdn={3};Security={4};IdentityChangeTicks=",
                HomeOpId, IccId, Imsi, Msisdn, Security);
            buf.AppendFormat("{0};PinAttemptsRemaining={1};PukAttemptsRemaining={2};Pin2AttemptsRemaining=",
                IdentityChangeTicks, PinAttemptsRemaining, PukAttemptsRemaining);
            buf.AppendFormat("{0};Puk2AttemptsRemaining={1};AttemptsChangeTicks={2};Status={3};StatusChangeTicks=",
                Pin2AttemptsRemaining, Puk2AttemptsRemaining, AttemptsChangeTicks, Status);
            buf.AppendFormat("{0}]", StatusChangeTicks);
			return buf.ToString();
		}
    }
}
