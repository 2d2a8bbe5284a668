/*
 * Pairs a core Network with string properties for name, operator, bearer, status and button text,
 * which internal code fills in after construction.
 */
using Galrotro.Data;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.Model.Device
{
	internal class GuiMobileNetwork : IGuiMobileNetwork
	{
		public string Name { get; internal set; }

		public string OperatorId { get; internal set; }

		public string Bearer { get; internal set; }

		public string Status { get; internal set; }

		public string ButtonText { get; internal set; }

		/// <summary>
		/// Only the constructor sets this.
		/// </summary>
		internal Network CoreNetwork { get; private set; }

		internal GuiMobileNetwork(Network coreNetwork)
		{
			CoreNetwork = coreNetwork;
		}
	}
}
