namespace Galrotro.View.Connection
{
  using Galrotro.Gui.Interfaces.Common;

  /// <summary>
  ///     Provides Security Settings of a Mobile Connection View
  /// </summary>
  internal interface ISecurityMobileConnectionProfileView
  {
    #region Methods

    /// <summary>
    /// Create controls
    /// </summary>
    void CreateControls();

    /// <summary>
    ///     Preset Security Settings
    /// </summary>
    /// <param name="securitySettings">Profile security settings</param>
    void Preset(ISecuritySettings securitySettings);

    /// <summary>
    ///     Update security settings
    /// </summary>
    /// <param name="securitySettings">Profile security settings</param>
    void UpdateSettings(ISecuritySettings securitySettings);

    #endregion
  }
}
