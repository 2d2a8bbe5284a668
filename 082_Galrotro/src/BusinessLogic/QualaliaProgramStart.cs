/*
 * Routes launch requests for configured programs to an action: starting the SMS app, connecting
 * the VPN, checking the balance, requesting a prepaid top-up, opening the market segment dialog,
 * or a plain Start with a profile. Requests arrive two ways: through StartProgram, which picks the
 * action by program type and then by name, and through the user buttons' OnStart event, which the
 * constructor subscribes to and which looks the button up by name. Both paths share the injected
 * services and the settings profiles. Tracers log each request, and StartProgram logs and swallows
 * any failure.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.BusinessLogic
{
    /// <summary>
    /// The OnStart subscription keeps a reference to this instance for as long as the user buttons
    /// object lives.
    /// </summary>
    internal class QualaliaProgramStart
    {
        private readonly IL2MobileCore mobileCore;
        private readonly IVpnHandler vpnHandler;
        private readonly IAccountAndMarketSegmentRequester accountAndMarketSegmentRequester;
        private readonly IMessageDistributor messageDistributor;
        /// <summary>
        /// Captured once at construction, so StartQualaliaProgram keeps using this profile even if
        /// MisaliaSettings.Profile is replaced, while UserButtons_OnStart and ViewBalance read
        /// MisaliaSettings.Profile at call time.
        /// </summary>
        private readonly MobileConnectProfile mobileConnectProfile;
        private readonly IVoucherData voucherTopUpData;
        private readonly ISmsAppStarter smsAppStarter;

        internal QualaliaProgramStart(
            IL2MobileCore mobileCore,
            IVpnHandler vpnHandler,
            IAccountAndMarketSegmentRequester accountAndMarketSegmentRequester,
            IMessageDistributor messageDistributor,
            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Not needed.")]ISmsAppStarter smsAppStarter,
            [SuppressMessage("Microsoft.Reliability", "CA2000:DisposeObjectsBeforeLosingScope", Justification = "Should not be disposed of here.")]IVoucherData voucherData)
        {
            this.mobileCore = mobileCore;
            this.vpnHandler = vpnHandler;
            this.accountAndMarketSegmentRequester = accountAndMarketSegmentRequester;
            this.messageDistributor = messageDistributor;
            this.smsAppStarter = smsAppStarter;
            this.voucherTopUpData = voucherData;
            this.mobileConnectProfile = MisaliaSettings.Profile;
            // Button presses from the profile arrive in UserButtons_OnStart, not in StartProgram.
            MisaliaSettings.Profile.UserButtons.OnStart += UserButtons_OnStart;
        }

        internal void StartProgram(IProgram program)
        {
            var prog = program as IProgramEx;
            // Programs that are not IProgramEx or carry no QualaliaProgram are ignored without logging.
            if (ReferenceEquals(prog, null) || ReferenceEquals(prog.QualaliaProgram, null)) return;

            var qualaliaProg = prog.QualaliaProgram;
            using (var tracer = new Tracer(qualaliaProg.Name))
            {
                try
                {
                    // Sms and Vpn types are handled here; every other type, Program included, goes
                    // to StartQualaliaProgram.
                    switch (qualaliaProg.ProgramType)
                    {
                        case L0ApplicationType.Sms:
                            smsAppStarter.StartSmsApplication();
                            break;

                        case L0ApplicationType.Vpn:
                            var connecting = this.IsMobileConnectedOrConnectingOrDisconnecting();                            

                            // The argument is true only when the mobile link is idle; for example,
                            // state Connecting gives connecting true, so ConnectVpn(false) is
                            // called.
                            vpnHandler.ConnectVpn(!connecting);
                            break;
                            
                        default:
                            StartQualaliaProgram(qualaliaProg);
                            break;
                    }
                }
                catch (Exception x)
                {
                    tracer.WriteErrorLine(x);
                    // Every failure is traced, but only QualaliaException and OneParamException are
                    // shown to the user; other exceptions stay in the log.
                    if (x is QualaliaException || x is OneParamException)
                    {
                        this.messageDistributor.DistributeError(x);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for Connected, Connecting and Disconnecting, false for any other state; a
        /// failure reading the state is logged and also gives false, so the VPN call then receives
        /// true.
        /// </summary>
        private bool IsMobileConnectedOrConnectingOrDisconnecting()
        {
            using (var tracer = new Tracer())
            {
                try
                {
                    var mobileConnectionData = this.mobileCore.ReadMobileConnectionData();
                    switch (mobileConnectionData.ConnectionState)
                    {
                        case State.Connected:
                        case State.Connecting:
                        case State.Disconnecting:
                            return true;

                        default:
                            return false;
                    }
                }
                catch (Exception x)
                {
                    tracer.WriteErrorLine(x);
                    return false;
                }
            }
        }

        private void StartQualaliaProgram(QualaliaProgram qualaliaProg)
        {
            // Program-type entries are either web addresses or local files; all other types are
            // dispatched by name.
            if (qualaliaProg.ProgramType == L0ApplicationType.Program)
            {
                // The ordinal prefix test is case-sensitive, so a scheme in a different case takes
                // the file branch.
                if (qualaliaProg.Path.StartsWith(CommonStrings.HttpsUriScheme, StringComparison.Ordinal) || qualaliaProg.Path.StartsWith(CommonStrings.HttpUriScheme, StringComparison.Ordinal))
                {
                    qualaliaProg.Start(this.mobileConnectProfile);
                }
                else
                {
                    var path = qualaliaProg.Path;                    
                    // The path is passed by ref, so File.Exists tests the resolved form, while the
                    // error message still reports the unresolved Path.
                    EnvironmentData.GetInstance().FileSystem.SpecialFolder(path, ref path);
                    // A missing file is still started when NotExist is set.
                    if (File.Exists(path) || !ReferenceEquals(qualaliaProg.NotExist, null))                    
                    {                    
                        qualaliaProg.Start(this.mobileConnectProfile);
                    }
                    else
                    {
                        this.messageDistributor.DistributeReportError(MessageID.FileDoesNotExist, qualaliaProg.Path);
                    }
                }
            }
            else
            {
                // Names match exactly; any name other than these three is simply started.
                switch (qualaliaProg.Name)
                {
                    case "CheckBalance":
                        this.ViewBalance();
                        break;
                    case "TopUp":
                        // A TopUp entry with a web address opens it; any other path falls back to
                        // the voucher top-up request.
                        if (qualaliaProg.Path.StartsWith(CommonStrings.HttpsUriScheme, StringComparison.Ordinal) || qualaliaProg.Path.StartsWith(CommonStrings.HttpUriScheme, StringComparison.Ordinal))
                        {
                            qualaliaProg.Start(this.mobileConnectProfile);
                        }
                        else
                        {
                            this.voucherTopUpData.RequestPrepaidTopUp();
                        }
                        break;
                    case "ChangeAccountTypeBtn":
                        this.ShowAccountTypeWindow();
                        break;
                    default:
                        qualaliaProg.Start(this.mobileConnectProfile);
                        break;
                }
            }
        }

        /// <summary>
        /// There is no catch here, so exceptions from Start or the requesters reach the code that
        /// raised the event. The name "CallChangeAccountType" differs from StartProgram's
        /// "ChangeAccountTypeBtn", and TopUp always goes to the voucher request without a web
        /// address check.
        /// </summary>
        private void UserButtons_OnStart(string name)
        {
            using (var tracer = new Tracer(name))
            {
                var qualaliaProg = MisaliaSettings.Profile.UserButtons[name];
                // A lookup that yields null is logged and the press is ignored.
                if (ReferenceEquals(qualaliaProg, null))
                {
                    tracer.WriteErrorLine(string.Format("QualaliaProgram {0} not found!", name));

                    return;
                }

                switch (qualaliaProg.Name)
                {
                    case "CallChangeAccountType":
                        this.ShowAccountTypeWindow();
                        break;
                    case "TopUp":
                        this.voucherTopUpData.RequestPrepaidTopUp();
                        break;
                    default:
                        qualaliaProg.Start(MisaliaSettings.Profile);
                        break;
                }
            }
        }

        private void ShowAccountTypeWindow()
        {
            // Does nothing unless the setup enables AskMarketSegment.
            if (!OpcoSettings.Profile.Setup.AskMarketSegment)
            {
                return;
            }

            this.accountAndMarketSegmentRequester.RequestMarketSegmentSelectionDialogWithRestart();
        }

        private void ViewBalance()
        {
            // Disposed in finally rather than by using, so the tracer is released on the early
            // return and after a caught exception as well.
            var tracer = new Tracer();
            try
            {
                // A balance channel other than None is sent directly; with None, the operator's
                // "CheckBalance" button is started with the current MisaliaSettings profile
                // instead.
                if (OpcoSettings.Profile.Balance.Type != ChannelType.None)
                {
                    OpcoSettings.Profile.Balance.Send();
                }
                else
                {
                    var qualaliaCheckBalance = OpcoSettings.Profile.OpcoButtons["CheckBalance"];
                    if (ReferenceEquals(qualaliaCheckBalance, null))
                    {
                        tracer.WriteErrorLine(OpcoSettings.Profile.Balance + " OnlineBill empty!");
                        return;
                    }
                    qualaliaCheckBalance.Start(MisaliaSettings.Profile);
                }
            }
            catch (Exception x)
            {
                tracer.WriteErrorLine(x);
            }
            finally
            {
                tracer.Dispose();
            }
        }
    }
}
