/*
 * Wraps one configured plugin. Its settings (name, path, parameter, start mode, UI flag, host and
 * event id) are serialized, while the loaded assembly, the plugin instance, its state and the
 * execution marker are excluded from serialization. Activate must run first: it resolves the path,
 * loads the assembly, creates the first type implementing IPlugin, passes Param, initializes it
 * and marks the wrapper Active or Error. Execute then lets one caller at a time through. It checks
 * the assembly's RequiredAttribute against network, SIM and WWAN state, substitutes special
 * variables into Param and calls the plugin. When EventID is set, incoming SMS and USSD messages
 * with that id overwrite the plugin's parameter.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Reflection;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;

using Galrotro.Base.Contracts;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.Data
{
    using ConnState = State;
    /// <summary>
    /// The expandable converter lets a property grid show the settings as nested rows, and
    /// Serializable covers binary serialization, which skips the NonSerialized runtime fields
    /// below.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    [Serializable]
    public class QualaliaPlugin
    {
        // internal plugin instance.
        [NonSerialized]
        private IPlugin plugin = null;

        /// <summary>
        /// Keeps the loaded assembly so that CheckAttribute can read its RequiredAttribute on every
        /// Execute; it stays null until Activate reaches Assembly.LoadFrom.
        /// </summary>
        [NonSerialized]
        private Assembly ass = null;

        /// <summary>
        /// Holds the time the current Execute call claimed the instance and is MinValue while idle;
        /// a rejected second call only logs this value.
        /// </summary>
        [NonSerialized]
        private DateTime executeStartedAt = DateTime.MinValue;

        /// <summary>
        /// Execution marker: 0 while idle and 1 while an Execute call owns the instance. It is an
        /// int so Interlocked.CompareExchange can test and set it in one step.
        /// </summary>
        [NonSerialized]
        private int executeRunning = 0;

        #region ctor
        /// <summary>
        /// Supplies the public parameterless constructor that XmlSerializer requires; the resulting
        /// StartMode Never makes Activate refuse to load and set State to Error.
        /// </summary>
        public QualaliaPlugin()
            : this( string.Empty, string.Empty, string.Empty, StartPlugin.Never, false)
        { }

        /// <summary>
        /// Creates a new QualaliaPlugin.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="path"></param>
        /// <param name="param">One or more parameters</param>
        /// <param name="startMode">When</param>
        /// <param name="hasUserinterface">Is the plugin supporting UI?</param>
        public QualaliaPlugin( string name, string path, string param, StartPlugin startMode, bool hasUserinterface )
        {
            Name		= name;
			Path 		= path;
			Param 		= param;
			StartMode 	= startMode;
            // Every instance starts Inactive, the only state in which Activate loads the assembly
            // and IsStartable accepts the plugin.
            State       = PluginState.Inactive;
            HasUI 		= hasUserinterface;
			ActivateIn 	= Host.NotSet;
            Plugin      = null;
            // With an empty EventID, Activate subscribes to neither SMS nor USSD arrivals.
            EventID     = string.Empty;// default event id is nothing.
        }
        #endregion

        #region public methods
        /// <summary>
        /// Produces two lines, split by Environment.NewLine; any formatting exception is turned
        /// into returned text instead of being thrown.
        /// </summary>
        public override string ToString()
        {
            try
            {
                return string.Format( "Plugin={0} in '{1}'{2}" +
                    "- Start={3} State={4} Param='{5}' EventId='{6}'{7}",
                    Name, Path, System.Environment.NewLine, StartMode, State, Param, EventID,
                     ( Plugin != null ? " is loaded!" : string.Empty ) );
            }
            catch ( Exception ex )
            {
                return "Error: " + ex.ToString();
            }
        }

        /// <summary>
        /// Produces a single line that shows ActivateIn instead of Path; Activate appends it to its
        /// trace.
        /// </summary>
        public string Print()
        {
            string result = string.Format( "Name={0} In={1} Param={2} EventID={3}",
                Name, ActivateIn, Param, EventID );
            if ( Plugin != null )
                result += " is loaded!";
            return result;
        }
        #endregion

        #region public properties
        [XmlAttribute( "Name" )]
        public string Name { get; set; }

        /// <summary>
        /// Has no XmlAttribute, so XmlSerializer writes it as a child element; Activate resolves it
        /// as a special folder first and as a registry entry otherwise.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// May contain special variables. Execute substitutes a copy on every call and hands only
        /// that copy to the plugin, so this raw value keeps its variables.
        /// </summary>
        public string Param { get; set; }

        [XmlAttribute( "StartMode" )]
        public StartPlugin StartMode { get; set; }

        [XmlAttribute( "UI" )]
        public bool HasUI{ get;set; }

        [XmlAttribute( "ActivateIn" )]
        public Host ActivateIn { get; set; }

        /// <summary>
        /// This optional attribute holds the event id the plugin listens to in the incoming SMS/USSD
        /// callbacks (OnArrived). Otherwise the event id string of a plugin is an empty string.
        /// (That's the default value set in the ctor of this class.)
        /// </summary>
        [XmlAttribute( "EventID" )]
        public string EventID { get; set; }

        /// <summary>
        /// If the plugin is actived (state=Active) the internal plugin reference is already set.
        /// </summary>
        [XmlIgnore]
        [Browsable( false )]
        public PluginState State { get; set; }

        /// <summary>
        /// Internal plugin reference to Plugin interface.
        /// </summary>
        [XmlIgnore]
        [Browsable( false )]
        public IPlugin Plugin
        {
            get { return plugin; }
            set { plugin = value; }
        }
        #endregion // public properties

        /// <summary>
        /// Loads and initializes the plugin. Subscribes for events only when EventID is not empty.
        /// </summary>
        public void Activate()
        {
            string fullPath     = string.Empty;
            // The tracer is created before the try block so the finally block can dispose it on
            // every path.
            Tracer tracer       = new Tracer( "StartMode=" + StartMode.ToString() + " State=" + State.ToString()
                + " Caller=" + StackHandler.GetCaller() );
            try
            {
                //> check environment startmode
                string pluginInfoMessages = string.Empty;

                // StartMode Never skips loading altogether and marks the wrapper Error.
                if ( StartMode 
                    != StartPlugin.Never)
                {
                    switch ( State )
                    {
                        case PluginState.Inactive:
                            // If Path does not resolve as a special folder, the registry entry
                            // named by Path supplies the full path instead.
                            if ( !EnvironmentData.GetInstance().FileSystem.SpecialFolder( Path, ref fullPath ) )
                                fullPath = RegistryData.ReadRegistryEntry( Path, true );

                            // If loading throws, the catch block only logs and State stays
                            // Inactive, so a later ActivatePlugins call can try again.
                            ass = Assembly.LoadFrom( fullPath );
                            // This local hides the field of the same name; it is stored through
                            // the Plugin property further down on both the success and the null
                            // path.
                            IPlugin plugin = CreatePlugin( tracer, ass );
                            if ( plugin != null )
                            {
                                //> set the parameter the plugin needs.
                                plugin.Parameter = Param;
                                //... initialize the plugin itself.
                                plugin.Initialize();
                                // State becomes Active only after Initialize returns. If
                                // Initialize throws, the catch block is reached before Plugin is
                                // assigned, so Plugin stays null and State stays Inactive.
                                State = PluginState.Active;

                                //> if the plugin itself wants to be subscribed to incoming messages,
                                //  an event id is provided. The OnArrival of the message will
                                //  pass the message to the plugin's parameter.
                                if ( !string.IsNullOrEmpty( EventID ) )
                                {
                                    // The arrival handlers compare each message's EventID with
                                    // this one before touching the plugin.
                                    InSMSDef.OnArrived += new EventHandler<SmsArrivedEventArgs>(InSMSDef_OnArrived);
                                    InUssdDef.OnArrived += new EventHandler<UssdArrivedEventArgs>(InUssdDef_OnArrived);
                                }

                                // The file's last write time and the assembly version go only into
                                // the trace message.
                                FileInfo fi = new FileInfo( fullPath );
                                string time = fi.LastWriteTime.ToString();
                                pluginInfoMessages = string.Format( "Plugin={0} Version={1} ModificationDate={2}",
                                    fullPath, ass.GetName().Version, time );
                            }
                            else
                            {
                                tracer.WriteErrorLine( "create plugin {0} returns null!", fullPath );
                                State = PluginState.Error;
                            }
                            // On the null path this stores null alongside State Error.
                            this.Plugin = plugin;

                            tracer.WriteTraceLine( this.Print() + pluginInfoMessages );
                            break;
                        // An Active or Error wrapper is never reloaded; only the error is logged.
                        case PluginState.Active:
                        case PluginState.Error:
                            tracer.WriteErrorLine( "Invalid State:" + State.ToString() );
                            break;
                    }
                }
                else
                {
                    tracer.WriteErrorLine( "Invalid StartMode!" );
                    this.State = PluginState.Error;
                }
            }
            catch ( Exception ex )
            {
                // Exceptions are logged and not rethrown, so callers such as ActivatePlugins carry
                // on with the next plugin.
                tracer.WriteErrorLine( ex.ToString() );
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Execute
        ///     Before passing the parameter to the plugin dll, special variables in the parameter
        ///     are replaced by their values.
        ///     mcp - the internal database object contains all the connection state data.
        /// </summary>
        /// <param name="param"></param>
        /// <returns>object - the result of the plugin's execute method.</returns>
        public object Execute(object param, MobileConnectProfile mcp)
        {
            Tracer tracer = new Tracer(Name + " Caller=" + StackHandler.GetCaller());
            // Only the call that set the marker becomes owner, so a rejected call's finally block
            // leaves the running call's marker alone.
            bool owner = false;
            try
            {
                // A set running marker means another Execute call on this instance has not
                // reached its finally block yet, so this call returns null without touching the
                // plugin.
                if (Interlocked.CompareExchange(ref this.executeRunning, 1, 0) != 0)
                {
                    tracer.WriteErrorLine("QualaliaPlugin: running " + this.executeStartedAt.ToString());
                    return null;
                }
                else
                {
                    owner = true;
                    this.executeStartedAt = DateTime.Now;
                }

                object obj = null;

                // A false result means the required conditions failed with Byepass set; a failed
                // condition with ShowMessage throws QualaliaException instead, which the catch
                // below logs and rethrows.
                if (!CheckAttribute(tracer))
                    return null;

                // The substitution runs on every call, so connection data from the current profile
                // reaches the plugin; it also replaces any value an arrival handler wrote into
                // Parameter.
                string prop = Utilities.ReplaceSpecialVars(this.Param, mcp);

                // Relies on Activate having set Plugin; ExecutePlugins only queues wrappers whose
                // State is Active.
                Plugin.Parameter = prop;
                tracer.WriteTraceLine(string.Format("Param={0} Prop={1} ExecPar={2}",
                    this.Param, prop, param));

                // CallBrowser with a ShowMessageBox parameter is handled separately: the caller's
                // param is ignored, the plugin receives the ShowLandingPageAfterConnect flag, and
                // the call always returns null.
                if (
                Plugin.Name == "CallBrowser" && 
                Plugin.Parameter.StartsWith("ShowMessageBox;"))
                {
                    // The visible flag is set even when neither landing page option is on and the
                    // plugin is not called.
                    mcp.Notification.ShowLandingPageAfterConnectVisible = true;
                    if(mcp.Notification.ShowLandingPageAfterConnectWebpage||
                       mcp.Notification.ShowLandingPageAfterConnect)
                    {
                        // For example, if ShowLandingPageAfterConnect is true and the plugin
                        // returns "Checkbox1", ShowLandingPageAfterConnect becomes false and
                        // ShowLandingPageAfterConnectWebpage becomes true, because "Checkbox2" is
                        // absent.
                        obj = Plugin.Execute(mcp.Notification.ShowLandingPageAfterConnect);
                        string retVal = obj as string;
                        if (retVal == null)
                        {
                            tracer.WriteErrorLine("CallBrowser plugin: Return object of execute method is null!");
                            return null;
                        }
                        tracer.WriteTraceLine("CallBrowser plugin: Return object of execute method is '{0}'", retVal);
                        // The returned checkbox text updates the flags only when
                        // ShowLandingPageAfterConnect was on; with only the webpage option on, the
                        // result is just logged.
                        if (mcp.Notification.ShowLandingPageAfterConnect)
                        {
                            if (retVal.Contains("Checkbox1"))
                            {
                                mcp.Notification.ShowLandingPageAfterConnect = false;
                            }
                            else
                            {
                                mcp.Notification.ShowLandingPageAfterConnect = true;
                            }

                            if (retVal.Contains("Checkbox2"))
                            {
                                mcp.Notification.ShowLandingPageAfterConnectWebpage = false;
                            }
                            else
                            {
                                mcp.Notification.ShowLandingPageAfterConnectWebpage = true;
                            }
                        }
                    }
                    return null;
                }

                // In the general case, the caller's param goes to the plugin unchanged and its
                // result is returned.
                obj = Plugin.Execute(param);
                return obj; 
            }
            catch ( Exception ex )
            {
                tracer.WriteErrorLine( ex );
                // Rethrowing leaves the handling to the caller; the thread-pool wrapper in
                // QualaliaPlugins logs and absorbs it.
                throw;
            }
            finally
            {
                // Clearing the start time in finally frees the instance again after every exit
                // path of the running call, including the early null returns and a rethrown exception.
                if (owner)
                {
                    // The start time is cleared before the marker is released, so a new owner's
                    // start time cannot be overwritten by this call.
                    executeStartedAt = DateTime.MinValue;
                    Interlocked.Exchange(ref executeRunning, 0);
                }
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Without a RequiredAttribute, the plugin always runs. Each failed condition is traced;
        /// ShowMessage takes precedence and throws, otherwise Byepass returns false, and with
        /// neither set the check falls through to the next condition and finally returns true.
        /// </summary>
        private bool CheckAttribute(Tracer tracer)
        {
            RequiredAttribute ra = Attributes.GetAttribute(this.ass);
            if (ra == null)
                return true;

            tracer.WriteTraceLine(ra.ToString());
            // Any only requires that some network interface is available, as reported by
            // NetworkInterface.GetIsNetworkAvailable.
            if (ra.Any && !NetworkInterface.GetIsNetworkAvailable())
            {
               tracer.WriteTraceLine(MessageID.ExceptionUnAvailableConnection);
               if (ra.ShowMessage)
                   throw new QualaliaException(MessageID.ExceptionUnAvailableConnection);
               else if (ra.Byepass)
                   return false;// bypass execute plugin
            }

            // The states are read once and shared by the SMS and network checks.
            if (ra.SMS || ra.WWAN || ra.NetworkAvailable)
            {
                States states = Utilities.RemotingInterface.ReadStates();
                if (ra.SMS && !states.SimAccessible)
                {
                    tracer.WriteTraceLine(MessageID.ExceptionSIMCardIsNotAvailable);
                    if (ra.ShowMessage)
                        throw new QualaliaException(MessageID.ExceptionSIMCardIsNotAvailable);
                    else if (ra.Byepass)
                        return false;// bypass execute plugin
                }
                // Plugins started on network attach are exempt from the network availability
                // check.
                if (ra.NetworkAvailable && !states.NetworkAvailable && this.StartMode != StartPlugin.OnNetworkAttach)
                {
                    tracer.WriteTraceLine(MessageID.ExceptionNoNetworkAvailable);
                    if (ra.ShowMessage)
                        throw new QualaliaException(MessageID.ExceptionNoNetworkAvailable);
                    else if (ra.Byepass)
                        return false;// bypass execute plugin
                }
            }
            if (ra.WWAN)
            {
                // The WWAN check reads the states again, together with the current connection
                // data.
                States states = Utilities.RemotingInterface.ReadStates();
                ConnectionData cd = Utilities.RemotingInterface.ReadCurrentConnectionData();
                // Only WWAN and WWANSMS service types must be Connected; any other service type
                // passes this check.
                if (states.ServiceType == ServiceType.WWAN || states.ServiceType == ServiceType.WWANSMS)
                {
                    if (cd.ConnectionState != ConnState.Connected)
                    {
                        tracer.WriteTraceLine(MessageID.ExceptionOnlyInWWANConnectedState);
                        if (ra.ShowMessage)
                            throw new QualaliaException(MessageID.ExceptionOnlyInWWANConnectedState);
                        else if (ra.Byepass)
                            return false;// bypass execute plugin
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// A matching USSD message replaces the plugin parameter until the next Execute substitutes
        /// Param again.
        /// </summary>
        void InUssdDef_OnArrived( object sender, UssdArrivedEventArgs e )
        {
            Tracer tracer = new Tracer( e );
            try
            {
                if ( Plugin != null && e.EventID == this.EventID )
                    Plugin.Parameter = e.Message;
            }
            catch ( Exception ex )
            {
                tracer.WriteErrorLine( ex );
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// A matching SMS replaces the parameter with the string form of the arrived message.
        /// </summary>
        void InSMSDef_OnArrived( object sender, SmsArrivedEventArgs e )
        {
            Tracer tracer = new Tracer( e );
            try
            {
                if ( Plugin != null && e.EventID == this.EventID )
                    Plugin.Parameter = e.SMSArrived.ToString();
            }
            catch ( Exception ex )
            {
                tracer.WriteErrorLine( ex );
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// CreatePlugin searches for the interface "IPlugin" inside the assembly and creates a new plugin
        /// instance if found.
        /// </summary>
        /// <param name="ass"></param>
        /// <returns></returns>
        private static IPlugin CreatePlugin( Tracer tracer, Assembly ass )
        {
            try
            {
                Type pluginInterface = typeof( IPlugin );
                // The first type in GetTypes order that implements IPlugin is instantiated through
                // its parameterless constructor. Any exception, such as a type load failure,
                // yields null, which Activate records as State Error.
                foreach ( Type t in ass.GetTypes() )
                {
                    foreach ( Type ref_type in t.GetInterfaces() )
                    {
                        if ( ref_type == pluginInterface )
                        {
                            return (IPlugin)Activator.CreateInstance( t );
                        }
                    }
                }
                tracer.WriteErrorLine( "Interface not found!" );
                return null;
            }
            catch ( Exception ex )
            {
                tracer.WriteErrorLine( ex.ToString() );
                return null;
            }
        }
    }
}
