/*
 * Holds one connection decision: lists of connections to establish, to break and already
 * established, plus two flags. The three lists are created once in the constructor and handed out
 * directly by the properties, so callers fill and read them in place. SuspendModeUpdateRequired
 * reads the lists to decide whether a WLAN change needs a suspend-mode update. Reset empties the
 * same decision for reuse, and ToString renders it for logging.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using Galrotro.Core.Contracts;
using Galrotro.Core.Interfaces;
using Galrotro.LogEngine;

namespace Galrotro.Core.Internals.ServiceManager
{
	internal class AbcDecision
	{
		private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.CallContext, "*ABC Dcn*");
		private readonly List<IConnection> toBeEstablished;
		private readonly List<IConnection> toBeBroken;
		private readonly List<IConnection> established;

		internal List<IConnection> ToBeEstablished
		{
			get { return toBeEstablished; }
		}

		internal List<IConnection> ToBeBroken
		{
			get { return toBeBroken; }
		}

		internal List<IConnection> Established
		{
			get { return established; }
		}

		internal bool IsSpecialHandling { get; set; }
		internal bool IsHiddenAction { get; set; }
		internal bool IsEmpty
		{
			// Established is not checked, so a decision that only lists established connections
			// still counts as empty.
			get { return toBeEstablished.Count < 1 && toBeBroken.Count < 1; }
		}

		internal bool SuspendModeUpdateRequired()
		{
			if(IsEmpty)
			{
				logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => no: decision is empty");
				return false;
			}

			// Only the first entry of each list is checked. A WLAN connection at index 1 or later
			// never yields true, and the connect check runs before the disconnect check.
			if (ToBeEstablished.Count > 0 && ToBeEstablished[0] is IWlanConnection && ((IWlanConnection)ToBeEstablished[0]).IsDisconnectedOutsideMisalia())
			{
				logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => yes: on connect");
				return true;
			}

			if (ToBeBroken.Count > 0 && ToBeBroken[0] is IWlanConnection && ((IWlanConnection)ToBeBroken[0]).IsConnectedOutsideMisalia())
			{
				logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => yes: on disconnect");
				return true;
			}

			// Returns false just like the final fall-through; this branch only changes the logged
			// reason.
			if (IsSpecialHandling)
			{
				logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => no: IsSpecialHandling");
				return false;
			}

			logger.Log(TraceLevel.Info, "SuspendModeUpdateRequired(): return => no");
			return false;
		}

		#region constructors
		internal AbcDecision()
		{
			toBeEstablished = new List<IConnection>();
			toBeBroken = new List<IConnection>();
			established = new List<IConnection>();
			IsSpecialHandling = false;
			IsHiddenAction=false;
		}
		#endregion 

		/// <summary>
		/// Clears the existing list objects instead of replacing them, so references a caller got
		/// from the properties see the emptied lists.
		/// </summary>
		internal void Reset()
		{
			ToBeEstablished.Clear();
			ToBeBroken.Clear();
			Established.Clear();
			IsSpecialHandling = false;
			IsHiddenAction = false;
		}

		#region private methods
		/// <summary>
		/// Each entry becomes " TypeName(Name);". Two connections give " WlanConnection(Home);
		/// LanConnection(eth0);", and an empty list gives " - " so the log line never has an empty
		/// field.
		/// </summary>
		private string GetText(List<IConnection> list)
		{
			string txt=String.Empty;
			foreach (IConnection conn in list)
			{
				txt += " " + conn.GetType().Name + "(" + conn.Name + ");";
			}
			if (String.Empty == txt)
				txt = " - ";
			return txt;
		}
		#endregion private methods

		public override string ToString()
		{
			var sb = new StringBuilder(240);
			sb.Append("AbcDecision =>");
			sb.AppendFormat(" ToBeEstablished: {0}", GetText(ToBeEstablished));
			sb.AppendFormat(" ToBeBroken: {0}", GetText(ToBeBroken));
			sb.AppendFormat(" Established: {0}", GetText(Established));
			sb.AppendFormat(" IsSpecialHandling: {0};", IsSpecialHandling.ToString());
			sb.AppendFormat(" IsHiddenAction: {0};", IsHiddenAction.ToString());
			return sb.ToString();
		}
	}
}
