/*
 * Validates a loaded OPCO configuration against its folder and reference data, collecting findings
 * in one message string and a pass/fail flag. Check checks its arguments, then runs a fixed series
 * of section checks that share msg and rc by reference. Each check appends lines ended by
 * Environment.NewLine and clears rc only for blocking problems; Important and Comment wrap
 * advisory lines in HTML spans. Many checks also rewrite the OPCO: they null out disabled or empty
 * sections, add default SMS/VPN/WLAN buttons and set program modes, so the object is normalized as
 * a side effect.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Galrotro.Data;
using Galrotro.Base.Contracts;

namespace Galrotro
{
    public static class CheckOPCO
    {
        /// <summary>
        /// Root folder that CheckUsage searches, including subfolders, for UsageView.html. It must
        /// be set before Check runs, because FileExist builds a DirectoryInfo from it and a null
        /// value makes that constructor throw.
        /// </summary>
        public static string OpCoRoot { get; set; }

        /// <summary>
        /// Returns the final rc, with all findings in msg. Bad arguments throw instead of being
        /// reported. When CheckAccount returns false, the method stops at once and returns false,
        /// so msg holds only the findings gathered up to that point.
        /// </summary>
        public static bool Check(OPCO opco, string opcoFilename, out string msg)
        {
            if (opco == null)
                throw new ArgumentNullException("opco");
            if (string.IsNullOrEmpty(opcoFilename))
                throw new ArgumentNullException("opcoFilename");
            if (!File.Exists(opcoFilename))
                throw new FileNotFoundException(opcoFilename);

            // rc starts true and every check can only set it to false, never back to true, so one
            // blocking finding anywhere fails the whole result.
            bool rc = true;
            msg = string.Empty;

            // Needs the Opcos reference list to be loaded in CheckOpCoFiles.OpcosRef, since the
            // lookup goes through it.
            CheckOpcoData(opco, ref msg, ref rc);

            // This is the only check that can stop the sequence. A missing MarketSegment.xml or
            // denied access returns false even though rc is still true.
            if (!CheckAccount(opco, opcoFilename, ref msg, ref rc))
                return false;

            CheckUsage(opco, ref msg, ref rc);

            CheckSimActivation(opco, ref msg, ref rc);

            // CheckBalance reads opco.UsageView, which CheckUsage has already inspected above
            // without changing it.
            CheckBalance(opco, ref msg, ref rc);

            CheckDisplayNames(opco, ref msg, ref rc);

            CheckHomeZone(opco, ref msg, ref rc);

            // When the voucher is disabled, CheckVoucher sets opco.Voucher to null, so code that
            // runs later must not assume the section is present.
            CheckVoucher(opco, ref msg, ref rc);

            CheckUltraCard(opco, ref msg, ref rc);

            CheckOwnNumber(opco, ref msg, ref rc);

            CheckOptimisation(opco, ref msg, ref rc);

            CheckABC(opco, ref msg, ref rc);

            CheckSmsData(opco, ref msg, ref rc);

            CheckNonAbcModules(opco, ref msg, ref rc);

            CheckReportingData(opco, ref msg, ref rc);

            CheckMiscData(opco, ref msg, ref rc);

            CheckInSMS(opco, ref msg, ref rc);

            CheckInUssd(opco, ref msg, ref rc);

            // CheckQualaliaPrograms may set OpcoPlugins to null when the plugin list is empty.
            // CheckQualaliaPlugins tests for null for that reason, so these two calls must stay in this
            // order.
            CheckQualaliaPrograms(opco, ref msg, ref rc);
            CheckQualaliaPlugins(opco, ref msg, ref rc);
            return rc;
        }
        /// <summary>
        /// Looks up the reference entry by CcMnc. A missing entry is a blocking error. A mismatch
        /// in CcMnc, Country, PartnerName, PLMN or SmscPhoneNumber only adds an Important note and
        /// leaves rc unchanged.
        /// </summary>
        static void CheckOpcoData(OPCO opco, ref string msg, ref bool rc)
        {
	        //Check OPCO against Opcoliste!
	        OpcoEntry OpcoEnt=CheckOpCoFiles.OpcosRef.ReadOpcoEntry(opco.OpcoData.CcMnc);
	        if(OpcoEnt==null)
	        {
		        //Not in List!
		        rc = false;
		        msg += "OPCO not in Opcos.XML (" + opco.OpcoData.CcMnc + ")" + Environment.NewLine;
	        }
	        else
	        {
                if (OpcoEnt.CcMnc != opco.OpcoData.CcMnc ||
                    OpcoEnt.Country != opco.OpcoData.Country ||
			        OpcoEnt.PartnerName != opco.OpcoData.PartnerName ||
                    OpcoEnt.PLMN != opco.OpcoData.PLMN ||
			        OpcoEnt.SmscPhoneNumber != opco.OpcoData.SmscPhoneNumber                  
		            )
		        {
			        msg += Important("OPCO data different from Opcos.XML (" + opco.OpcoData.CcMnc + ")") + Environment.NewLine;
		        }
	        }
        }
        /// <summary>
        /// Loads MarketSegment.xml from the OPCO file's folder and checks that the inbuilt APNs fit
        /// its account type. It then compares pairs of inbuilt APN profiles, counts the market
        /// segments available and checks every APN entry's fields. Returns false only to abort
        /// Check; otherwise it returns true even if rc was cleared on the way.
        /// </summary>
        static bool CheckAccount(OPCO opco, string opcoFilename, ref string msg, ref bool rc)
        {
            FileInfo fi = new FileInfo(opcoFilename);

            // The separator is a literal backslash, so for a file C:\opco\x.xml the path becomes
            // C:\opco\MarketSegment.xml.
            string path = fi.Directory.FullName + @"\" + "MarketSegment.xml";
            if (!File.Exists(path))
            {
                // A missing file is reported without clearing rc; the false return makes Check
                // fail anyway.
                msg += path + " is missing!" + Environment.NewLine;
                return false;
            }
            
            MarketSegmentDef ms = new MarketSegmentDef();
            ms.Read(path);
            if (ms.Access == MarketSegmentAccess.Denied)
            {
                msg += Important("MarketSegment Access Denied!") + Environment.NewLine;
                return false;
            }
            // Having neither a contract nor a prepaid APN is the one account case that both clears
            // rc and aborts.
            if (!opco.HasContract && !opco.HasPrepaid)
            {
                msg += "No valid account type!" + Environment.NewLine;
                rc = false;
                return false;
            }

            // A segment whose type contradicts an APN present clears rc, but checking goes on so
            // that all findings are collected.
            if (ms.Account == AccountType.Contract && opco.HasPrepaid)
            {
                msg += "MarketSegment Contract has Prepaid APN!" + Environment.NewLine;
                rc = false;
            }
            if (ms.Account == AccountType.Prepaid && opco.HasContract)
            {
                msg += "MarketSegment Prepaid has Contract APN!" + Environment.NewLine;
                rc = false;
            }

            // With both contract and prepaid APNs present, the finding is Important either way;
            // IsEqual only decides whether the two profiles are reported as identical or as
            // distinct.
            if (opco.HasContract && opco.HasPrepaid)
            {
                WWANProfile cont = opco.GetInbuiltAPN(AccountType.Contract);
                WWANProfile pre = opco.GetInbuiltAPN(AccountType.Prepaid);
                if (cont.IsEqual(pre))
                {
                    msg += Important("Contract and Prepaid are equal!") + Environment.NewLine;
                }
                else
                {
                    msg += Important("Contract and Prepaid APN!") + Environment.NewLine;
                }
            }

            // Unlike the contract/prepaid pair, differing contract and web-session profiles only
            // get a Comment; identical ones get an Important note.
            if (opco.HasContract && opco.HasWebSession)
            {
                WWANProfile cont = opco.GetInbuiltAPN(AccountType.Contract);
                WWANProfile ws = opco.GetInbuiltAPN(AccountType.WebSessions);
                if (cont.IsEqual(ws))
                {
                    msg += Important("Contract and WebSession are equal!") + Environment.NewLine;
                }
                else
                {
                    msg += Comment("Contract and WebSession APN!") + Environment.NewLine;
                }
            }

            if (opco.HasPrepaid && opco.HasWebSession)
            {
                WWANProfile pre = opco.GetInbuiltAPN(AccountType.Prepaid);
                WWANProfile ws = opco.GetInbuiltAPN(AccountType.WebSessions);
                if (pre.IsEqual(ws))
                {
                    msg += Important("Prepaid and WebSession are equal!") + Environment.NewLine;
                }
                else
                {
                    msg += Comment("WebSession and WebSession APN!") + Environment.NewLine;
                }
            }

            //allow change to another market segment?
            List<MarketSegmentDef> l=new List<MarketSegmentDef>();
            // Fills l with every market segment found in the same folder; more than one means the
            // user has a segment to choose from.
            MarketSegments.Read(l, fi.Directory.FullName);

            // The two advisory checks below each note when a switch is turned off while several
            // segments exist, for example "3 market segments available".
            if (!opco.ApnList.SwitchMarketSegment && l.Count > 1)
                msg += Comment("Disallowed change market segments (Options). " + l.Count + " market segments available!") + Environment.NewLine;

            if (!opco.Setup.AskMarketSegment && l.Count > 1)
                msg += Comment("Disallowed change market segments (Setup). " + l.Count + " market segments available!") + Environment.NewLine;            
            
            // Per-APN problems are all Important notes: empty APN, empty Name, or a password given
            // without a user. None of them clears rc.
            foreach (WWANProfile apn in opco.ApnList.ApnAccounts)
            {
                if (string.IsNullOrEmpty(apn.APN))
                {
                    msg += Important("APN is empty: " + apn.Account.ToString()) + Environment.NewLine;
                }
                if (string.IsNullOrEmpty(apn.Name))
                {
                    msg += Important("APN='" + apn.APN + "' Name is empty: " + apn.Account.ToString()) + Environment.NewLine;
                }
                if (string.IsNullOrEmpty(apn.User) && !string.IsNullOrEmpty(apn.Pass))
                {
                    msg += Important("APN='" + apn.APN + "' Pass set, but User is empty: " + apn.Account.ToString()) + Environment.NewLine;
                }
            }
            return true;
        }
        
        /// <summary>
        /// Checks the channel used to query the balance and whether a suitable CheckBalance button
        /// exists. The early return on a null Balance also skips the OnlineBill button check at the
        /// end of the method.
        /// </summary>
        static void CheckBalance(OPCO opco, ref string msg, ref bool rc)
        {
            //always Enabled=true
            if (opco.Balance == null)
                return;

            // For SMS, an empty or invalid number is blocking while an empty text is only
            // reported. For USSD the check goes to CheckOutUssd. None needs nothing, and any other
            // channel type clears rc.
            switch (opco.Balance.Type)
            {
                case ChannelType.SMS:
                    if (string.IsNullOrEmpty(opco.Balance.OutSMS.Number))
                    {
                        rc = false;
                        msg += "Balance-SMS: empty Number!" + Environment.NewLine;
                    }
                    if (!opco.Balance.OutSMS.Number.CheckPhoneNumber())
                    {
                        rc = false;
                        msg += "Balance-SMS: invalid number!" + Environment.NewLine;
                    }
                    if (string.IsNullOrEmpty(opco.Balance.OutSMS.Msg))
                    {
                        msg += "Balance-SMS: empty text!" + Environment.NewLine;
                    }
                    // Advisory only: balance queries are expected with a prepaid or web-session
                    // APN.
                    if (!opco.HasPrepaid && !opco.HasWebSession)
                        msg += Comment("Balance using SMS, but no Prepaid APN!") + Environment.NewLine;
                    break;

                case ChannelType.USSD:
                    // The id has no separator, so messages read, for example, "BalanceOutUssd
                    // number is empty!".
                    CheckOutUssd("Balance", opco.Balance.OutUssd, ref msg, ref rc);
                    if (!opco.HasPrepaid && !opco.HasWebSession)
                        msg += Comment("Balance using USSD, but no Prepaid APN!") + Environment.NewLine;
                    break;

                case ChannelType.None:
                    break;

                default:
                    rc = false;
                    msg += "Balance: ChannelType=??" + Environment.NewLine;
                    break;
            }
            // The indexer can yield null when no button has this name. A usable button must start
            // from the menu, sit in the toolbar, belong to the OPCO and be of Internet type;
            // anything else counts as missing.
            QualaliaProgram p = opco.OpcoButtons["CheckBalance"];
            if (opco.Balance != null && opco.Balance.Type != ChannelType.None)
            {
                if (p == null || p.Mode!=QualaliaProgram.StartModus.Menu || !p.InToolbar || !p.IsOPCO || p.ProgramType != QualaliaProgram.Type.Internet)
                    msg += Comment("Balance, but no 'CheckBalance' button defined!") + Environment.NewLine;
            }
            // An OnlineBill URL without a usable button is reported only when the usage view is
            // neither NONE nor SEGMENTBAR.
            if (opco.UsageView != null && !string.IsNullOrEmpty(opco.UsageView.OnlineBill))
            {
                if (p == null || p.Mode != QualaliaProgram.StartModus.Menu || !p.InToolbar || !p.IsOPCO || p.ProgramType != QualaliaProgram.Type.Internet)
                {
                    if (opco.UsageView.View != ViewType.NONE && opco.UsageView.View != ViewType.SEGMENTBAR)
                        msg += Comment("OnlineBill URL specified, but no 'CheckBalance' button defined!") + Environment.NewLine;
                }
            }
        }

        /// <summary>
        /// Has an empty body, so its call in Check changes nothing.
        /// </summary>
        static void CheckDisplayNames(OPCO opco, ref string msg, ref bool rc)
        {
        }

        /// <summary>
        /// IP mode needs a non-empty IP address; Flash mode is always rejected. Any other mode
        /// removes the whole OptimisationClient section by setting it to null.
        /// </summary>
        static void CheckOptimisation(OPCO opco, ref string msg, ref bool rc)
        {
            if (opco.OptimisationClient.Use == OptimizationMode.IP)
            {
                if (string.IsNullOrEmpty(opco.OptimisationClient.IP))
                {
                    rc = false;
                    msg += "Optimisation.IP is invalid!" + Environment.NewLine;
                }
            }
            else if (opco.OptimisationClient.Use == OptimizationMode.Flash)
            {
                rc = false;
                msg += "Optimisation.Flash invalid!" + Environment.NewLine;
            }
            else
                opco.OptimisationClient = null;
        }

        /// <summary>
        /// With the ABC feature off, the AlwaysBestConnected section is removed. With it on, the
        /// section is expected to be present and is dereferenced directly; preferred WLANs using
        /// Open authentication have their WISPr data dropped.
        /// </summary>
        static void CheckABC(OPCO opco, ref string msg, ref bool rc)
        {
	        // everytime the case 
	        // WISPr data is optional
	        if(opco.Features.ABC==false)
	        {
		        opco.AlwaysBestConnected=null;
	        }
	        else
	        {
		        if(opco.AlwaysBestConnected.PrefWlans!=null &&
			        opco.AlwaysBestConnected.PrefWlans.PreferredWlan!=null &&
			        opco.AlwaysBestConnected.PrefWlans.PreferredWlan.Count>0
			        )
		        {
			        foreach(OPCO.PreferredWlan pw in opco.AlwaysBestConnected.PrefWlans.PreferredWlan)
			        {
				        if(pw.Authentication==WlanAuthentication.Open)
				        {
					        pw.WISPr=null;
				        }
			        }
		        }
	        }
        }

        /// <summary>
        /// Advisory only, never clears rc: all three contact fields empty gives a Comment, and a
        /// Url that is present but fails CheckURL gives an Important note.
        /// </summary>
        static void CheckSimActivation(OPCO opco, ref string msg, ref bool rc)
        {
            if (string.IsNullOrEmpty(opco.SimActivation.Email) && string.IsNullOrEmpty(opco.SimActivation.Phone) && string.IsNullOrEmpty(opco.SimActivation.Url))
            {
                msg += Comment("SIM Activation is empty (no email, phone, Url)!") + Environment.NewLine;
            }
            if (!string.IsNullOrEmpty(opco.SimActivation.Url))
            {
                if (!opco.SimActivation.Url.CheckURL())
                    msg += Important("SimActivation has invalid URL!") + Environment.NewLine;
            }
        }
        
        /// <summary>
        /// localFile is true when a non-empty UsageView.html exists anywhere under OpCoRoot. Bar
        /// views report a configured Source or a found file as unused. LOCALFILE reports which
        /// source will be used. Other view types skip the switch. Never clears rc.
        /// </summary>
        static void CheckUsage(OPCO opco, ref string msg, ref bool rc)
        {
            bool localFile = FileExist(CheckOPCO.OpCoRoot, @"UsageView.html");

            switch (opco.UsageView.View)
            {
                case ViewType.SEGMENTBAR:
                    if (!string.IsNullOrEmpty(opco.UsageView.Source))
                        msg += Comment("Usage:Default  but LocalFile!") + Environment.NewLine;
                    if (localFile)
                        msg += Comment("Usage:Default  but 'UsageView.html'!") + Environment.NewLine;
                    break;

                case ViewType.GRANULARBAR:
                    if (!string.IsNullOrEmpty(opco.UsageView.Source))
                        msg += "Usage:None  but LocalFile! " + Environment.NewLine;
                    if (localFile)
                        msg += Comment("Usage:None  but 'UsageView.html'!") + Environment.NewLine;
                    break;
                // Source wins over the found file: with Source "bill.html" and a UsageView.html
                // present, only Source is reported. Having neither is an Important note.
                case ViewType.LOCALFILE:
                    if (!string.IsNullOrEmpty(opco.UsageView.Source))
                    {
                        msg += Comment("Usage LocalFile=" + opco.UsageView.Source) + Environment.NewLine;
                    }
                    else if (localFile)
                    {
                        msg += Comment("Usage LocalFile='UsageView.html'!") + Environment.NewLine;
                    }
                    else
                    {
                        msg += Important("Usage No LocalFile specified!") + Environment.NewLine;
                    }
                    break;
            }

            // An empty OnlineBill is allowed; only a non-empty value has to pass CheckURL.
            if (!string.IsNullOrEmpty(opco.UsageView.OnlineBill))
            {
                if (!opco.UsageView.OnlineBill.CheckURL())
                {
                    msg += Important("Invalid OnlineBill URL!") + Environment.NewLine;
                }
            }

        }

        /// <summary>
        /// Runs only when HomeZone is enabled. A missing display name, a missing URL or an invalid
        /// URL clears rc.
        /// </summary>
        static void CheckHomeZone(OPCO opco, ref string msg, ref bool rc)
        {
	        if(opco.HomeZone.Enabled)
	        {
		        //HomeZone supports InSMS!
		        opco.HomeZone.InSMS.Enabled=true;		

		        if(string.IsNullOrEmpty(opco.DisplayNames.HomeZone))
		        {
			        rc = false;
			        msg += "HomeZone.Displayname: is empty!" + Environment.NewLine;
		        }
		        if(string.IsNullOrEmpty(opco.HomeZone.Url))
		        {
			        rc = false;
			        msg += "HomeZone.Url: is empty!" + Environment.NewLine;
		        }
		        else
		        {
			        if(opco.HomeZone.Url.CheckURL()==false)
			        {
				        rc = false;
				        msg += "HomeZone.Url: no URL!" + Environment.NewLine;
			        }
		        }
		        CheckInSMS("HomeZone: ", opco.HomeZone.InSMS, ref msg, ref rc);
	        }
        }
        
        /// <summary>
        /// Does nothing for a null or disabled definition. An empty number clears rc and returns at
        /// once, so the SendWhen note is skipped for that definition. Any SendWhen other than
        /// Always is only a Comment.
        /// </summary>
        static void CheckOutUssd(string id, OutUssdDef outUssd, ref string msg, ref bool rc)
        {
            if (outUssd != null && outUssd.Enabled)
            {
                if (string.IsNullOrEmpty(outUssd.Number))
                {
                    rc = false;
                    msg += id + "OutUssd number is empty!" + Environment.NewLine;
                    return;
                }
                if (outUssd.SendWhen != SendWhen.Always)
                {
                    msg += Comment(id + "OutUssd SendWhen=" + outUssd.SendWhen) + Environment.NewLine;
                }
            }
        }

        /// <summary>
        /// Does nothing when disabled, but inSMS itself must not be null because Enabled is read
        /// first. The caller's id prefixes each message and also decides which actions are allowed.
        /// LoadMSISDN passes only when id starts with "OwnNumber", so "OwnNumber: " is accepted.
        /// QueryVoucher passes only when id is exactly "Voucher", which CheckVoucher passes and
        /// "Incoming: " fails.
        /// </summary>
        static void CheckInSMS(string id, InSMSDef inSMS, ref string msg, ref bool rc)
        {
            if (inSMS.Enabled)
            {
                // With InBox false and a notification requested, this clears rc.
                if (!inSMS.InBox && inSMS.Notification != SmsNotification.NONE)
                {
                    rc = false;
                    msg += id + "InSMS OutBox=false Notification=No!" + Environment.NewLine;

                }

		        // Both Number and OKPattern empty is only a Comment; it does not clear rc.
		        if( string.IsNullOrEmpty(inSMS.Number) && string.IsNullOrEmpty(inSMS.OKPattern) )
		        {
			        msg += Comment(id + "InSMS Number & OKPattern empty!") + Environment.NewLine;
		        }

                switch( inSMS.Action )
                {
                    case MessagePostAction.NONE:
                    case MessagePostAction.NotifyWebseite:
                    case MessagePostAction.SendSMS:
                        break;
                    // A plugin action needs a plugin with both Name and Path. If not, rc is
                    // cleared and the method returns.
                    case MessagePostAction.NotifyPlugin:
                        if (inSMS.Plugin == null || string.IsNullOrEmpty(inSMS.Plugin.Name) || string.IsNullOrEmpty(inSMS.Plugin.Path))
                        {
                            rc = false;
                            msg += Important(id + "InSMS Plugin empty!") + Environment.NewLine;
                            return;
                        }
                        break;
                    case MessagePostAction.LoadMSISDN:
                        if (!id.StartsWith("OwnNumber"))
                            msg += Important(id + "InSMS invalid MSISDN-Action!") + Environment.NewLine;
                        break;

                    case MessagePostAction.Ignore:
                        msg += Comment(id + "InSMS Ignore Action!") + Environment.NewLine;
                        break;

                    case MessagePostAction.QueryVoucher:
                        if (id != "Voucher")
                            msg += Important(id + "InSMS invalid Voucher-Action!") + Environment.NewLine;
                        break;

                    // Unknown actions are Important notes that leave rc unchanged.
                    default:
                        msg += Important(id + "InSMS invalid Action:" + inSMS.Action) + Environment.NewLine;
                        break;
                }   
	        }
        }
        
        /// <summary>
        /// Follows CheckInSMS, but an empty OKPattern gets a plain message and SendSMS is not
        /// accepted. In this class its only caller passes "Incoming: ", so LoadMSISDN and
        /// QueryVoucher are always reported from there.
        /// </summary>
        static void CheckInUssd(string id, InUssdDef inUssd, ref string msg, ref bool rc)
        {
            if (inUssd.Enabled)
            {
		        if( string.IsNullOrEmpty(inUssd.OKPattern) )
		        {
			        msg += id + "InUssd empty OKPattern!" + Environment.NewLine;
		        }

                switch( inUssd.Action )
                {
                    case MessagePostAction.NONE:
                    case MessagePostAction.NotifyWebseite:
                        break;
                    case MessagePostAction.NotifyPlugin:
                        if (inUssd.Plugin == null || string.IsNullOrEmpty(inUssd.Plugin.Name) || string.IsNullOrEmpty(inUssd.Plugin.Path))
                        {
                            rc = false;
                            msg += id + "InUssd Plugin empty!" + Environment.NewLine;
                            return;
                        }
                        break;
                    // SendSMS is reported as Important but leaves rc unchanged.
                    case MessagePostAction.SendSMS:
                        msg += Important(id + "InUssd not allowed in HomeZone!") + Environment.NewLine;
                        break;
                    case MessagePostAction.LoadMSISDN:
                        if (!id.StartsWith("OwnNumber"))
                            msg += Important(id + "InSMS invalid MSISDN-Action!") + Environment.NewLine;
                        break;

                    case MessagePostAction.QueryVoucher:
                        if (id != "Voucher")
                            msg += Important(id + "InSMS invalid Voucher-Action!") + Environment.NewLine;
                        break;
                    
                    case MessagePostAction.Ignore:
                        msg += Comment(id + "InUssd Ignore Action!") + Environment.NewLine;
                        break;
                    default:
                        msg += Important(id + "InUssd invalid Action!") + Environment.NewLine;
                        break;
                }   
	        }
        }

        /// <summary>
        /// An enabled voucher needs Command and InputPattern; an empty ResultOkPattern is only a
        /// Comment. Lengths must satisfy 0 &lt; MinLen &lt;= MaxLen &lt;= 160 and Timeout must not
        /// be negative. For example, MinLen 8 with MaxLen 6 clears rc through the first length
        /// test. A disabled voucher is removed by setting it to null.
        /// </summary>
        static void CheckVoucher(OPCO opco, ref string msg, ref bool rc)
        {
	        if(opco.Voucher.Enabled)
	        {
		        if(string.IsNullOrEmpty(opco.Voucher.Command))
		        {
			        rc = false;
			        msg += "Voucher.Command: is empty!" + Environment.NewLine;
		        }
		        if(string.IsNullOrEmpty(opco.Voucher.InputPattern))
		        {
			        rc = false;
			        msg += "Voucher.InputPattern: is empty!" + Environment.NewLine;
		        }
		        if(string.IsNullOrEmpty(opco.Voucher.ResultOkPattern))
		        {
                    msg += Comment("Voucher.ResultOkPattern: is empty!") + Environment.NewLine;
		        }

		        // Each length rule is tested on its own, so MinLen 0 with MaxLen 200 adds two
		        // messages.
		        if(opco.Voucher.MinLen > opco.Voucher.MaxLen)
		        {
			        rc = false;
			        msg += "Voucher: MinLen <= MaxLen" + Environment.NewLine;
		        }
		        if(opco.Voucher.MinLen <= 0)
		        {
			        rc = false;
			        msg += "Voucher: MinLen <= 0" + Environment.NewLine;
		        }
		        if(opco.Voucher.MaxLen > 160)
		        {
			        rc = false;
			        msg += "Voucher: MaxLen > 160" + Environment.NewLine;
		        }
		        if(opco.Voucher.Timeout < 0)
		        {
			        rc = false;
			        msg += "Voucher: Timeout < 0" + Environment.NewLine;
		        }

		        // If Command is null, the empty check above has already cleared rc and this test
		        // is skipped. The command template must contain the %CODE% placeholder.
		        if(opco.Voucher.Command!=null && opco.Voucher.Command.Contains("%CODE%")==false)
		        {
			        rc = false;
			        msg += "Voucher: Invalid Command! No %CODE%" + Environment.NewLine;
		        }

		        //Wenn Voucher enabled==true, dann muss auch eine Methode angegeben sein!
		        switch(opco.Voucher.Type)
		        {
			        // "Voucher" is passed without a separator so that CheckInSMS allows the
			        // QueryVoucher action; its messages therefore read "VoucherInSMS ...". Channel
			        // types other than SMS and USSD get no channel check.
			        case ChannelType.SMS:
				        CheckInSMS("Voucher", opco.Voucher.InSMS, ref msg, ref rc);				        
                        break;

			        case ChannelType.USSD:
                        CheckOutUssd("Voucher", opco.Voucher.OutUssd, ref msg, ref rc);
				        break;
		        }
	        }
	        else
	        {
		        //Remove
		        opco.Voucher=null;
	        }
        }

        /// <summary>
        /// Gathers UltraCard findings in the local ok flag and clears rc once at the end if any
        /// failed. These messages end with "! " and no NewLine, so several run together on one
        /// line. Timeout must be from 0 to 999 inclusive.
        /// </summary>
        static void CheckUltraCard(OPCO opco, ref string msg, ref bool rc)
        {
	        if(opco.HasUltraCard)
	        {
		        bool ok=true;
		        if(string.IsNullOrEmpty(opco.UltraCard.Activate))
		        {
			        msg += "UltraCard: empty Activate! ";
			        ok=false;
		        }
		        if(string.IsNullOrEmpty(opco.UltraCard.Status))
		        {
			        msg += "UltraCard: empty Status! ";
			        ok=false;
		        }

		        if(opco.UltraCard.Timeout < 0 || opco.UltraCard.Timeout > 999)
		        {
			        msg += "UltraCard: invalid Timeout! ";
			        ok=false;
		        }
		        if(string.IsNullOrEmpty(opco.UltraCard.RequestMaster))
		        {
			        msg += "UltraCard: empty RequestMaster! ";
			        ok=false;
		        }
		        if(string.IsNullOrEmpty(opco.UltraCard.RequestSlave))
		        {
			        msg += "UltraCard: empty RequestSlave! ";
			        ok=false;
		        }
		        if(string.IsNullOrEmpty(opco.UltraCard.SetMaster))
		        {
			        msg += "UltraCard: empty SetMaster! ";			
			        ok=false;
		        }
		        if(ok==false)
		        {
			        rc = false;
		        }
	        }
        }

        /// <summary>
        /// When enabled, the SMS and USSD channels each need a target number, a Result template
        /// containing %MSISDN% and the LoadMSISDN action. Each failure returns at once, so only the
        /// first problem is reported. Only the SMS path then goes on to CheckInSMS.
        /// </summary>
        static void CheckOwnNumber(OPCO opco, ref string msg, ref bool rc)
        {
            //always there, with active state
            if (opco.OwnNumber.Enabled)
            {
                switch (opco.OwnNumber.Type)
                {
                    case ChannelType.None:
                        break;
                    case ChannelType.SMS:
                        if (string.IsNullOrEmpty(opco.OwnNumber.OutSMS.Number) || string.IsNullOrEmpty(opco.OwnNumber.InSMS.Result))
                        {
                            rc = false;
                            msg += "OwnNumber: Invalid SMS element: Number | Result!" + Environment.NewLine;
                            return;
                        }
                        if (!opco.OwnNumber.InSMS.Result.Contains("%MSISDN%"))
                        {
                            rc = false;
                            msg += "OwnNumber: Invalid SMS element: Result!" + Environment.NewLine;
                            return;
                        }
                        if (opco.OwnNumber.InSMS.Action != MessagePostAction.LoadMSISDN)
                        {
                            rc = false;
                            msg += "OwnNumber: Invalid InSMS.Action!" + Environment.NewLine;
                            return;
                        }
                        // The "OwnNumber: " id starts with "OwnNumber", so CheckInSMS accepts the
                        // LoadMSISDN action required above.
                        CheckInSMS("OwnNumber: ", opco.OwnNumber.InSMS, ref msg, ref rc);
                        break;

                    case ChannelType.USSD:
                        // CheckOutUssd runs before the structural checks below and reports on the
                        // same number.
                        CheckOutUssd("OwnNumber", opco.OwnNumber.OutUssd, ref msg, ref rc);
                        if (string.IsNullOrEmpty(opco.OwnNumber.OutUssd.Number) || string.IsNullOrEmpty(opco.OwnNumber.InUssd.Result))
                        {
                            rc = false;
                            msg += "OwnNumber: Invalid Ussd element element: Number | Result!" + Environment.NewLine;
                            return;
                        }
                        if (!opco.OwnNumber.InUssd.Result.Contains("%MSISDN%"))
                        {
                            rc = false;
                            msg += "OwnNumber: Invalid Ussd element: Result!" + Environment.NewLine;
                            return;
                        }
                        if (opco.OwnNumber.InUssd.Action != MessagePostAction.LoadMSISDN)
                        {
                            rc = false;
                            msg += "OwnNumber: InUssd InSMS.Action!" + Environment.NewLine;
                            return;
                        }
                        break;                    
                }
            }
        }

        /// <summary>
        /// The branch for a validity of 168 has an empty body, so the method changes nothing
        /// whatever the value.
        /// </summary>
        static void CheckSmsData(OPCO opco, ref string msg, ref bool rc)
        {
            if (opco.SmsData.MaximumMessageValidity == 168)
            {
                //item should be removed!
            }
        }

        /// <summary>
        /// An empty module list is replaced by null, so the section is left out. The list itself is
        /// expected to be non-null.
        /// </summary>
        static void CheckNonAbcModules(OPCO opco, ref string msg, ref bool rc)
        {
	        if(opco.NonAbcModules.Count==0)
	        {
		        //un-release in OPCO file!
                opco.NonAbcModules=null;
            }
        }
        /// <summary>
        /// Neither branch changes msg, rc or opco, so this check has no effect.
        /// </summary>
        static void CheckReportingData(OPCO opco, ref string msg, ref bool rc)
        {
            if (!opco.ReportingData.APN && !opco.ReportingData.Cell && !opco.ReportingData.LAC)
            {
                if (!opco.ReportingData.PrivacyDenied)
                    return;
            }
        }
        /// <summary>
        /// Has an empty body, so its call in Check changes nothing.
        /// </summary>
        static void CheckMiscData(OPCO opco, ref string msg, ref bool rc)
        {
        }
        
        /// <summary>
        /// AddStandardPrograms must run first so that the SMS, VPN and WLAN lookups find entries
        /// when the button list was empty. "OPT" is removed before the index check, so it does not
        /// take part in the uniqueness test.
        /// </summary>
        static void CheckQualaliaPrograms(OPCO opco, ref string msg, ref bool rc)
        {
	        AddStandardPrograms(opco);
            
	        CheckSMS(opco, ref msg, ref rc);
	        CheckVPN(opco, ref msg, ref rc);
	        CheckWLAN(opco, ref msg, ref rc);

	        //Remove opt-out, it should not be used anymore!
            RemoveOpcoProgram(opco, "OPT");

	        CheckQualaliaProgramIndices(opco, ref msg, ref rc);
	        CheckQualaliaProgramPlugins(opco, ref msg, ref rc);
	        CheckQualaliaProgramPaths(opco, ref msg, ref rc);

	        //Kein Programm, dann Remove
	        if(opco.OpcoPlugins.QualaliaPluginList.Count==0)
	        {
		        // OpcoPlugins is dereferenced without a null check at this point. Nulling it here
		        // is why CheckQualaliaPlugins guards against null.
		        opco.OpcoPlugins=null;
	        }
        }

        /// <summary>
        /// Acts only when the button list is empty. It then replaces OpcoButtons with a new
        /// collection of three fixed, non-editable, OPCO-owned, start-once programs with indices 1
        /// to 3. Each one starts from the menu only when its feature flag is set.
        /// </summary>
        static void AddStandardPrograms(OPCO opco)
        {
	        if(opco.OpcoButtons.QualaliaProgramList.Count==0)
	        {
		        QualaliaPrograms progs=new QualaliaPrograms();

                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Info, "OPCO-Check: There are no inbuilt OPCO programs! SMS, VPN and WLAN will be added!");
		
		        QualaliaProgram p=new QualaliaProgram("SMS",string.Empty,string.Empty,false,true,false,true,string.Empty,string.Empty);
		        p.Index=1;//Always first
		        p.Editable=false;
		        p.IsOPCO=true;
		        p.ProgramType=QualaliaProgram.Type.Service;
                if (opco.Features.SMS)
                    p.Mode = QualaliaProgram.StartModus.Menu;
                else
                    p.Mode = QualaliaProgram.StartModus.None;
		        p.StartOnlyOnce=true;		        
		        progs.Add(p);
		        
		        p=new QualaliaProgram("VPN",string.Empty,string.Empty,false,true,false,true,string.Empty,string.Empty);
		        p.Index=2;//always second
		        p.Editable=false;
		        p.IsOPCO=true;
		        p.ProgramType=QualaliaProgram.Type.VPN;
		        if(opco.Features.VPN)
			        p.Mode=QualaliaProgram.StartModus.Menu;
		        else
			        p.Mode=QualaliaProgram.StartModus.None;
		        p.StartOnlyOnce=true;
		        progs.Add(p);

		        p=new QualaliaProgram("WLAN",string.Empty,string.Empty,false,true,false,true,string.Empty,string.Empty);
		        p.Index=3;//always third
		        p.Editable=false;
		        p.IsOPCO=true;
		        p.ProgramType=QualaliaProgram.Type.WLAN;
		        if(opco.Features.WLAN)
			        p.Mode=QualaliaProgram.StartModus.Menu;
		        else
			        p.Mode=QualaliaProgram.StartModus.None;
		        p.StartOnlyOnce=true;
		        progs.Add(p);

		        // Replaces the whole collection instead of adding to the existing one.
		        opco.OpcoButtons=progs;
	        }
        }

        /// <summary>
        /// An existing "SMS" button must be of Service type; its mode then follows Features.SMS. It
        /// is marked non-removable even when its type is wrong. A missing button is only a Comment.
        /// </summary>
        static void CheckSMS(OPCO opco, ref string msg, ref bool rc)
        {
            QualaliaProgram p = opco.OpcoButtons["SMS"];
	        if(p!=null)
	        {
		        if(p.ProgramType==QualaliaProgram.Type.Service)
		        {
			        if(opco.Features.SMS)
				        p.Mode=QualaliaProgram.StartModus.Menu;
			        else
				        p.Mode=QualaliaProgram.StartModus.None;
		        }
		        else
		        {
			        msg += "SMS invalid type!" + Environment.NewLine;
			        rc = false;
		        }
		        p.Removeable = false;
	        }
	        else
	        {
		        msg += Comment("No SMS program specified!") + Environment.NewLine;
	        }
        }

        /// <summary>
        /// Same rules as CheckSMS for the "VPN" button, which must be of VPN type and follows
        /// Features.VPN.
        /// </summary>
        static void CheckVPN(OPCO opco, ref string msg, ref bool rc)
        {
	        QualaliaProgram p=opco.OpcoButtons["VPN"];
	        if(p!=null)
	        {
		        if(p.ProgramType==QualaliaProgram.Type.VPN)
		        {
			        if(opco.Features.VPN)
				        p.Mode=QualaliaProgram.StartModus.Menu;
			        else
				        p.Mode=QualaliaProgram.StartModus.None;
		        }
		        else
		        {
			        msg += "VPN invalid type!" + Environment.NewLine;
			        rc = false;
		        }
		        p.Removeable=false;
	        }
	        else
	        {
		        msg += Comment("No VPN program specified!") + Environment.NewLine;
	        }
        }
        
        /// <summary>
        /// Same rules as CheckSMS for the "WLAN" button, which must be of WLAN type and follows
        /// Features.WLAN.
        /// </summary>
        static void CheckWLAN(OPCO opco, ref string msg, ref bool rc)
        {
	        QualaliaProgram p=opco.OpcoButtons["WLAN"];
	        if(p!=null)
	        {
		        if(p.ProgramType==QualaliaProgram.Type.WLAN)
		        {
			        if(opco.Features.WLAN)
				        p.Mode=QualaliaProgram.StartModus.Menu;
			        else
				        p.Mode=QualaliaProgram.StartModus.None;
		        }
		        else
		        {
			        msg += "WLAN invalid type!" + Environment.NewLine;
			        rc = false;
		        }
		        p.Removeable=false;
	        }
	        else
	        {
		        msg += Comment("No WLAN program specified!") + Environment.NewLine;
	        }
        }

        /// <summary>
        /// Logs the removed program at Error level but adds nothing to msg, so the removal does not
        /// show up in the returned findings.
        /// </summary>
        static void RemoveOpcoProgram(OPCO opco, string name)
        {
	        QualaliaProgram prog=opco.OpcoButtons[name];
	        if(prog!=null)
	        {
                EnvironmentData.BaseLogger.Log(System.Diagnostics.TraceLevel.Error, "OPCO-Check: " + name + " removed!" + Environment.NewLine + prog);
		        opco.OpcoButtons.Remove(prog);
	        }
        }
        
        /// <summary>
        /// Reports every program whose Index is shared. Two programs with Index 4 give two
        /// messages, one for each. Also clears empty location lists on every program.
        /// </summary>
        static void CheckQualaliaProgramIndices(OPCO opco, ref string msg, ref bool rc)
        {
	        foreach(QualaliaProgram prog in opco.OpcoButtons.QualaliaProgramList)
	        {
		        if(!IndexInList(prog.Index, opco.OpcoButtons.QualaliaProgramList))
			        msg += Important(prog.Name + ": Index " + prog.Index + " not unique. ") + Environment.NewLine;
		
		        ResetLocs(prog);
	        }
        }

        /// <summary>
        /// Only programs started by some mode and of Program type are checked. A missing MyLocation
        /// path is reported only when the MyLocation feature is on.
        /// </summary>
        static void CheckQualaliaProgramPaths(OPCO opco, ref string msg, ref bool rc)
        {
	        foreach(QualaliaProgram p in opco.OpcoButtons.QualaliaProgramList)
	        {
		        if(p.Mode!=QualaliaProgram.StartModus.None && p.ProgramType==QualaliaProgram.Type.Program)
		        {
			        if(p.PathExist()==false)
			        {
				        if(p.Name!="MyLocation" || opco.Features.MyLocation)
					        msg += Important(p.Name + " Path " + p.Path + " doesn't exist!") + Environment.NewLine;
			        }
		        }
	        }
        }
        
        /// <summary>
        /// Advisory listing of programs whose plugin has both an activation host and a start mode.
        /// </summary>
        static void CheckQualaliaProgramPlugins(OPCO opco, ref string msg, ref bool rc)
        {
	        foreach(QualaliaProgram p in opco.OpcoButtons.QualaliaProgramList)
	        {
		        if(p.Plugin!=null)
		        {
			        if(p.Plugin.ActivateIn!=Host.None && p.Plugin.StartMode!=QualaliaPlugin.StartType.None)
			        {
				        msg += Comment(p.Name + " calls the plugin " + p.Plugin.Path) + Environment.NewLine;
			        }
		        }
	        }
        }

        /// <summary>
        /// Turns an empty Locs list into null; a null Locs is left as it is.
        /// </summary>
        static void ResetLocs(QualaliaProgram p)
        {
	        if(p.Locs!=null && p.Locs.LocList.Count==0)
	        {
		        p.Locs=null;
	        }
        }

        /// <summary>
        /// The count includes the program being checked, so a count of 1 means unique and the
        /// method returns false only for two or more matches. An empty list returns true.
        /// </summary>
        static bool IndexInList(int index, List<QualaliaProgram> progs)
        {
	        int i=0;
	        foreach(QualaliaProgram p in progs)
	        {
		        if(p.Index==index)
			        i++;
	        }
	        if(i > 1)
		        return false;

	        return true;
        }
        
        /// <summary>
        /// Checks only plugins with a start mode. An empty Name is Important, while an empty Path
        /// or a resolved file that does not exist clears rc.
        /// </summary>
        static void CheckQualaliaPlugins(OPCO opco, ref string msg, ref bool rc)
        {
	        if(opco.OpcoPlugins!=null && opco.OpcoPlugins.QualaliaPluginList!=null)
	        {
		        string path;
		        foreach(QualaliaPlugin plugin in opco.OpcoPlugins.QualaliaPluginList)
		        {
			        //Plugin wird auch verwendet?
			        if(plugin.StartMode!=QualaliaPlugin.StartType.None)
			        {
				        if(string.IsNullOrEmpty(plugin.Name))
				        {
					        msg += Important("Plugin: Name is empty!") + Environment.NewLine;
				        }
				        if(string.IsNullOrEmpty(plugin.Path))
				        {
					        rc = false;
					        msg += "Plugin '" + plugin.Name + "'. The Path is empty!" + Environment.NewLine;
				        }
				        else
				        {
					        //Check path!
					        path=plugin.Path;
					        // If SpecialFolder reports false, the raw path is passed to
					        // RegistryData.ReadRegistryEntry instead, and File.Exists tests
					        // whatever that returns.
					        if(!EnvironmentData.GetInstance().FileSystem.SpecialFolder(path, out path))
					        {
						        path = RegistryData.ReadRegistryEntry(path);
					        }
					        if(!File.Exists(path))
					        {
						        rc = false;
						        msg += "Plugin '" + plugin.Name + "' Path " + path + " missing!" + Environment.NewLine;
					        }
				        }
			        }			        
		        }
	        }
        }

        /// <summary>
        /// Overload that runs the single-definition check on each incoming special SMS with the
        /// "Incoming: " prefix; a null container or list is skipped.
        /// </summary>
        static void CheckInSMS(OPCO opco, ref string msg, ref bool rc)
        {
	        if(opco.SpecialSMS!=null && opco.SpecialSMS.Incoming!=null)
	        {
		        foreach(InSMSDef inSMS in opco.SpecialSMS.Incoming)
		        {
			        CheckInSMS("Incoming: ", inSMS, ref msg, ref rc);
		        }
	        }
        }

        /// <summary>
        /// Overload that runs the single-definition check on each incoming special USSD with the
        /// "Incoming: " prefix; a null container or list is skipped.
        /// </summary>
        static void CheckInUssd(OPCO opco, ref string msg, ref bool rc)
        {
	        if(opco.SpecialUssd!=null && opco.SpecialUssd.Incoming!=null)
	        {
		        foreach(InUssdDef inUssd in opco.SpecialUssd.Incoming)
		        {
			        CheckInUssd("Incoming: ",inUssd, ref msg, ref rc);
		        }
	        }
        }
        /// <summary>
        /// Wraps text in a 10pt colored span. Unwrapped findings carry no markup, so msg mixes HTML
        /// and plain lines.
        /// </summary>
        static string Important(string s)
        {
            return @"<span style='font-size:10.0pt;color:#6600CC'>" + s + "</span>";
        }
        /// <summary>
        /// Same as Important but with a different color, used for lower-priority notes.
        /// </summary>
        static string Comment(string s)
        {
            return @"<span style='font-size:10.0pt;color:#006600'>" + s + "</span>";
        }
        /// <summary>
        /// Searches folder and all its subfolders for files matching filename and returns true if
        /// at least one match has non-zero length, so empty files do not count. GetFiles throws
        /// when the folder does not exist.
        /// </summary>
        static bool FileExist(string folder, string filename)
        {
            bool ok = false;
            DirectoryInfo dir = new DirectoryInfo(folder);
            FileInfo[] files = dir.GetFiles(filename, SearchOption.AllDirectories);
            foreach (FileInfo fi in files)
            {
                if (fi.Length > 0)
                {
                    ok = true;
                }
            }
            return ok;
        }
    }
}
