namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// Outgoing message as a PDU string; Length is kept alongside the text.
    /// </summary>
    public interface IJalnetiaOutgoingSms
    {
        //Properties

        /// <summary>
        /// Sms Pdu
        /// </summary>
        string PduString { get; }

        /// <summary>
        /// Sms length
        /// </summary>
        int Length { get; }
    }
}
