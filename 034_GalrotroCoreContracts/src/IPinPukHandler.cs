/*
 * Declares the PIN and PUK prompt contract. Events ask a listener for a PIN, a PUK or a new PIN
 * and show or remove a progress bar, and the methods start entry.
 */
using Galrotro.Core.Contracts;
using System;

namespace Galrotro.Core.Contracts
{
    public interface IPinPukHandler
    {
        event Action<IEnterOrTogglePinArguments> EnterPinRequired;

        event Action<IEnterPukArguments> EnterPukRequired;

        event Action<IEnterNewPinArguments> EnterNewPinRequired;

        event Action ShowEnterPinProgressBar;

        event Action RemoveEnterPinProgressBar;

        void EnterPin();

        void EnterPuk();

        void EnterPinOrPuk(bool pinIsRequired);
    }
} // Galrotro.Core.Contracts
