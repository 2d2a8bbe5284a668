using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Xml.Serialization;
using Galrotro.Api;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.Serializer.Customization;
using Microsoft.Win32;

namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// The customization of the installation (Customization.xml in the setup's Bin folder):
    /// watchers on directories and registry values, and the conditions that run when an event
    /// is published through <see cref="Publisher"/> or a watched entry changes.
    /// </para></summary>
    public class Customization
    {
        private const string CustomizationFileName = "Customization.xml";
        private static readonly object definitionsLock = new object();
        private static readonly GenericProperties history = new GenericProperties();
        private static Customization definitions;

        /// <summary><para type="description">
        /// Initialize a new instance of the <see cref="Customization"/> class.
        /// </para></summary>
        public Customization()
        {
            WatchList = new Watchers();
            Conditions = new List<ConditionDef>();
        }

        /// <summary><para type="description">
        /// Gets or sets the watchers.
        /// </para></summary>
        [XmlElement("Watchers")]
        public Watchers WatchList { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the list of <see cref="ConditionDef"/> objects.
        /// </para></summary>
        [XmlElement("Condition", typeof(ConditionDef))]
        public List<ConditionDef> Conditions { get; set; }

        /// <summary><para type="description">
        /// The values fields had before a condition first wrote them, keyed "Query#Key".
        /// </para></summary>
        public static GenericProperties History
        {
            get { return history; }
        }

        /// <summary><para type="description">
        /// Raised when a condition has written data.
        /// </para></summary>
        public static event EventHandler<ConditionEventArgs> OnCondition;

        /// <summary><para type="description">
        /// Raised with each message published for the API clients.
        /// </para></summary>
        public static event EventHandler<CallbackEventArgs> OnPublishApi;

        /// <summary>
        /// The definitions, read from the file on first use and again after Close.
        /// </summary>
        private static Customization Definitions
        {
            get
            {
                lock (definitionsLock)
                {
                    if (definitions == null)
                    {
                        string path = EnvironmentData.GetInstance().FileSystem.XmlDirectory + CustomizationFileName;
                        definitions = (Customization)Tools.Deserialize(path, new CustomizationSerializer(), new Customization(), false);
                        Diagnostic.Logger.Log(TraceLevel.Verbose, "Customization " + path + ": " + definitions);
                    }
                    return definitions;
                }
            }
        }

        /// <summary>
        /// Runs every condition of the category that applies here with the value, and tells the
        /// subscribers about each one that wrote data.
        /// </summary>
        private static void Determine(Tracer tracer, Predicate<string> category, string value)
        {
            IEnvironmentData env = EnvironmentData.GetInstance();
            Host host = Host.MobileConnect;
            if (string.Equals(Process.GetCurrentProcess().ProcessName, Path.GetFileNameWithoutExtension(env.FileSystem.SmsApplication), StringComparison.OrdinalIgnoreCase))
            {
                host = Host.SMS;
            }
            List<ConditionDef> conditions;
            lock (definitionsLock)
            {
                conditions = new List<ConditionDef>(Definitions.Conditions);
            }
            foreach (ConditionDef cd in conditions)
            {
                if (category(cd.Category) && cd.Applies(host, env.Opco.VF_PLMN, env.Product.Vendor) && cd.Determine(tracer, value))
                {
                    EventHandler<ConditionEventArgs> onCondition = OnCondition;
                    if (onCondition != null)
                    {
                        onCondition(null, new ConditionEventArgs(cd));
                    }
                }
            }
        }

        /// <summary>
        /// Runs the conditions of a watcher's type with the watched value.
        /// </summary>
        private static void OnWatch(Watcher watcher, string value)
        {
            using (Tracer tracer = new Tracer(watcher.ToString() + "=" + value))
            {
                try
                {
                    Determine(tracer, c => c == watcher.Type.ToString(), value);
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                }
            }
        }

        /// <summary><para type="description">
        /// Gives a single trace line with the number of watchers and conditions.
        /// </para></summary>
        public override string ToString()
        {
            return "Watchers=" + WatchList.Watchs.Count + " Conditions=" + Conditions.Count;
        }

        /// <summary><para type="description">
        /// Publishes the events of the application to the conditions and starts and stops the
        /// watchers.
        /// </para></summary>
        public static class Publisher
        {
            /// <summary><para type="description">
            /// Runs the conditions whose category names the hotspot with the value.
            /// </para></summary>
            public static void Publish(L0Hotspot hotspot, string value, object param)
            {
                using (Tracer tracer = new Tracer(hotspot + "=" + value + " Param=" + param))
                {
                    L0Hotspot category;
                    Determine(tracer, c => Enum.TryParse(c, out category) && category == hotspot, value);
                }
            }

            /// <summary><para type="description">
            /// Publishes a message to the API clients.
            /// </para></summary>
            public static void Publish(CallbackEventArgs message)
            {
                EventHandler<CallbackEventArgs> onPublishApi = OnPublishApi;
                if (onPublishApi != null)
                {
                    onPublishApi(null, message);
                }
            }

            /// <summary><para type="description">
            /// Publishes that the first start of a new build set up the operator.
            /// </para></summary>
            public static void NewBuildDone(string plmn)
            {
                Publish(L0Hotspot.OnOpcoChanged, plmn, null);
            }

            /// <summary><para type="description">
            /// Publishes to the API clients that the GUI is ready, with the time the program started.
            /// </para></summary>
            public static void GuiReady(DateTime programStarted)
            {
                Publish(new CallbackEventArgs("GuiReady", programStarted.ToString("o")));
            }

            /// <summary><para type="description">
            /// Publishes that the base services run for the operator.
            /// </para></summary>
            public static void BaseServicesInitialized(string plmn)
            {
                Publish(L0Hotspot.OnInitialized, plmn, null);
            }

            /// <summary><para type="description">
            /// Starts the registry watchers that do not run yet. A watched value that changes
            /// runs the Registry conditions with its new value.
            /// </para></summary>
            public static void OpenRegistryMonitor()
            {
                using (Tracer tracer = new Tracer())
                {
                    lock (definitionsLock)
                    {
                        foreach (Watcher w in Definitions.WatchList)
                        {
                            if (w.Type != WatchType.Registry || w.RegistryWatch != null)
                                continue;
                            try
                            {
                                int sep = w.Path.IndexOf('\\');
                                WqlEventQuery query = new WqlEventQuery(string.Format(
                                    "SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'",
                                    w.Path.Substring(0, sep), w.Path.Substring(sep + 1).Replace("\\", "\\\\"), w.Filter));
                                Watcher watcher = w;
                                ManagementEventWatcher mew = new ManagementEventWatcher(query);
                                mew.EventArrived += (sender, e) => OnWatch(watcher, Convert.ToString(Registry.GetValue(watcher.Path, watcher.Filter, null)));
                                mew.Start();
                                w.RegistryWatch = mew;
                                tracer.WriteTraceLine("Started" + w);
                            }
                            catch (Exception ex)
                            {
                                tracer.WriteErrorLine(w + Environment.NewLine + ex);
                            }
                        }
                    }
                }
            }

            /// <summary><para type="description">
            /// Starts the directory watchers that do not run yet and reads the programs of the
            /// watched files. A watched file that changes runs the Directory conditions with its
            /// path.
            /// </para></summary>
            /// <returns><para type="description">
            /// The programs the watched files define.
            /// </para></returns>
            public static QualaliaPrograms OpenDirectoryMonitor(Tracer tracer)
            {
                QualaliaPrograms programs = new QualaliaPrograms();
                IFileSystemData fd = EnvironmentData.GetInstance().FileSystem;
                lock (definitionsLock)
                {
                    foreach (Watcher w in Definitions.WatchList)
                    {
                        if (w.Type != WatchType.Directory)
                            continue;
                        try
                        {
                            string path = w.Path;
                            fd.SpecialFolder(w.Path, ref path);
                            if (!Directory.Exists(path))
                            {
                                tracer.WriteTraceLine("Not found" + w);
                                continue;
                            }
                            foreach (string file in Directory.GetFiles(path, w.Filter))
                            {
                                QualaliaPrograms filePrograms = (QualaliaPrograms)Tools.Deserialize(file, new XmlSerializer(typeof(QualaliaPrograms)), new QualaliaPrograms(), false);
                                foreach (QualaliaProgram program in filePrograms.ProgramList)
                                {
                                    programs.Add(program);
                                }
                            }
                            if (w.DirectoryWatch == null)
                            {
                                Watcher watcher = w;
                                FileSystemWatcher fsw = new FileSystemWatcher(path, w.Filter);
                                FileSystemEventHandler changed = (sender, e) => OnWatch(watcher, e.FullPath);
                                fsw.Changed += changed;
                                fsw.Created += changed;
                                fsw.Deleted += changed;
                                fsw.EnableRaisingEvents = true;
                                w.DirectoryWatch = fsw;
                                tracer.WriteTraceLine("Started" + w);
                            }
                        }
                        catch (Exception ex)
                        {
                            tracer.WriteErrorLine(w + Environment.NewLine + ex);
                        }
                    }
                }
                return programs;
            }

            /// <summary><para type="description">
            /// Stops all watchers; the definitions are read again on next use.
            /// </para></summary>
            public static void Close(Tracer tracer)
            {
                lock (definitionsLock)
                {
                    if (definitions == null)
                        return;
                    foreach (Watcher w in definitions.WatchList)
                    {
                        if (w.DirectoryWatch != null)
                        {
                            w.DirectoryWatch.Dispose();
                            w.DirectoryWatch = null;
                        }
                        if (w.RegistryWatch != null)
                        {
                            w.RegistryWatch.Stop();
                            w.RegistryWatch.Dispose();
                            w.RegistryWatch = null;
                        }
                        tracer.WriteTraceLine("Closed" + w);
                    }
                    definitions = null;
                }
            }
        }
    }
}
