/*
 * Builds the connection status ribbon group, creating one manage tool per connection kind on the
 * given toolbar and listing all five in AllTools. Unlike the ABC group it has no option sets and
 * no dialog box launcher.
 */
using System.Collections.Generic;
using Galrotro.CommonDialogs;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
	internal class ConnectionTypesRibbonGroup : Group
	{
		private const string KEY = "StatusRibbonTab.ConnectionTypes";

		#region Public Tools...

		public ManageLanTool ManageLanTool { get; private set; }
		public ManageWwanTool ManageWwanTool { get; private set; }
		public ManageWebSessionsTool ManageWebSessionsTool { get; private set; }
		public ManageWiFiTool ManageWiFiTool { get; private set; }
		public ManageDialUpTool ManageDialUpTool { get; private set; }

		#endregion

		public ConnectionTypesRibbonGroup(IToolbar toolbar)
			: base(KEY)
		{
			Caption = Strings.ConnectionStatusGroupName;

			ManageLanTool = new ManageLanTool(toolbar);
			ManageWwanTool = new ManageWwanTool(toolbar);
			ManageWebSessionsTool = new ManageWebSessionsTool(toolbar);
			ManageWiFiTool = new ManageWiFiTool(toolbar);
			ManageDialUpTool = new ManageDialUpTool(toolbar);

			// The list holds the five tools in construction order; a new connection tool must be
			// added here as well as created above to appear in AllTools.
			AllTools = new List<ITool>
				{
					ManageLanTool,
					ManageWwanTool,
					ManageWebSessionsTool,
					ManageWiFiTool,
					ManageDialUpTool,
				};
		}
	}
}
