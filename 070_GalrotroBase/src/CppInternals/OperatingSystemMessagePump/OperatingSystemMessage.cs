using System;

namespace Galrotro.Base.CppInternals.OperatingSystemMessagePump
{
    /// <summary>
    /// Plain record of one operating-system message: when it arrived, its numeric id, and both
    /// parameters kept as raw bytes, with no interpretation here.
    /// </summary>
    internal class OperatingSystemMessage
    {
        #region Members

        private DateTime time;
        private int message;
        private byte[] wordParam;
        private byte[] longParam;

        #endregion

        #region Properties

        public DateTime Time
        {
            get { return time; }
            set { time = value; }
        }

        public int Message
        {
            get { return message; }
            set { message = value; }
        }

        public byte[] WordParam
        {
            get { return wordParam; }
            set { wordParam = value; }
        }

        public byte[] LongParam
        {
            get { return longParam; }
            set { longParam = value; }
        }

        #endregion
    }
}
