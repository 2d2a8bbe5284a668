/*
 * Mutable SIM snapshot in three groups: identity (HomeOpId, IccId, Imsi, Msisdn, Security),
 * remaining PIN and PUK attempts, and SIM status. Each group has its own change-ticks value and a
 * matching interface. Setters are internal, so only this assembly fills it, and ToString flattens
 * it into one bracketed log line.
 */
using System.Text;
using Galrotro.DeviceAccess.Contracts;
using Galrotro.Data;


namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class MobileSimInfo : IL1MobileSimInfo, IL1MobileSimInfoAboutIdentity,
        IL1MobileSimInfoAboutAttempts, IL1MobileSimInfoAboutStatus
    {
        public string HomeOpId
        {
            get;
            internal set;
        }

        public string IccId
        {
            get;
            internal set;
        }

        public string Imsi
        {
            get;
            internal set;
        }

        public string Msisdn
        {
            get;
            internal set;
        }

        public SimSecurity Security
        {
            get;
            internal set;
        }

        public long IdentityChangeTicks
        {
            get;
            internal set;
        }

        /// <summary>
        /// This counter and PukAttemptsRemaining have no initializer, so they read 0 until set. The
        /// two counters below start at -1 instead.
        /// </summary>
        public int PinAttemptsRemaining
        {
            get;
            internal set;
        }

        public int PukAttemptsRemaining
        {
            get;
            internal set;
        }

        /// <summary>
        /// The SDK reports no PIN2 and PUK2 counters, so both stay -1 (unknown).
        /// </summary>
        public int Pin2AttemptsRemaining
        {
            get;
            internal set;
        } = -1;

        /// <summary>
        /// This counter gets the same -1 default, applied by the property initializer when the
        /// object is created.
        /// </summary>
        public int Puk2AttemptsRemaining
        {
            get;
            internal set;
        } = -1;

        public long AttemptsChangeTicks
        {
            get;
            internal set;
        }

        public L1SimStatus Status
        {
            get;
            internal set;
        }

        public long StatusChangeTicks
        {
            get;
            internal set;
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder("[HomeOpId=", 240);
            builder.AppendFormat(
                "{0};IccId={1};Imsi={2};Msisdn={3};Security={4};IdentityChangeTicks=",
                this.HomeOpId, this.IccId, this.Imsi, this.Msisdn, this.Security.ToString());
            builder.AppendFormat(
                "{0};PinAttemptsRemaining={1};PukAttemptsRemaining={2};AttemptsChangeTicks=",
                IdentityChangeTicks.ToString(), PinAttemptsRemaining.ToString(), PukAttemptsRemaining.ToString());
            builder.AppendFormat(
                "{0};Status={1};StatusChangeTicks=", AttemptsChangeTicks.ToString(), this.Status.ToString());
            builder.AppendFormat("{0}]", StatusChangeTicks.ToString());

            return builder.ToString();
        }
    }
}
