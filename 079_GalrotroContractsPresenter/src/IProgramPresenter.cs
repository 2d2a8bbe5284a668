/*
 * Declares the program operations a presenter implements; every member returns void, and most take
 * a string or an IOption from the model namespace.
 */
using Galrotro.Contracts.Model;

namespace Galrotro.Contracts.Presenter
{
    public interface IProgramPresenter
    {
        void CreateNewProgram();
        void DeleteProgram();

        // Members the program commands call
        void BrowseProgram();
        void ChangeProgramParameters(string parameters);
        void ChangeProgramTooltip(string tooltip);
        void LabelProgram(string label);
        void NoneVPN();
        void NoneWLAN();
        void SelectOtherVpn(IOption option);
        /// <summary>
        /// Takes both a client string and an option, unlike the single-argument members around it.
        /// </summary>
        void ExecuteVpnOption(string client, IOption option);
        void ExecuteWlanOption(string client, IOption option);
        void ShowIntegrationOptions();
        void SwichUsingCisco(IOption option);
        void SwichUsingVpn(string client);
    }
}
