using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    /// <summary>
    /// Static tick source. JalnetiaTickCountProvider must be set before TickCount is read, or the read
    /// throws NullReferenceException.
    /// </summary>
    static class JalnetiaTickCount
    {
        #region Internal Methods

        internal static IJalnetiaTickProvider JalnetiaTickCountProvider { get; set; }
        #endregion Internal Methods

        #region Internal Properties

        internal static long TickCount
        {
            get { return JalnetiaTickCountProvider.GetTickCount(); }
        }
        #endregion Internal Properties
    }
}
