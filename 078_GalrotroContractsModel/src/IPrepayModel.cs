using System;
using System.Collections.Generic;

using Galrotro.Contracts.Common;

using Galrotro.Core.Contracts;

using Galrotro.Base.Contracts;

namespace Galrotro.Contracts.Model
{
  /// <summary>
  /// Prepaid balance page, custom programs and USSD availability.
  /// </summary>
  public interface IPrepayModel : IModel
  {
    bool HasPrepay { get; }

    /// <summary>
    /// Gives the view the page address to show.
    /// </summary>
    event Action<Uri> DisplayHtml;
    event MisaliaAction QualaliaProgramsUpdated;
    /// <summary>
    /// Carries the new USSD enabled state.
    /// </summary>
    event Action<bool> UssdEnabled;

    IList<IProgram> CustomPrograms { get; }

    Uri HtmlPage { get; }
    string CustomViewName { get; }

    /// <summary>
    /// Determines if the Ussd is available
    /// </summary>
    bool IsUssdAvailable { get; } 
    
    /// <summary>
    /// Four fixed group names; ShowGroupNamesOnView controls whether they are shown.
    /// </summary>
    string CustomViewGroupName1 { get; }
    string CustomViewGroupName2 { get; }
    string CustomViewGroupName3 { get; }
    string CustomViewGroupName4 { get; }
    bool ShowGroupNamesOnView { get; }

    void Execute(IProgram program);

    /// <summary>
    /// This method starts checking whether we have connection.
    /// If Gus or Hon connection has been established execute the 
    /// program, otherwise display the createConnectionForm on
    /// anchorpointConnectionForm ToppanelTabpage.
    /// </summary>
    void StartConnectionCheck(MisaliaAction callback);

    /// <summary>
    /// The program is identified by destination, application type and unique id.
    /// </summary>
    void Execute(L0Destination createIn, L0ApplicationType programType, Guid uniqueId);
  }
}
