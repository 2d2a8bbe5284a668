namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Values 0 to 3.
    /// </summary>
    public enum L0ApplicationType
    {
        User = 0,
        OpCo = 1,
        SmsApplication = 2,
        VpnClient = 3,
        SMS = SmsApplication,
        DataExchange = OpCo,
        Opco = OpCo,
        Sms = SmsApplication,
        VPN = VpnClient,

        // Names the core and the GUI use
        SMSApplication = SmsApplication,
        VPNApplication = VpnClient,
        Vpn = VpnClient,
        _VirtualPrivateNetwork = VpnClient,
        OpCoProgram = OpCo,
        ExternalProgram = User,
        Program = User,
        Shortcut = User,
        Application = User,

        // Names the GUI views use
        ExternalVpnProgram = VpnClient,
        FavProgram = User,

        // Names the taskbar view uses
        ExternalQUALALIAExe = 4,

        // Names the application host uses
        client = 100,
        email = 101,

        // Names the GUI models (006, 028, 047) use
        App = User,
        Qualalia = OpCo,

        // Names the shortcut models (057) use
        URL = OpCo,
        TestTabAccountMenu = OpCo,
        BuiltIn = ExternalQUALALIAExe,
        Update = 5,

        // Names the shortcut page (126) uses
        Executable = User,
        Web = URL,
        Document = 102,
        DatabaseQuery = 103,
        Composite = 104,
    }
}
