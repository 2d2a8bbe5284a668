// Stand-in for the Windows API Code Pack's jump list (Microsoft.WindowsAPICodePack.Taskbar in
// Microsoft.WindowsAPICodePack.Shell.dll), written from the callers (054's JumpListPresenter). The
// Windows taskbar is a host these machines lack: the list keeps the user tasks it is given, and
// Refresh puts them on the stand-in taskbar (ShownTasks), as Windows shows them on the next open.
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.Shell;

namespace Microsoft.WindowsAPICodePack.Taskbar
{
    public abstract class JumpListTask
    {
    }

    /// <summary>
    /// A task that starts Path with Arguments; Title is the text the list shows.
    /// </summary>
    public class JumpListLink : JumpListTask
    {
        public JumpListLink(string pathValue, string titleValue)
        {
            Path = pathValue;
            Title = titleValue;
        }

        public string Path { get; set; }
        public string Title { get; set; }
        public string Arguments { get; set; }
        public IconReference IconReference { get; set; }
    }

    public class JumpListSeparator : JumpListTask
    {
    }

    public class JumpList
    {
        private readonly List<JumpListTask> userTasks = new List<JumpListTask>();

        public static JumpList CreateJumpList()
        {
            return new JumpList();
        }

        /// <summary>
        /// The tasks the last Refresh put on the taskbar.
        /// </summary>
        public IList<JumpListTask> ShownTasks { get; private set; } = new JumpListTask[0];

        public void AddUserTasks(params JumpListTask[] tasks)
        {
            userTasks.AddRange(tasks);
        }

        public void ClearAllUserTasks()
        {
            userTasks.Clear();
        }

        public void Refresh()
        {
            ShownTasks = userTasks.ToArray();
        }
    }
}
