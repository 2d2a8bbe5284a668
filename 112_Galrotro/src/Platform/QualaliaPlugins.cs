/*
 * Keeps an ordered, XML-serializable list of QualaliaPlugin objects and drives them in two phases.
 * ActivatePlugins activates each plugin whose start mode is not Never, whose state is ActivateOnly
 * and whose host setting matches the running application's name. ExecutePlugins hands every plugin
 * in the Execute state with the requested start mode to the thread pool, one second apart.
 * ExecutePlugin by name runs one plugin synchronously on the caller's thread. The backing list is
 * the only state, and lookups by index or name read it directly.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.Xml.Serialization;

using Galrotro.Base.Contracts;
using Galrotro.Common;

#endregion

namespace Galrotro.Platform
{
    /// <summary>
    /// Contains a collection of QualaliaPlugins.
    /// </summary>
    [Serializable, TypeConverter(typeof(ExpandableObjectConverter))]
    public sealed class QualaliaPlugins
    {
        /// <summary>
        /// Backing list whose insertion order is the order used by the name lookup, activation and
        /// execution; PluginList can replace it outright.
        /// </summary>
        private List<QualaliaPlugin> qualaliaPlugins;

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public QualaliaPlugins()
        {
            this.qualaliaPlugins = new List<QualaliaPlugin>();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Formats to string.
        /// </summary>
        public override string ToString()
        {
            try
            {
                // 400 is only the initial capacity and the builder grows as needed; each plugin
                // adds one line, so an empty list returns an empty string.
                var sb = new StringBuilder(400);
                foreach (QualaliaPlugin vp in this.qualaliaPlugins)
                {
                    sb.AppendLine(vp.ToString());
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                // An exception from any plugin's ToString becomes the returned text instead of
                // being thrown, so logging callers never fail here.
                return ("Error: " + ex);
            }
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// List of QualaliaPlugin.
        /// </summary>
        [XmlElement("QualaliaPlugin", typeof(QualaliaPlugin))]
        public List<QualaliaPlugin> PluginList
        {
            // XmlElement without XmlArray makes the serializer write each item as a sibling
            // QualaliaPlugin element with no wrapper element, and read those elements back into
            // this list.
            get
            {
                return qualaliaPlugins;
            }
            set
            {
                // Stores the caller's list object itself, so later Add and Remove calls change
                // that same list.
                this.qualaliaPlugins = value;
            }
        }

        /// <summary>
        /// Count of QualaliaPlugin.
        /// </summary>
        public int Count
        {
            get
            {
                return this.qualaliaPlugins.Count;
            }
        }

        /// <summary>
        /// Gets QualaliaPlugin by index.
        /// </summary>
        [XmlIgnore]
        public QualaliaPlugin this[int index]
        {
            get
            {
                // Plain List indexing, so an index outside 0 to Count-1 throws
                // ArgumentOutOfRangeException.
                QualaliaPlugin qualaliaPlugin = this.qualaliaPlugins[index];
                return qualaliaPlugin;
            }
        }

        /// <summary>
        /// Gets QualaliaPlugin by name.
        /// </summary>
        [XmlIgnore]
        public QualaliaPlugin this[string name]
        {
            get
            {
                // Linear search with case-sensitive ordinal string equality; if names repeat, the
                // first in list order wins, and no match returns null.
                foreach (QualaliaPlugin vp in this.qualaliaPlugins)
                {
                    if (vp.Name == name)
                    {
                        return vp;
                    }
                }

                return null;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Adds a new QualaliaPlugin.
        /// </summary>
        public void Add(QualaliaPlugin qualaliaPlugin)
        {
            this.qualaliaPlugins.Add(qualaliaPlugin);
        }

        /// <summary>
        /// Removes a QualaliaPlugin.
        /// </summary>
        public void Remove(QualaliaPlugin qualaliaPlugin)
        {
            // Removes the first item equal to the argument; an item not in the list is ignored.
            this.qualaliaPlugins.Remove(qualaliaPlugin);
        }

        /// <summary>
        /// Activates all QualaliaPlugins.
        /// </summary>
        public void ActivatePlugins()
        {
            // The try wraps the whole loop, so an exception from one Activate is logged and every
            // plugin after it stays unactivated.
            try
            {
                foreach (QualaliaPlugin vp in this.qualaliaPlugins)
                {
                    // IsStartable is consulted only for plugins not set to Never, and it adds the
                    // ActivateOnly state and host checks.
                    if (vp.StartMode != L0StartPlugin.Never && IsStartable(vp))
                    {
                        vp.Activate();
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "StartQualaliaPlugins");
            }
        }

        /// <summary>
        /// Executes all QualaliaPlugins which match given startup mode.
        /// </summary>
        public void ExecutePlugins(L0StartPlugin startMode, object callingParam, MobileConnectProfile mcp)
        {
            // Never is rejected before the try block, so this exception reaches the caller rather
            // than being logged.
            if (startMode == L0StartPlugin.Never)
            {
                throw new ApplicationException("ExecutePlugins: Never!");
            }

            try
            {
                Utilities.Logger.Log(TraceLevel.Verbose, "ExecutePlugins={0}; Caller={1}", startMode, StackHandler.GetCaller());

                foreach (QualaliaPlugin vp in this.qualaliaPlugins)
                {
                    if (vp.StartMode == startMode && vp.State == L0PluginState.Execute)
                    {
                        // The work item ignores its state argument and calls the static
                        // ExecutePlugin, which logs any exception from the plugin instead of
                        // letting it escape on the pool thread.
                        ThreadPool.QueueUserWorkItem(param => ExecutePlugin(vp, callingParam, mcp));
                        // The caller blocks one second after each queued plugin; for example,
                        // three matching plugins keep this call busy for about three seconds.
                        Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "ExecutePlugins");
            }
        }

        /// <summary>
        /// Executes a particular QualaliaPlugin.
        /// </summary>
        public void ExecutePlugin(string name, L0StartPlugin startMode, MobileConnectProfile mcp, object param)
        {
            if (startMode == L0StartPlugin.Never)
            {
                throw new ApplicationException("ExecutePlugin: Never!");
            }

            // The Count test only skips the lookup on an empty list; exceptions from Execute are
            // not caught here and reach the caller, unlike the thread-pool path.
            if (this.qualaliaPlugins.Count > 0)
            {
                QualaliaPlugin vp = this[name];
                if ((vp != null) && (vp.StartMode == startMode))
                {
                    vp.Execute(param, mcp);
                }
            }
        }
        #endregion

        #region Private Methods

        private static void ExecutePlugin(QualaliaPlugin vp, object param, MobileConnectProfile mcp)
        {
            try
            {
                vp.Execute(param, mcp);
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "ExecuteQualaliaPlugin");
            }
        }

        /// <summary>
        /// Returns true only for the ActivateOnly state and a host that fits the running
        /// application: Container needs the main process name, Sms the SMS process name, and
        /// ContainerAndSms matches any process. Every other state or host gives false.
        /// </summary>
        private static bool IsStartable(QualaliaPlugin vp)
        {
            bool retVal = false;

            if (vp.State == L0PluginState.ActivateOnly)
            {
                string appName = EnvironmentData.GetInstance().Product.ApplicationName;
                switch (vp.ActivateIn)
                {
                    case Host.None:
                        {
                            return false;
                        }

                    case Host.Container:
                        {
                            if (appName == CommonStrings.MainProcessName)
                            {
                                return true;
                            }
                            return false;
                        }

                    case Host.Sms:
                        {
                            if (appName == CommonStrings.SmsProcessName)
                            {
                                return true;
                            }
                            return false;
                        }

                    case Host.ContainerAndSms:
                        {
                            return true;
                        }

                    default:
                        return false;
                }
            }

            return retVal;
        }

        #endregion
    }
}
