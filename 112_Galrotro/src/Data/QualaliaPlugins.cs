/*
 * Holds the configured plugin wrappers, which are serialized as repeated QualaliaPlugin elements
 * and can be looked up by index or by name. ActivatePlugins activates each Inactive wrapper whose
 * host setting matches the running application. ExecutePlugins queues every Active wrapper with
 * the requested start mode onto the thread pool, one second apart, and logs failures. The public
 * ExecutePlugin runs a single named wrapper synchronously on the caller's thread.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Threading;
using System.Diagnostics;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;




namespace Galrotro.Data
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public sealed class QualaliaPlugins
    {
        /// <summary>
        /// This is the list that XmlSerializer fills through PluginList.
        /// </summary>
        private List<QualaliaPlugin> qualaliaPlugins; 

        public QualaliaPlugins()
        {
            qualaliaPlugins = new List<QualaliaPlugin>();
        }
        public override string ToString()
        {
            StringBuilder sb = new StringBuilder(400);
            try
            {
                foreach (QualaliaPlugin plugin in qualaliaPlugins)
                    sb.AppendLine(plugin.ToString());
                return sb.ToString();
            }
            catch (Exception ex)
            {
                return "Error: " + ex.ToString();
            }
        }

        #region public properties
        /// <summary>
        /// PluginList - don't change this, the [XmlElement(...)] is needed!
        /// </summary>
        [XmlElement("QualaliaPlugin", typeof(QualaliaPlugin))]
        public List<QualaliaPlugin> PluginList
        {
            // XmlSerializer reads and fills the list through this property, so Add and Remove act
            // on the same list that is saved.
            get { return qualaliaPlugins; }
            set { qualaliaPlugins = value; }
        }
        /// <summary>
        /// Count
        /// </summary>
        public int Count
        {
            get { return this.qualaliaPlugins.Count; }
        }


        [XmlIgnore]
        public QualaliaPlugin this[int index]
        {
            get
            {
                return qualaliaPlugins[index];
            }
        }

        [XmlIgnore]
        public QualaliaPlugin this[string name]
        {
            get
            {
                // The search is a linear, case-sensitive name match. With duplicate names the
                // first entry wins, and an unknown name returns null.
                foreach (QualaliaPlugin plugin in qualaliaPlugins)
                    if (plugin.Name == name)
                        return plugin;
                return null;
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// public Add, Remove - manipulate plugin list.
        /// </summary>
        /// <param name="qualaliaPlugin"></param>
        public void Add(QualaliaPlugin qualaliaPlugin)
        {
            qualaliaPlugins.Add(qualaliaPlugin);
        }
        /// <summary>
        /// Remove
        /// </summary>
        /// <param name="qualaliaPlugin"></param>
        public void Remove(QualaliaPlugin qualaliaPlugin)
        {
            qualaliaPlugins.Remove(qualaliaPlugin);
        }
        /// <summary>public ActivatePlugins. Activates (loads and initializes each plugin). Checks the StartMode(s)</summary>
        public void ActivatePlugins()
        {
            try
            {
                // Activate logs its own errors, but an exception from IsStartable escapes to the
                // catch below and skips the rest of the list.
                foreach (QualaliaPlugin plugin in qualaliaPlugins)
                    if (plugin.StartMode != StartPlugin.Never && IsStartable(plugin))
                        plugin.Activate();
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "StartQualaliaPlugins");
            }
        }
        /// <summary>
        /// Execute Plugins - mcp - the internal database object contains all the connection state data.
        /// </summary>
        /// <param name="startMode"></param>
        public void ExecutePlugins(StartPlugin startMode, object callingParam, MobileConnectProfile mcp)
        {
            // The Never check sits outside the try block, so the caller receives this exception
            // instead of it being logged.
            if (startMode == StartPlugin.Never)
                throw new ApplicationException("ExecutePlugins: Never!");

            try
            {
                Utilities.Logger.Log(TraceLevel.Verbose, "ExecutePlugins={0}; Caller={1}",
                startMode, Galrotro.Common.StackHandler.GetCaller());
                WaitCallback callback = null;
                foreach (QualaliaPlugin ub in qualaliaPlugins)
                {
                    callback = null;
                    // Unlike the named ExecutePlugin, this path also requires State Active, so
                    // plugins that never loaded or that failed are skipped.
                    if (ub.StartMode == startMode && ub.State == PluginState.Active)
                    {
                        if (callback == null)
                        {
                            callback = (param) =>
                            {
                                ExecutePlugin(ub, callingParam, mcp);
                            };
                        }
                        // The one-second sleep spaces the starts but does not serialize them: with
                        // three matching plugins, the loop takes about three seconds while earlier
                        // calls may still be running.
                        ThreadPool.QueueUserWorkItem(callback);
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
        /// Runs on the caller's thread without checking State. Exceptions from Execute, including
        /// QualaliaException from the attribute checks, reach the caller, and the plugin's result
        /// is discarded.
        /// </summary>
        public void ExecutePlugin(string name, StartPlugin startMode, MobileConnectProfile mcp, object param)
        {
            if (startMode == StartPlugin.Never)
                throw new ApplicationException("ExecutePlugin: Never!");

            if (qualaliaPlugins.Count > 0)
            {
                QualaliaPlugin ub = this[name];
                if (ub != null && ub.StartMode == startMode)
                    ub.Execute(param, mcp);
            }
        }
        /// <summary>
        /// Execute a plugin in ThreadPool thread.
        /// </summary>
        /// <param name="ub">A plugin to exec</param>
        private static void ExecutePlugin(QualaliaPlugin ub, object param, MobileConnectProfile mcp)
        {
            try
            {
                ub.Execute(param, mcp);
            }
            catch (Exception ex)
            {
                Utilities.Logger.Log(TraceLevel.Error, ex, "ExecuteQualaliaPlugin");
            }
        }
        /// <summary>
        /// Checks the state of a plugin. 
        /// A plugin is startable only if it is inactive and its ActivateIn setting matches the running application.
        /// A plugin that is already loaded (PluginState.Active) or failed to activate (.Error) is not loaded again!
        /// </summary>
        /// <param name="ub"></param>
        /// <returns></returns>
        private static bool IsStartable(QualaliaPlugin ub)
        {
            // result only serves the non-Inactive path, so Active and Error wrappers return false.
            bool result = false;
            if (ub.State == PluginState.Inactive)
            {
                //> active in
                string product = EnvironmentData.GetInstance().Product.ApplicationName;
                // For example, a wrapper set to Host.Main is startable only when the application
                // name equals MainProcessName; Host.Both is startable in any process, and NotSet
                // never is.
                switch (ub.ActivateIn)
                {
                    case Host.NotSet:
                        return false;
                    case Host.Main:
                        if (product == CommonStrings.MainProcessName)
                            return true;
                        return false;
                    case Host.SMS:
                        if (product == CommonStrings.SmsProcessName)
                            return true;
                        return false;
                    case Host.Both:
                        return true;
                    default:
                        return false;
                }
            }
            return result;
        }
        #endregion
    }
}
