/*
 * Holds a timestamp, an integer message number and two byte-array parameters, exposed through
 * properties that store and return the values exactly as given, with arrays kept by reference, no
 * copy and no check.
 */
using System;


namespace Galrotro.Base.CppInternals.OperatingSystemMessagePump
{
    class OperatingSystemMessage
    {
        private DateTime time;
        private int message;
        private byte[] wordParam;
        private byte[] longParam;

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

    };
}
