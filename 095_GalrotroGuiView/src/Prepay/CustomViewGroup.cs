/*
 * A read-only holder for a caption and a list of tools. ButtonGroupPanel adds a caption row only
 * when the caption is not empty.
 */
using System.Collections.Generic;
using Galrotro.Gui.Interfaces.Common;

namespace Galrotro.Gui.View.Prepay
{
    class CustomViewGroup:ICustomViewGroup
    {
        public IList<IToolBase> Tools { get; private set; }
        public string Caption { get; private set; }

        internal CustomViewGroup(string groupCaption, IList<IToolBase> tools)
        {
            Tools = tools;
            Caption = groupCaption;
        }
    }
}
