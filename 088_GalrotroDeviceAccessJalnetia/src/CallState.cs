/*
 * Holds the method name and request ID of one pending call, and renders itself as "D#" plus the
 * ID, the same form CallStates writes into its log lines.
 */
using System;





namespace Galrotro.DeviceAccess.Jalnetia
{


    internal class CallState
    {


        internal string MethodName { get; private set; }
        internal UInt32 RequestId { get; private set; }



        internal CallState(string methodName, UInt32 requestId)
        {

            MethodName = methodName;
            RequestId = requestId;

        }



        public override string ToString()
        {

            return "D#" + RequestId.ToString();

        }


    }
}
