/*
 * Builds the prompts ribbon group, which holds only the edit prompts tool, created on the shared
 * toolbar, exposed as a property and listed alone in AllTools.
 */
using System.Collections.Generic;

using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Connection
{
    internal class PromptsRibbonGroup : Group
    {
        private const string KEY = "PrioritiesRibbonTab.Prompts";

        public EditPromptsTool EditPromptsTool { get; private set; }
        
        public PromptsRibbonGroup(IToolbar toolbar) : base(KEY)
        {
            Caption = Strings.StrPromptsGroupName;

            EditPromptsTool = new EditPromptsTool(toolbar);

            AllTools = new List<Gui.Interfaces.Common.ITool>() { EditPromptsTool };
        }
    }
}
