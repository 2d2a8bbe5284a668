/*
 * Pairs a provider status snapshot with a success flag and a reason, all set once through the
 * constructor.
 */
namespace Galrotro.Core.Interfaces
{
    internal class ProviderStatusChangeData
    {
        /// <summary>
        /// Like the two below, this is private, so only this class can read it.
        /// </summary>
        private ProviderStatusData Status{get;set;}
        private bool Success{get;set;}
        private string Reason {get;set;}
        
        
        public ProviderStatusChangeData(ProviderStatusData s, bool sc, string r)
        {
            this.Status = s;
            this.Success = sc;
            this.Reason = r;
        }
    }
}
