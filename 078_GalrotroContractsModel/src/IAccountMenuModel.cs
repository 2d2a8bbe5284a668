using System.Collections.Generic;

using Galrotro.Core.Contracts;
using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Interface for account (enter PIN dialog) program integration.
  /// </summary>
  public interface IAccountMenuModel
  {
    /// <summary>
    /// Event fired when any aspect of the account menu options is changed.
    /// </summary>
    event MisaliaAction UpdateAccountMenu;
    /// <summary>
    /// Event fired when IsUssdEnable is changed.
    /// </summary>
    event MisaliaAction UssdEnabledChanged;
    /// <summary>
    /// Programs that should be displayed in the account menu.
    /// </summary>
    IEnumerable<IProgram> AccountMenuPrograms { get; }

    /// <summary>
    /// Indicates whether ussd is enabled or not.
    /// </summary>
    bool UssdEnabled { get; }

    /// <summary>
    /// Indicates whether ussd should be visible.
    /// </summary>
    bool UssdVisible{get;}

    /// <summary>
    /// Execute program via integration interface.
    /// </summary>
    /// <param name="program">
    /// The program to execute. IntegrationPoint.Account needs to be included among the integration points.
    /// </param>
    void ExecuteProgram(IProgram program);
  }
}
