/*
 * Starts the programs and user buttons defined in the profile. StartProgram sends the SMS, VPN and
 * WLAN types to their own starters and every other program to StartQualaliaProgram.
 * StartQualaliaProgram handles a few named special programs, starts http or https paths directly,
 * and otherwise checks that the local file exists after resolving special folders. User button
 * presses arrive through the OnStart event and are matched by name, and the balance and
 * account-type helpers follow the operator settings.
 */
using Galrotro.Api;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Core.CoreInstanceProvider;
using Galrotro.Core.Remoting;
using Galrotro.DataAccessor;
using Galrotro.Gui.Factory;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace QUALALIA.ApplicationHost.Impl
{
    using System;
    using System.IO;

    using Galrotro.Data;

    internal class QualaliaProgramStart
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

        private readonly MobileConnectFunctions mobileConnectFunctions;
        private readonly UserInterface userinterface;
        private readonly IAccountAndMarketSegmentRequester accountAndMarketSegmentRequester;
        private readonly IMessageDistributor messageDistributor;

        /// <summary>
        /// Captured once at construction and passed to Start in StartQualaliaProgram, while
        /// UserButtons_OnStart and ViewBalance read MisaliaSettings.Profile again at call time.
        /// </summary>
        private readonly MobileConnectProfile mobileConnectProfile;
        private readonly PrepayTopUpModel prepayTopUpModel;

        internal QualaliaProgramStart(
            MobileConnectFunctions mobileConnectFunctions,
            UserInterface userinterface,
            PrepayTopUpModel prepayTopUpModel,
            IAccountAndMarketSegmentRequester accountAndMarketSegmentRequester)
        {
            this.mobileConnectFunctions = mobileConnectFunctions;
            this.userinterface = userinterface;
            this.prepayTopUpModel = prepayTopUpModel;
            this.accountAndMarketSegmentRequester = accountAndMarketSegmentRequester;

            this.mobileConnectProfile = MisaliaSettings.Profile;

            // Used both for errors raised while starting a program and for the missing-file
            // report.
            messageDistributor =
                CoreInstanceProvider.Instance.GetInstanceOf<IMessageDistributor>();

            // From here on, every user button press in the profile is routed to
            // UserButtons_OnStart.
            MisaliaSettings.Profile.UserButtons.OnStart +=
                new EventHandler<CallbackEventArgs>(UserButtons_OnStart);
        }

        internal void StartProgram(IProgram program)
        {
            // Only IProgramEx carries a QualaliaProgram; any other IProgram, or one without a
            // QualaliaProgram, is ignored silently.
            var icp = program as IProgramEx;

            if (icp == null || icp.QualaliaProgram == null)
            {
                return;
            }
            var cp = icp.QualaliaProgram;

            using (var tracer = new Tracer(cp.Name))
            {
                try
                {
                    // The three dedicated application types never reach StartQualaliaProgram, so their
                    // Path is never checked here.
                    switch (cp.ProgramType)
                    {
                        case L0ApplicationType.SMSManager:
                            SmsHandler.StartSmsApplication();
                            break;

                        case L0ApplicationType.VPN:
                            this.mobileConnectFunctions.StartVPN();
                            break;

                        case L0ApplicationType.WLANUtility:
                            this.mobileConnectFunctions.StartWlan();
                            break;

                        default:
                            this.StartQualaliaProgram(cp);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // Every exception is logged, but only QualaliaException and OneParamException are
                    // shown to the user; all others are swallowed after logging.
                    tracer.WriteErrorLine(ex);
                    if (ex is QualaliaException || ex is OneParamException)
                    {
                        this.messageDistributor.DistributeError(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Programs that are not Normal are matched by name first. Normal programs are started
        /// directly when their path is a web URL, and otherwise only after a file check.
        /// </summary>
        private void StartQualaliaProgram(QualaliaProgram qualaliaProg)
        {
            if (qualaliaProg.ProgramType != L0ApplicationType.Normal)
            {
                switch (qualaliaProg.Name)
                {
                    case "CheckBalance":
                        this.ViewBalance();
                        return;
                        
                    case "TopUp":
                        // An http or https path opens that address through Start; any other path
                        // uses the built-in prepaid top-up flow.
                        if (qualaliaProg.Path.StartsWith(CommonStrings.HttpsUriScheme)
                            || (qualaliaProg.Path.StartsWith(CommonStrings.HttpUriScheme)))
                        {
                            qualaliaProg.Start(this.mobileConnectProfile);
                        }
                        else
                        {
                            this.prepayTopUpModel.PrepaidTopUp();
                        }

                        return;
                    case "ChangeAccountTypeBtn":
                        this.ShowAccountTypeWindow();
                        return;
                }

                // A program that is not Normal and has no special name is started without any path
                // check.
                qualaliaProg.Start(this.mobileConnectProfile);
            }
            else if (qualaliaProg.Path.StartsWith(CommonStrings.HttpsUriScheme)
                || (qualaliaProg.Path.StartsWith(CommonStrings.HttpUriScheme)))
            {
                qualaliaProg.Start(this.mobileConnectProfile);
            }
            else
            {
                var tmpPath = qualaliaProg.Path;
                // SpecialFolder rewrites tmpPath through ref, while qualaliaProg.Path stays
                // unchanged for the error message below.
                EnvironmentData.GetInstance().FileSystem.SpecialFolder(tmpPath, ref tmpPath);

                // Starts when the resolved file exists or NotExist is set; otherwise error
                // MessageId_1239 is reported with the unresolved path.
                if (File.Exists(tmpPath) || qualaliaProg.NotExist != null)
                {
                    qualaliaProg.Start(this.mobileConnectProfile);
                }
                else
                {
                    this.messageDistributor.DistributeReportError(MessageID.MessageId_1239, qualaliaProg.Path);
                }
            }
        }

        /// <summary>
        /// The button name comes from e.Parameter; an unknown name is traced as an error and
        /// nothing starts.
        /// </summary>
        private void UserButtons_OnStart(object sender, CallbackEventArgs e)
        {
            using (var tracer = new Tracer(e))
            {
                string name = e.Parameter;
                QualaliaProgram p = MisaliaSettings.Profile.UserButtons[name];

                if (p == null)
                {
                    tracer.WriteErrorLine(
                        string.Format("QualaliaProgram {0} not found!", name));

                    return;
                }

                // These names differ from the ones in StartQualaliaProgram ("CallChangeAccountType"
                // against "ChangeAccountTypeBtn"), and TopUp here always uses the built-in flow
                // regardless of Path.
                switch (p.Name)
                {
                    case "CallChangeAccountType":
                        this.ShowAccountTypeWindow();
                        break;                    

                    case "TopUp":
                        this.prepayTopUpModel.PrepaidTopUp();
                        break;

                    default:
                        p.Start(MisaliaSettings.Profile);
                        break;
                }
            }
        }

        /// <summary>
        /// Does nothing unless the operator setup asks for a market segment.
        /// </summary>
        private void ShowAccountTypeWindow()
        {
            if (!OpcoSettings.Profile.Setup.AskMarketSegment)
            {
                return;
            }

            this.accountAndMarketSegmentRequester.RequestMarketSegmentSelectionDialogWithRestart();
        }

        /// <summary>
        /// A balance channel other than OnlineBill sends a balance request; OnlineBill starts the
        /// CheckBalance operator button instead, and only traces an error when that button is
        /// missing.
        /// </summary>
        private void ViewBalance()
        {
            Tracer tracer = new Tracer();
            try
            {
                if (OpcoSettings.Profile.Balance.Type != ChannelType.OnlineBill)
                {
                    OpcoSettings.Profile.Balance.Send();
                }
                else
                {
                    QualaliaProgram prog = OpcoSettings.Profile.OpcoButtons["CheckBalance"];
                    if (prog != null)
                    {
                        prog.Start(MisaliaSettings.Profile);
                    }
                    else
                    {
                        tracer.WriteErrorLine(OpcoSettings.Profile.Balance + " OnlineBill empty!");
                    }

                    // Leaving from inside the try block still runs the finally block, so the
                    // tracer is disposed on this path too.
                    return;
                }
            }
            catch (Exception err)
            {
                tracer.WriteErrorLine(err);                
            }
            finally
            {
                tracer.Dispose();
            }
        }
    }
}
