namespace Galrotro.Gui.Interfaces.Common
{
  /// <summary>
  /// Types of question dialogs.
  /// </summary>
  public enum QuestionType
  {
    /// <summary>
    /// Displays a two buttons a 'confirm' and 'cancel'
    /// </summary>
    TwoFixedButtons,

    /// <summary>
    /// Three buttons, Yes, No, and an optional one at the bottom right: OK/Close/Continue/...
    /// </summary>
    ThreeVariableButtons,
  }
}
