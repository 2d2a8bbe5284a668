/*
 * Declares the view side of the log viewer: user actions are raised as events, while the form's
 * grid, topic tree, cursor, selected paths and log stream are exposed as settable properties so
 * another object can read and update the form directly.
 */
using System;
using System.Windows.Forms;
using System.Collections;

namespace Galrotro.MisaliaDebug
{
    public interface ILogView
    {
        event EventHandler<JumpEventArgs> JumpToLineInLogFile;
        event EventHandler<TimeStampEventArgs> SupplyTimeIntervall;
        event EventHandler OnFilterApplication;
        event EventHandler OnConfigSelection;
        event EventHandler OnSelectFile;
        event EventHandler OnShowSelection;
        event EventHandler OnSaveSelection;
        event EventHandler OnCloseView;

        Tree KeyInformation { get; set; }

        void SetStream(ArrayList content);
        System.IO.Stream SelectLogfileFromDialog();
        void SaveFile();
        /// <summary>
        /// Takes an ILogModel as an argument, so loading a file can go through that model.
        /// </summary>
        void LoadFile(ILogModel model);

        void ShowView();
        void HideView();
        Cursor Cursor { get; set; }
        DataGridView Data { get; set; }
        TreeView Topics { get; set; }

        string ConfigPath { get; }
        string LogPath { get; }

        System.IO.Stream LogFileContent { get; set; }

        void Reload();
        void DisableButtons();
        void EnableButtons();
    }
}
