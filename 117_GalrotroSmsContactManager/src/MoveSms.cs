using System;
using System.Collections;
using System.Text;

namespace Galrotro.SmsContactManager
{
    /// <summary> Data structure to express a move </summary>
    public struct MoveSms
    {
        /// <summary> Get or set the source folder from which sms will be moved to another folder </summary>
        public SmsFolder Source
        {
            get { return source; }
            set { source = value; }
        }

        /// <summary> Get of set the destination folder where sms will be moved </summary>
        public SmsFolder Destination
        {
            get { return destination; }
            set { destination = value; }
        }

        /// <summary> Get or set a list of sms identifiers which will be moved </summary>
        public ArrayList IdList
        {
            get { return idList; }
            set { idList = value; }
        }

        /// <summary> Constructor </summary>
        public MoveSms(SmsFolder source, SmsFolder destination, ArrayList idList)
        {
            // Fields of a struct must all be assigned before the constructor returns, so each one
            // is set here.
            this.source = source;
            this.destination = destination;
            this.idList = idList;
        }

        /// <summary> Return a string representation of this structure </summary>
        override public string ToString()
        {
            StringBuilder buf = new StringBuilder(200);
            // Source and Destination are always written, so both folder values must support
            // ToString here.
            buf.Append("Source="). Append(source.ToString()).Append(";Destination=").Append(destination.ToString());
            // A null IdList is allowed; the count and identifiers are then left out of the text.
            if (idList != null)
            {
                buf.Append(";Nb=").Append(idList.Count.ToString()).Append(":");
                // Every element must be a Guid, otherwise the cast in the foreach throws
                // InvalidCastException.
                foreach (Guid id in idList)
                {
                    buf.Append(id.ToString()).Append(";");
                }
            }
            return buf.ToString();
        }    
        
        private SmsFolder source;   // source folder which contains sms
        private SmsFolder destination;  // destination folder which contains sms
        private ArrayList idList;   // list of sms identifiers to be moved
    }
}
