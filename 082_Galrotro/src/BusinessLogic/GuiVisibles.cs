/*
 * Keeps a process-wide list of named visibility flags for GUI tools, each starting as allowed and
 * able to be switched off once, with a change notification. The singleton is built with the mobile
 * core, subscribes to its library-info change event and fills the list with six fixed names before
 * calling SetVisibles; the same call repeats whenever library info changes. Lookup by name is a
 * linear search that returns null when no entry matches.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.DataAccessor;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// Core implementation of IGuiVisibles.
    /// </summary>
    internal class GuiVisibles : IGuiVisibles
    {
        private static readonly object singletonLock = new object();
        private static GuiVisibles instance = null;
        /// <summary>
        /// Holds at most one entry per name, since entries are only added through CreateVisible.
        /// </summary>
        private List<IGuiVisible> visibles;
        private readonly IMobileCore mobileCore;
        
        /// <summary>
        /// Synchronized creation of the singleton.
        /// </summary>
        /// <param name="mobileCore"></param>
        /// <returns></returns>
        internal static GuiVisibles GetObject(IMobileCore mobileCore)
        {
            // The first caller's mobile core is used; later arguments are ignored and the existing
            // instance is returned.
            lock (singletonLock)
            {
                if (instance == null)
                {
                    instance = new GuiVisibles(mobileCore);
                }
            }

            return instance;
        }

        /// <summary>
        /// Passed to every GuiVisible, which only checks that it is not null or empty.
        /// </summary>
        private readonly string pluginName = "GuiVisibles";

        private GuiVisibles(IMobileCore mobileCore)
        {
            if (mobileCore == null)
            {
                throw new ArgumentNullException("mobileCore");
            }
            this.mobileCore = mobileCore;

            // Subscribed before the list exists, so a library-info change arriving during
            // construction would call SetVisibles on a null list.
            this.mobileCore.CurrentLibraryInfoChanged += OnCurrentLibraryInfoChanged;

            visibles = new List<IGuiVisible>();
            CreateVisible("UltraCardTool");
            CreateVisible("ImsiTool");
            CreateVisible("StartAndExitPlugOptions");
            CreateVisible("DeviceRadioAccessTechnologyTool");
            CreateVisible("AddDeviceTool");
            CreateVisible("AtOrUssdTool");

            SetVisibles();
        }

        /// <summary>
        /// Both arguments are ignored; any library-info change reruns SetVisibles.
        /// </summary>
        private void OnCurrentLibraryInfoChanged(string notUsed1, bool notUsed2)
        {
            SetVisibles();
        }

        private void SetVisibles()
        {
        }

        /// <summary>
        /// Returns IGuiVisible instance by name.
        /// If not exists, return null.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IGuiVisible this[string name]
        {
            get
            {
                // Compares names with string ==, which is ordinal and case-sensitive, so
                // "imsitool" does not find "ImsiTool".
                foreach (IGuiVisible element in visibles)
                {
                    if (element.Name == name)
                    {
                        return element;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns null for a null or empty name, the existing entry for a name already present,
        /// and otherwise a new allowed entry that is also added to the list.
        /// </summary>
        private IGuiVisible CreateVisible(string name)
        {
            IGuiVisible searched = null;

            if (String.IsNullOrEmpty(name))
            {
                return searched;
            }

            searched = this[name];

            if (searched == null)
            {
                searched = new GuiVisible(name, pluginName);
                visibles.Add(searched);
            }
            return searched;
        }

        /// <summary>
        /// Visibility flag that starts as allowed and can only go from allowed to prohibited;
        /// nothing here sets it back.
        /// </summary>
        private class GuiVisible : IGuiVisible, INotifyPropertyChanged
        {
            private bool visibleAllowed;

            public string Name { get; private set; }

            public bool VisibleAllowed
            {
                get { return visibleAllowed; }
            }

            internal GuiVisible(string name, string pluginName)
            {
                if (String.IsNullOrEmpty(name))
                {
                    throw new ArgumentOutOfRangeException("name", "not null or empty");
                }

                if (String.IsNullOrEmpty(pluginName))
                {
                    throw new ArgumentOutOfRangeException("pluginName", "not null or empty");
                }

                Name = name;
                visibleAllowed = true;
            }

            /// <summary>
            /// One-way switch: only the first call changes the flag and raises PropertyChanged for
            /// "VisibleAllowed"; later calls do nothing.
            /// </summary>
            public void ProhibitVisible()
            {
                if (visibleAllowed)
                {
                    visibleAllowed = false;

                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("VisibleAllowed"));
                    }
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;
        }
    }
}
