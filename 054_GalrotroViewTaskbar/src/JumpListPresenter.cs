/*
 * Builds the Windows taskbar jump list from a tray context menu and routes jump list invocations
 * back into the application. JumpListContainer must be assigned first: it indexes the container's
 * IJumpListTool items by text and captures the GUI synchronization context. GenerateJumpList then
 * turns connect items, known tools and program shortcuts into JumpListTaskTemplate entries whose
 * links all start the executer with the entry's name as argument. The jump list is cleared,
 * refilled and refreshed only when JumpListTasksComparer reports a difference from _currentTasks.
 * When the executer reports a name, SwitchToJumpListItem finds it in the dictionaries filled
 * during that build, then posts the tool's command to the GUI context or raises StartProgram.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Microsoft.WindowsAPICodePack.Shell;
using Microsoft.WindowsAPICodePack.Taskbar;
using Galrotro.Base.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Model.TaskBar;
using Galrotro.Platform;
using Galrotro.Resources;
using Galrotro.View.Shared;

namespace Galrotro.View.Taskbar
{
    /// <summary>
    /// Creates a jumplist aware of the current context.
    /// </summary>
    internal class JumpListPresenter
    {
        #region Events
        /// <summary>
        /// Called when clicking on some of the execution options.
        /// </summary>
        internal event Action<ToolStripMenuItem> StartProgram;
        #endregion

        #region Fields
        /// <summary>
        /// Longest menu text used as a task name, executer argument and lookup key; a 60-character
        /// text is cut to its first 49 characters.
        /// </summary>
        private const int MaxTextLength = 49;
        /// <summary>
        /// Tools keyed by task name, cleared and refilled on every build and read by
        /// SwitchToJumpListItem.
        /// </summary>
        private readonly Dictionary<string, IJumpListTool> _functionalTabs;
        /// <summary>
        /// Shortcut menu items keyed by task name, cleared and refilled on every build; a hit
        /// raises StartProgram.
        /// </summary>
        private readonly Dictionary<string, ToolStripMenuItem> _programTabs;
        private JumpList _jumpList;
        /// <summary>
        /// Static and shared by all instances: holds file paths already known to exist, saved icon
        /// paths and the cached "SetupDirectory" value; an entry is never replaced once added.
        /// </summary>
        private static readonly Dictionary<string, string> JumplistEntries = new Dictionary<string, string>();
        private string _tempDirectory;
        /// <summary>
        /// Fixed when the object is built from the current working directory; every link in the
        /// jump list points at this executable.
        /// </summary>
        private readonly string _executerLocation;
        /// <summary>
        /// Tools from JumpListContainer keyed by their text, with Connect and Disconnect both
        /// stored under the Connect key.
        /// </summary>
        private Dictionary<String, IJumpListTool> _jumpListToolDictionary;
        private ToolStrip _jumpListContainer;
        /// <summary>
        /// The tasks last written to the jump list; each new build is compared against them to skip
        /// needless rewrites.
        /// </summary>
        private List<JumpListTaskTemplate> _currentTasks;
        /// <summary>
        /// Set by the GenerateJumpList overload that takes a view, which forces the comparer to
        /// report a change.
        /// </summary>
        private bool _switchView;
        /// <summary>
        /// The GUI thread's context, taken as the tools are handed over there: the executer's task arrives on a
        /// remoting thread, and Mono's windows are not safe from another thread.
        /// </summary>
        private SynchronizationContext _guiContext;
        #endregion

        #region Properties
        /// <summary>
        /// The setter must run on the GUI thread, since it captures SynchronizationContext.Current;
        /// two tools with the same text make Add throw.
        /// </summary>
        internal ToolStrip JumpListContainer
        {
            get { return this._jumpListContainer; }
            set
            {
                _jumpListContainer = value;
                _guiContext = SynchronizationContext.Current;
                _jumpListToolDictionary = new Dictionary<string,IJumpListTool>(_jumpListContainer.Items.Count);

                for (int i = 0; i < _jumpListContainer.Items.Count; i++)
                {
                    IJumpListTool jumpListTool;
                    jumpListTool = _jumpListContainer.Items[i] as IJumpListTool;
                    
                    if (jumpListTool != null)
                    {
                        // A single slot for both labels lets SynchronizeConnectMenuItem find the
                        // tool whichever state text it currently shows; a second such tool would
                        // make Add throw.
                        if (jumpListTool.Text == Strings.Connect || jumpListTool.Text == Strings.Disconnect)
                            _jumpListToolDictionary.Add(Strings.Connect, jumpListTool);
                        else
                            _jumpListToolDictionary.Add(jumpListTool.Text, jumpListTool);
                    }
                }
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Creates the instance.
        /// </summary>
        internal JumpListPresenter()
        {
            _functionalTabs = new Dictionary<string, IJumpListTool>(5);
            _programTabs = new Dictionary<string, ToolStripMenuItem>(5);
            _currentTasks = new List<JumpListTaskTemplate>();
            _jumpList = JumpList.CreateJumpList();
            _switchView = false;
            _executerLocation = Path.Combine(Directory.GetCurrentDirectory(), TaskBarRemoteAccess.JumpListExecuter);
            // Creates the icon directory up front so that SupplyImage can write into it.
            DetermineTempDirectory();
        }
        internal void RemoveJumpList()
        {
            try
            {
                // Nothing has been written yet, so the jump list is left untouched.
                if (_currentTasks == null || _currentTasks.Count == 0)
                {                    
                    return;
                }
                _currentTasks.Clear();                
                _jumpList.ClearAllUserTasks();
                // After the clear, Refresh applies the emptied task list to the taskbar.
                _jumpList.AddUserTasks(new JumpListTask[0]);
                _jumpList.Refresh();
                
            }
            catch (Exception ex)
            {
                LogMessage(ex.Message);
            }
        }
        /// <summary>
        /// Creates a jumplist object with all items from currently active view.
        /// </summary>
        /// <param name="view">Active view.</param>
        /// <param name="contextMenu">Toolstrip for former messaging tray menu</param>
        internal void GenerateJumpList(IntPtr view, ToolStrip contextMenu)
        {
            try
            {
                // Forces a rewrite even if the new tasks match the current ones.
                this._switchView = true;
                CreateJumpList(contextMenu, view);
            }
            catch (Exception ex)
            {
                LogMessage(ex.Message);
            }
        }
        /// <summary>
        /// Creates a jumplist object with all currently displayed jumplist items.
        /// </summary>
        /// <param name="contextMenu">Toolstrip for former messaging tray menu</param>
        internal void GenerateJumpList(ToolStrip contextMenu)
        {
            try
            {
                // Here the jump list is rewritten only if the new tasks differ from _currentTasks.
                this._switchView = false;
                CreateJumpList(contextMenu, IntPtr.Zero);
            }
            catch (Exception ex)
            {
                LogMessage(ex.Message);
            }
        }
        internal void LogException(Exception exception)
        {
            UserInterfaceLog log = UserInterfaceLog.GetLogger();
            log.Log(TraceLevel.Error, "JumplistExecuter -> " + exception);
        }
        /// <summary>
        /// The value is the name the executer received as its argument; tools win over shortcuts
        /// when a name is in both dictionaries, and unknown names are ignored.
        /// </summary>
        internal void SwitchToJumpListItem(string value)
        {
            IJumpListTool jumpListTool;
            if (_functionalTabs.TryGetValue(value, out jumpListTool))
            {
                if (jumpListTool != null)
                {
                    (_guiContext ?? new SynchronizationContext()).Post(state => jumpListTool.PerformJumpListCommand(), null);
                }
                return;
            }

            ToolStripMenuItem shortcut;
            if (_programTabs.TryGetValue(value, out shortcut))
            {
                if (shortcut != null)
                {
                    if (StartProgram != null)
                        StartProgram(shortcut);    
                }   
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// The first value stored for a key wins; later adds with the same key are ignored.
        /// </summary>
        private static void AddListEntry(string key, string value)
        {
            if (JumplistEntries != null)
            {
                if (!JumplistEntries.ContainsKey(key))
                {
                    JumplistEntries.Add(key, value);
                }
            }
        }
        private static string SupplyEntryValue(string key)
        {
            string value;
            JumplistEntries.TryGetValue(key, out value);
            return value;
        }
        /// <summary>
        /// Only a positive answer is cached, and it stays cached: a file seen once still counts as
        /// existing after it is deleted.
        /// </summary>
        private static bool FileExists(string file)
        {
            if (!JumplistEntries.ContainsKey(file))
            {
                if (File.Exists(file))
                {
                    AddListEntry(file, file);
                    return true;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only the first successful call reads the environment data; later calls return at once.
        /// </summary>
        private void DetermineTempDirectory()
        {
            if (!string.IsNullOrEmpty(this._tempDirectory))
            {                
                return;
            }
            Galrotro.Platform.EnvironmentData environmentData = EnvironmentData.GetInstance();
            this._tempDirectory = environmentData.FileSystem.TempDirectory;
            if (!Directory.Exists(this._tempDirectory))
            {
                Directory.CreateDirectory(this._tempDirectory);                
            }                
        }
        /// <summary>
        ///  Creates a jumplist object by using tasks from the given context menu.
        /// </summary>
        /// <param name="contextMenu">Toolstrip for former messaging tray menu</param>
        /// <param name="view">Currently active view.</param>
        private void CreateJumpList(ToolStrip contextMenu, IntPtr view)
        {            
            JumpListTasksComparer comparer;

            try
            {
                _functionalTabs.Clear();
                _programTabs.Clear();
                
                // The dictionaries are refilled before the comparison, so name lookups follow the
                // latest menu even when the jump list itself is not rewritten.
                List<JumpListTaskTemplate> tasks = CreateJumpListTasks(contextMenu);

                comparer = new JumpListTasksComparer();
                // The handler captures the new list and swaps it into _currentTasks only when a
                // difference is reported.
                comparer.JumpListTasksNotEqual +=
                    () =>
                        {
                            _jumpList.ClearAllUserTasks();
                            _jumpList.AddUserTasks(new JumpListTask[0]);
                            _currentTasks = tasks;
                            foreach (var item in _currentTasks)
                            {
                                _jumpList.AddUserTasks(item.JumpListTask);
                            }
                            
                            _jumpList.Refresh();
                        };
                // Any exception from building or comparing is logged below, leaving the previous
                // jump list in place.
                comparer.CompareJumpListTaskLists(_currentTasks, tasks, this._switchView);
            }
            catch (Exception ex)
            {
                LogMessage(ex.Message);
            }
        }
        /// <summary>
        /// Logs a jumplist message.
        /// </summary>
        private void LogMessage(string lyric, TraceLevel level = TraceLevel.Verbose)
        {
            UserInterfaceLog log = UserInterfaceLog.GetLogger();
            log.Log(level, "JumplistPresenter -> " + lyric);
        }
        /// <summary>
        /// Returns the image belonging to the specified <see cref="ServiceType"/>.
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private int GetImage(ServiceType type)
        {
            // Maps each listed service type to a fixed ImageLocator value and every other type to
            // 0; CreateTaskItem uses that value as the icon file name, so GPRS gives a file called
            // "10".
            switch (type)
            {
                case ServiceType.DialUp:
                    return 8;
                case ServiceType.GPRS:
                    return 10;
                case ServiceType.HSPA:
                    return 7;
                case ServiceType.UMTS3G:
                    return 9;
                case ServiceType.EvDO:
                    return 11;
            }

            return 0;
        }
        /// <summary>
        /// Does some trickery with the connect item depending on type of menu item.
        /// </summary>
        /// <param name="contextMenuItem"></param>
        /// <returns></returns>
        private JumpListTaskTemplate SynchronizeConnectMenuItem(ToolStripMenuItem contextMenuItem)
        {
            IService service;
            service = contextMenuItem.Tag as IService;

            // Disabled services, HSPA services and menu items without a service produce no connect
            // task.
            if (service == null || !service.IsEnabled || service.ServiceType == ServiceType.HSPA)
            {
                return null;
            }

            // Only the listed states produce a task; any other state returns null.
            switch (service.State)
            {
                case State.Connected:
                case State.Connectable:
                case State.Monitoring:
                case State.PartiallyConnected:
                case State.Unknown:
                {
                    // The indexer throws if the container held no connect or disconnect tool, and
                    // CreateJumpList catches and logs that failure.
                    IJumpListTool currentConnectItem = _jumpListToolDictionary[Strings.Connect];
                    // Copies the menu item's current label, visibility, tag and image index onto
                    // the shared tool, so the task name follows the Connect or Disconnect label.
                    currentConnectItem.Text = contextMenuItem.Text;
                    currentConnectItem.Visible = contextMenuItem.Visible;
                    currentConnectItem.Tag = contextMenuItem.Tag;
                    currentConnectItem.ImageLocator = GetImage(service.ServiceType);

                    JumpListTaskTemplate connect = CreateTaskItem(currentConnectItem, contextMenuItem);
                    return connect;
                }
            }
            return null;
        }
        /// <summary>
        /// Saves image of <see cref="System.Drawing.Image"/> as /bmp in temp directory.
        /// </summary>        
        /// <param name="iconName"></param>
        /// <param name="image"></param>
        /// <returns>Path to image location.</returns>
        private string SupplyImage(string iconName, Image image)
        {
            // Returns null when the path cannot be built or the bitmap cannot be saved.
            try
            {
                DetermineTempDirectory();
                string iconLocation = Path.Combine(_tempDirectory, iconName);

                // An existing file is reused, so the first image saved under a name is the one
                // shown for that name.
                if (FileExists(iconLocation))
                {
                    return iconLocation;
                }

                using (Bitmap leIcon = new Bitmap(image))
                {
                    leIcon.Save(iconLocation, ImageFormat.Bmp);
                    AddListEntry(iconLocation, iconLocation);
                    return iconLocation;
                }

            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Creates a jumplist task for shortcuts and tools.
        /// Tools are then added to <see cref="_functionalTabs"/>.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        private JumpListTaskTemplate CreateShortcutItem(ToolStripMenuItem item)
        {
            String name;
            try
            {                
                name = item.Text.Length > MaxTextLength ? item.Text.Substring(0, MaxTextLength) : item.Text;
                // The item is registered before the program check below, so SwitchToJumpListItem
                // can still find items that get no task.
                if (!_programTabs.ContainsKey(name))
                {
                    // Registered before the QualaliaProgram check, so items without a program can still
                    // be invoked by name even though no task is made for them.
                    _programTabs.Add(name, item);
                }
                else
                {
                    // On a name clash the item's Name, cut to 25 characters, becomes the key; if
                    // that key is also taken, Add throws and the catch below returns null.
                    name = item.Name.Length > 25 ? item.Name.Substring(0, 25) : item.Name;                    
                    _programTabs.Add(name, item);
                }

                QualaliaProgram program;
                program = item.Tag as QualaliaProgram;

                if (program == null)
                {
                    return null;
                }

                if (program.ProgramType == L0ApplicationType.ExternalQUALALIAExe)
                {
                    // All ExternalQUALALIAExe programs share one image file named after the enum value,
                    // so they all show the first image saved.
                    IconReference itemName = new IconReference(SupplyImage(L0ApplicationType.ExternalQUALALIAExe.ToString(), item.Image), 0);
                    JumpListLink shortCut = new JumpListLink(_executerLocation, name) { Arguments = name, IconReference = itemName };
                    JumpListTaskTemplate programTask = new JumpListTaskTemplate(shortCut, item.Text);
                    return programTask;
                }
                    
                // The setup directory is read from the environment once, then served from the
                // shared cache.
                string setupDirectory = SupplyEntryValue("SetupDirectory");

                if (string.IsNullOrEmpty(setupDirectory))
                {
                    EnvironmentData environmentData = EnvironmentData.GetInstance();
                    setupDirectory = environmentData.FileSystem.SetupDirectory;
                    AddListEntry("SetupDirectory", setupDirectory);
                }

                // With setup directory C:\S\, "SetupDirectory:bin/app.exe" becomes
                // "C:\S\bin/app.exe", and then C:\S\bin\app.exe once the slashes are converted
                // below.
                String path = (program.Path).Replace("SetupDirectory:", setupDirectory);

                // http and https addresses keep their forward slashes.
                if (!path.Contains(CommonStrings.HttpUriScheme) && !path.Contains(CommonStrings.HttpsUriScheme))
                {
                    path = path.Replace("/", "\\");
                }

                string image;
                if (!string.IsNullOrEmpty(program.Image))
                    image = program.Image.Replace("SetupDirectory:", setupDirectory);
                else
                    image = path;

                string specialFolder = SupplyEntryValue("SetupDirectory");
                
                if (string.IsNullOrEmpty(specialFolder))
                {
                    EnvironmentData.GetInstance().FileSystem.SpecialFolder(image, ref specialFolder);
                    AddListEntry(image, specialFolder);
                }

                // The icon file is named after the trimmed menu text and made from the menu item's
                // image; if saving fails, no task is made.
                image = SupplyImage(item.Text.Trim(), item.Image);

                if(string.IsNullOrEmpty(image))
                {
                    return null;
                }

                // The link starts the executer with the task name as its argument, which comes
                // back through SwitchToJumpListItem.
                JumpListLink shortcut = new JumpListLink(_executerLocation, name) { Arguments = name, IconReference = new IconReference(image, 0) };
                JumpListTaskTemplate task = new JumpListTaskTemplate(shortcut, item.Text);                
                
                return task;
            }
            catch (Exception ex)
            {
                LogMessage("Item " + item.Text + " " + ex.Message);
                return null;
            }
        }
        /// <summary>
        /// Creates a jumplist function task.
        /// </summary>
        /// <param name="jumpListTool"></param>
        /// <param name="contextMenuItem"></param>
        /// <returns></returns>
        private JumpListTaskTemplate CreateTaskItem(IJumpListTool jumpListTool, ToolStripMenuItem contextMenuItem)
        {
            try
            {
                string name;
                JumpListLink shortCut;

                name = jumpListTool.Text;

                // The tool's text is used as both the task title and the executer argument.
                shortCut = new JumpListLink(_executerLocation, name) { Arguments = name };

                // The first tool registered under a name keeps it.
                if (!_functionalTabs.ContainsKey(name))
                {
                    _functionalTabs.Add(name, jumpListTool);
                }

                // The icon file is named after ImageLocator, so a tool with value 9 reuses the
                // file "9" once it exists.
                shortCut.IconReference = new IconReference(SupplyImage(jumpListTool.ImageLocator.ToString(), contextMenuItem.Image), 0);
                return new JumpListTaskTemplate(shortCut, name);
            }
            catch (Exception)
            {
                // On any failure the caller gets null and skips the task.
                return null;
            }
        }
        /// <summary>
        /// Iterates over context menu and creates entries for that menu in the jumplist.
        /// </summary>
        /// <param name="contextMenuStrip"></param>
        /// <returns></returns>
        private List<JumpListTaskTemplate> CreateJumpListTasks(ToolStrip contextMenuStrip)
        {            
            List<JumpListTaskTemplate> retVal = new List<JumpListTaskTemplate>();

            // Without a tool container there is nothing to match against, so the result is an
            // empty list with no separator.
            if (JumpListContainer == null)
            {
                return retVal;
            }

            List<JumpListTaskTemplate> sms = new List<JumpListTaskTemplate>();

            string connect = Strings.Connect;
            string diconnect = Strings.Disconnect;
            string sendSMS = Strings.ContextOpenSMS;
            

            
            for (int i = 0; i < contextMenuStrip.Items.Count; i++)
            {
                // The cast expects every entry in the menu to be a ToolStripMenuItem; any other
                // entry throws, and CreateJumpList logs it and keeps the previous jump list.
                ToolStripMenuItem contextMenuItem = (ToolStripMenuItem)contextMenuStrip.Items[i];

                QualaliaProgram program = contextMenuItem.Tag as QualaliaProgram;
                

                // Programs that target neither the systray nor the jump list are skipped.
                if (program != null && (((L0Destination.Systray | L0Destination.Jumplist) & program.CreateIn) == 0))
                {
                    continue;
                }

                // SMS programs are skipped while the profile's SMS feature is off.
                if (program != null && program.ProgramType == L0ApplicationType.Sms && !OpcoSettings.Profile.Features.SMS)
                {
                    continue;
                }
                

                string contextItemName = contextMenuItem.Text;

                // Both connect labels go through SynchronizeConnectMenuItem, which adds a task
                // only for a usable service.
                if (contextItemName == connect || contextItemName == diconnect)
                {
                    JumpListTaskTemplate connectItem = SynchronizeConnectMenuItem(contextMenuItem);
                    if (connectItem != null)
                    {
                        retVal.Add(connectItem);
                    }
                }
                else
                {
                    
                    IJumpListTool jumpListTool;
                    // Known tools get a task only when visible; the SMS tool also needs the SMS
                    // feature and either no program or one that targets the systray, and it is
                    // sorted into the lower group.
                    if (_jumpListToolDictionary.TryGetValue(contextItemName, out jumpListTool))
                    {
                        if (jumpListTool.Visible)
                        {
                            if (jumpListTool.Text == sendSMS)
                            {
                                if ((program == null || (L0Destination.Systray & program.CreateIn) == L0Destination.Systray ) && OpcoSettings.Profile.Features.SMS)
                                {
                                    JumpListTaskTemplate task = CreateTaskItem(jumpListTool, contextMenuItem);
                                    if (task != null)
                                        sms.Add(task);
                                }
                            }
                            else
                            {
                                JumpListTaskTemplate task = CreateTaskItem(jumpListTool, contextMenuItem);
                                if (task != null)
                                    retVal.Add(task);
                            }
                        }
                       
                    }
                    else
                    {
                        // Any menu item that is not a known tool becomes a program shortcut in the
                        // lower group.
                        JumpListTaskTemplate shortCut = CreateShortcutItem(contextMenuItem);
                        if (shortCut != null)
                        {
                            sms.Add(shortCut);
                        }    
                    }
                }
            }
            
            // Final order: connect and tool tasks, then a separator, then the SMS tool and the
            // shortcuts, so even an empty menu yields one separator entry.
            retVal.Add(new JumpListTaskTemplate(new JumpListSeparator(), "----"));
            retVal.AddRange(sms);
            return retVal;
        }
        #endregion
    }
}
