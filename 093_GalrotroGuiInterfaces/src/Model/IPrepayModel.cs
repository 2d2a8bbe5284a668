/*
 * Declares the prepay model with custom programs, an HTML page and USSD availability. It also
 * exposes four custom group names and can start a connection check with a callback. Programs run
 * either by IProgram or by destination, type and unique id.
 */
using Galrotro.Core.Contracts;
using System.Collections.Generic;
using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Base.Contracts;

namespace Galrotro.Gui.Interfaces.Model
{
  public interface IPrepayModel : IModel
  {
    bool HasPrepay { get; }

    IList<IProgram> CustomPrograms { get; }

    event Action<Uri> DisplayHtml;

    Uri HtmlPage { get; }

    event Action QualaliaProgramsUpdated;

    event Action<bool> UssdEnabled;

    string CustomViewName { get; }

    bool IsUssdAvailable { get; }

    void Execute(IProgram program);

    /// <summary>
    /// Group names come as four fixed properties, not a list, so adding a group changes this
    /// interface.
    /// </summary>
    string CustomViewGroupName1 { get; }
    string CustomViewGroupName2 { get; }
    string CustomViewGroupName3 { get; }
    string CustomViewGroupName4 { get; }
    bool ShowGroupNamesOnView { get; }

    void StartConnectionCheck(Action callback);

    void Execute(L0Destination createIn, L0ApplicationType programType, Guid uniqueId);
  }
}
