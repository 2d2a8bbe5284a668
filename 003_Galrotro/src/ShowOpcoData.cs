/*
 * Browses a directory of operator XML files in a tree, shows one selected file in several views,
 * and can make it the active setting of the installed application. The constructor calls FillTree
 * once, which adds a root node for Opcos.xml and one node per directory whose name starts with a
 * numeric PLMN, plus one node per numeric XML file in the India directory; every node's Tag holds
 * the full path of an XML file. A double-click or the "Show Opco Data" menu calls ShowOpco, which
 * reads the PLMN from the file name, looks up the entry, reads the data and hands it to
 * ShowOpcoData to fill the browser, property grid, fragment list and both grids. SetNewOpCo
 * repeats that read, checks the market segment, asks the user, stops the running processes, writes
 * the settings and offers to start the application again. The node Tag string is the only state
 * passed from the tree to these handlers.
 */
namespace Galrotro
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using Galrotro.Base.Contracts;
    using Galrotro.Data;
    using Galrotro.DataAccessor;
    using Galrotro.LogEngine;
    using Galrotro.Properties;

    /// <summary>
    /// Show the given Opco Files
    /// </summary>
    public class ShowOpCoData : Form
    {
        /// <summary>
        /// Owns the two context menus and the image list, which are created with it, so Dispose
        /// releases them through this container.
        /// </summary>
        private IContainer components;
        private SplitContainer splitContainer1;
        /// <summary>
        /// Each node's Tag is a string path to an XML file; ShowOpco, SetNewOpCo and the Grep
        /// handler cast it back with (string).
        /// </summary>
        private TreeView treeViewOpcos;
        private TabControl tabControl1;
        private TabPage tabPageXML;
        private TabPage tabPageGrid;
        private WebBrowser webBrowserComplete;
        private PropertyGrid propertyGrid1;
        private ImageList imageList1;
        private TabPage tabPageFragments;
        private SplitContainer splitContainer2;
        /// <summary>
        /// Items are FileInfo objects added by ShowOpco and AddFragments; ShowFragment and
        /// FragmentMenuEdit_Click cast SelectedItem back to FileInfo.
        /// </summary>
        private ListBox listFragments;
        private WebBrowser webBrowserFragments;
        private ContextMenuStrip TeeeViewMenu;
        private ToolStripMenuItem showOpcoDataToolStripMenuItem;
        private TabPage tabPageAPNsQualaliaPrograms;
        private SplitContainer splitContainer3;
        /// <summary>
        /// Columns are Account, APN, Name, User, Pass, Security, in the same order as the values
        /// AddAPNs passes to Rows.Add.
        /// </summary>
        private DataGridView dataGridViewAPNs;
        private DataGridViewTextBoxColumn Account;
        private DataGridViewTextBoxColumn APN;
        private DataGridViewTextBoxColumn User;
        private DataGridViewTextBoxColumn Pass;
        private DataGridViewTextBoxColumn Security;
        /// <summary>
        /// Columns are ID, Button, Tooltip, Path, InToolbar, Type, Mode, matching the order of
        /// values in AddQualaliaPrograms.
        /// </summary>
        private DataGridView dataGridViewQualaliaPrograms;
        private DataGridViewTextBoxColumn ID;
        private DataGridViewTextBoxColumn Button;
        private DataGridViewTextBoxColumn Tooltip;
        private DataGridViewTextBoxColumn Path;
        private DataGridViewCheckBoxColumn InToolbar;
        private DataGridViewTextBoxColumn Type;
        private DataGridViewTextBoxColumn QualaliaMode;
        private ToolStripMenuItem setOpCoToolStripMenuItem;
        /// <summary>
        /// Its runtime column name is "Name", set in InitializeComponent, although the field is
        /// called ApnName.
        /// </summary>
        private DataGridViewTextBoxColumn ApnName;
        private ToolStripMenuItem setOpCoNewBuildToolStripMenuItem;
        private ContextMenuStrip FragmentMenu;
        private ToolStripMenuItem FragmentMenuShow;
        private ToolStripMenuItem FragmentMenuEdit;
        private ToolStripMenuItem grepToolStripMenuItem;

        /// <summary>
        /// Initializes a new instance of the ShowOpCoData class.
        /// </summary>
        /// <param name="opcoDirectory">The Root Directory of the Opco Files</param>
        /// <param name="tempDirectory">The temporary directory</param>
        public ShowOpCoData(string opcoDirectory, string tempDirectory)
        {
            // Both paths are stored before FillTree runs, because FillTree reads OpcoDirectory to
            // build the tree.
            this.OpcoDirectory = opcoDirectory;
            // ShowOpcoData appends a file name straight to this value, so it has to end with a
            // path separator.
            this.TempDirectory = tempDirectory;
            this.InitializeComponent();
            this.FillTree();
        }

        /// <summary>
        /// Gets or sets the Root Directory of the Opco Files
        /// </summary>
        private string OpcoDirectory { get; set; }

        /// <summary>
        /// Gets or sets the temporary directory
        /// </summary>
        private string TempDirectory { get; set; }

        /// <summary>
        /// Fill tree view
        /// </summary>
        private void FillTree()
        {
            // One tracer covers the whole fill and is disposed in finally, whether the fill ends
            // normally or through the outer catch.
            Tracer tracer = new Tracer();
            try
            {
                // A missing or unreadable root directory throws here; the outer catch logs it and
                // the tree stays as it was.
                DirectoryInfo rd = new DirectoryInfo(this.OpcoDirectory);
                DirectoryInfo[] dirs = rd.GetDirectories();

                // BeginUpdate suppresses repainting while nodes are cleared and added; EndUpdate
                // below repaints once at the end.
                this.treeViewOpcos.BeginUpdate();
                this.treeViewOpcos.Nodes.Clear();

                // Rooteintrag für das XML-Verzeichnis
                TreeNode root = new TreeNode(this.OpcoDirectory);
                // This path ends in "Opcos.xml", whose stem "Opcos" is not numeric, so ShowOpco
                // sends this node down its root-file branch.
                root.Tag = this.OpcoDirectory + "\\Opcos.xml";
                root.ImageIndex = 0;
                root.SelectedImageIndex = 0;
                this.treeViewOpcos.Nodes.Add(root);

                foreach (DirectoryInfo di in dirs)
                {
                    // In the India directory each XML file named by a number becomes its own
                    // top-level node; for example "40401.xml" loses its last four characters to
                    // give "40401", and the node is labelled "40401 India".
                    if (di.Name == "India")
                    {
                        FileInfo[] files = di.GetFiles("*.xml");
                        foreach (FileInfo fi in files)
                        {
                            string fileName = fi.Name;
                            // Dropping exactly four characters relies on GetFiles("*.xml")
                            // returning names that end in a four-character extension.
                            fileName = fileName.Substring(0, fileName.Length - 4);

                            int plmn;
                            // Files whose stem is not an integer, such as "Opco-x.xml", are
                            // skipped silently.
                            if (int.TryParse(fileName, out plmn))
                            {
                                this.AddOpco(tracer, di, plmn.ToString() + " India", plmn);
                            }
                        }
                    }
                    else
                    {
                        string name = di.Name;

                        // Other directories must be named "<PLMN> <text>"; for example "26202
                        // Germany" splits into "26202" and "Germany", and the whole directory name
                        // becomes the node label.
                        string[] items = di.Name.Split(' ');
                        if (items == null || items.Length < 2)
                        {
                            // A name without a space, such as "Germany", yields one item, is only
                            // traced, and produces no node.
                            tracer.WriteTraceLine("Wrong Directory " + di.FullName);
                            continue;
                        }

                        // This inner try keeps one failing directory from ending the loop; its
                        // exception is logged and the next directory is processed.
                        try
                        {
                            int plmn;
                            if (int.TryParse(items[0], out plmn))
                            {
                                if (items.Length > 1)
                                {
                                    this.AddOpco(tracer, di, name, plmn);
                                }
                                else
                                {
                                    tracer.WriteErrorLine("Wrong PLMN " + di.FullName);
                                }
                            }
                            else
                            {
                                // A first word that is not an integer, for example "Test 1", is
                                // logged as an error and skipped.
                                tracer.WriteErrorLine("PLMN not numeric: " + di.FullName);
                            }
                        }
                        catch (Exception exc)
                        {
                            tracer.WriteErrorLine(exc);
                        }
                    }
                }

                this.treeViewOpcos.EndUpdate();
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Add Opco directorz
        /// </summary>
        /// <param name="tracer">Tracer object</param>
        /// <param name="di">Directory information</param>
        /// <param name="name">Name of Opco directory</param>
        /// <param name="plmn">PLMN of cell</param>
        private void AddOpco(Tracer tracer, DirectoryInfo di, string name, int plmn)
        {
            // Builds one top-level node plus one child per qualifying subdirectory, then appends
            // it to the tree at the end.
            tracer.WriteTraceLine("Add " + name);
            TreeNode topNode = new TreeNode(name);

            // PLMN 0 gets an explicit "00000.xml" file name and icon 1, because plmn.ToString()
            // would give "0"; India nodes get icon 3, all others icon 2.
            if (plmn == 0)
            {
                topNode.Tag = di.FullName + "\\00000.xml";
                topNode.ImageIndex = 1;
                topNode.SelectedImageIndex = 1;
            }
            else if (di.Name == "India")
            {
                // For the India directory this method runs once per numeric file, so every India
                // node receives the same set of subdirectories, each pointing at that node's own
                // PLMN file.
                topNode.Tag = di.FullName + "\\" + plmn.ToString() + ".xml";
                topNode.ImageIndex = 3;
                topNode.SelectedImageIndex = 3;
            }
            else
            {
                // For example, directory "26202 Germany" with plmn 26202 gives the Tag "...\26202
                // Germany\26202.xml"; whether that file exists is not checked here.
                topNode.Tag = di.FullName + "\\" + plmn.ToString() + ".xml";
                topNode.ImageIndex = 2;
                topNode.SelectedImageIndex = 2;
            }

            DirectoryInfo[] drs = di.GetDirectories();
            foreach (DirectoryInfo drIn in drs)
            {
                // Any subdirectory whose name contains "svn" anywhere, compared case-sensitively,
                // is left out of the tree.
                if (drIn.Name.Contains("svn"))
                {
                    continue;
                }

                FileInfo[] filesSubNode = drIn.GetFiles("*.xml");
                // A subdirectory becomes a child node only if it holds at least one XML file; its
                // Tag points to "<plmn>.xml" inside it, using the same PLMN as the parent.
                if (filesSubNode.Length > 0)
                {
                    tracer.WriteTraceLine("Add sub node " + drIn.Name);
                    TreeNode subNode = new TreeNode(drIn.Name);
                    subNode.ImageIndex = 2;
                    subNode.SelectedImageIndex = 2;
                    subNode.Tag = drIn.FullName + "\\" + plmn.ToString() + ".xml";

                    topNode.Nodes.Add(subNode);
                }
                else
                {
                    tracer.WriteTraceLine("Ignore sub node " + drIn.Name);
                }
            }

            // The node is added after its children are attached, while FillTree still holds
            // BeginUpdate.
            this.treeViewOpcos.Nodes.Add(topNode);
        }

        /// <summary>
        /// Opens the selected opco files
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event arguments</param>
        private void TreeViewOpcos_DoubleClick(object sender, EventArgs e)
        {
            // Double-clicking empty space leaves SelectedNode null, so the call is skipped.
            if (this.treeViewOpcos.SelectedNode != null)
            {
                this.ShowOpco(this.treeViewOpcos.SelectedNode);
            }
        }

        /// <summary>
        /// Opens the selected opco files
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event arguments</param>
        private void ShowOpcoDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // No null check here; a null node makes ShowOpco throw inside its own try, where the
            // exception is only logged.
            this.ShowOpco(this.treeViewOpcos.SelectedNode);
        }

        /// <summary>
        /// Opens the selected opco files
        /// </summary>
        /// <param name="treeNode">selected node</param>
        private void ShowOpco(TreeNode treeNode)
        {
            Tracer tracer = new Tracer();
            
            try
            {
                // The Tag string set by FillTree or AddOpco drives everything that follows in this
                // method.
                string fileName = (string)treeNode.Tag;
                FileInfo fi = new FileInfo(fileName);
                this.Text = "Show OPCO " + fi.FullName;

                string fileName2 = fi.Name;
                // The PLMN is the file stem: "26202.xml" gives "26202" and parses to 26202, while
                // "Opcos.xml" gives "Opcos", which fails to parse and leads to the else branch.
                string plmnString = fileName2.Substring(0, fileName2.Length - 4);

                int plmn;
                if (int.TryParse(plmnString, out plmn))
                {
                    tracer.WriteTraceLine("Selected " + fileName);

                    // The PLMN must be present in the shared reference list; without an entry, the
                    // file is not read at all.
                    OpcoEntry oe = CheckOpCoFiles.OpcosRef.ReadOpcoEntry(plmn);
                    if (oe != null)
                    {
                        // ReadOpCo gets both the file and the reference entry; a null result is
                        // logged, and the views keep whatever they showed before.
                        OPCO opco = CheckOpCoFiles.ReadOpCo(fileName, oe, tracer);
                        if (opco != null)
                        {
                            this.ShowOpcoData(tracer, fi, plmnString, oe, opco);
                        }
                        else
                        {
                            tracer.WriteErrorLine("FN=" + fileName + ";OPCO=" + oe.ToString() + " not found!");
                        }
                    }
                    else
                    {
                        tracer.WriteErrorLine("FN=" + fileName + ";PLMN=" + plmn.ToString() + " not found!");
                    }
                }
                else
                {
                    // The root file is shown as it is, and every XML file in its directory is
                    // listed as a fragment without filtering.
                    if (fileName.EndsWith("Opcos.xml"))
                    {
                        this.webBrowserComplete.Url = new Uri("file://" + fileName);

                        // Fill list of fragments
                        this.listFragments.Items.Clear();
                        FileInfo[] filesInDirectory = fi.Directory.GetFiles("*.xml");
                        foreach (FileInfo f in filesInDirectory)
                        {
                            tracer.WriteTraceLine("Added " + f.FullName);
                            this.listFragments.Items.Add(f);
                        }

                        // The grids and the property grid are emptied so that data from an earlier
                        // operator is not left beside the root file.
                        this.dataGridViewQualaliaPrograms.Rows.Clear();
                        this.dataGridViewAPNs.Rows.Clear();
                        this.propertyGrid1.SelectedObject = null;
                    }
                    else
                    {
                        tracer.WriteErrorLine("FN=" + fileName + ";PLMN=" + plmnString);
                    }
                }
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Show opco data
        /// </summary>
        /// <param name="tracer">tracer object</param>
        /// <param name="fi">File Information</param>
        /// <param name="plmnString">PLMN String</param>
        /// <param name="oe">opco entry</param>
        /// <param name="opco">opco data</param>
        private void ShowOpcoData(Tracer tracer, FileInfo fi, string plmnString, OpcoEntry oe, OPCO opco)
        {
            // The title shows PLMN, country and partner from the reference entry, followed by the
            // source path.
            this.Text = "Show OPCO " + oe.PLMN + " | " + oe.Country + "  " + oe.PartnerName + " " + fi.FullName;

            string theDestPath = this.TempDirectory + "ShowOpcoData-" + fi.Name;
            CheckOpCoFiles.SaveOpcoSettings(theDestPath, opco);

            this.webBrowserComplete.Url = new Uri("file://" + theDestPath);
            // The property grid edits the live OPCO object; changes made there are not written
            // back by this form.
            this.propertyGrid1.SelectedObject = opco;

            // AddFragments may also point the fragment browser at a matching "Opco-" file, so it
            // runs after the complete view is set.
            this.AddFragments(tracer, fi, plmnString);
            this.AddAPNs(opco);
            this.AddQualaliaPrograms(opco);
        }

        /// <summary>
        /// Add Fragments to list
        /// </summary>
        /// <param name="tracer">Trace object</param>
        /// <param name="fi">File Information</param>
        /// <param name="plmnString">PLMN as string</param>
        private void AddFragments(Tracer tracer, FileInfo fi, string plmnString)
        {
            // The list is cleared first, so it holds only the fragments of the operator currently
            // shown.
            this.listFragments.Items.Clear();
            FileInfo[] filesInDirectory = fi.Directory.GetFiles("*.xml");
            foreach (FileInfo f in filesInDirectory)
            {
                string fileName = f.FullName;
                string name = f.Name;
                name = name.Substring(0, name.Length - 4);

                // Kept are the operator's own "<plmn>.xml", every file starting with "Opco-", and
                // "MarketSegment.xml"; these name checks are case-sensitive.
                if (name == plmnString || name.StartsWith("Opco-") || name == "MarketSegment")
                {
                    tracer.WriteTraceLine("Added " + fileName);
                    this.listFragments.Items.Add(f);

                    // Contains matches the PLMN anywhere in the name; if several "Opco-" files
                    // match, the last one enumerated is the one left in the browser, while the
                    // list itself is shown sorted.
                    if (name.StartsWith("Opco-") && name.Contains(plmnString))
                    {
                        this.webBrowserFragments.Url = new Uri("file://" + fileName);
                    }
                }
                else
                {
                    tracer.WriteTraceLine("Ignored " + fileName);
                }
            }
        }

        /// <summary>
        /// Add QUALALIA Programs to grid
        /// </summary>
        /// <param name="opco">Opco data</param>
        private void AddQualaliaPrograms(OPCO opco)
        {
            this.dataGridViewQualaliaPrograms.Rows.Clear();
            // Each program becomes one row, in list order; the InToolbar value fills the check box
            // column and the enum values are shown as text.
            foreach (QualaliaProgram qualaliaProgram in opco.OpcoButtons.QualaliaProgramList)
            {
                this.dataGridViewQualaliaPrograms.Rows.Add(
                    qualaliaProgram.Name,
                    qualaliaProgram.Text,
                    qualaliaProgram.Tooltip,
                    qualaliaProgram.Path,
                    qualaliaProgram.InToolbar,
                    qualaliaProgram.ProgramType.ToString(),
                    qualaliaProgram.Mode.ToString());
            }
        }

        /// <summary>
        /// Add APNs to grid
        /// </summary>
        /// <param name="opco">Opco data</param>
        private void AddAPNs(OPCO opco)
        {
            this.dataGridViewAPNs.Rows.Clear();
            // Rows follow the order of ApnAccounts; Account and Security are enums shown through
            // ToString.
            foreach (WWANProfile apn in opco.ApnList.ApnAccounts)
            {
                this.dataGridViewAPNs.Rows.Add(
                    apn.Account.ToString(),

                    apn.APN,
                    apn.Name,
                    apn.User,
                    apn.Pass,
                    apn.Security.ToString());
            }
        }

        /// <summary>
        /// Select Text from fragment
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event arguments</param>
        private void ListFragments_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Errors from showing a fragment are logged instead of escaping the UI event.
            Tracer tracer = new Tracer();

            try
            {
                this.ShowFragment();
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Show selected fragment
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event arguments</param>
        private void FragmentMenuShow_Click(object sender, EventArgs e)
        {
            // Unlike the selection handler, this call has no try, so an exception from
            // ShowFragment reaches the caller.
            this.ShowFragment();
        }

        /// <summary>
        /// Edit selected fragment with notepad++
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event arguments</param>
        private void FragmentMenuEdit_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();

            try
            {
                // With nothing selected, the menu does nothing and logs nothing.
                if (this.listFragments.SelectedIndex >= 0)
                {
                    FileInfo fi = (FileInfo)this.listFragments.SelectedItem;
                    if (fi != null && File.Exists(fi.FullName))
                    {
                        // The registry lookup decides the editor: an empty result falls back to
                        // notepad.exe, and a path that exists starts Notepad++ with the file as
                        // argument.
                        string pathNotepad = RegistryData.GetCommandPath("notepad++.exe");
                        if (string.IsNullOrEmpty(pathNotepad))
                        {
                            Process.Start("notepad.exe", fi.FullName);
                        }
                        else if (File.Exists(pathNotepad))
                        {
                            QualaliaProcess process = new QualaliaProcess(pathNotepad, fi.FullName);
                            process.Start();
                        }
                        else
                        {
                            // The registry returned a path, but no file exists there, so no editor
                            // is started.
                            tracer.WriteErrorLine("Cannot find '" + "notepad++.exe" + "' file!");
                        }
                    }
                    else
                    {
                        tracer.WriteErrorLine("Cannot find selected file!");
                    }
                }
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Points the fragment browser at the selected list file; with no selection (index -1) it
        /// does nothing.
        /// </summary>
        private void ShowFragment()
        {
            if (this.listFragments.SelectedIndex >= 0)
            {
                FileInfo fi = (FileInfo)this.listFragments.SelectedItem;
                this.webBrowserFragments.Url = new Uri("file://" + fi.FullName);
            }
        }

        /// <summary>
        /// Set new opco
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event arguments</param>
        private void SetOpCoToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Applies the selected operator without the new-build registry changes.
            this.SetNewOpCo(false);
        }

        /// <summary>
        /// Set new opco
        /// </summary>
        /// <param name="sender">event source</param>
        /// <param name="e">event arguments</param>
        private void SetOpCoNewBuildToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Applies the selected operator and also resets the setup time and writes PLMN and
            // country to the registry, as done in SetOpCo.
            this.SetNewOpCo(true);
        }

        /// <summary>
        /// Set new opco
        /// </summary>
        /// <param name="newBuild">NewBuild</param>
        private void SetNewOpCo(bool newBuild)
        {
            // This returns before any tracer is created, so nothing is logged when no node is
            // selected.
            if (this.treeViewOpcos.SelectedNode == null)
            {
                return;
            }

            Tracer tracer = new Tracer();
            try
            {
                TreeNode treeNode = this.treeViewOpcos.SelectedNode;
                string fileName = (string)treeNode.Tag;

                FileInfo fi = new FileInfo(fileName);
                this.Text = "Set OPCO " + fi.FullName;

                string fileName2 = fi.Name;
                // The PLMN comes from the file stem, as in ShowOpco; the root node's "Opcos" fails
                // to parse and is only logged.
                string plmnString = fileName2.Substring(0, fileName2.Length - 4);

                int plmn;
                if (int.TryParse(plmnString, out plmn))
                {
                    tracer.WriteTraceLine("Selected " + fileName);

                    OpcoEntry oe = CheckOpCoFiles.OpcosRef.ReadOpcoEntry(plmn);
                    if (oe != null)
                    {
                        OPCO opco = CheckOpCoFiles.ReadOpCo(fileName, oe, tracer);
                        if (opco != null)
                        {
                            // The form first shows the data that is about to be applied, so the
                            // views match the prompt that follows.
                            this.ShowOpcoData(tracer, fi, plmnString, oe, opco);

                            // Check against market segment
                            IOpcoData opd = Galrotro.Data.EnvironmentData.GetInstance().Opco;
                            MarketSegmentDef msCur = new MarketSegmentDef();
                            // The market segment definition is read from the directory of the
                            // selected file, which is the top-level or subdirectory folder of that
                            // node.
                            msCur.Read(fi.Directory.FullName + "\\MarketSegment.XML");

                            // Any access value other than ALLOWED stops here, before any prompt or
                            // process change; the return still runs the finally block.
                            if (msCur.Access != MarketSegmentAccess.ALLOWED)
                            {
                                MessageBox.Show(
                                    "Market Segment " + msCur.DisplayName + " is not allowed! ",
                                    "Change OpCo",
                                    MessageBoxButtons.OK,
                                    MessageBoxIcon.Asterisk);
                                return;
                            }

                            string theOpcoMarketSegmentDirectory = opd.GetOpcoRootDirectory(oe.PLMN, oe.Country);
                            string msFolder = fi.Directory.FullName;

                            // Now compared the given market segment with the opco directory  
                            if (msFolder.StartsWith(theOpcoMarketSegmentDirectory))
                            {
                                int offsetMs = theOpcoMarketSegmentDirectory.Length;
                                msFolder = msFolder.Substring(offsetMs);
                                tracer.WriteTraceLine("+MS=" + msFolder);
                            }
                            else
                            {
                                tracer.WriteTraceLine("MS='" + msFolder + "'");
                                // A folder outside the operator root yields an empty market
                                // segment path; the selected operator is still applied.
                                msFolder = string.Empty;
                            }

                            // The prompt names the processes that will be killed. This is checked
                            // again in KillMISALIA, because a process may start or end between the two
                            // checks.
                            DialogResult ask = AskBeforeSetOpCo(oe, msCur);
                            if (ask == DialogResult.Yes)
                            {
                                // The processes are stopped before SetOpCo writes the new
                                // settings.
                                KillMISALIA();

                                tracer.WriteTraceLine("Set OpCo " + oe.ToString());
                                SetOpCo(oe, opd, msFolder, newBuild);
                                // SetOpCo logs its own exceptions and returns normally, so this
                                // confirmation is shown even if writing the settings failed.
                                SetNewOpCoDone(fi.Directory.FullName, opd);
                            }
                        }
                        else
                        {
                            tracer.WriteErrorLine("FN=" + fileName + ";OPCO=" + oe.ToString() + " not found!");
                        }
                    }
                    else
                    {
                        tracer.WriteErrorLine("FN=" + fileName + ";PLMN=" + plmn.ToString() + " not found!");
                    }
                }
                else
                {
                    tracer.WriteErrorLine("FN=" + fileName + ";PLMN=" + plmnString);
                }
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Display change done
        /// </summary>
        /// <param name="newOpCoDirectory">New Opco directory</param>
        /// <param name="opd">Oprator</param>
        private void SetNewOpCoDone(string newOpCoDirectory, IOpcoData opd)
        {
            // The values are read back from opd after SetOpCo, so the dialog shows what the data
            // object now holds.
            DialogResult dr = MessageBox.Show(
                "OpCo changed to " + newOpCoDirectory + Environment.NewLine
                + opd.VF_COUNTRY + " " + opd.VF_PLMN + " " + opd.UserAccount + " MS=" + opd.MarketSegment + Environment.NewLine + Environment.NewLine
                + "Start 'MobileBroadband.exe'?", "OpCo changed to " + opd.VF_COUNTRY + " " + opd.VF_PLMN,
                MessageBoxButtons.YesNo,
                MessageBoxIcon.Question);

            // Yes starts the application path held by the shared environment data; No only closes
            // the dialog.
            if (dr == DialogResult.Yes)
            {
                QualaliaProcess process = new QualaliaProcess(EnvironmentData.GetInstance().FileSystem.MobileConnectApplication);
                process.Start();
            }
        }

        /// <summary>
        /// Kill MobileBroadand.exe
        /// </summary>
        private static void KillMISALIA()
        {
            // The main process is checked and stopped first, then the SMS process; a process that
            // is not running is skipped.
            if (Tools.IsRunning(CommonStrings.MainProcessName))
            {
                Tools.KillProgram(CommonStrings.MainProcessName);
            }

            if (Tools.IsRunning(CommonStrings.SmsProcessName))
            {
                Tools.KillProgram(CommonStrings.SmsProcessName);
            }
        }

        /// <summary>
        /// Ask befor set new OpCo data
        /// </summary>
        /// <param name="oe">opeco entry</param>
        /// <returns>show yes/no message box</returns>
        private DialogResult AskBeforeSetOpCo(OpcoEntry oe, MarketSegmentDef ms)
        {
            // The warning lines are filled in only for processes running at this moment; when
            // neither is running, msg stays empty.
            string msg = string.Empty;

            if (Tools.IsRunning(CommonStrings.MainProcessName))
            {
                msg = CommonStrings.MainProcessName + " will be killed!" + Environment.NewLine;
            }

            if (Tools.IsRunning(CommonStrings.SmsProcessName))
            {
                msg += CommonStrings.SmsProcessName + " will be killed!";
            }

            // The account value and the description are joined with no separator between them.
            string oeStr = oe.PLMN + " in " + oe.Country + " Market Segment " + ms.DisplayName + " with Account=" + ms.Account.ToString() + ms.Description + Environment.NewLine + Environment.NewLine
                + msg + Environment.NewLine
                + "Accept this messabe box (click 'Yes') " + Environment.NewLine + Environment.NewLine
                + "  or" + Environment.NewLine + Environment.NewLine
                + "Abort using the 'No' button!";

            // The box offers only Yes and No; the caller treats everything except Yes as a
            // refusal.
            DialogResult dr = MessageBox.Show(oeStr, "Change OpCo to PLMN=" + oe.PLMN + " in " + oe.Country, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            return dr;
        }

        /// <summary>
        /// Set selected new Opco
        /// </summary>
        /// <param name="oe">Opco entry of selected Opco</param>
        /// <param name="opd">Access function for Opco data</param>
        /// <param name="msFolder">Market Segment folder of selected Opco</param>
        /// <param name="newBuild">NewBuild Flag</param>
        private static void SetOpCo(OpcoEntry oe, IOpcoData opd, string msFolder, bool newBuild)
        {
            Tracer tracer = new Tracer();
            try
            {
                // The operator is set from the reference entry's PLMN, country and SMSC fields,
                // not from the file that was read.
                opd.SetOPCO(oe.PLMN, oe.Country, oe.SmscPhonePrefix, oe.SmscTrunkPrefix, oe.DisplayLocalNumber);

                // An empty msFolder is passed unchanged when the selected folder lay outside the
                // operator root.
                ProfilesData.ChangeMarketSegment(msFolder);

                // Remove all programs
                MobileConnectProfile profile = MisaliaSettings.Profile;
                // The profile reference is taken before the operator programs are removed; its
                // start and exit flags are then set to fixed combined values.
                MisaliaSettings.RemoveOpcoPrograms();
                profile.Gui.Start = QualaliaStartMode.Button | QualaliaStartMode.System;
                profile.Gui.Exit = QualaliaExitMode.NoScanner | QualaliaExitMode.BeforeExit;

                if (newBuild)
                {
                    // The old setup time is read only to be traced before it is overwritten.
                    string userSetupTime = RegistryData.ReadVfUser("SetupTime", true);
                    tracer.WriteTraceLine("userSetupTime=" + userSetupTime);

                    // Clear setup time so that first start will ask for new values
                    userSetupTime = "00000000000000";
                    RegistryData.WriteVfUser("SetupTime", userSetupTime);

                    // In new-build mode the PLMN is written under the common key and the country
                    // under the application key.
                    RegistryData.WriteVfCommon("VF_PLMN", oe.PLMN);

                    RegistryData.WriteVfMISALIA("VF_COUNTRY", oe.Country);
                }

                // This save is reached only if every earlier step succeeded; any exception skips
                // it and is logged.
                MisaliaSettings.Save();
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Opens a modal search over every XML file in the directory of the selected node's file.
        /// </summary>
        private void grepToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Tracer tracer = new Tracer();
            try
            {
                // The return inside try still passes through finally, so the tracer is disposed.
                if (this.treeViewOpcos.SelectedNode == null)
                {
                    return;
                }

                TreeNode treeNode = this.treeViewOpcos.SelectedNode;
                string fileName = (string)treeNode.Tag;
                FileInfo fi = new FileInfo(fileName);

                Grep grep = new Grep(fi.Directory.FullName, "*.xml");
                // ShowDialog blocks until the search window closes; Close then releases the form.
                grep.ShowDialog();
                grep.Close();
                grep = null;
            }
            catch (Exception exc)
            {
                tracer.WriteErrorLine(exc);
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed</param>
        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the child controls are released by
            // base.Dispose.
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Create the controls of the form
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ShowOpCoData));
            DataGridViewCellStyle apnAlternatingStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle programAlternatingStyle = new DataGridViewCellStyle();
            this.splitContainer1 = new SplitContainer();
            this.treeViewOpcos = new TreeView();
            this.TeeeViewMenu = new ContextMenuStrip(this.components);
            this.showOpcoDataToolStripMenuItem = new ToolStripMenuItem();
            this.setOpCoToolStripMenuItem = new ToolStripMenuItem();
            this.setOpCoNewBuildToolStripMenuItem = new ToolStripMenuItem();
            this.grepToolStripMenuItem = new ToolStripMenuItem();
            this.imageList1 = new ImageList(this.components);
            this.tabControl1 = new TabControl();
            this.tabPageXML = new TabPage();
            this.webBrowserComplete = new WebBrowser();
            this.tabPageGrid = new TabPage();
            this.propertyGrid1 = new PropertyGrid();
            this.tabPageFragments = new TabPage();
            this.splitContainer2 = new SplitContainer();
            this.listFragments = new ListBox();
            this.FragmentMenu = new ContextMenuStrip(this.components);
            this.FragmentMenuShow = new ToolStripMenuItem();
            this.FragmentMenuEdit = new ToolStripMenuItem();
            this.webBrowserFragments = new WebBrowser();
            this.tabPageAPNsQualaliaPrograms = new TabPage();
            this.splitContainer3 = new SplitContainer();
            this.dataGridViewAPNs = new DataGridView();
            this.Account = new DataGridViewTextBoxColumn();
            this.APN = new DataGridViewTextBoxColumn();
            this.ApnName = new DataGridViewTextBoxColumn();
            this.User = new DataGridViewTextBoxColumn();
            this.Pass = new DataGridViewTextBoxColumn();
            this.Security = new DataGridViewTextBoxColumn();
            this.dataGridViewQualaliaPrograms = new DataGridView();
            this.ID = new DataGridViewTextBoxColumn();
            this.Button = new DataGridViewTextBoxColumn();
            this.Tooltip = new DataGridViewTextBoxColumn();
            this.Path = new DataGridViewTextBoxColumn();
            this.InToolbar = new DataGridViewCheckBoxColumn();
            this.Type = new DataGridViewTextBoxColumn();
            this.QualaliaMode = new DataGridViewTextBoxColumn();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.TeeeViewMenu.SuspendLayout();
            this.tabControl1.SuspendLayout();
            this.tabPageXML.SuspendLayout();
            this.tabPageGrid.SuspendLayout();
            this.tabPageFragments.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.FragmentMenu.SuspendLayout();
            this.tabPageAPNsQualaliaPrograms.SuspendLayout();
            this.splitContainer3.Panel1.SuspendLayout();
            this.splitContainer3.Panel2.SuspendLayout();
            this.splitContainer3.SuspendLayout();
            ((ISupportInitialize)this.dataGridViewAPNs).BeginInit();
            ((ISupportInitialize)this.dataGridViewQualaliaPrograms).BeginInit();
            this.SuspendLayout();

            // splitContainer1
            this.splitContainer1.Dock = DockStyle.Fill;
            this.splitContainer1.Location = new Point(0, 0);
            this.splitContainer1.Margin = new Padding(4, 4, 4, 4);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Panel1.Controls.Add(this.treeViewOpcos);
            this.splitContainer1.Panel2.Controls.Add(this.tabControl1);
            this.splitContainer1.Size = new Size(1541, 821);
            this.splitContainer1.SplitterDistance = 350;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 0;

            // treeViewOpcos
            this.treeViewOpcos.ContextMenuStrip = this.TeeeViewMenu;
            this.treeViewOpcos.Dock = DockStyle.Fill;
            this.treeViewOpcos.ImageIndex = 0;
            this.treeViewOpcos.ImageList = this.imageList1;
            this.treeViewOpcos.Location = new Point(0, 0);
            this.treeViewOpcos.Margin = new Padding(4, 4, 4, 4);
            this.treeViewOpcos.Name = "treeViewOpcos";
            this.treeViewOpcos.SelectedImageIndex = 0;
            this.treeViewOpcos.Size = new Size(350, 821);
            this.treeViewOpcos.TabIndex = 0;
            this.treeViewOpcos.DoubleClick += new EventHandler(this.TreeViewOpcos_DoubleClick);

            // TeeeViewMenu
            this.TeeeViewMenu.Items.AddRange(new ToolStripItem[]
            {
                this.showOpcoDataToolStripMenuItem,
                this.setOpCoToolStripMenuItem,
                this.setOpCoNewBuildToolStripMenuItem,
                this.grepToolStripMenuItem
            });
            this.TeeeViewMenu.Name = "contextMenuStrip1";
            this.TeeeViewMenu.Size = new Size(233, 92);

            // showOpcoDataToolStripMenuItem
            this.showOpcoDataToolStripMenuItem.Image = Resources.OptionsHS;
            this.showOpcoDataToolStripMenuItem.Name = "showOpcoDataToolStripMenuItem";
            this.showOpcoDataToolStripMenuItem.Size = new Size(232, 22);
            this.showOpcoDataToolStripMenuItem.Text = "Show Opco Data";
            this.showOpcoDataToolStripMenuItem.Click += new EventHandler(this.ShowOpcoDataToolStripMenuItem_Click);

            // setOpCoToolStripMenuItem
            this.setOpCoToolStripMenuItem.Image = Resources.NavForward;
            this.setOpCoToolStripMenuItem.Name = "setOpCoToolStripMenuItem";
            this.setOpCoToolStripMenuItem.Size = new Size(232, 22);
            this.setOpCoToolStripMenuItem.Text = "Set OpCo";
            this.setOpCoToolStripMenuItem.Click += new EventHandler(this.SetOpCoToolStripMenuItem_Click);

            // setOpCoNewBuildToolStripMenuItem
            this.setOpCoNewBuildToolStripMenuItem.Image = Resources.Alerts;
            this.setOpCoNewBuildToolStripMenuItem.Name = "setOpCoNewBuildToolStripMenuItem";
            this.setOpCoNewBuildToolStripMenuItem.Size = new Size(232, 22);
            this.setOpCoNewBuildToolStripMenuItem.Text = "Set OpCo (New Build)";
            this.setOpCoNewBuildToolStripMenuItem.Click += new EventHandler(this.SetOpCoNewBuildToolStripMenuItem_Click);

            // grepToolStripMenuItem
            this.grepToolStripMenuItem.Image = Resources.Zoom_32x32;
            this.grepToolStripMenuItem.Name = "grepToolStripMenuItem";
            this.grepToolStripMenuItem.Size = new Size(232, 22);
            this.grepToolStripMenuItem.Text = "Grep";
            this.grepToolStripMenuItem.Click += new EventHandler(this.grepToolStripMenuItem_Click);

            // imageList1
            this.imageList1.ImageStream = (ImageListStreamer)resources.GetObject("imageList1.ImageStream");
            this.imageList1.TransparentColor = Color.Transparent;
            this.imageList1.Images.SetKeyName(0, "services.ico");
            this.imageList1.Images.SetKeyName(1, "eventlogWarn.ico");
            this.imageList1.Images.SetKeyName(2, "Utility_VBScript.ico");
            this.imageList1.Images.SetKeyName(3, "UI_WebUserControl.ico");

            // tabControl1
            this.tabControl1.Controls.Add(this.tabPageXML);
            this.tabControl1.Controls.Add(this.tabPageGrid);
            this.tabControl1.Controls.Add(this.tabPageFragments);
            this.tabControl1.Controls.Add(this.tabPageAPNsQualaliaPrograms);
            this.tabControl1.Dock = DockStyle.Fill;
            this.tabControl1.Location = new Point(0, 0);
            this.tabControl1.Margin = new Padding(4, 4, 4, 4);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new Size(1186, 821);
            this.tabControl1.TabIndex = 0;

            // tabPageXML
            this.tabPageXML.Controls.Add(this.webBrowserComplete);
            this.tabPageXML.Location = new Point(4, 25);
            this.tabPageXML.Margin = new Padding(4, 4, 4, 4);
            this.tabPageXML.Name = "tabPageXML";
            this.tabPageXML.Padding = new Padding(4, 4, 4, 4);
            this.tabPageXML.Size = new Size(1178, 792);
            this.tabPageXML.TabIndex = 0;
            this.tabPageXML.Text = "Complete XML";
            this.tabPageXML.UseVisualStyleBackColor = true;

            // webBrowserComplete
            this.webBrowserComplete.Dock = DockStyle.Fill;
            this.webBrowserComplete.Location = new Point(4, 4);
            this.webBrowserComplete.Margin = new Padding(4, 4, 4, 4);
            this.webBrowserComplete.MinimumSize = new Size(27, 25);
            this.webBrowserComplete.Name = "webBrowserComplete";
            this.webBrowserComplete.Size = new Size(1170, 784);
            this.webBrowserComplete.TabIndex = 0;

            // tabPageGrid
            this.tabPageGrid.Controls.Add(this.propertyGrid1);
            this.tabPageGrid.Location = new Point(4, 25);
            this.tabPageGrid.Margin = new Padding(4, 4, 4, 4);
            this.tabPageGrid.Name = "tabPageGrid";
            this.tabPageGrid.Padding = new Padding(4, 4, 4, 4);
            this.tabPageGrid.Size = new Size(1177, 792);
            this.tabPageGrid.TabIndex = 1;
            this.tabPageGrid.Text = "Property Grid (complete)";
            this.tabPageGrid.UseVisualStyleBackColor = true;

            // propertyGrid1
            this.propertyGrid1.Dock = DockStyle.Fill;
            this.propertyGrid1.Location = new Point(4, 4);
            this.propertyGrid1.Margin = new Padding(4, 4, 4, 4);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new Size(1169, 784);
            this.propertyGrid1.TabIndex = 0;

            // tabPageFragments
            this.tabPageFragments.Controls.Add(this.splitContainer2);
            this.tabPageFragments.Location = new Point(4, 25);
            this.tabPageFragments.Margin = new Padding(4, 4, 4, 4);
            this.tabPageFragments.Name = "tabPageFragments";
            this.tabPageFragments.Size = new Size(1178, 792);
            this.tabPageFragments.TabIndex = 2;
            this.tabPageFragments.Text = "XML Fragments";
            this.tabPageFragments.UseVisualStyleBackColor = true;

            // splitContainer2
            this.splitContainer2.Dock = DockStyle.Fill;
            this.splitContainer2.Location = new Point(0, 0);
            this.splitContainer2.Margin = new Padding(4, 4, 4, 4);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Panel1.Controls.Add(this.listFragments);
            this.splitContainer2.Panel2.Controls.Add(this.webBrowserFragments);
            this.splitContainer2.Size = new Size(1178, 792);
            this.splitContainer2.SplitterDistance = 322;
            this.splitContainer2.SplitterWidth = 5;
            this.splitContainer2.TabIndex = 0;

            // listFragments
            this.listFragments.ContextMenuStrip = this.FragmentMenu;
            this.listFragments.Dock = DockStyle.Fill;
            this.listFragments.FormattingEnabled = true;
            this.listFragments.ItemHeight = 16;
            this.listFragments.Location = new Point(0, 0);
            this.listFragments.Margin = new Padding(4, 4, 4, 4);
            this.listFragments.Name = "listFragments";
            this.listFragments.Size = new Size(322, 788);
            this.listFragments.Sorted = true;
            this.listFragments.TabIndex = 0;
            this.listFragments.SelectedIndexChanged += new EventHandler(this.ListFragments_SelectedIndexChanged);

            // FragmentMenu
            this.FragmentMenu.Items.AddRange(new ToolStripItem[]
            {
                this.FragmentMenuShow,
                this.FragmentMenuEdit
            });
            this.FragmentMenu.Name = "contextMenuStrip1";
            this.FragmentMenu.Size = new Size(153, 70);

            // FragmentMenuShow
            this.FragmentMenuShow.Image = Resources.Zoom_32x32;
            this.FragmentMenuShow.Name = "FragmentMenuShow";
            this.FragmentMenuShow.Size = new Size(152, 22);
            this.FragmentMenuShow.Text = "Show";
            this.FragmentMenuShow.Click += new EventHandler(this.FragmentMenuShow_Click);

            // FragmentMenuEdit
            this.FragmentMenuEdit.Image = Resources.EditInformationHS;
            this.FragmentMenuEdit.Name = "FragmentMenuEdit";
            this.FragmentMenuEdit.Size = new Size(152, 22);
            this.FragmentMenuEdit.Text = "Edit";
            this.FragmentMenuEdit.Click += new EventHandler(this.FragmentMenuEdit_Click);

            // webBrowserFragments
            this.webBrowserFragments.Dock = DockStyle.Fill;
            this.webBrowserFragments.Location = new Point(0, 0);
            this.webBrowserFragments.Margin = new Padding(4, 4, 4, 4);
            this.webBrowserFragments.MinimumSize = new Size(27, 25);
            this.webBrowserFragments.Name = "webBrowserFragments";
            this.webBrowserFragments.Size = new Size(851, 792);
            this.webBrowserFragments.TabIndex = 0;

            // tabPageAPNsQualaliaPrograms
            this.tabPageAPNsQualaliaPrograms.Controls.Add(this.splitContainer3);
            this.tabPageAPNsQualaliaPrograms.Location = new Point(4, 25);
            this.tabPageAPNsQualaliaPrograms.Margin = new Padding(4, 4, 4, 4);
            this.tabPageAPNsQualaliaPrograms.Name = "tabPageAPNsQualaliaPrograms";
            this.tabPageAPNsQualaliaPrograms.Size = new Size(1177, 792);
            this.tabPageAPNsQualaliaPrograms.TabIndex = 5;
            this.tabPageAPNsQualaliaPrograms.Text = "APN's and QualaliaPrograms";
            this.tabPageAPNsQualaliaPrograms.UseVisualStyleBackColor = true;

            // splitContainer3
            this.splitContainer3.Dock = DockStyle.Fill;
            this.splitContainer3.Location = new Point(0, 0);
            this.splitContainer3.Margin = new Padding(4, 4, 4, 4);
            this.splitContainer3.Name = "splitContainer3";
            this.splitContainer3.Orientation = Orientation.Horizontal;
            this.splitContainer3.Panel1.Controls.Add(this.dataGridViewAPNs);
            this.splitContainer3.Panel2.Controls.Add(this.dataGridViewQualaliaPrograms);
            this.splitContainer3.Size = new Size(1177, 792);
            this.splitContainer3.SplitterDistance = 331;
            this.splitContainer3.SplitterWidth = 5;
            this.splitContainer3.TabIndex = 0;

            // dataGridViewAPNs
            this.dataGridViewAPNs.AllowUserToAddRows = false;
            this.dataGridViewAPNs.AllowUserToDeleteRows = false;
            apnAlternatingStyle.BackColor = Color.FromArgb(255, 255, 192);
            this.dataGridViewAPNs.AlternatingRowsDefaultCellStyle = apnAlternatingStyle;
            this.dataGridViewAPNs.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewAPNs.Columns.AddRange(new DataGridViewColumn[]
            {
                this.Account,
                this.APN,
                this.ApnName,
                this.User,
                this.Pass,
                this.Security
            });
            this.dataGridViewAPNs.Dock = DockStyle.Fill;
            this.dataGridViewAPNs.Location = new Point(0, 0);
            this.dataGridViewAPNs.Margin = new Padding(4, 4, 4, 4);
            this.dataGridViewAPNs.MultiSelect = false;
            this.dataGridViewAPNs.Name = "dataGridViewAPNs";
            this.dataGridViewAPNs.ReadOnly = true;
            this.dataGridViewAPNs.RowTemplate.Height = 24;
            this.dataGridViewAPNs.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewAPNs.Size = new Size(1177, 331);
            this.dataGridViewAPNs.TabIndex = 2;

            // Account
            this.Account.HeaderText = "Account";
            this.Account.Name = "Account";
            this.Account.ReadOnly = true;

            // APN
            this.APN.HeaderText = "APN";
            this.APN.Name = "APN";
            this.APN.ReadOnly = true;
            this.APN.Width = 160;

            // ApnName
            this.ApnName.HeaderText = "Name";
            this.ApnName.Name = "Name";
            this.ApnName.ReadOnly = true;

            // User
            this.User.HeaderText = "User";
            this.User.Name = "User";
            this.User.ReadOnly = true;

            // Pass
            this.Pass.HeaderText = "Pass";
            this.Pass.Name = "Pass";
            this.Pass.ReadOnly = true;

            // Security
            this.Security.HeaderText = "Security";
            this.Security.Name = "Security";
            this.Security.ReadOnly = true;
            this.Security.Width = 140;

            // dataGridViewQualaliaPrograms
            this.dataGridViewQualaliaPrograms.AllowUserToAddRows = false;
            this.dataGridViewQualaliaPrograms.AllowUserToDeleteRows = false;
            programAlternatingStyle.BackColor = Color.FromArgb(255, 255, 192);
            this.dataGridViewQualaliaPrograms.AlternatingRowsDefaultCellStyle = programAlternatingStyle;
            this.dataGridViewQualaliaPrograms.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewQualaliaPrograms.Columns.AddRange(new DataGridViewColumn[]
            {
                this.ID,
                this.Button,
                this.Tooltip,
                this.Path,
                this.InToolbar,
                this.Type,
                this.QualaliaMode
            });
            this.dataGridViewQualaliaPrograms.Dock = DockStyle.Fill;
            this.dataGridViewQualaliaPrograms.Location = new Point(0, 0);
            this.dataGridViewQualaliaPrograms.Margin = new Padding(4, 4, 4, 4);
            this.dataGridViewQualaliaPrograms.MultiSelect = false;
            this.dataGridViewQualaliaPrograms.Name = "dataGridViewQualaliaPrograms";
            this.dataGridViewQualaliaPrograms.ReadOnly = true;
            this.dataGridViewQualaliaPrograms.RowTemplate.Height = 24;
            this.dataGridViewQualaliaPrograms.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewQualaliaPrograms.Size = new Size(1177, 456);
            this.dataGridViewQualaliaPrograms.TabIndex = 2;

            // ID
            this.ID.Frozen = true;
            this.ID.HeaderText = "ID";
            this.ID.Name = "ID";
            this.ID.ReadOnly = true;

            // Button
            this.Button.Frozen = true;
            this.Button.HeaderText = "Button";
            this.Button.Name = "Button";
            this.Button.ReadOnly = true;

            // Tooltip
            this.Tooltip.HeaderText = "Tooltip";
            this.Tooltip.Name = "Tooltip";
            this.Tooltip.ReadOnly = true;
            this.Tooltip.Width = 300;

            // Path
            this.Path.HeaderText = "Path";
            this.Path.Name = "Path";
            this.Path.ReadOnly = true;
            this.Path.Width = 110;

            // InToolbar
            this.InToolbar.HeaderText = "InToolbar";
            this.InToolbar.Name = "InToolbar";
            this.InToolbar.ReadOnly = true;
            this.InToolbar.Width = 70;

            // Type
            this.Type.HeaderText = "Type";
            this.Type.Name = "Type";
            this.Type.ReadOnly = true;

            // QualaliaMode
            this.QualaliaMode.HeaderText = "Mode";
            this.QualaliaMode.Name = "QualaliaMode";
            this.QualaliaMode.ReadOnly = true;

            // ShowOpCoData
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1541, 821);
            this.Controls.Add(this.splitContainer1);
            this.Icon = (Icon)resources.GetObject("$this.Icon");
            this.Margin = new Padding(4, 4, 4, 4);
            this.Text = "Show OPCO Files";
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.TeeeViewMenu.ResumeLayout(false);
            this.tabControl1.ResumeLayout(false);
            this.tabPageXML.ResumeLayout(false);
            this.tabPageGrid.ResumeLayout(false);
            this.tabPageFragments.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.FragmentMenu.ResumeLayout(false);
            this.tabPageAPNsQualaliaPrograms.ResumeLayout(false);
            this.splitContainer3.Panel1.ResumeLayout(false);
            this.splitContainer3.Panel2.ResumeLayout(false);
            this.splitContainer3.ResumeLayout(false);
            ((ISupportInitialize)this.dataGridViewAPNs).EndInit();
            ((ISupportInitialize)this.dataGridViewQualaliaPrograms).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Entry of a file list
        /// </summary>
        public class Entry
        {
            /// <summary>
            /// Initializes a new instance of the Entry class.
            /// </summary>
            /// <param name="file">File information</param>
            public Entry(FileInfo file)
            {
                // The constructor does not check the file for null; ToString below dereferences
                // it.
                this.File = file;
            }

            /// <summary>
            /// Gets or sets the file information
            /// </summary>
            public FileInfo File { get; set; }

            /// <summary>
            /// Returns the name of the file
            /// </summary>
            /// <returns>file name</returns>
            public override string ToString()
            {
                // Only the bare file name is returned, without directory, so a list shows
                // "26202.xml" rather than the full path.
                return this.File.Name;
            }
        }
    }
}
