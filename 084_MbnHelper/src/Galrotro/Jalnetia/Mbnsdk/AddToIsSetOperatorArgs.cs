/*
 * Event data that carries one request id, set by the constructor into a public field.
 */
namespace Galrotro.Jalnetia.Mbnsdk
{
    using System;

    internal class AddToIsSetOperatorArgs : System.EventArgs
    {
        public int mbbReqId;
        public AddToIsSetOperatorArgs(int mbbReqId)
        {
            this.mbbReqId = mbbReqId;
        }
    }
}
