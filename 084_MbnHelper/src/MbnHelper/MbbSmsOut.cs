namespace MbnHelper
{
    using System;

    /// <summary>
    /// A message to send, queued by the SMS manager: the PDU data of MbbPduData under the name the
    /// manager sends it by.
    /// </summary>
    internal class MbbSmsOut : MbbPduData
    {
        public MbbSmsOut(String pduData, int pduLength, MbbSmsSendStatus sendStatus)
            : base(pduData, pduLength, sendStatus)
        {
        }

        public String PduData
        {
            get { return this.PduString; }
        }
    }
}
