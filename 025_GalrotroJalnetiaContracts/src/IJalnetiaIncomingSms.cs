namespace Galrotro.Jalnetia.Contracts
{
    /// <summary>
    /// A stored message as a PDU string; Index identifies it for DeleteSms(int).
    /// </summary>
    public interface IJalnetiaIncomingSms
    {
        //Properties

        /// <summary>
        /// Pdu string
        /// </summary>
        string PduString { get; }

        /// <summary>
        /// Attribute
        /// </summary>
        JalnetiaSmsAttribute Attribute { get; }

        /// <summary>
        /// Index
        /// </summary>
        int Index { get; }
    }
}
