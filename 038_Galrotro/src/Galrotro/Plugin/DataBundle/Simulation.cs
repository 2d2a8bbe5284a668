namespace Galrotro.Plugin.DataBundle
{
    using System;
	using System.Threading;
	using Microsoft.Win32;
	using Galrotro.Base.Contracts;
	using Galrotro.Common;
	using Galrotro.Data;
	using Galrotro.Data.Utilities;
	using Galrotro.DataAccessor;
	using Galrotro.LogEngine;

	/// <summary>Simulated SMS-C.</summary>
	public class Simulation
	{
		/// <summary>Timeout response ID.</summary>
		public const string Timeout = "*Timeout*";

		/// <summary>Synchronization Object.</summary>
		private static object padLock = new object();

		/// <summary>The instance.</summary>
		private static volatile Simulation instance;

		/// <summary>Gets or sets the name of plugin (or owner).</summary>
		/// <value>The name of the plugin.</value>
		public string Name { get; set; }

		/// <summary>Gets or sets a value indicating whether enabled.</summary>
		/// <value>True if enabled, false if not.</value>
		public bool Enabled { get; set; }

		/// <summary>Gets or sets a value indicating whether the communication is allowed.</summary>
		/// <value>True if communication, false if not.</value>
		public bool Communication { get; set; }

		/// <summary>Gets or sets the PLMN.</summary>
		/// <value>The PLMN.</value>
		public string Plmn { get; set; }

		/// <summary>Gets or sets the current PLMN.</summary>
		/// <value>The current PLMN.</value>
		public string CurrentPlmn { get; set; }

		/// <summary>Gets or sets the first response.</summary>
		/// <value>The first response.</value>
		public string Response1 { get; set; }

		/// <summary>Gets or sets the second response.</summary>
		/// <value>The second response.</value>
		public string Response2 { get; set; }

		/// <summary>Initializes a new instance of the Simulation class.</summary>
		/// <param name="pluginName">Name of the plugin.</param>
		private Simulation(string pluginName)
		{
            using (var tracer = new Tracer(pluginName))
            {
                try
                {
                    this.Name = pluginName;
                    this.Enabled = false;
                    this.Communication = true;
                    this.Plmn = string.Empty;
                    this.Response1 = string.Empty;
                    this.Response2 = string.Empty;

                    string value = string.Empty;
                    string error = string.Empty;
                    RegistryHandler.GetRegistryValue(
                        RegistryHive.CurrentUser,
                        CommonStrings.RegistryKeyCurrentUser,
                        "VF_PLMN",
                        RegistryValueKind.String,
                        ref value,
                        ref error);

                    // Without an operator code the test data is never read, so simulation stays
                    // disabled and CurrentPlmn stays null.
                    if (string.IsNullOrEmpty(value) == true)
                    {
                        tracer.WriteErrorLine(error);
                    }
                    else
                    {
                        // Plmn starts as the real operator code and may be overridden by the
                        // "plmn" test entry, while CurrentPlmn keeps the real one.
                        this.CurrentPlmn = value;
                        this.Plmn = value;

                        // Try to read test data from registry.
                        this.ReadTestData(pluginName);
                    }

                    tracer.WriteTraceLine(this.ToString());
                }
                catch (Exception ex)
                {
                    // Failures are only traced so construction never throws; the instance then
                    // keeps whatever fields were set before the error.
                    tracer.WriteErrorLine(ex);
                }
            }
		}

		/// <summary>Reads the test data.</summary>
		public void ReadTestData()
		{
			this.ReadTestData(this.Name);
		}

		/// <summary>Reads the test data.</summary>
		/// <param name="pluginName">Name of the plugin.</param>
		private void ReadTestData(string pluginName)
		{
			string value = string.Empty;
			string error = string.Empty;
			// The value name is "Test" followed by the plugin name, holding entries like
			// "plmn=...|r1=...|c=false". Any non-empty value enables simulation even if no entry
			// is recognised.
			RegistryHandler.GetRegistryValue(
				RegistryHive.CurrentUser,
				CommonStrings.RegistryKeyCurrentUser,
				@"Test" + pluginName,
				RegistryValueKind.String,
				ref value,
				ref error);

			// Test if any data.
			if (string.IsNullOrEmpty(value) == false)
			{
				// Split commands.
				string[] commands = value.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

				// Loop hrough commands.
				foreach (string command in commands)
				{
					// Split key=value.
					string[] pair = command.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
					// Entries such as "=x" lose the empty key part, so pair[0] becomes the value
					// and is matched as a key. A lone "key" yields an empty value.
					string key = pair[0];
					string valueString = pair.Length > 1 ? pair[1] : string.Empty;
					if (string.IsNullOrEmpty(key) == false)
					{
						// Keys are matched without regard to case; unknown keys are ignored and a
						// repeated key keeps the last value.
						switch (key.ToLower())
						{
							case "plmn":
								this.Plmn = valueString;
								break;

							case "r1":
								this.Response1 = valueString;
								break;

							case "r2":
								this.Response2 = valueString;
								break;

							// Communication can only be turned off here; any value other than
							// "false" leaves it unchanged rather than setting it to true.
							case "c":
								// Allow communication? (synchronous callback)
								if (valueString.ToLower() == "false")
								{
									this.Communication = false;
								}

								break;
						}
					}
				}

				// Set enabled.
				this.Enabled = true;
			}
			else
			{
				// Set disabled.
				this.Enabled = false;
			}
		}

		/// <summary>Gets instance.</summary>
		/// <param name="pluginName">Name of the plugin.</param>
		/// <returns>The instance.</returns>
		public static Simulation GetInstance(string pluginName)
		{
			// First check skips the lock once the instance exists; volatile makes the fully
			// constructed object visible to other threads. Only the first caller's plugin name is
			// ever used, later names are ignored.
			if (instance == null)
			{
				lock (Simulation.padLock)
				{
					// Re-checked inside the lock so two threads that both saw null build only one
					// instance.
					if (instance == null)
					{
						instance = new Simulation(pluginName);
					}
				}
			}

			return instance;
		}

		/// <summary>Sends an sms.</summary>
		/// <param name="to">to.</param>
		/// <param name="message">Message.</param>
		/// <param name="from">from.</param>
		/// <param name="reply">Reply.</param>
		public void SendSMS(string to, string message, string from, string reply)
		{
            using (var tracer = new Tracer(to + ": " + message))
            {
                States states = RemotingInterface.ReadStates();
                tracer.WriteTraceLine(states);
                // Simulation disabled means real traffic, which needs the network; otherwise an
                // invalid state exception names the calling method.
                if (this.Enabled == false)
                {
                    // Send SMS.
                    if (states.NetworkAvailable == true)
                    {
                        RemotingInterface.SendSms(Guid.NewGuid(), to, message, DateTime.Now, SendSmsMode.Normal);
                    }
                    else
                    {
                        string caller = StackHandler.GetCaller();
                        string descr = "Invalid state '" + states.State + "' detected calling method '" + caller + "'." +
                                       Environment.NewLine + "Allowed: <NetworkAvailable>";
                        throw new QUALALIAInvalidStateException(
                            descr, null, caller, states.State, "<NetworkAvailable>");
                    }
                }
                else
                {
                    // Force delay to simulate a network call.
                    Thread.Sleep(2000);

                    // Simulate the message immediately.
                    string infoString = string.Empty;
                    // The canned reply is injected as an incoming class 1 SMS from the given
                    // sender instead of one from the modem.
                    bool rc = OpcoSettings.Profile.RemoveSpecialIncomingSMS(
                        from,
                        reply,
                        DateTime.Now,
                        MisaliaSettings.Profile,
                        MessageClass.Class1,
                        ref infoString);

                    tracer.WriteTraceLine("Simulate RC=" + rc + ";Info=" + infoString);
                }
            }
		}

		/// <summary>Sends and receive USSD.</summary>
		/// <param name="message">Message.</param>
		/// <param name="timeout">Timeout in seconds.</param>
		/// <param name="simulatedReply">Message to simulate as reply.</param>
		/// <returns>Response.</returns>
		public string SendReceiveUssd(string message, int timeout, string simulatedReply)
		{
            using (var tracer = new Tracer())
            {
                // Raised to at least 3 so the simulated wait of timeout minus two seconds never
                // goes negative, which Thread.Sleep would reject.
                if (timeout < 3)
                {
                    timeout = 3;
                }

                States states = RemotingInterface.ReadStates();
                tracer.WriteTraceLine(states);
                tracer.WriteTraceLine("Send: " + message + ";Timeout=" + timeout);

                // Real USSD is only sent when simulation is off and the network is available;
                // otherwise an invalid state exception is thrown.
                if (this.Enabled == false)
                {
                    if (states.NetworkAvailable == true)
                    {
                        return RemotingInterface.SendReceiveUssd(USSD.BalanceEnquiry, message, timeout);
                    }

                    string caller = StackHandler.GetCaller();
                    string descr = "Invalid state '" + states.State + "' detected calling method '" + caller + "'." +
                                   Environment.NewLine + "Allowed: <NetworkAvailable>";
                    throw new QUALALIAInvalidStateException(
                        descr, null, caller, states.State, "<NetworkAvailable>");
                }

                // Allow MAS delay before timeout kick-in. Otherwise MAS has shutdown the line before response arrives.
                if (simulatedReply == Simulation.Timeout)
                {
                    // A reply equal to Timeout sleeps two seconds past the timeout so the caller's
                    // own timeout fires first. With timeout 5 this waits 7 seconds and still
                    // returns the reply text.
                    Thread.Sleep((timeout + 2) * 1000); // Delay beyond the required timeout to trigger the MAS timeout.
                }
                else
                {
                    // Other replies arrive two seconds before the timeout, so the clamp to 3 keeps
                    // this at least 1 second. With timeout 10 it waits 8 seconds.
                    Thread.Sleep((timeout - 2) * 1000);
                }

                // The simulated answer is the reply text followed by the request, so callers can
                // see which request it answers.
                return simulatedReply + message;
            }
		}

		/// <summary>Convert to string.</summary>
		/// <returns>This instance represented as a string.</returns>
		public override string ToString()
		{
			string text = this.Name + ": " + this.Enabled + " for " + this.Plmn + "(Current=" + this.CurrentPlmn + ")";
			// Responses are listed only when simulation is enabled, since they are unused
			// otherwise.
			if (this.Enabled == true && string.IsNullOrEmpty(this.Response1) == false)
			{
				text += Environment.NewLine + this.Response1;
			}

			if (this.Enabled == true && string.IsNullOrEmpty(this.Response2) == false)
			{
				text += Environment.NewLine + this.Response2;
			}

			return text;
		}
	}
}
