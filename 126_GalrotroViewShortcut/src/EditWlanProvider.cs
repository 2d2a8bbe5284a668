/*
 * Fills an option tool with wireless connections from a model whenever a program is set. SetItem
 * runs the base update first, then rebuilds the options only when a custom option tool exists, the
 * client is "Microsoft" and the model allows WLAN.
 */
using Galrotro.Gui.Interfaces.Common;
using IWlanModel = Galrotro.Contracts.Common.IWlanModel;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Core.Contracts;
using Galrotro.View.Shared;

namespace Galrotro.View.Shortcut
{
    internal sealed class EditWlanProvider : EnableToolProvider<IProgram>
    {
        private readonly IWlanModel model;
        private readonly IOptionTool customTool;
        private readonly string client;

        public EditWlanProvider(string client, ITool tool, IWlanModel model) : base(tool)
        {
            this.model = model;
            this.client = client;

            // Without a container, or when its custom tool is not an option tool, customTool stays
            // null and SetItem does only the base update.
            var container = tool as IContainerTool;
            if (container != null)
            {
                customTool = container.CustomTool as IOptionTool;
            }
        }

        public override void SetItem(IProgram item)
        {
            base.SetItem(item);

            if (customTool == null)
            {
                return;
            }

            if (client == "Microsoft")
            {
                customTool.Clear();
                if (model.IsWlanAllowed())
                {
                    var wlanClients = model.GetWirelessConnections();
                    var skipItems = model.GetNotWlanStrList();

                    // The tool starts disabled and is enabled once any connection passes the
                    // filter, so an empty or fully skipped list leaves it disabled.
                    Tool.Enabled = false;
                    var index = 0;
                    foreach (var clientItem in wlanClients)
                    {
                        var skipItem = false;
                        foreach (var skipClient in skipItems)
                        {
                            if (string.IsNullOrEmpty(skipClient))
                            {
                                continue;
                            }
                            // This is a case-insensitive prefix match: a skip entry "Ab" drops
                            // "abc1". Empty entries are passed over above because they would match
                            // every name.
                            if (clientItem.StartsWith(skipClient, System.StringComparison.OrdinalIgnoreCase))
                            {
                                skipItem = true;
                                break;
                            }
                        }
                        if (skipItem)
                        {
                            continue;
                        }
                        // index counts only kept connections, so option values run 0, 1, 2… even
                        // when items are skipped.
                        var active = clientItem == model.SelectedWlanClient;
                        var opt = new Option<int>(clientItem, index , active , false );

                        customTool.Add(clientItem, opt, active);
                        ++index;
                        Tool.Enabled = true;
                    }
                }
            }
        }
    }
}
