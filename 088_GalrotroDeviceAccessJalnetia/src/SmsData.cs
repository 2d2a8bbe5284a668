/*
 * SMS capability snapshot covering Unicode sending, SMS support, permission to send, free message
 * capacity and a boolean Status. Setters are internal to this assembly.
 */
using Galrotro.DeviceAccess.Contracts;


namespace Galrotro.DeviceAccess.Jalnetia
{
    internal class SmsData : IL1SmsData  
    {
        public bool SendSmsSupportsUnicode
        {
            get;
            internal set;
        }

        public bool SupportsSms
        {
            get;
            internal set;
        }

        public bool SendSmsAllowed
        {
            get;
            internal set;
        }

        public int FreeSmsCapacity
        {
            get;
            internal set;
        }

        public bool Status
        {
            get;
            internal set;
        }


		/// <summary>
		/// The defaults mark nothing as supported or allowed. FreeSmsCapacity starts at
		/// int.MinValue, so an unfilled capacity differs from a real 0.
		/// </summary>
		internal SmsData()
		{
		    this.SendSmsSupportsUnicode = false;
		    this.SupportsSms = false;
		    this.SendSmsAllowed = false;
		    this.FreeSmsCapacity = int.MinValue;
		    this.Status = false;
		}
    }
}
