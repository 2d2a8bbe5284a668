/*
 * Holds one destination group's caption and the tool templates routed to it, in the order they are
 * added; the constructor creates the list empty, so AddTemplate never meets a null list.
 */
using System.Collections.Generic;

namespace Galrotro.Gui.View.Prepay
{
    internal sealed class CustomViewGroupTemplate
    {
        internal DestinationGroupType DestinationGroup
        {
            get;
            private set;
        }

        internal string Caption
        {
            get;
            private set;
        }

        internal List<CustomViewToolTemplate> ToolTemplates
        {
            get;
            private set;
        }

        internal CustomViewGroupTemplate(string caption, DestinationGroupType destinationGroup)
        {
            Caption = caption;
            DestinationGroup = destinationGroup;
            ToolTemplates = new List<CustomViewToolTemplate>();
        }

        /// <summary>
        /// Appends without checking for duplicates, so the same template added twice appears twice.
        /// </summary>
        internal void AddTemplate(CustomViewToolTemplate template)
        {
            ToolTemplates.Add(template);
        }
    }
}
