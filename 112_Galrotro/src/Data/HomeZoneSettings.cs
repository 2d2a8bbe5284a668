/*
 * Determines whether the device is in its home zone, either by polling a web page or by
 * recognizing a configured incoming SMS, and keeps the result in State. Read fetches Url with up
 * to four attempts, takes the single character after "status: " and maps it to a HomeZoneState,
 * turning any failure into Error. IsHomeZoneSMS sets State to Roaming when the InSMS definition
 * matches. SetProfile applies the Enabled and UserOnOff settings to a MobileConnectProfile's GUI
 * and notification flags.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;
using Galrotro.Common;
using Galrotro.LogEngine;
using System.Net;
using System.Threading;

namespace Galrotro.Data
{
    [Serializable]
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class HomeZoneSettings
    {
        [XmlAttribute("Url")]
        public string Url { get; set; }

        [XmlAttribute("Enabled")]
        public bool Enabled { get; set; }

        /// <summary>
        /// When true and the build is not new, SetProfile leaves the profile's home zone switch as
        /// the user set it.
        /// </summary>
        [XmlAttribute("UserOnOff")]
        public bool UserOnOff { get; set; }

        /// <summary>
        /// Passed unchanged to HttpHandler.GetUrlResponse on every attempt.
        /// </summary>
        [XmlAttribute("Timeout")]
        public int Timeout { get; set; }

        public InSMSDef InSMS { get; set; }

        [XmlIgnore]
        [Browsable(false)]
        public HomeZoneState State { get; set; }

        public HomeZoneState Read()
        {
            string response = string.Empty;
            string state = string.Empty;
            int stateStart;
            using (var tracer = new Tracer())
            {
                try
                {
                    // Reset first, so a reader during the request sees Unknown rather than a stale
                    // result.
                    State = HomeZoneState.Unknown;
                    int retry = 0;
                    // Only a WebException triggers a retry after a short pause; any other
                    // exception leaves through the generic handler as Error. If all four attempts
                    // fail, response stays empty, the marker search finds nothing, and State
                    // becomes Error.
                    while (retry < 4)
                    {
                        try
                        {
                            tracer.WriteTraceLine("GetUrlResponse: Retry={0}", retry.ToString());
                            response = HttpHandler.GetUrlResponse(Url, null, null, Timeout);
                            break;
                        }
                        catch (WebException err)
                        {
                            if (err.Status == WebExceptionStatus.Timeout)
                            {
                                tracer.WriteTraceLine("GetUrlResponse: Timeout!");
                            }
                            else
                            {
                                tracer.WriteTraceLine("GetUrlResponse:" + err.Message);
                            }
                            Thread.Sleep(666);
                            ++retry;
                        }
                    }
                    // Ordinal search, using only the one character after the marker: "status: 5"
                    // yields Abroad, while an unlisted character such as "7" yields Error.
                    stateStart = response.IndexOf("status: ", StringComparison.Ordinal);
                    if (stateStart < 0)
                    {
                        tracer.WriteErrorLine("Invalid html:" + response);
                        State = HomeZoneState.Error;
                    }
                    else
                    {
                        stateStart += "status: ".Length;
                        // If the marker ends the response, Substring throws and the generic
                        // handler returns Error.
                        state = response.Substring(stateStart, 1);
                        switch (state)
                        {
                            case "1": State = HomeZoneState.InZone; break;
                            case "2": State = HomeZoneState.Error; break;
                            case "3": State = HomeZoneState.Error; break;
                            case "4": State = HomeZoneState.InZone; break;
                            case "5": State = HomeZoneState.Abroad; break;
                            case "6": State = HomeZoneState.Roaming; break;
                            default: State = HomeZoneState.Error; break;
                        }
                        // Replace CRLF with dots...
                        response = response.Replace('\r', '.').Replace('\n', '.');
                        // Line breaks were flattened so the page logs on one line; Error states go
                        // to the error trace and recognized states to the normal trace.
                        if (State == HomeZoneState.Error)
                        {
                            tracer.WriteErrorLine("State=" + State + ";HTML=" + response);
                        }
                        else
                        {
                            tracer.WriteTraceLine("State=" + State + ";HTML=" + response);
                        }
                    }
                    return State;
                }
                catch (WebException err)
                {
                    if (err.Status == WebExceptionStatus.Timeout)
                    {
                        tracer.WriteTraceLine("GetUrlResponse(2): Timeout!");
                    }
                    else
                    {
                        tracer.WriteTraceLine("GetUrlResponse(2):" + err.Message);
                    }
                    State = HomeZoneState.Error;
                    return State;
                }
                catch (Exception ex)
                {
                    tracer.WriteErrorLine(ex);
                    State = HomeZoneState.Error;
                    return State;
                }
            }
        }

        /// <summary>
        /// Runs only when the feature is enabled and the sender is known; a match sets State to
        /// Roaming and returns the definition, otherwise null.
        /// </summary>
        internal InSMSDef IsHomeZoneSMS(string fromNumber, string message, MobileConnectProfile mcp, MessageClass isClass)
        {
            if (Enabled && !string.IsNullOrEmpty(fromNumber))
            {
                if (mcp == null) { throw new ArgumentNullException("mcp"); }
                var homeZoneInSMS = InSMS.IsSpecial(fromNumber, message, DateTime.Now, mcp, isClass);
                if (homeZoneInSMS != null)
                {
                    Utilities.Logger.Log(System.Diagnostics.TraceLevel.Verbose, "IsHomeZoneSMS Abroad:" + InSMS);
                    State = HomeZoneState.Roaming;
                    return InSMS;
                }
            }
            return null;
        }

        public void SetProfile(bool isNewBuild, MobileConnectProfile mcp)
        {
            if (Enabled)
            {
                if (mcp == null) { throw new ArgumentNullException("mcp"); }
                // Home zone is switched on when users may not toggle it or the build is new;
                // otherwise the user's existing choice is kept.
                if (!UserOnOff || isNewBuild)
                {
                    mcp.Gui.HomeZone = true;
                    return;
                }
            }
            else
            {
                mcp.Gui.HomeZone = false;
                mcp.Notification.ShowHomeZoneNotification = false;
            }
        }

        public HomeZoneSettings()
        {
            Enabled = false;
            InSMS = new InSMSDef();
            // Tagging the definition with the HomeZone action makes IsSpecial return on a match
            // without showing a message box, opening a browser or running a plugin.
            InSMS.Action = MessagePostAction.HomeZone;
            State = HomeZoneState.Unknown;
            Timeout = 61;
            Url = string.Empty;
            UserOnOff = false;
        }

        public override string ToString()
        {
            return "HomeZone=" + State + ";On=" + FormatHandler.TF(Enabled)
                + ";UserOnOff=" + FormatHandler.TF(UserOnOff)
                + ";Url=" + Url + " Timeout=" + Timeout + Environment.NewLine + InSMS.ToString();
        }
    }
}
