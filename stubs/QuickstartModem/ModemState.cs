// Stand-in for the Quick Start USB router modem's HTTP API, written from 085's client
// (Quickstartsdk.Level1.Galrotro): the simulated device behind it, with its identity, its SIM
// (PIN state and PIN/PUK attempts), its network (the test operator 00101 "Test Network"), its
// profiles, its data connection with byte counters, its SMS store and USSD.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace QuickstartModem
{
    /// <summary>
    /// State of the SIM as the modem sees it.
    /// </summary>
    public enum ModemSimState
    {
        /// <summary>The SIM is usable: no PIN is asked, or the PIN was entered.</summary>
        Ready,

        /// <summary>The PIN must be entered.</summary>
        PinRequired,

        /// <summary>The PIN tries are used up: the PUK must be entered.</summary>
        PukRequired,

        /// <summary>The PUK tries are used up: the SIM is blocked for good.</summary>
        Blocked,
    }

    /// <summary>
    /// State of the data connection.
    /// </summary>
    public enum ModemConnectionState
    {
        /// <summary>No data connection.</summary>
        Disconnected,

        /// <summary>Dialling; connected once <see cref="ModemState.ConnectDelay"/> has passed.</summary>
        Connecting,

        /// <summary>Connected; the byte counters grow.</summary>
        Connected,

        /// <summary>Hanging up; disconnected once <see cref="ModemState.DisconnectDelay"/> has passed.</summary>
        Disconnecting,
    }

    /// <summary>
    /// Box of the SMS store that a message is held in.
    /// </summary>
    public enum ModemSmsBox
    {
        /// <summary>Received messages.</summary>
        Inbox,

        /// <summary>Sent messages (the sent box).</summary>
        Outbox,
    }

    /// <summary>
    /// Status of a message in the SMS store.
    /// </summary>
    public enum ModemSmsStatus
    {
        /// <summary>Received, not read yet.</summary>
        Unread,

        /// <summary>Received and read.</summary>
        Read,

        /// <summary>Sent to the network.</summary>
        Sent,
    }

    /// <summary>
    /// Error of a request that the modem refuses; the server answers it in the API's error form.
    /// </summary>
    public class ModemException : Exception
    {
        /// <summary>Code of a request the modem cannot read.</summary>
        public const string BadRequest = "100001";

        /// <summary>Code of an API path the modem does not serve.</summary>
        public const string UnknownRequest = "100002";

        /// <summary>Code of a request that needs a ready SIM.</summary>
        public const string SimNotReady = "100004";

        /// <summary>Code of a message, profile or reply that does not exist.</summary>
        public const string NotFound = "100007";

        /// <summary>Code of a full SMS store.</summary>
        public const string StoreFull = "100008";

        /// <summary>Code of a request that the SIM or connection state does not allow.</summary>
        public const string NotAllowed = "100009";

        /// <summary>
        /// Initializes a new instance of the <see cref="ModemException"/> class.
        /// </summary>
        /// <param name="code">the error code sent to the client</param>
        /// <param name="message">the error message sent to the client</param>
        public ModemException(string code, string message)
            : base(message)
        {
            this.Code = code;
        }

        /// <summary>
        /// Gets the error code sent to the client.
        /// </summary>
        public string Code { get; private set; }
    }

    /// <summary>
    /// A message of the SMS store (a copy: changing it does not change the store).
    /// </summary>
    public class ModemSms
    {
        /// <summary>Gets or sets the store index (unique while the message exists).</summary>
        public int Index { get; set; }

        /// <summary>Gets or sets the box that holds the message.</summary>
        public ModemSmsBox Box { get; set; }

        /// <summary>Gets or sets the status.</summary>
        public ModemSmsStatus Status { get; set; }

        /// <summary>Gets or sets the phone number of the sender (inbox) or recipient (sent box).</summary>
        public string Phone { get; set; }

        /// <summary>Gets or sets the text.</summary>
        public string Content { get; set; }

        /// <summary>Gets or sets the date, as "yyyy-MM-dd HH:mm:ss".</summary>
        public string Date { get; set; }

        internal ModemSms Copy()
        {
            return (ModemSms)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// A dial-up profile (APN settings) of the modem (a copy: changing it does not change the modem).
    /// </summary>
    public class ModemProfile
    {
        /// <summary>Gets or sets the profile index (unique, from 1).</summary>
        public int Index { get; set; }

        /// <summary>Gets or sets the profile name.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the APN.</summary>
        public string Apn { get; set; }

        /// <summary>Gets or sets the user name.</summary>
        public string UserName { get; set; }

        /// <summary>Gets or sets the password.</summary>
        public string Password { get; set; }

        /// <summary>Gets or sets the authentication: "NONE", "PAP", "CHAP" (the Galrotro API's names).</summary>
        public string Authentication { get; set; }

        /// <summary>Gets or sets the static IP address, or an empty string.</summary>
        public string IpAddress { get; set; }

        /// <summary>Gets or sets the static primary DNS server, or an empty string.</summary>
        public string PrimaryDns { get; set; }

        /// <summary>Gets or sets the static secondary DNS server, or an empty string.</summary>
        public string SecondaryDns { get; set; }

        /// <summary>Gets or sets the primary WINS server, or an empty string.</summary>
        public string PrimaryWins { get; set; }

        internal ModemProfile Copy()
        {
            return (ModemProfile)this.MemberwiseClone();
        }
    }

    /// <summary>
    /// The simulated modem: every request of the server reads or changes it under one lock, and a
    /// test reads it (or sets it up before the server starts) through the public members.
    /// Connecting, disconnecting and the USSD reply take time: they are worked out from the clock
    /// on each access.
    /// </summary>
    public class ModemState
    {
        private const string DateFormat = "yyyy-MM-dd HH:mm:ss";
        private const int DefaultPinAttempts = 3;
        private const int DefaultPukAttempts = 10;

        private readonly object stateLock = new object();
        private readonly List<ModemSms> messages = new List<ModemSms>();
        private readonly List<ModemProfile> profiles = new List<ModemProfile>();

        private bool pinEnabled;
        private int pinAttemptsRemaining;
        private int pukAttemptsRemaining;

        private int currentProfileIndex;
        private ModemConnectionState connectionState;
        private DateTime stateChangeDueAt;
        private DateTime connectedAt;
        private DateTime sessionEndAt;
        private ulong previousDownload;
        private ulong previousUpload;

        private int nextSmsIndex;
        private string ussdReply;
        private DateTime ussdReplyDueAt;
        private string lastUssdRequest;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModemState"/> class: a modem just powered on,
        /// with a SIM of the test operator whose PIN is not asked, registered, disconnected, one
        /// profile (APN "internet") and an empty SMS store.
        /// </summary>
        public ModemState()
        {
            this.Imei = "490154203237518";
            this.Model = "Quick Start USB Modem";
            this.FirmwareVersion = "11.126.16.00.000";
            this.ApiVersion = "1.0";

            this.Imsi = "001010123456789";
            this.IccId = "89001010000123456789";
            this.Msisdn = "+001010123456";
            this.HomeOperatorId = "00101";
            this.pinEnabled = false;
            this.pinAttemptsRemaining = DefaultPinAttempts;
            this.pukAttemptsRemaining = DefaultPukAttempts;

            this.OperatorName = "Test Network";
            this.OperatorPlmn = "00101";
            this.SignalStrength = 80;
            this.Roaming = false;
            this.CellId = 0x1A2B;
            this.Lac = 0x00C8;
            this.RncId = 0x0012;

            this.SmsCapacity = 100;
            this.nextSmsIndex = 1;
            this.Balance = 10.00m;

            this.ConnectDelay = TimeSpan.FromMilliseconds(500);
            this.DisconnectDelay = TimeSpan.FromMilliseconds(200);
            this.UssdDelay = TimeSpan.FromMilliseconds(300);
            this.DownloadRate = 48000;
            this.UploadRate = 8000;

            this.profiles.Add(new ModemProfile
            {
                Index = 1,
                Name = "Test Network",
                Apn = "internet",
                UserName = string.Empty,
                Password = string.Empty,
                Authentication = "NONE",
                IpAddress = string.Empty,
                PrimaryDns = string.Empty,
                SecondaryDns = string.Empty,
                PrimaryWins = string.Empty,
            });
            this.currentProfileIndex = 1;
            this.connectionState = ModemConnectionState.Disconnected;
        }

        #region Identity

        /// <summary>Gets or sets the IMEI.</summary>
        public string Imei { get; set; }

        /// <summary>Gets or sets the model (device name).</summary>
        public string Model { get; set; }

        /// <summary>Gets or sets the firmware version.</summary>
        public string FirmwareVersion { get; set; }

        /// <summary>Gets or sets the API version that the Galrotro API reports.</summary>
        public string ApiVersion { get; set; }

        #endregion

        #region SIM

        /// <summary>Gets or sets the IMSI.</summary>
        public string Imsi { get; set; }

        /// <summary>Gets or sets the ICCID.</summary>
        public string IccId { get; set; }

        /// <summary>Gets or sets the own number.</summary>
        public string Msisdn { get; set; }

        /// <summary>Gets or sets the home operator (MCC and MNC).</summary>
        public string HomeOperatorId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the SIM asks for its PIN at power-on (the API
        /// served enters no PIN: the SIM then stays <see cref="ModemSimState.PinRequired"/>).
        /// </summary>
        public bool PinEnabled
        {
            get
            {
                lock (this.stateLock)
                {
                    return this.pinEnabled;
                }
            }

            set
            {
                lock (this.stateLock)
                {
                    this.pinEnabled = value;
                }
            }
        }

        /// <summary>Gets the PIN tries left.</summary>
        public int PinAttemptsRemaining
        {
            get { lock (this.stateLock) { return this.pinAttemptsRemaining; } }
        }

        /// <summary>Gets the PUK tries left.</summary>
        public int PukAttemptsRemaining
        {
            get { lock (this.stateLock) { return this.pukAttemptsRemaining; } }
        }

        /// <summary>Gets the SIM state.</summary>
        public ModemSimState SimState
        {
            get { lock (this.stateLock) { return this.GetSimState(); } }
        }

        #endregion

        #region Network

        /// <summary>Gets or sets the operator's full name.</summary>
        public string OperatorName { get; set; }

        /// <summary>Gets or sets the operator's PLMN (MCC and MNC).</summary>
        public string OperatorPlmn { get; set; }

        /// <summary>Gets or sets the signal strength in percent (0 to 100).</summary>
        public int SignalStrength { get; set; }

        /// <summary>Gets or sets a value indicating whether the modem roams.</summary>
        public bool Roaming { get; set; }

        /// <summary>Gets or sets the cell id.</summary>
        public uint CellId { get; set; }

        /// <summary>Gets or sets the location area code.</summary>
        public uint Lac { get; set; }

        /// <summary>Gets or sets the radio network controller id.</summary>
        public uint RncId { get; set; }

        /// <summary>
        /// Gets a value indicating whether the modem is registered: it registers with the operator
        /// once the SIM is ready.
        /// </summary>
        public bool Registered
        {
            get { lock (this.stateLock) { return this.IsRegistered(); } }
        }

        #endregion

        #region Connection

        /// <summary>Gets or sets how long dialling takes.</summary>
        public TimeSpan ConnectDelay { get; set; }

        /// <summary>Gets or sets how long hanging up takes.</summary>
        public TimeSpan DisconnectDelay { get; set; }

        /// <summary>Gets or sets the bytes received per second while connected.</summary>
        public ulong DownloadRate { get; set; }

        /// <summary>Gets or sets the bytes sent per second while connected.</summary>
        public ulong UploadRate { get; set; }

        /// <summary>Gets the state of the data connection.</summary>
        public ModemConnectionState ConnectionState
        {
            get
            {
                lock (this.stateLock)
                {
                    this.Advance();
                    return this.connectionState;
                }
            }
        }

        /// <summary>Gets the bytes received in the current (or last) connection.</summary>
        public ulong CurrentDownload
        {
            get { lock (this.stateLock) { this.Advance(); return this.SessionBytes(this.DownloadRate); } }
        }

        /// <summary>Gets the bytes sent in the current (or last) connection.</summary>
        public ulong CurrentUpload
        {
            get { lock (this.stateLock) { this.Advance(); return this.SessionBytes(this.UploadRate); } }
        }

        /// <summary>Gets the bytes received in all connections since power-on.</summary>
        public ulong TotalDownload
        {
            get { lock (this.stateLock) { this.Advance(); return this.TotalBytes(true); } }
        }

        /// <summary>Gets the bytes sent in all connections since power-on.</summary>
        public ulong TotalUpload
        {
            get { lock (this.stateLock) { this.Advance(); return this.TotalBytes(false); } }
        }

        /// <summary>Gets the profiles (copies).</summary>
        public IList<ModemProfile> Profiles
        {
            get { lock (this.stateLock) { return this.profiles.Select(p => p.Copy()).ToList(); } }
        }

        /// <summary>Gets the current profile (a copy), or null.</summary>
        public ModemProfile CurrentProfile
        {
            get
            {
                lock (this.stateLock)
                {
                    ModemProfile profile = this.FindProfile(this.currentProfileIndex);
                    return (profile == null) ? null : profile.Copy();
                }
            }
        }

        #endregion

        #region SMS and USSD

        /// <summary>Gets or sets how many messages the store holds.</summary>
        public int SmsCapacity { get; set; }

        /// <summary>Gets the received messages (copies).</summary>
        public IList<ModemSms> Inbox
        {
            get { lock (this.stateLock) { return this.GetBox(ModemSmsBox.Inbox); } }
        }

        /// <summary>Gets the sent messages (copies), oldest first.</summary>
        public IList<ModemSms> SentMessages
        {
            get { lock (this.stateLock) { return this.GetBox(ModemSmsBox.Outbox); } }
        }

        /// <summary>Gets or sets the prepaid credit that USSD *100# tells.</summary>
        public decimal Balance { get; set; }

        /// <summary>Gets or sets how long the network takes to answer a USSD request.</summary>
        public TimeSpan UssdDelay { get; set; }

        /// <summary>Gets the last USSD request sent, or null.</summary>
        public string LastUssdRequest
        {
            get { lock (this.stateLock) { return this.lastUssdRequest; } }
        }

        #endregion

        #region Changes from outside the API (the network)

        /// <summary>
        /// Delivers a message from the network into the inbox, unread.
        /// </summary>
        /// <param name="phone">the sender</param>
        /// <param name="content">the text</param>
        /// <returns>the store index of the message</returns>
        /// <exception cref="ModemException">when the store is full</exception>
        public int ReceiveSms(string phone, string content)
        {
            lock (this.stateLock)
            {
                this.CheckStoreSpace(1);
                ModemSms sms = new ModemSms
                {
                    Index = this.nextSmsIndex++,
                    Box = ModemSmsBox.Inbox,
                    Status = ModemSmsStatus.Unread,
                    Phone = phone ?? string.Empty,
                    Content = content ?? string.Empty,
                    Date = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture),
                };
                this.messages.Add(sms);
                return sms.Index;
            }
        }

        #endregion

        #region Requests of the API

        /// <summary>
        /// Dials (action "1") or hangs up (action "0") the data connection of the current profile.
        /// Dialling while connected or connecting, or hanging up while disconnected, changes nothing.
        /// </summary>
        /// <param name="action">"1" dial, "0" hang up</param>
        /// <exception cref="ModemException">when the SIM or network does not allow it</exception>
        internal void Dial(string action)
        {
            lock (this.stateLock)
            {
                this.Advance();
                DateTime now = DateTime.UtcNow;
                if (action == "1")
                {
                    if (this.connectionState == ModemConnectionState.Connected || this.connectionState == ModemConnectionState.Connecting)
                    {
                        return;
                    }

                    this.CheckNetwork();
                    ModemProfile profile = this.FindProfile(this.currentProfileIndex);
                    if (profile == null || string.IsNullOrEmpty(profile.Apn))
                    {
                        throw new ModemException(ModemException.NotFound, "no current profile");
                    }

                    if (this.connectionState == ModemConnectionState.Disconnecting)
                    {
                        this.EndSession();
                    }

                    this.connectionState = ModemConnectionState.Connecting;
                    this.stateChangeDueAt = now + this.ConnectDelay;
                    this.Advance();
                }
                else if (action == "0")
                {
                    if (this.connectionState == ModemConnectionState.Disconnected || this.connectionState == ModemConnectionState.Disconnecting)
                    {
                        return;
                    }

                    this.sessionEndAt = (this.connectionState == ModemConnectionState.Connected) ? now : this.connectedAt;
                    this.connectionState = ModemConnectionState.Disconnecting;
                    this.stateChangeDueAt = now + this.DisconnectDelay;
                    this.Advance();
                }
                else
                {
                    throw new ModemException(ModemException.BadRequest, "unknown dial action");
                }
            }
        }

        /// <summary>
        /// Adds a profile.
        /// </summary>
        /// <param name="profile">the settings (its index is given here)</param>
        /// <param name="makeCurrent">true to make it the current profile</param>
        /// <returns>the index of the new profile</returns>
        internal int AddProfile(ModemProfile profile, bool makeCurrent)
        {
            lock (this.stateLock)
            {
                if (string.IsNullOrEmpty(profile.Apn))
                {
                    throw new ModemException(ModemException.BadRequest, "no APN");
                }

                this.CheckNotConnected();
                profile.Index = this.profiles.Count == 0 ? 1 : this.profiles.Max(p => p.Index) + 1;
                this.profiles.Add(profile.Copy());
                if (makeCurrent)
                {
                    this.currentProfileIndex = profile.Index;
                }

                return profile.Index;
            }
        }

        /// <summary>
        /// Makes a profile the current one.
        /// </summary>
        /// <param name="index">the profile index</param>
        internal void SetCurrentProfile(int index)
        {
            lock (this.stateLock)
            {
                if (this.FindProfile(index) == null)
                {
                    throw new ModemException(ModemException.NotFound, "no such profile");
                }

                if (index != this.currentProfileIndex)
                {
                    this.CheckNotConnected();
                    this.currentProfileIndex = index;
                }
            }
        }

        /// <summary>
        /// Gets the index of the current profile, or 0.
        /// </summary>
        internal int CurrentProfileIndex
        {
            get { lock (this.stateLock) { return this.currentProfileIndex; } }
        }

        /// <summary>
        /// Sends a message and holds it in the sent box.
        /// </summary>
        /// <param name="phone">the recipient</param>
        /// <param name="content">the text</param>
        /// <returns>the store index of the sent message</returns>
        internal int SendSms(string phone, string content)
        {
            lock (this.stateLock)
            {
                if (string.IsNullOrEmpty(phone))
                {
                    throw new ModemException(ModemException.BadRequest, "no phone number");
                }

                this.CheckNetwork();
                this.CheckStoreSpace(1);
                ModemSms sms = new ModemSms
                {
                    Index = this.nextSmsIndex++,
                    Box = ModemSmsBox.Outbox,
                    Status = ModemSmsStatus.Sent,
                    Phone = phone,
                    Content = content ?? string.Empty,
                    Date = DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture),
                };
                this.messages.Add(sms);
                return sms.Index;
            }
        }

        /// <summary>
        /// Deletes messages; nothing is deleted when one index is unknown.
        /// </summary>
        /// <param name="indexes">the store indexes</param>
        internal void DeleteSms(IList<int> indexes)
        {
            lock (this.stateLock)
            {
                if (indexes.Count == 0)
                {
                    throw new ModemException(ModemException.BadRequest, "no index");
                }

                if (indexes.Any(i => this.messages.All(m => m.Index != i)))
                {
                    throw new ModemException(ModemException.NotFound, "no such message");
                }

                this.messages.RemoveAll(m => indexes.Contains(m.Index));
            }
        }

        /// <summary>
        /// Gets one page of a box.
        /// </summary>
        /// <param name="box">the box</param>
        /// <param name="page">the page number, from 1</param>
        /// <param name="perPage">the messages on a page</param>
        /// <returns>copies of the messages, oldest first</returns>
        internal IList<ModemSms> GetSmsPage(ModemSmsBox box, int page, int perPage)
        {
            lock (this.stateLock)
            {
                return this.messages.Where(m => m.Box == box).Skip(Math.Max(page - 1, 0) * Math.Max(perPage, 0)).Take(Math.Max(perPage, 0)).Select(m => m.Copy()).ToList();
            }
        }

        /// <summary>
        /// Sends a USSD request to the network; the reply comes after <see cref="UssdDelay"/>.
        /// </summary>
        /// <param name="command">the request, e.g. "*100#"</param>
        internal void SendUssd(string command)
        {
            lock (this.stateLock)
            {
                command = (command ?? string.Empty).Trim();
                if (command.Length == 0)
                {
                    throw new ModemException(ModemException.BadRequest, "no USSD request");
                }

                this.CheckNetwork();
                this.Advance();
                this.lastUssdRequest = command;
                this.ussdReply = this.ComputeUssdReply(command);
                this.ussdReplyDueAt = DateTime.UtcNow + this.UssdDelay;
            }
        }

        /// <summary>
        /// Gets the network's reply to the last USSD request.
        /// </summary>
        /// <returns>the reply</returns>
        /// <exception cref="ModemException">while no reply has come</exception>
        internal string GetUssdReply()
        {
            lock (this.stateLock)
            {
                if (this.ussdReply == null || DateTime.UtcNow < this.ussdReplyDueAt)
                {
                    throw new ModemException(ModemException.NotFound, "no USSD reply");
                }

                return this.ussdReply;
            }
        }

        #endregion

        #region Private methods

        private ModemSimState GetSimState()
        {
            if (this.pukAttemptsRemaining <= 0)
            {
                return ModemSimState.Blocked;
            }

            if (this.pinAttemptsRemaining <= 0)
            {
                return ModemSimState.PukRequired;
            }

            if (this.pinEnabled)
            {
                return ModemSimState.PinRequired;
            }

            return ModemSimState.Ready;
        }

        private bool IsRegistered()
        {
            return this.GetSimState() == ModemSimState.Ready;
        }

        private void CheckNetwork()
        {
            if (!this.IsRegistered())
            {
                throw new ModemException(ModemException.SimNotReady, "SIM not ready, not registered");
            }
        }

        private void CheckNotConnected()
        {
            this.Advance();
            if (this.connectionState != ModemConnectionState.Disconnected)
            {
                throw new ModemException(ModemException.NotAllowed, "connection active");
            }
        }

        private void CheckStoreSpace(int count)
        {
            if (this.messages.Count + count > this.SmsCapacity)
            {
                throw new ModemException(ModemException.StoreFull, "SMS store full");
            }
        }

        private ModemProfile FindProfile(int index)
        {
            return this.profiles.FirstOrDefault(p => p.Index == index);
        }

        private IList<ModemSms> GetBox(ModemSmsBox box)
        {
            return this.messages.Where(m => m.Box == box).Select(m => m.Copy()).ToList();
        }

        /// <summary>
        /// Completes a dial or hang-up whose time has come.
        /// </summary>
        private void Advance()
        {
            DateTime now = DateTime.UtcNow;
            if (this.connectionState == ModemConnectionState.Connecting && now >= this.stateChangeDueAt)
            {
                this.connectionState = ModemConnectionState.Connected;
                this.connectedAt = this.stateChangeDueAt;
            }
            else if (this.connectionState == ModemConnectionState.Disconnecting && now >= this.stateChangeDueAt)
            {
                this.EndSession();
            }
        }

        /// <summary>
        /// Adds the connection that ends to the totals.
        /// </summary>
        private void EndSession()
        {
            this.previousDownload += this.SessionBytes(this.DownloadRate);
            this.previousUpload += this.SessionBytes(this.UploadRate);
            this.connectionState = ModemConnectionState.Disconnected;
        }

        private TimeSpan SessionTime()
        {
            switch (this.connectionState)
            {
                case ModemConnectionState.Connected:
                    return DateTime.UtcNow - this.connectedAt;
                case ModemConnectionState.Disconnecting:
                    return this.sessionEndAt - this.connectedAt;
                default:
                    return TimeSpan.Zero;
            }
        }

        private ulong SessionBytes(ulong ratePerSecond)
        {
            return (ulong)(this.SessionTime().TotalMilliseconds * ratePerSecond / 1000.0);
        }

        private ulong TotalBytes(bool download)
        {
            return download
                ? this.previousDownload + this.SessionBytes(this.DownloadRate)
                : this.previousUpload + this.SessionBytes(this.UploadRate);
        }

        /// <summary>
        /// Works out the network's answer to a USSD request from the request and the subscription.
        /// </summary>
        private string ComputeUssdReply(string command)
        {
            switch (command)
            {
                case "*100#":
                    return string.Format(CultureInfo.InvariantCulture, "Your balance is {0:0.00}", this.Balance);
                case "*101#":
                    return string.Format(CultureInfo.InvariantCulture, "Data used: {0} bytes", this.TotalBytes(true) + this.TotalBytes(false));
                case "*135#":
                    return string.Format(CultureInfo.InvariantCulture, "Your number is {0}", this.Msisdn);
                default:
                    // A top-up voucher, *123*<code of 10 to 16 digits>#, credits 10.00.
                    if (System.Text.RegularExpressions.Regex.IsMatch(command, @"^\*123\*[0-9]{10,16}#$"))
                    {
                        this.Balance += 10.00m;
                        return string.Format(CultureInfo.InvariantCulture, "Top-up of 10.00 done. Your balance is {0:0.00}", this.Balance);
                    }

                    return string.Format(CultureInfo.InvariantCulture, "Unknown service code {0}", command);
            }
        }

        #endregion
    }
}
