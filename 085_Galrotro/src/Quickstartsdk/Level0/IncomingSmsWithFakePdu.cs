using Galrotro.Jalnetia.Contracts;

namespace Quickstartsdk.Level0
{
    /// <summary>
    /// A short message read from the device: its index in the device's store, its attribute and its
    /// fields; it starts unassigned, at index 0, with empty fields.
    /// </summary>
    internal class IncomingSmsWithFakePdu
    {
        internal JalnetiaSmsAttribute Attribute { get; set; }
        internal int Index { get; set; }
        internal FakePdu FakePdu { get; private set; }

        internal IncomingSmsWithFakePdu()
        {
            this.Attribute = JalnetiaSmsAttribute.None;
            this.Index = 0;
            this.FakePdu = new FakePdu();
        }
    }
}
