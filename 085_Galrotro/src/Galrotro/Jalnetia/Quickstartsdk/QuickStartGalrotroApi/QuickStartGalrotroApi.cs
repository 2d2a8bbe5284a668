/*
 * Declares enumerations for SIM status, radio access technology, operator selection mode and the
 * progress state of a quick-start operation.
 */
namespace Galrotro.Jalnetia.Quickstartsdk.QuickStartGalrotroApi
{
    public enum QsSimStatus
    {
        NoSim,
        Unknown,
        PinRequired,
        PukRequired,
        SimBlocked,
        Accessable

    }

    public enum RadioAccessTechnology
    {
        /// <summary>
        /// XmlEnum makes XML serialization read and write "3GOnly" for this member, because a C#
        /// identifier can't begin with a digit.
        /// </summary>
        [System.Xml.Serialization.XmlEnum("3GOnly")]
        Item3GOnly,
        [System.Xml.Serialization.XmlEnum("3GPreferred")]
        Item3GPreferred,
        [System.Xml.Serialization.XmlEnum("4GOnly")]
        Item4GOnly,
        [System.Xml.Serialization.XmlEnum("4GPreferred")]
        Item4GPreferred,
        GPRSOnly,
        GPRSPreferred
    }

    public enum OperatorSelectionMode
    {
        Auto,
        Manual

    }
    
    public enum QuickStartOperationalResults
    {
        None,
        Processing,
        Success,
        Failed
    }
}
