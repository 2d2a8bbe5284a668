/*
 * Adding a setting whose Type is already listed only copies its Visible flag onto the stored
 * entry; otherwise the setting is appended.
 */
using System;
using System.Collections.Generic;

namespace Galrotro.Platform
{
    [Serializable]
    public class RibbonTabSettingList : List<RibbonTabSetting>
    {
        public void Add(RibbonTabSetting setting)
        {
            foreach (RibbonTabSetting s in this)
            {
                if (s.Type == setting.Type)
                {
                    s.Visible = setting.Visible;
                    // The passed object is not stored when its Type matches.
                    return;
                }
            }

            base.Add(setting);
        }
    }
}
