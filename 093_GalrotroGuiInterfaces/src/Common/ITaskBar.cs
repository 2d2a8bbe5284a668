/*
 * Declares what the GUI can ask of the taskbar: a progress bar, thumbnails, overlay icons and a
 * jump list built from a ToolStrip. It also declares the model that wires these parts together and
 * a remote access hook. ITaskBar extends ITaskBarProgressBar, so one taskbar object can fill both
 * roles.
 */
using System.Drawing;
using System.Windows.Forms;
using System;

namespace Galrotro.Gui.Interfaces.Common
{
  public interface ITaskBarProgressBar
  {
    void InitProgressbar(System.IntPtr handle, int appId);
    void DeinitProgressbar();
    void SetProgressbar(int maxValue, int currentValue);
  }

  public interface ITaskBar : ITaskBarProgressBar
  {
    bool IsPlatformSupported { get; }
    void InitializeThumbnail(IntPtr stdHandle, IntPtr advHandle, Image displayImage, string text, IJumpListTool tool);
    void AddThumbnail(Image image, string displayText);
    void AddThumbnail(Icon icon, string displayText);
    void AddBalloonThumbnail(IntPtr handle, Icon image);
    void HideThumbnail();
    void ShowThumbnail();
    bool GenerateJumpList(ToolStrip contextMenu);
    void RemoveJumpList();
    IntPtr ViewHandle { get; set; }
    IBalloonView BalloonView { get; }

    void SetOverlayIcon(Image overlay);
    void SetOverlayIcon(Icon overlay);

    void IndicateSwitching();

    ToolStrip JumpListContainer { get; set;}

    event Action<ToolStripMenuItem> StartProgram;
	void AdjustThumbnail(IService service, ToolStripMenuItem item);
	event Action AdjustJumpList;
  }

  public interface ITaskbarModel
  {
    /// <summary>
    /// Takes the taskbar and the progress bar as separate arguments. Every ITaskBar is also an
    /// ITaskBarProgressBar, so the same object may be passed for both.
    /// </summary>
    void InitTaskBarFeatures(bool isSupported, INotificationArea notification, ITaskBar taskBar, ITaskBarProgressBar progressbar, IBalloonView balloon);
    INotificationModel NotificationModel { get; set; }
    ITaskBar Taskbar { get; }

    event Action StartProgressbar;
    event Action FinishProgressbar;
    
    string TaskbarAssemblyName { get; }
  }

  public interface ITaskBarRemoteAccess
  {
    void SetFunction(string functionalTab);
    void LogException(Exception ex);
  }
}
