/*
 * Defines SMS handling: listing, sending and deleting messages, setting the service center address
 * and choosing message storage. Requests return void and take a caller state object, and outcomes
 * arrive through events. Listed messages come as IJalnetiaIncomingSms items, and status changes
 * come as JalnetiaSmsStatus flags.
 */
using System.Collections.Generic;

namespace Galrotro.Jalnetia.Contracts
{
    public interface IJalnetiaSmsHandler
    {
        //Properties

        int MaxMessageNumber { get; }

        string ServiceCenterAddress { get; }

        /// <summary>
        /// Messages number
        /// </summary>
        int MessageCount { get; }


        /// <summary>
        /// Sms status
        /// </summary>
        JalnetiaSmsStatus Status { get; }


        /// <summary>
        /// Sms supported storage
        /// </summary>
        JalnetiaSmsStorage SupportedStorage { get; }


        /// <summary>
        /// Sms current storage
        /// </summary>
        JalnetiaSmsStorage Storage { get; }


        //Methods

        void GetSmsList(JalnetiaSmsAttribute selected, object state);

        void SendSms(IJalnetiaOutgoingSms sms, object state);

        void DeleteSms(JalnetiaSmsAttribute selected, object state);

        /// <summary>
        /// Deletes a single message by index, whereas the other overload selects messages by a
        /// JalnetiaSmsAttribute such as Old.
        /// </summary>
        void DeleteSms(int index, object state);

        void SetServiceCenterAddress(string address, object state);

        /// <summary>
        /// JalnetiaSmsStorage is a flags enum, so Sim | Device gives 0x0003 to request both
        /// storages at once.
        /// </summary>
        void SetSmsStorage(JalnetiaSmsStorage storage, object state);


        //Events

        event System.Action<JalnetiaSmsStatus> OnStatus;

        event JalnetiaActionWithResult<IList<IJalnetiaIncomingSms>> OnGetSmsList;

        event System.Action<IJalnetiaRequestResult> OnSendSms;

        event System.Action<IJalnetiaRequestResult> OnDeleteSms;

        event JalnetiaActionWithResult<JalnetiaSmsStorage> OnStorage;

        event JalnetiaActionWithResult<string> OnServiceCenterAddress;
    }
}
