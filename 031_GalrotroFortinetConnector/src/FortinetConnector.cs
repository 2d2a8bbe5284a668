/*
 * Wraps a COM automation object, created by ProgID in the constructor and held in one field, and
 * exposes tunnel listing, connect, disconnect, status query and credential sending as late-bound
 * calls through the Visual Basic runtime binder. Every method calls into that field, so each
 * depends on the constructor having succeeded. The constructor and ReadTunnels log any exception
 * message through a Tracer and rethrow it unchanged, disposing the Tracer in finally on both
 * paths.
 */
using System;
using Galrotro.LogEngine;

namespace Galrotro.FortinetConnector
{
	public class FortinetConnector
	{
		/// <summary>
		/// Late-bound COM instance that every public method calls into.
		/// </summary>
		private object fortinetApp;
		public FortinetConnector()
		{
			Tracer tr = new Tracer();
			try
			{
				// The empty server name creates the object on the local machine.
				this.fortinetApp = Microsoft.VisualBasic.Interaction.CreateObject("FortiClient.VPN.1", "");
			}
			catch (Exception ex)
			{
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				tr.WriteTraceLine(ex.Message, new object[] { });
				throw;
			}
			finally
			{
				tr.Dispose();
			}
		}
		public object[] ReadTunnels()
		{
			Tracer tr = new Tracer();
			try
			{
				// A null result passes the cast as null, but any non-array result throws
				// InvalidCastException, which is logged and rethrown like any other failure.
				return (object[])Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(this.fortinetApp, null, "GetTunnelList", new object[] {}, null, null, null);
			}
			catch (Exception ex)
			{
				Microsoft.VisualBasic.CompilerServices.ProjectData.SetProjectError(ex);
				tr.WriteTraceLine(ex.Message, new object[] { });
				throw;
			}
			finally
			{
				tr.Dispose();
			}
		}
		public void Connect(string tunnel)
		{
			object[] Args = { tunnel };
			bool[] copyBack = { true };
			// The final true discards any value the COM member returns.
			Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(this.fortinetApp, null, "Connect", Args, null, null, copyBack, true);
			if (copyBack[0]) tunnel = (string)Microsoft.VisualBasic.CompilerServices.Conversions.ChangeType(Args[0], typeof(string));
		}
		public void Disconnect(string tunnel)
		{
			object[] Args = { tunnel };
			bool[] copyBack = { true };
			Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(this.fortinetApp, null, "Disconnect", Args, null, null, copyBack, true);
			if (copyBack[0]) tunnel = (string)Microsoft.VisualBasic.CompilerServices.Conversions.ChangeType(Args[0], typeof(string));
		}
		public bool Connected(string tunnel)
		{
			object[] Args = { tunnel };
			bool[] copyBack = { true };
			object ret = Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateGet(this.fortinetApp, null, "IsConnected", Args, null, null, copyBack);
			if (copyBack[0]) tunnel = (string)Microsoft.VisualBasic.CompilerServices.Conversions.ChangeType(Args[0], typeof(string));
			// ToBoolean maps a numeric result such as 0 to false and any nonzero value to true.
			return Microsoft.VisualBasic.CompilerServices.Conversions.ToBoolean(ret);
		}
		public object SendAuthentication(string tunnel, string userName, string pass, bool savePass)
		{
			object result = null;
			object[] Args = { tunnel, userName, pass, savePass };
			bool[] copyBack = { true, true, true, true };
			// Arguments reach the COM member in this order: tunnel, user name, password, save
			// flag.
			Microsoft.VisualBasic.CompilerServices.NewLateBinding.LateCall(this.fortinetApp, null, "SendXAuthResponse", Args, null, null, copyBack, true);
			if (copyBack[0]) tunnel = (string)Microsoft.VisualBasic.CompilerServices.Conversions.ChangeType(Args[0], typeof(string));
			if (copyBack[1]) userName = (string)Microsoft.VisualBasic.CompilerServices.Conversions.ChangeType(Args[1], typeof(string));
			if (copyBack[2]) pass = (string)Microsoft.VisualBasic.CompilerServices.Conversions.ChangeType(Args[2], typeof(string));
			if (copyBack[3]) savePass = (bool)Microsoft.VisualBasic.CompilerServices.Conversions.ChangeType(Args[3], typeof(bool));
			// result is never assigned, so this always returns null.
			return result;
		}
	}
}
