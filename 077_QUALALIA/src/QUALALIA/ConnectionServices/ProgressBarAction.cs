/*
 * Progress bar actions, where Unknown is zero and so is the default value.
 */
namespace QUALALIA.ConnectionServices
{
    #region ProgressBarAction

    internal enum ProgressBarAction
    {
        Unknown = 0,
        ManuallySelectOperator,
    }

    #endregion ProgressBarAction
}
