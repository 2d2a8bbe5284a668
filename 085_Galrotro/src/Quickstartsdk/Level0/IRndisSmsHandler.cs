using System.Collections.Generic;

namespace Quickstartsdk.Level0
{
    /// <summary>
    /// SMS access on the device. The token must be set before calls that send or delete.
    /// </summary>
    internal interface IRndisSmsHandler
    {
        /// <summary>
        /// Refreshes the values behind LocalMax and LocalUnread.
        /// </summary>
        void UpdateSmsInfo();

        List<QsSmsMessage> QuerySmsList(); 

        /// <summary>
        /// return max storage mems in the SIM card for sms (returns -1 on errors)
        /// </summary>
        int LocalMax { get; }

        /// <summary>
        /// Return the number of unread SMSs (returns -1 on errors)
        /// </summary>
        int LocalUnread { get; }

        /// <summary>
        ///  Valid Input
        ///  Validation Passed-- old Input discharged result is ok
        ///  Validation Failed---old Input chacked in case of bad result something is overthrown resultOK, number of operations left
        ///
        ///  Invalid Input
        ///  Validation Passed---Deleting old input in background result is ok
        ///  Validation Failed---result is not ok number of second valid
        ///
        /// </summary>
        void SetServiceCenterAddress(string sca);

        /// <summary>
        /// Delete a sms sintetic result
        /// </summary>
        bool DeleteSms(string[] indexArray);

        /// <summary>
        /// content is passed to request building as SendSmsRequest XML.
        /// </summary>
        bool SendSms(string content);

        string Token { set; }
    }
}
