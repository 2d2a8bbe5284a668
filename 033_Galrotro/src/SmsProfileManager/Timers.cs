using System;
namespace Galrotro.SmsProfileManager
{
    /// <summary>
    /// Summary description for Timers.
    /// </summary>
    [Serializable()]
    public class Timers
    {
        /// <summary>
        /// Stores how long we wait until sms state changes
        /// </summary>
        private int waitUntilNewStateChange;

        /// <summary>
        /// Stores how long to wait before retrying an error'd message
        /// </summary>
        private int waitUntilSendErrornousSMS;

        public int WaitUntilNewStateChange
        {
            get { return waitUntilNewStateChange; }
            set { waitUntilNewStateChange = value; }
        }
		
        public int WaitUntilSendErrornousSMS
        {
            get { return waitUntilSendErrornousSMS; }
            set { waitUntilSendErrornousSMS = value; }
        }

        public Timers()
        {
            // Neither setter checks the range; zero or negative values are stored as given and
            // written to the XML unchanged.
            this.waitUntilNewStateChange = 9;
            this.waitUntilSendErrornousSMS = 240;
        }

        /// <summary>
        /// Returns the Timer property values as a string.
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return "Timers: NewStateChange=" + 
                this.waitUntilNewStateChange.ToString() +
                ";SendErrSMS=" + 
                this.waitUntilSendErrornousSMS.ToString();
        }
    }
}
