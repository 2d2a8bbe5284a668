/*
 * Holds one connection decision: the connections to be established, those to be broken and those
 * already established, plus two flags. Reset returns all of them to the constructor's empty state,
 * so an instance can be reused. SuspendModeUpdateRequiered uses IsEmpty and the special-handling
 * flag as early exits before it asks the first Wi-Fi entry of each list about its state. ToString
 * renders the three lists and both flags for the trace log.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using Galrotro.Core.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.BusinessLogic
{
	internal class AbcDecision
	{
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.VcmTraceLogger, "*ABC Dcn*");

		/// <summary>
		/// The three lists are created once and never replaced. The properties hand out these same
		/// instances, so callers fill and read them in place, and Reset clears them.
		/// </summary>
		private readonly List<IConnection> toBeEstablished;
		private readonly List<IConnection> toBeBroken;
		private readonly List<IConnection> established;

		internal List<IConnection> ToBeEstablished
		{ get { return toBeEstablished; } }

		internal List<IConnection> ToBeBroken
		{ get { return toBeBroken; } }

		internal List<IConnection> Established
		{ get { return established; } }

		internal bool IsSpecialHandling { get; set; }
		internal bool IsHiddenAction { get; set; }

		/// <summary>
		/// Established is not consulted, so a decision that lists only already established
		/// connections still counts as empty.
		/// </summary>
		internal bool IsEmpty { get { return (toBeEstablished.Count < 1 && toBeBroken.Count < 1); } }

		/// <summary>
		/// Only the first entry of each list is checked; an update is needed if a Wi-Fi connection
		/// to be established is disconnected outside MISALIA or one to be broken is connected outside
		/// MISALIA.
		/// </summary>
		internal bool SuspendModeUpdateRequiered()
		{
			logger.Log(TraceLevel.Verbose, "SuspendModeUpdateRequiered(): enter");

			if (IsEmpty)
			{
				logger.Log(TraceLevel.Verbose, "SuspendModeUpdateRequiered(): exit => no: decision is empty");
				return false;
			}

			if (IsSpecialHandling)
			{
				logger.Log(TraceLevel.Verbose, "SuspendModeUpdateRequiered(): exit => no: IsSpecialHandling");
				return false;
			}

			// The connect side is checked first, so when both first entries qualify the result is
			// reported as an update on connect. A first entry that is not Wi-Fi is skipped without
			// looking further down that list.
			if (ToBeEstablished.Count > 0 && ToBeEstablished[0] is IWlanConnection)
			{
				if (((IWlanConnection)ToBeEstablished[0]).IsDisconnectedOutSiteMISALIA())
				{
					logger.Log(TraceLevel.Verbose, "SuspendModeUpdateRequiered(): exit => yes: on connect");
					return true;
				}
				logger.Log(TraceLevel.Info, "SuspendModeUpdateRequiered(): " + ToBeEstablished[0]);
			}

			if (ToBeBroken.Count > 0 && ToBeBroken[0] is IWlanConnection)
			{
				if (((IWlanConnection)ToBeBroken[0]).IsConnectedOutSiteMISALIA())
				{
					logger.Log(TraceLevel.Verbose,
							"SuspendModeUpdateRequiered(): exit => yes: on disconnect");
					return true;
				}
				logger.Log(TraceLevel.Info, "SuspendModeUpdateRequiered(): {0}", ToBeBroken[0]);
			}

			return false;
		}

		#region code
		internal AbcDecision()
		{
			toBeEstablished = new List<IConnection>();
			toBeBroken = new List<IConnection>();
			established = new List<IConnection>();
			IsSpecialHandling = false;
			IsHiddenAction = false;
		}

		internal void Reset()
		{
			ToBeEstablished.Clear();
			ToBeBroken.Clear();
			Established.Clear();
			IsSpecialHandling = false;
			IsHiddenAction = false;
		}

		/// <summary>
		/// Renders each connection as " Type(Name);", so one LAN connection named eth gives "
		/// Lan(eth);". txt stays empty only when nothing was appended, so an empty list yields " -
		/// ".
		/// </summary>
		private string GetText(List<IConnection> list)
		{
			string txt = "";
			foreach(IConnection con in list)
			{
				txt += " " + con.Type + "(" + con.Name + ");";
			}
			if(String.IsNullOrEmpty(txt))
			{
				txt = " - ";
			}
			return txt;
		}

		public override string ToString()
		{
			StringBuilder txt = new StringBuilder();

			txt.Append("AbcDecision =>");
			txt.Append(String.Format(" ToBeEstablished: {0}", GetText(ToBeEstablished)));
			txt.Append(String.Format(" ToBeBroken: {0}", GetText(ToBeBroken)));
			txt.Append(String.Format(" Established: {0}", GetText(Established)));
			txt.Append(String.Format(" IsSpecialHandling: {0};", IsSpecialHandling));
			txt.Append(String.Format(" IsHiddenAction: {0};", IsHiddenAction));

			return (txt.ToString());
		}
		#endregion
	}
}
