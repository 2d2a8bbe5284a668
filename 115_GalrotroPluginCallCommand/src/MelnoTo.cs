/*
 * Reacts to plugin events (startup, network attach, an incoming SMS and a failed connect) to
 * classify the subscriber from an SMS reply and choose the APN connection profiles to use. On
 * network attach it sends a configured SMS when no reply is stored from the last day or when the
 * SIM's IMSI has changed. The reply that arrives in SmsArrived is parsed by ExtractValues into
 * instance fields. CheckResult then either moves the application to another market segment on the
 * UI thread, or selects an APN with SetAPN and reorders profiles with PrioritizeAPNs and
 * CheckProfile. The reply, IMSI, restart flag and a timestamp are kept as one '|'-separated
 * registry string, written by SetCallCommandData and read back by GetCallCommandData, which each
 * entry point calls first.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Data;
using Galrotro.DataAccessor;
using Galrotro.LogEngine;
using Galrotro.Platform;

namespace Galrotro.Plugin.CallCommand {

    /// <summary>
    /// Fields carry values from GetCallCommandData through ExtractValues to SetCallCommandData, so
    /// the same instance must receive all events for the stored state to stay consistent.
    /// </summary>
    internal class MelnoTo {

        // ==============================================================================================================
        // Constants

            private const string CustomerTypeEnterprise = "E";
            /// <summary>
            /// Values of the customertype token. Any value other than the enterprise one leads to
            /// APN selection, but only the consumer value makes PrioritizeAPNs reorder and save
            /// profiles.
            /// </summary>
            private const string CustomerTypeConsumer   = "C";

            /// <summary>
            /// Selector values for the apnnational and apnroaming tokens, compared in SetAPN. WEB
            /// and EVENT map to the operator APNs whose names start with their lower-case form,
            /// NOT_DEFINED toggles special connect error handling, and any other value falls back
            /// to the web APN.
            /// </summary>
            private const string WEB          = "WEB";
            private const string EVENT        = "EVENT";
            private const string NOT_DEFINED  = "NOT_DEFINED";
          
            /// <summary>
            /// Market segment names compared with IOpcoData.MarketSegment and chosen as the new
            /// segment in CheckResult.
            /// </summary>
            private const string Enterprise        = "";
            private const string ConsumerPostpay   = "ConsumerPostpay";
            private const string ConsumerPrepay    = "ConsumerPrepay";

            /// <summary>
            /// Keys of the two user buttons whose start modes SetAPN swaps.
            /// </summary>
            private const string WebSessions = "WebSessions";
            private const string VfCenter    = "VfCenter";

            /// <summary>
            /// Registry key and the field names used as the text before ':' in each '|'-separated
            /// part of the stored record.
            /// </summary>
            private const string RegKeyCallCommandData = "CallCommandData";
            private const string RegValFirstLocationUpdate = "FirstLocationUpdate";
            private const string RegValMessage = "Message";
            private const string RegValRestart = "Restart";
            private const string RegValIMSI = "IMSI";

            /// <summary>
            /// Text of the Yes/No prompt that CheckResult shows before it replaces a custom APN.
            /// </summary>
            private const string SwitchApn = "Es liegen neue Verbindungseinstellungen vor\r\n\r\nSie benutzen manuelle Verbindungseinstellungen.\r\n\r\nWechseln auf Standard-Verbindungseinstellungen?";

        // ==============================================================================================================
        // Global class variables

            private string result = string.Empty;
            /// <summary>
            /// Filled from the reply's customertype token or set to the consumer default. It stays
            /// empty when neither has happened, and empty still counts as non-enterprise in
            /// OnInitialized.
            /// </summary>
            private string customertype = string.Empty;      // resulting customer type
            private string APNNational = string.Empty;       // APN national to be used
            private string APNRoaming = string.Empty;        // APN roaming to be used
            private string msisdn = string.Empty;     
            private string regValIMSI = string.Empty;        // SIM identifier persisted;
            private string regValFirstLocationUpdate = string.Empty;  // persisted time value when first location update on IMSI
            private string regValMessage = string.Empty;     // persisted CallCommand tokens
            private string regValRestart = string.Empty;     // persisted restart request
            /// <summary>
            /// Set from the isprepaid token or the market segment default. It decides between
            /// ConsumerPrepay and ConsumerPostpay in CheckResult.
            /// </summary>
            private bool isPrepaid = false;

        // ==============================================================================================================
        // Constructor

            public MelnoTo() {
            }

        // ==============================================================================================================
        // Properties

        internal static bool Roaming {
            get {
                // Read from the registry on every access, so callers that need one consistent
                // value copy it into a local first.
                String roaming = RegistryData.ReadLastRecentlyUsed("Roaming");
                bool result = Tools.IsTrue(roaming);
                return result;
            }
        }

        /// <summary>
        /// Also written by ExtractValues when the reply has an msisdn token.
        /// </summary>
        internal string Msisdn {
            get {
                return msisdn;
            }
            set {
                msisdn = value;
            }
        }

        // ==============================================================================================================
        // Methods

        internal void OnInitialized( Tracer tracer ) 
            { 
                // Applies the stored reply at startup, or market segment defaults when no reply is
                // stored. It passes changeCustom false to SetAPN, so a custom APN the user picked
                // is kept.
                IOpcoData opcd = EnvironmentData.GetInstance().Opco;
                bool roaming = Roaming;
                string MS = opcd.MarketSegment;
                tracer.WriteTraceLine( "{0} Roaming={1} MS={2}", "MelnoTo OnInitialized", roaming, MS );

                // Loads regValMessage and the other stored fields. The first-attach result is not
                // needed here.
                GetCallCommandData( tracer, "MelnoTo OnInitialized" );

                // With no stored reply, a consumer gets web nationally and event while roaming.
                // The enterprise segment returns with nothing changed, and an unknown segment is
                // logged and also returns.
                if ( (string.IsNullOrEmpty(regValMessage)) ) {
                    // Default for first startup depends on the market segment
                    //
                    switch ( MS ) {
                        case Enterprise: tracer.WriteTraceLine( "{0} Exit, assume Enterprise", "MelnoTo OnInitialized" );
                                         return;
                        case ConsumerPostpay: isPrepaid = false; break;
                        case ConsumerPrepay: isPrepaid = true; break;
                        default: {
                                     tracer.WriteErrorLine( "{0} invalid market segment!", "MelnoTo OnInitialized" );
                                     return;
                                 }
                    }
                    customertype   = CustomerTypeConsumer;
                    APNNational  = WEB;
                    APNRoaming   = EVENT;
                    tracer.WriteTraceLine( "{0} Default CT={1} Prepaid={2} National={3} Roaming={4}", "MelnoTo OnInitialized", customertype, isPrepaid, APNNational, APNRoaming );
                }
                else {
                    // Replays the stored reply to restore customertype, isPrepaid and both APN
                    // selectors. The result token is not checked on this path.
                    ExtractValues( tracer, "MelnoTo OnInitialized", regValMessage );
                }

                // Any value but "E" passes, including an empty customertype left by a stored reply
                // that had no such token.
                if ( customertype != CustomerTypeEnterprise ) {
                    // Both the GUI account and the operator data's user account are switched
                    // before profiles are chosen.
                    MisaliaSettings.Profile.Gui.CurrentAccount = AccountType.Galrotro;
                    opcd.UserAccount = AccountType.Galrotro;

                    // Without a current connection preference there is no old APN name to compare
                    // against, so nothing is changed.
                    ConnectionPreference current = ProfilesData.Current;
                    if ( current == null ) {
                        tracer.WriteErrorLine( "{0} No APN!", "MelnoTo OnInitialized" );
                        return;
                    }
                    // sname is the APN that was chosen or the custom one that was kept. It decides
                    // which profiles get the lower sort orders.
                    string sname = SetAPN( tracer, "MelnoTo OnInitialized", roaming, APNNational, APNRoaming, current.ApnName, false );
                    PrioritizeAPNs( tracer, "MelnoTo OnInitialized", opcd, sname, customertype);
                }
            }


        internal void OnNetworkAttach(Tracer tracer, String param)
        {
            // Only acts on the home network. While roaming no SMS is sent and nothing is compared.
            if ( Roaming ) {
                tracer.WriteTraceLine("{0} Roaming -> Exit!", "MelnoTo OnNetworkAttach");
                return;
            }

            SimCard simCard = MisaliaSettings.Profile.Sims.Current;
            if ( simCard == null ) {
                tracer.WriteErrorLine("{0} No current SIM!", "MelnoTo OnNetworkAttach");
                return;
            }

            // True when there is no stored timestamp (it stays DateTime.MinValue) or the stored
            // one is more than a day old. For example, 10:00 yesterday against 11:00 today gives
            // about 1.04 days, which is true.
            bool firstAttach = GetCallCommandData(tracer, "MelnoTo OnNetworkAttach");
            if (firstAttach)
            {
                tracer.WriteTraceLine("{0} First Call: {1}", "MelnoTo OnNetworkAttach", simCard.ToString());
                SendSms(tracer, param, "MelnoTo OnNetworkAttach");
            }
            else
            {
                // Within the day, a SIM whose IMSI differs from the stored one still triggers the
                // SMS. The new IMSI is only kept in memory until a reply is accepted by
                // CheckResult.
                if (simCard.IMSI != regValIMSI)
                {
                    tracer.WriteTraceLine("{0} New SIM: {1} old IMSI={2}", "MelnoTo OnNetworkAttach", simCard.ToString(), regValIMSI);
                    regValIMSI = simCard.IMSI;
                    SendSms( tracer, param, "MelnoTo OnNetworkAttach" );
                }
                else
                {
                    tracer.WriteTraceLine("{0} Same SIM: {0}", "MelnoTo OnNetworkAttach", simCard.ToString());
                }
            }

        }

        //
        // Sends the call command SMS; param holds "number|text" and may contain special variables
        //
        private static void SendSms( Tracer tracer, string param, string id )
        {
            // Variables in param are replaced from the profile before splitting. For example,
            // "1234|REG" gives number "1234" and text "REG", and without '|' the text stays empty.
            string command = Galrotro.Platform.Utilities.ReplaceSpecialVars( param, MisaliaSettings.Profile );
            // Empty entries are dropped, so a leading '|' makes the text become parts[0] and be
            // used as the number.
            string[] parts = command.Split( new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries );
            string number = parts[0];
            string text = string.Empty;
            if ( parts.Length > 1 ) {
                text = parts[1];
            }

            ISmsHandler smsHandler = (ISmsHandler) Galrotro.Platform.Utilities.RemotingInterface;
            SmsData smsData = smsHandler.ReadSmsData();
            // Wait up to 12 seconds until sending is allowed
            for ( int i = 0; i < 12; i++ ) {
                smsData = smsHandler.ReadSmsData();
                if ( smsData.SendSmsAllowed ) {
                    break;
                }
                Thread.Sleep( 1000 );
            }

            if ( smsData.SendSmsAllowed ) {
                tracer.WriteTraceLine( "{0} Send SMS to {1}", id, number );
                // Each message gets a fresh Guid and is sent in background mode.
                smsHandler.SendSms( Guid.NewGuid(), number, text, DateTime.Now, SendSmsMode.Background );
            }
            else {
                tracer.WriteErrorLine( "{0} could not send! SmsData={1}", id, smsData );
            }
        }

        /// <summary>
        /// Every SMS with any sender is passed to CheckResult. Only the tokens inside the message
        /// decide whether it is accepted, and the sender is only traced.
        /// </summary>
        internal void SmsArrived( Tracer tracer, object param )
        {
            SMS sms = param as SMS;
            if ( sms == null ) {
                tracer.WriteErrorLine( "{0} No SMS: {1}", "MelnoTo SmsArrived", param );
                return;
            }

            string sender = sms.FromTo;
            string message = sms.Message;
            Plugin.LogSeperator( tracer, "MelnoTo SmsArrived", message );
            tracer.WriteTraceLine( "{0} {1} {2}", "MelnoTo SmsArrived", sender, message );

            // The IMSI is captured before CheckResult so that SetCallCommandData stores the SIM
            // that received the reply. Without a current SIM, the previously loaded IMSI is kept.
            SimCard simCard = MisaliaSettings.Profile.Sims.Current;
            if ( simCard != null ) {
                regValIMSI = simCard.IMSI;
                tracer.WriteTraceLine( "{0} Set IMSI={1}", "MelnoTo SmsArrived", regValIMSI );
            }

            CheckResult( tracer, "MelnoTo SmsArrived", message );
        }

        internal void OnConnectFailed( Tracer tracer, object param )
        {
            // Only the exact reason string "SpecialConnectErrorHandling" continues. A param that
            // is not a string becomes null and returns here.
            string reason = param as string;
            if ( reason != "SpecialConnectErrorHandling" ) {
                tracer.WriteTraceLine( "*MelnoTo* OnConnectFailed signaled no SpecialConnectErrorHandling" );
                return;
            }

            IOpcoData opcd = EnvironmentData.GetInstance().Opco;
            bool roaming = Roaming;
            string MS = opcd.MarketSegment;
            tracer.WriteTraceLine( "*MelnoTo {0} Roaming={1} MS={2}", "MelnoTo OnInitialized", roaming, MS );

            // Reloads the stored reply. Apart from the reconnect at the end, the steps below match
            // OnInitialized.
            GetCallCommandData( tracer, "MelnoTo OnInitialized" );

            if ( string.IsNullOrEmpty( regValMessage ) ) {
                tracer.WriteErrorLine( "*MelnoTo regValMessage not found: use default values" );
                switch ( MS ) {
                    case Enterprise: tracer.WriteTraceLine( "{0} Exit, assume Enterprise", "MelnoTo OnInitialized" );
                                     return;
                    case ConsumerPostpay: isPrepaid = false; break;
                    case ConsumerPrepay: isPrepaid = true; break;
                    default: {
                                 tracer.WriteErrorLine( "{0} invalid market segment!", "MelnoTo OnInitialized" );
                                 return;
                             }
                }
                customertype = CustomerTypeConsumer;
                APNNational  = WEB;
                APNRoaming   = EVENT;
                tracer.WriteTraceLine( "{0} Default CT={1} Prepaid={2} National={3} Roaming={4}", "MelnoTo OnInitialized", customertype, isPrepaid, APNNational, APNRoaming );
            }
            else {
                ExtractValues( tracer, "MelnoTo OnInitialized", regValMessage );
            }

            if ( customertype != CustomerTypeEnterprise ) {
                MisaliaSettings.Profile.Gui.CurrentAccount = AccountType.Galrotro;
                opcd.UserAccount = AccountType.Galrotro;

                ConnectionPreference current = ProfilesData.Current;
                if ( current == null ) {
                    tracer.WriteErrorLine( "{0} No APN!", "MelnoTo OnInitialized" );
                    return;
                }
                // changeCustom is true here, so unlike at startup a custom APN is replaced by an
                // operator APN.
                string sname = SetAPN( tracer, "MelnoTo OnInitialized", roaming, APNNational, APNRoaming, current.ApnName, true );
                PrioritizeAPNs( tracer, "MelnoTo OnInitialized", opcd, sname, customertype );
            }

            // Reconnect with the changed settings
            MisaliaSettings.Profile.ConnectionData.UseSpecialConnectErrorHandling = false;
            // Example with the NOT_DEFINED selector: the first SetAPN picks web and sets the flag;
            // after a failed connect the next SetAPN sees the flag and picks event. The flag is
            // then cleared before this reconnect, so a later NOT_DEFINED pass starts again with
            // web.
            new QUALALIA.VMCAPI { Logging = false }.Connect();
        }

        /// <summary>
        /// The reply is kept in regValMessage before it is validated. It reaches the registry only
        /// when the result is ok and no early return happens.
        /// </summary>
        private void CheckResult( Tracer tracer, string id, string message )
        {
            string sname = string.Empty;
            string newMarketSegment = string.Empty;

            if ( String.IsNullOrEmpty( message ) ) {
                tracer.WriteErrorLine( "{0} No message!", id );
                return;
            }

            regValMessage = message;
            bool roaming = Roaming;
            IOpcoData opcd = EnvironmentData.GetInstance().Opco;
            string oldMarketSegment = opcd.MarketSegment;
            ConnectionPreference current = ProfilesData.Current;
            if ( current == null ) {
                tracer.WriteErrorLine( "{0} No APN!", id );
                return;
            }
            String currentAPN = current.ApnName;
            tracer.WriteTraceLine( "{0} Roaming={1} Current APN={2} Current MS={3} UserAccount={4}", id, roaming, currentAPN, oldMarketSegment, MisaliaSettings.Profile.Gui.CurrentAccount );

            ExtractValues( tracer, id, message );
            
            // Besides an explicit result token, ExtractValues also makes the result ok when five
            // recognised tokens arrive without one.
            if ( result.Equals( "ok", StringComparison.OrdinalIgnoreCase ) ) {
                if ( customertype == CustomerTypeEnterprise ) {
                    newMarketSegment = Enterprise;
                } else {

                    // The operator APN names are looked up by prefix, and the given literals are
                    // used only when the operator list has no match.
                    string opcoWeb = GetOpcoAPN(tracer, WEB.ToLower(), "web.galrotro.de");
                    string opcoEvent = GetOpcoAPN(tracer, EVENT.ToLower(), "event.galrotro.de");

                    // Becomes true only when the user answers Yes to replacing a custom APN. It is
                    // passed to SetAPN as changeCustom. The prompt below appears only when the
                    // current profile has one of the two listed account types and its APN matches
                    // neither operator APN.
                    bool changeToWeb = false;

                    // If the current apn is a custom one we do not switch automatically, but ask the user
                    if ( ((ProfilesData.Current.Account == AccountType.Galrotro2) ||
			                ProfilesData.Current.Account == AccountType.GalrotroInternet) &&
                         ( (opcoWeb != ProfilesData.Current.ApnName) &&
                           (opcoEvent != ProfilesData.Current.ApnName) ) )                                                     // APN == custom
                    {
                        // The setting defaults to true. Once a No answer has stored false, every
                        // later reply returns here without asking, so the APN, segment and
                        // registry record all stay unchanged.
                        bool askBeforeStartingChecker = MisaliaSettings.Profile.Notification.ReadProperty("AskBeforeStartingApnChecker", true);
                        if( askBeforeStartingChecker == false ) {
                            tracer.WriteTraceLine( "*MelnoTo Switch APN canceled by user" );
                            return;
                        }
                        
                        MessageBoxButtons mboxButtons = MessageBoxButtons.YesNo;

                        DialogResult dialogResult = System.Windows.Forms.MessageBox.Show(SwitchApn,
                                                                            CommonStrings.DefaultDisplayNameMainApplication,
                                                                            mboxButtons,
                                                                            MessageBoxIcon.Asterisk);
                        // Closing the box counts like No and also turns off future prompts.
                        if( dialogResult != DialogResult.Yes ) {
                            MisaliaSettings.Profile.Notification.WriteProperty("AskBeforeStartingApnChecker", false);
                            return;
                        }
                        else {
                            changeToWeb = true;
                        }
                    }
                    
                    // currentAPN was read before the prompt, so SetAPN compares against the APN
                    // that was active when the reply arrived.
                    sname = SetAPN( tracer, id, roaming, APNNational, APNRoaming, currentAPN, changeToWeb );
                    if ( isPrepaid ) {
                        newMarketSegment = ConsumerPrepay;
                    }
                    else {
                        newMarketSegment = ConsumerPostpay;
                    }
                }
                
                // Example: the old segment is ConsumerPostpay and the reply has isprepaid=true, so
                // the new segment is ConsumerPrepay. The restart flag becomes "Y" and
                // ChangeMarketSegment is posted through the UI synchronization provider because it
                // shows a message box. PrioritizeAPNs is skipped on this path.
                if ( oldMarketSegment != newMarketSegment ) {
                    regValRestart = "Y";
                    tracer.WriteTraceLine( "{0} ChangeMarketSegment from {1} to {2}", id, oldMarketSegment, newMarketSegment );
                    IUiSynchronizationProvider uiProvider = Galrotro.Core.CoreInstanceProvider.CoreInstanceProvider.Instance.GetInstanceOf<IUiSynchronizationProvider>();                            
                    // The delegate captures both segment names. It runs later on the UI thread,
                    // after this method has already stored the record.
                    uiProvider.Post( (SendOrPostCallback) delegate ( object aSOPC ) {
                        ChangeMarketSegment( oldMarketSegment, newMarketSegment );
                    } );
                }
                else {
                    // When the segment is unchanged, only the profile order is updated for the
                    // chosen APN.
                    regValRestart = "N";
                    PrioritizeAPNs( tracer, id, opcd, sname, customertype );
                }

                // Stores the current timestamp, which makes GetCallCommandData return false for
                // the next day and so stops repeated SMS on attach.
                SetCallCommandData( tracer, id );
            }
            else {
                tracer.WriteErrorLine( "{0} Invalid message!", id );
            }
        }

        /// <summary>
        /// Splits the reply on ';', CR and LF, and expects each token to be key=value with exactly
        /// one '='. Keys are trimmed and compared in lower case, while values are trimmed and keep
        /// their case. Unknown keys are ignored. Only result is reset; the other fields keep
        /// earlier values when their token is missing. Example:
        /// "result=OK;customertype=C;isprepaid=true;apnnational=WEB;apnroaming=EVENT".
        /// </summary>
        private void ExtractValues( Tracer tracer, string id, string message )
        {
            result = string.Empty;
            string[] token = message.Split(new char[] { ';', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            int count = 0;
            foreach ( String t in token ) {
                if ( string.IsNullOrEmpty(t) ) {
                    tracer.WriteErrorLine("{0} Empty token!", id );
                    continue;
                }
                
                String[] value = t.Split(new char[] { '=' });
                
                // For example, "a=b=c" splits into three parts and is skipped with an error.
                if ( value.Length != 2 ) {
                    tracer.WriteErrorLine( "{0} Invalid token='{1}'", id, t );
                    continue;
                }
                String c = value[0].Trim().ToLower();
                String v = value[1].Trim();

                if ( c == "result" ) {
                    result = v;
                    count++;
                    continue;
                }
                if ( c == "msisdn" ) {
                    msisdn = v;
                    count++;
                    continue;
                }
                if ( c == "customertype" ) {
                    customertype = v;
                    count++;
                    continue;
                }
                if ( c == "isprepaid" ) {
                    // Compared in lower case, so "TRUE" counts as true. Any value other than true
                    // or false is logged and treated as false.
                    String pre = v.ToLower();
                    isPrepaid = false;
                    if ( pre == "true" ) {
                        isPrepaid = true;
                    } else {
                        if (pre != "false") {
                            tracer.WriteErrorLine("{0} Invalid 'isPrepaid': {1}, false assumed.", id, value[1] );
                        }
                    }
                    count++;
                    continue;
                }
                if ( c == "apnnational" ) {
                    APNNational = v;
                    count++;
                    continue;
                }
                if ( c == "apnroaming" ) {
                    APNRoaming = v;
                    count++;
                    continue;
                }
            }
            // count includes repeated keys and a result token whose value is empty. For example,
            // msisdn, customertype, isprepaid, apnnational and apnroaming with no result token
            // give five, so the result is assumed to be ok.
            if ( ( count == 5 ) && ( string.IsNullOrEmpty( result ) ) ) {
                tracer.WriteTraceLine( "{0} Assume 'ok'", id );
                result = "ok";
            }

            tracer.WriteTraceLine( "{0} Res={1} CT={2} Prepaid={3} National={4} Roaming={5} msisdn={6}", id, result, customertype, isPrepaid, APNNational, APNRoaming, Msisdn );
        }

        /// <summary>
        /// The parameters APNNational and APNRoaming hide the fields of the same names. When the
        /// old APN matches neither operator APN and changeCustom is false, the custom APN is
        /// returned at once and the button modes are not touched.
        /// </summary>
        private static string SetAPN( Tracer tracer, string id, bool roaming, string APNNational, string APNRoaming, string oldApnName, bool changeCustom )
        {
            string apnName = string.Empty;
            string opcoWeb = GetOpcoAPN(tracer, WEB.ToLower(), "web.galrotro.de");
            string opcoEvent = GetOpcoAPN(tracer, EVENT.ToLower(), "event.galrotro.de");
            tracer.WriteTraceLine( "{0} WEB={1} EVENT={2}", id, opcoWeb, opcoEvent );

            if ( (oldApnName != opcoWeb) &&
                 (oldApnName != opcoEvent) &&
                 !changeCustom ) {
                apnName = oldApnName;
                tracer.WriteTraceLine( "{0} APN skipped. User has Custom {1}!", id, apnName );
                return apnName;
            }


            // The roaming selector is used while roaming, otherwise the national one.
            string apn = APNNational;
            if ( roaming ) {
                apn = APNRoaming;
            }

            switch ( apn ) {
                case WEB: apnName = opcoWeb; break;
                case EVENT: apnName = opcoEvent; break;
                // Alternates between two passes. When the flag is clear, web is picked and the
                // flag is set; when it is set, event is picked and the flag is left set for
                // OnConnectFailed to clear.
                case NOT_DEFINED:
                {
                    if( MisaliaSettings.Profile.ConnectionData.UseSpecialConnectErrorHandling ) {
                        apnName = opcoEvent;
                    }
                    else {
                        apnName = opcoWeb;
                        MisaliaSettings.Profile.ConnectionData.UseSpecialConnectErrorHandling = true;
                    }
                    break;
                }
                default: apnName = opcoWeb; break;
            }

            // Only traced. The button update below runs even when the APN is unchanged.
            if ( oldApnName == apnName ) {
                tracer.WriteTraceLine( "{0} APN={1} not changed.", id, apnName );
            } else {
                tracer.WriteTraceLine( "{0} APN changed from {1} to {2}", id, oldApnName, apnName );
            }

            // If either button is missing, both modes are left alone, but the chosen APN is still
            // returned.
            QualaliaProgram webQualaliaProgram  = MisaliaSettings.Profile.UserButtons[WebSessions];
            QualaliaProgram vfQualaliaProgram   = MisaliaSettings.Profile.UserButtons[VfCenter];

            if ( webQualaliaProgram == null ) {
                tracer.WriteErrorLine( "{0} OpCo Program WebSessions missing", id );
            }
            if ( vfQualaliaProgram == null ) {
                tracer.WriteErrorLine( "{0} OpCo Program VfCenter missing", id );
            }

            if ( ( webQualaliaProgram != null ) && ( vfQualaliaProgram != null ) ) { 
                // With the web APN, WebSessions becomes External and VfCenter Internal; with any
                // other APN the modes are reversed. The GUI is refreshed only when a mode actually
                // changes.
                if ( apnName == opcoWeb ) {
                    if ( (webQualaliaProgram.Mode == L0StartModus.External) && ( vfQualaliaProgram.Mode == L0StartModus.Internal ) ) {
                        tracer.WriteTraceLine( "{0} WEB not changed: WebSessions={1} VfCenter={2}", id, webQualaliaProgram.Mode, vfQualaliaProgram.Mode );
                    }
                    else {
                        tracer.WriteTraceLine( "{0} WEB WebSessions={1} VfCenter={2}", id, webQualaliaProgram.Mode, vfQualaliaProgram.Mode );
                        webQualaliaProgram.Mode = L0StartModus.External;
                        vfQualaliaProgram.Mode = L0StartModus.Internal;
                        RefreshUI( tracer, id );
                    }
                }
                else {
                    if ( (webQualaliaProgram.Mode == L0StartModus.Internal) && ( vfQualaliaProgram.Mode == L0StartModus.External ) ) {
                        tracer.WriteTraceLine( "{0} EVENT not changed: WebSessions={1} VfCenter={2}", id, webQualaliaProgram.Mode, vfQualaliaProgram.Mode );
                    }
                    else {
                        tracer.WriteTraceLine( "{0} EVENT WebSessions={1} VfCenter={2}", id, webQualaliaProgram.Mode, vfQualaliaProgram.Mode );
                        webQualaliaProgram.Mode = L0StartModus.Internal;
                        vfQualaliaProgram.Mode = L0StartModus.External;
                        RefreshUI( tracer, id );
                    }
                }
            }

            return apnName;
        }

        private static void RefreshUI(Tracer tracer, string id)
        {
            // The refresh is skipped when no remoting interface is available.
            if ( Galrotro.Platform.Utilities.RemotingInterface != null ) {
                tracer.WriteTraceLine( "{0} SendQualaliaAction(QualaliaAction.RefreshGUI", id );
                Galrotro.Platform.Utilities.RemotingInterface.SendQualaliaAction( QualaliaAction.RefreshGUI );
            }
            else {
                tracer.WriteTraceLine( "{0} SendQualaliaAction(QualaliaAction.RefreshGUI skipped", id );
            }
        }
        
        /// <summary>
        /// For a consumer, both profiles of the chosen APN get the lower sort orders and settings
        /// are saved. Any other customer type is only traced and nothing is saved.
        /// </summary>
        private static void PrioritizeAPNs( Tracer tracer, string id, IOpcoData opcd, string newApnName, string customertype )
        {
            tracer.WriteTraceLine( "{0} PrioritizeAPNs {1}", id, MisaliaSettings.Profile.ConnectionData );

            string opcoWeb    = GetOpcoAPN( tracer, WEB.ToLower(), "web.galrotro.de" );
            string opcoEvent  = GetOpcoAPN( tracer, EVENT.ToLower(), "event.galrotro.de" );

            tracer.WriteTraceLine( "{0} NewApn={1} WEB={2} EVENT={3}", id, newApnName, opcoWeb, opcoEvent );

            foreach ( ConnectionPreference cp in MisaliaSettings.Profile.ConnectionData ) {
                // A profile for the operator's home PLMN with sort order 0 and a non-operator APN
                // counts as custom and stops all reordering. The 0 that CheckProfile gives a
                // business profile does not trigger this, because that profile carries an operator
                // APN.
                if ( (cp.HomeOpId == opcd.VF_PLMN) &&
                     (cp.SortOrder == 0) && // really custom
                     (cp.ApnName != opcoWeb) &&
                     (cp.ApnName != opcoEvent) ) {
                    tracer.WriteTraceLine( "{0} PrioritizeAPNs Exit because of Custom profile={1}", id, cp.Print2() );
                    return;
                }
            }

            if ( customertype == CustomerTypeConsumer ) {
                if ( newApnName == opcoWeb ) {
                    CheckProfile( tracer, opcoWeb, true, opcd );
                    CheckProfile( tracer, opcoEvent, false, opcd );
                } else {
                    CheckProfile( tracer, opcoWeb, false, opcd );
                    CheckProfile( tracer, opcoEvent, true, opcd );
                }
                tracer.WriteTraceLine( "{0} PrioritizeAPNs \r\nCurrent={1}\r\n{2}", id, ProfilesData.Current.Print2(), MisaliaSettings.Profile.ConnectionData.Print() );
                MisaliaSettings.Save();
            } else {
                tracer.WriteTraceLine( "{0} PrioritizeAPNs Enterprise\r\nCurrent={1}\r\n{2}", id, ProfilesData.Current.Print2(), MisaliaSettings.Profile.ConnectionData.Print() );
            }
        }

        /// <summary>
        /// Finds the two profiles for one APN on the home PLMN; if several match, the last match of
        /// each account type wins. Missing ones are created, and one that still cannot be created
        /// is skipped. Example: with useThisOne true, consumer gets 8 and business 0; with false,
        /// consumer gets 9 and business 7.
        /// </summary>
        private static void CheckProfile( Tracer tracer, string apnName, bool useThisOne, IOpcoData opcd )
        {
            ConnectionPreference consumer = null;
            ConnectionPreference business = null;
            foreach ( ConnectionPreference cp in MisaliaSettings.Profile.ConnectionData ) {
                if ( ( cp.HomeOpId == opcd.VF_PLMN ) && ( cp.ApnName == apnName ) ) {
                    if ( cp.Account == AccountType.Galrotro ) {
                        consumer = cp;
                    }
                    if ( cp.Account == AccountType.Galrotro2 ) {
                        business = cp;
                    }
                }
            }
            if ( consumer == null ) {
                consumer = CreateProfile( tracer, apnName, AccountType.Galrotro, opcd );
            }
            if ( consumer != null ) {
                consumer.SortOrder = 9;
                if ( useThisOne ) {
                    consumer.SortOrder = 8;
                }
                MisaliaSettings.Profile.ConnectionData.SetConnectionPreference( consumer );
            }
            
            if ( business == null ) {
                business = CreateProfile( tracer, apnName, AccountType.Galrotro2, opcd );
            }
            if ( business != null ) {
                business.SortOrder = 7;
                if ( useThisOne ) {
                    business.SortOrder = 0;
                }
                MisaliaSettings.Profile.ConnectionData.SetConnectionPreference( business );
            }
        }


        private static ConnectionPreference CreateProfile( Tracer tracer, string apnName, AccountType account, IOpcoData opcd )
        {
            // Matches the APN exactly and case-sensitively, unlike the prefix match in GetOpcoAPN.
            foreach ( WWANProfile wwan in OpcoSettings.Profile.ApnList.ApnAccounts ) {
                if ( wwan.APN == apnName ) {
                    ConnectionPreference cp = MisaliaSettings.CreateConnectionPreference( account, wwan );
                    // The name joins the APN, the market segment at this moment and a yyMMddHHmmss
                    // timestamp, so profiles created in different seconds get distinct names.
                    cp.Name = apnName + "-" + opcd.MarketSegment + "-" + DateTime.Now.ToString( "yyMMddHHmmss" );
                    return cp;
                }
            }
            tracer.WriteErrorLine( "MelnoTo PrioritizeAPNs APN={0} not found in {1} Acc={2}!", apnName, OpcoSettings.Profile.ApnList, account );
            return null;
        }
        
        /// <summary>
        /// Runs on the UI thread through the posted delegate and uses its own Tracer, which is
        /// disposed in finally. The user is informed first, then the new segment's display name is
        /// looked up in MarketSegments.List and passed to the remoting interface. Exceptions are
        /// logged and not rethrown.
        /// </summary>
        private void ChangeMarketSegment( string oldMarketSegment, string newMarketSegment )
        {
            Tracer asyncTracer = new Tracer( newMarketSegment );
            try {
                LanguageData languages = (LanguageData) EnvironmentData.GetInstance().Languages;
                IQualaliaMessage qualaliaMessage = languages.ReadMessage( MessageID.NewProviderSettings );
                MessageBox.Show( qualaliaMessage.Text, OpcoSettings.Profile.DisplayNames.ApplicationName, MessageBoxButtons.OK, qualaliaMessage.Icon );

                String provider = string.Empty;
                MarketSegmentDef msDef = null;
                foreach (MarketSegmentDef t in MarketSegments.List) {
                    if (t.MS == newMarketSegment) {
                        msDef = t;
                        break;
                    }
                }
                if (msDef == null)
                {
                    asyncTracer.WriteErrorLine("MelnoTo Invalid Market Segment {0} in {1}", newMarketSegment, MarketSegments.Print() );
                    return;
                }
                provider = msDef.DisplayName;
                asyncTracer.WriteTraceLine( "MelnoTo Change '{0}' to '{1}' - {2}", oldMarketSegment, newMarketSegment, provider );

                Galrotro.Platform.Utilities.RemotingInterface.ChangeMarketSegment( provider, true );
            }
            catch (Exception e) {
                asyncTracer.WriteErrorLine( e );
            }
            finally {
                asyncTracer.Dispose();
            }
        }

        //
        // Read or initialize RegistryData CallCommandData
        //     e.g. FirstLocationUpdate:20101111111111|Message:....
        // 
        private bool GetCallCommandData( Tracer tracer, string id )
        { 
            // Reads records like
            // "FirstLocationUpdate:<yyyyMMddHHmmss>|Message:...|Restart:N|IMSI:...". Each value is
            // the text between the first and second ':' of its part. Fields whose part is missing
            // keep their earlier in-memory values.
            String callCommandData   = RegistryData.ReadLastRecentlyUsed( RegKeyCallCommandData, true );
            DateTime firstLocationUpdate = DateTime.MinValue;
            try
            {
                // The first part that fails to parse ends the loop, and parts already read keep
                // their values. SetCallCommandData writes the timestamp first, so an unreadable
                // timestamp leaves the later fields unread.
                String[] tokens = callCommandData.Split(new char[] { '|' });
                foreach ( String t in tokens ) {
                    String v = t.Split(new char[] { ':' })[0];
                    if ( v == RegValFirstLocationUpdate ) {
                        firstLocationUpdate = DateTime.ParseExact(t.Split(new char[] { ':' })[1], "yyyyMMddHHmmss", null);
                    }
                    if ( v == RegValMessage ) {
                        regValMessage = t.Split(new char[] { ':' })[1];
                    }
                    if ( v == RegValRestart ) {
                        regValRestart = t.Split(new char[] { ':' })[1];
                    }
                    if ( v == RegValIMSI ) {
                        regValIMSI = t.Split(new char[] { ':' })[1];
                    }
                }
            }
            catch ( Exception e )
            {
                tracer.WriteErrorLine( "{0} Data={1} {2}", id, callCommandData, e );
            }
            tracer.WriteTraceLine( "{0} Data={1} LastUpdate={2} Msg={3} Restart={4}", id, callCommandData, firstLocationUpdate, regValMessage, regValRestart );


            regValFirstLocationUpdate = firstLocationUpdate.ToString();

            // A timestamp one day old or less means the SMS was already answered, so the method
            // returns false.
            TimeSpan diff = DateTime.Now - firstLocationUpdate;
            if ( diff.TotalDays <= 1 )
            {
                tracer.WriteTraceLine( "{0} LastLocationUpdate already done", id);
                return false;
            }

            return true;
        }

        //
        // Persist the received parameters
        //
        private void SetCallCommandData( Tracer tracer, string id )
        {
            try {
                // Uses the same format that GetCallCommandData parses with ParseExact.
                regValFirstLocationUpdate = DateTime.Now.ToString("yyyyMMddHHmmss");
                String callCommandData = string.Format( "{0}:{1}|{2}:{3}|{4}:{5}|{6}:{7}", 
                    RegValFirstLocationUpdate, regValFirstLocationUpdate,
                    RegValMessage, regValMessage,
                    RegValRestart, regValRestart,
                    RegValIMSI, regValIMSI);
                tracer.WriteTraceLine("{0} Set {1}", id, callCommandData );
                // Errors are only traced, so a failed write leaves the old record and the
                // in-memory fields out of step.
                RegistryData.WriteLastRecentlyUsed( RegKeyCallCommandData, callCommandData );

            }
            catch ( Exception e ) {
                tracer.WriteErrorLine( "{0} Error {1}", id, e );
            }
        }
 

        private static string GetOpcoAPN( Tracer tracer, string prefix, string def )
        {
            // Returns the first opco APN that starts with the given prefix
            try {
                foreach ( WWANProfile wwan in OpcoSettings.Profile.ApnList.ApnAccounts ) {
                    // Callers pass lower-case prefixes ("web", "event") because the APN is lowered
                    // before comparing, but the APN is returned in its original case. When nothing
                    // matches or the list cannot be read, the default is returned.
                    if ( wwan.APN.ToLower().StartsWith( prefix, StringComparison.Ordinal ) ) {
                        return wwan.APN;
                    }
                }
            }
            catch ( Exception e ) {
                tracer.WriteErrorLine( "MelnoTo GetOpcoAPN: {0}", e.ToString() );
            }
            return def;
        }
    }

}
