/*
 * Contract for the device side of a mobile connection: OpCode lifecycle signals, network
 * selection, SIM PIN and PUK handling, reads of connection and event data, SIM and device lists,
 * and radio technology choice exchanged as PreferredWanConnection flags.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Galrotro.Data
{
    [ComVisible(false)]
    public interface IMobileConnectionServices
    {
        void Signal(OpCode operation);
        void SelectWan(int operatorID, ConnectionType connectionType);
        void EnterPin(String pin);
        void EnterPuk(String puk, String newPin);
        bool ChangePin(String oldPin, String newPin);
        bool SetIsPinRequested(String pin, Boolean request);
        ConnectionData ReadMobileConnectionData();
        EventData ReadEventData();
        void ShowMessage(Exception ex);
        List<SimCard> GetClonedSims();
        List<WanDevice> GetClonedDevices();
        void SetSavePin(Boolean savePin);
        PreferredWanConnection GetSupportedRat();
        void SetPreferredRat(PreferredWanConnection preferredWanConnection);
    }
}
