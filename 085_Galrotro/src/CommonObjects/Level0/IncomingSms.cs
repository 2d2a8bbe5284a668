/*
 * Received message record holding the raw PDU text, an attribute and an index. An empty PduString,
 * the default, fails CallbackParameterChecker's incoming-list check.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace CommonObjects.Level0
{
	internal class IncomingSms : IJalnetiaIncomingSms
	{
		public String PduString { get; set; }
		public JalnetiaSmsAttribute Attribute { get; set; }
		public Int32 Index { get; set; }

		internal IncomingSms()
		{
			this.Attribute = JalnetiaSmsAttribute.None;
			this.Index = 0;
			this.PduString = String.Empty;
		}
	}
}
