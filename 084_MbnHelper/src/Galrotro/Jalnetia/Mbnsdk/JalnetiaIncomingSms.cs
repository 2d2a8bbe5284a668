/*
 * Plain mutable holder for one received SMS: its PDU as a string, its attribute and an index, all
 * set freely by whoever builds it without validation.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    internal class JalnetiaIncomingSms : Galrotro.Jalnetia.Contracts.IJalnetiaIncomingSms
    {
        #region IJalnetiaIncomingSms Members

        public string PduString
        {
            get;
            set;
        }

        public JalnetiaSmsAttribute Attribute
        {
            get;
            set;
        }

        public int Index
        {
            get;
            set;
        }

        #endregion
    }
}
