/*
 * Switches a modem's SIM to an international or a national IMSI over a serial AT-command session,
 * using one of four procedures chosen from the settings entry for the modem model. Switch looks up
 * the model, dispatches to a procedure, and turns any escaped exception into
 * SwitchStatus.Exception. CardSupported applies the same lookup without touching the port. Each
 * procedure opens the single static port, drains pending output, runs a fixed command sequence
 * through SendSerial and ReceiveSerial, and closes the port in its finally block. Because every
 * call uses that one SerialPort, two switches running at once would act on the same port.
 */
using System;
using System.Diagnostics;
using System.IO.Ports;
using System.Threading;
using Galrotro.Data;
using Galrotro.LogEngine;
using Galrotro.SettingsManager;

namespace Galrotro.DeviceAccess.Obridex;

internal static class ImsiSwitcher
{
	/// <summary>
	/// Shared by every procedure. OpenSerial sets its name, baud rate and timeouts on each switch,
	/// and CloseSerial closes it when the procedure ends.
	/// </summary>
	private static SerialPort sp = new SerialPort();

	/// <summary>
	/// Returns false for a null or empty model, an unknown model, or a model whose entry has
	/// NoProcedure. It only reads settings and never opens the port.
	/// </summary>
	internal static bool CardSupported(string modemModel)
	{
		if (string.IsNullOrEmpty(modemModel))
		{
			return false;
		}
		DeviceIdentification entryByModel = Settings.GetSettings.GetIdentificationEntryByModel(modemModel);
		if (entryByModel == null || entryByModel.SwitchProcedure == DeviceIdentification.ImsiSwitchProcedure.NoProcedure)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns Unsupported for an unknown model, NoProcedure or an unrecognised procedure value;
	/// the last case is also logged. Any exception thrown by a procedure is logged and returned as
	/// Exception.
	/// </summary>
	internal static SwitchStatus Switch(string modemModel, string portName, ImsiType imsiType)
	{
		using Tracer tracer = new Tracer();
		try
		{
			DeviceIdentification entryByModel = Settings.GetSettings.GetIdentificationEntryByModel(modemModel);
			if (entryByModel == null)
			{
				return SwitchStatus.Unsupported;
			}
			switch (entryByModel.SwitchProcedure)
			{
			case DeviceIdentification.ImsiSwitchProcedure.NoProcedure:
				return SwitchStatus.Unsupported;
			case DeviceIdentification.ImsiSwitchProcedure.MagnumLite:
				return SwitchMagnumLite(portName, imsiType);
			case DeviceIdentification.ImsiSwitchProcedure.Galvorio:
				return SwitchGalvorio(portName, imsiType);
			case DeviceIdentification.ImsiSwitchProcedure.ZteMZ10:
				return SwitchZteMZ10(portName, imsiType);
			case DeviceIdentification.ImsiSwitchProcedure.Zte3G:
				return SwitchZte3G(portName, imsiType);
			default:
				tracer.WriteErrorLine("Default: " + entryByModel.SwitchProcedure);
				return SwitchStatus.Unsupported;
			}
		}
		catch (Exception ex)
		{
			tracer.WriteErrorLine(ex.ToString());
			return SwitchStatus.Exception;
		}
	}

	/// <summary>
	/// Returns the digits that directly precede the first entry found in the line. For example,
	/// line "x 12:\"International\"" with entry ":\"International\"" matches at the quote-colon,
	/// and walking back collects "2" then "1", giving "12".
	/// </summary>
	private static string FindEntry(string line, string[] entries)
	{
		foreach (string value in entries)
		{
			int num = line.IndexOf(value);
			// A match at index 0 is skipped like a miss, since no digit can precede it, and the
			// next entry is tried.
			if (num <= 0)
			{
				continue;
			}
			string text = string.Empty;
			while (num > 0 && line[num - 1] >= '0' && line[num - 1] <= '9')
			{
				num--;
				text = line[num] + text;
			}
			// This returns even when no digit precedes the match, so an empty result ends the
			// search without trying later entries.
			return text;
		}
		return string.Empty;
	}

	/// <summary>
	/// Selects the menu by roaming label, then the submenu by IMSI type, and then steps through up
	/// to three confirmation commands. "MSTKEV: 1" after any step ends the switch as Switched.
	/// </summary>
	private static SwitchStatus SwitchMagnumLite(string portName, ImsiType imsiType)
	{
		string[] array = new string[2] { ":\"Hutch Roam\"", ":\"International Roaming\"" };
		string[] array2 = new string[2] { ":\"Hutch\"", ":\"Galrotro IN\"" };
		string[] array3 = new string[1] { ":\"International\"" };
		using Tracer tracer = new Tracer();
		try
		{
			SwitchStatus switchStatus = OpenSerial(portName, 460800, 3000, 1000);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			// Two reads with the 999 timeout drain lines left over from before the open.
			// ReceiveSerial swallows a timeout only for that value, so an idle port does not fail
			// here.
			ReceiveSerial(999, out var line);
			ReceiveSerial(999, out line);
			// ATE0 turns off command echo, so replies hold only the modem's lines. Only a failure
			// of this command aborts; the results of the next two commands are ignored.
			switchStatus = SendSerial("ATE0", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			SendSerial("AT+CMEE=2", out line);
			SendSerial("AT*MTRES=8,0", out line);
			switchStatus = SendSerial("AT*MTMENU?", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			// The menu number is the run of digits before a roaming label in the MTMENU? reply.
			string text = FindEntry(line, array);
			if (text == string.Empty)
			{
				ObraTo.logger.Log(TraceLevel.Warning, "Menu entry not found");
				return SwitchStatus.Unsupported;
			}
			ObraTo.logger.Log(TraceLevel.Info, "Menu entry: " + text);
			switchStatus = SendSerial("AT*MTMENU=" + text, out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			// The submenu list arrives as a separate line after OK. ReceiveSerial returns one
			// line, so the submenu search sees only that line.
			switchStatus = ReceiveSerial(5000, out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			string text2;
			if (imsiType == ImsiType.International)
			{
				text2 = FindEntry(line, array3);
				if (text2 == string.Empty)
				{
					ObraTo.logger.Log(TraceLevel.Warning, "Submenu entry international not found");
					return SwitchStatus.Unsupported;
				}
			}
			else
			{
				text2 = FindEntry(line, array2);
				if (text2 == string.Empty)
				{
					ObraTo.logger.Log(TraceLevel.Warning, "Submenu entry national not found");
					return SwitchStatus.Unsupported;
				}
			}
			switchStatus = SendSerial("AT*MTRES=4,0,,," + text2, out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			switchStatus = ReceiveSerial(5000, out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			if (line.Contains("MSTKEV: 1"))
			{
				return SwitchStatus.Switched;
			}
			// Without MSTKEV, each step must show its expected marker; otherwise the switch
			// reports Exception.
			if (!line.Contains("MTDISP: 0, 1, 0") && !line.Contains("MTDISP: 0, 0, 0"))
			{
				return SwitchStatus.Exception;
			}
			switchStatus = SendSerial("AT*MTRES=0,0", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			switchStatus = ReceiveSerial(5000, out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			if (line.Contains("MSTKEV: 1"))
			{
				return SwitchStatus.Switched;
			}
			if (!line.Contains("MTRSH: 4"))
			{
				return SwitchStatus.Exception;
			}
			switchStatus = SendSerial("AT*MTRES=10,0", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			switchStatus = ReceiveSerial(5000, out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			if (line.Contains("MSTKEV: 1"))
			{
				return SwitchStatus.Switched;
			}
			// Reads up to three more lines, 5 s each. Their content does not affect the Switched
			// result.
			for (int i = 1; i < 4; i++)
			{
				switchStatus = ReceiveSerial(5000, out line);
				if (switchStatus == SwitchStatus.Timeout)
				{
					break;
				}
			}
			return SwitchStatus.Switched;
		}
		catch (Exception ex)
		{
			tracer.WriteErrorLine(ex.ToString());
			return SwitchStatus.Exception;
		}
		finally
		{
			// Runs on every exit, early returns included.
			CloseSerial();
		}
	}

	/// <summary>
	/// Queries the modem's IMSI-change state and rejects it as Unsupported when either flag
	/// character is '0'. It then sends the change command and resets the modem.
	/// </summary>
	private static SwitchStatus SwitchGalvorio(string portName, ImsiType imsiType)
	{
		using Tracer tracer = new Tracer();
		try
		{
			SwitchStatus switchStatus = OpenSerial(portName, 230400, 3000, 1000);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			ReceiveSerial(999, out var line);
			ReceiveSerial(999, out line);
			switchStatus = SendSerial("ATE0", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			SendSerial("AT+CMEE=2", out line);
			switchStatus = SendSerial("AT^IMSICHG?", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			int num = line.IndexOf("^IMSICHG:");
			ObraTo.logger.Log(TraceLevel.Info, "Line=" + line + ", Index=" + num);
			if (num < 0)
			{
				ObraTo.logger.Log(TraceLevel.Warning, "^IMSICHG: entry missing, Line=" + line + ", Index=" + num);
				return SwitchStatus.Exception;
			}
			// Skips the 9 characters of "^IMSICHG:" and one optional space. For "^IMSICHG: 10",
			// num lands on '1', which passes, and the next character, '0', returns Unsupported. A
			// reply that ends too early throws IndexOutOfRangeException, which the catch below
			// returns as Exception.
			num += 9;
			if (line[num] == ' ')
			{
				num++;
			}
			if (line[num] == '0')
			{
				return SwitchStatus.Unsupported;
			}
			if (line[++num] == '0')
			{
				return SwitchStatus.Unsupported;
			}
			if (line[++num] == ' ')
			{
				num++;
			}
			string text;
			if (imsiType == ImsiType.International)
			{
				text = "1";
			}
			else
			{
				text = "0";
			}
			// The change command gets a 20 s read timeout, restored right after so later commands
			// use the 3000 ms set at open. A timeout on this command is reported as Success.
			int readTimeout = sp.ReadTimeout;
			sp.ReadTimeout = 20000;
			switchStatus = SendSerial("AT^IMSICHG=" + text, out line);
			sp.ReadTimeout = readTimeout;
			if (switchStatus == SwitchStatus.Timeout)
			{
				return SwitchStatus.Success;
			}
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			// After CFUN=4, a 1 s pause and CFUN=6, the method blocks for 50 s before returning
			// and closing the port.
			switchStatus = SendSerial("AT+CFUN=4", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			Thread.Sleep(1000);
			switchStatus = SendSerial("AT+CFUN=6", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			Thread.Sleep(50000);
			return switchStatus;
		}
		catch (Exception ex)
		{
			tracer.WriteErrorLine(ex.ToString());
			return SwitchStatus.Exception;
		}
		finally
		{
			CloseSerial();
		}
	}

	/// <summary>
	/// Uses the same menu and submenu approach with the TST command family. Once setup is done, the
	/// finally block always sends a power-down command.
	/// </summary>
	private static SwitchStatus SwitchZteMZ10(string portName, ImsiType imsiType)
	{
		// These patterns are written as hex digits, unlike the quoted-text patterns of
		// SwitchMagnumLite, and FindEntry matches them literally.
		string[] array = new string[2] { ",487574636820526F616D", ",496E7465726E6174696F6E616C20526F616D696E67" };
		string[] array2 = new string[2] { ",4875746368;", ",566F6461666F6E6520494E;" };
		string[] array3 = new string[1] { ",496E7465726E6174696F6E616C;" };
		SwitchStatus switchStatus = SwitchStatus.Unsupported;
		bool flag = false;
		using Tracer tracer = new Tracer();
		try
		{
			switchStatus = OpenSerial(portName, 115200, 5000, 2000);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			ReceiveSerial(999, out var line);
			ReceiveSerial(999, out line);
			SendSerial("ATE0", out line);
			SendSerial("AT+CMEE=2", out line);
			SendSerial("ATI", out line);
			// Setting the flag after the unchecked setup commands means every later exit, success
			// included, sends AT*ZPOWERDOWN.
			flag = true;
			switchStatus = SendSerial("AT*TSTRT=200", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			switchStatus = SendSerial("AT*TSTPD=5,1F7FFF7F7F", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			switchStatus = SendSerial("AT*TSTGC=25", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			// The menu number comes from the TSTGC reply.
			string text = FindEntry(line, array);
			if (text == string.Empty)
			{
				ObraTo.logger.Log(TraceLevel.Warning, "Menu entry not found");
				return SwitchStatus.Unsupported;
			}
			ObraTo.logger.Log(TraceLevel.Info, "Menu entry: " + text);
			switchStatus = SendSerial("AT*TSTCR=25,0", out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			switchStatus = SendSerial("AT*TSTMS=" + text, out line);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			// The submenu comes from a separate read after menu selection. TSTCR=24 is sent before
			// parsing, and its reply is kept apart, so the submenu search runs on the line read
			// after selection.
			switchStatus = ReceiveSerial(1000, out line);
			switchStatus = SendSerial("AT*TSTCR=24", out var _);
			string text2;
			if (imsiType == ImsiType.International)
			{
				text2 = FindEntry(line, array3);
				if (text2 == string.Empty)
				{
					ObraTo.logger.Log(TraceLevel.Warning, "Submenu entry international not found");
					return SwitchStatus.Unsupported;
				}
			}
			else
			{
				text2 = FindEntry(line, array2);
				if (text2 == string.Empty)
				{
					ObraTo.logger.Log(TraceLevel.Warning, "Submenu entry national not found");
					return SwitchStatus.Unsupported;
				}
			}
			switchStatus = SendSerial("AT*TSTCR=24,0," + text2, out line);
			// On failure, one pending line is read and the command is retried once; a second
			// failure is returned.
			if (switchStatus != 0)
			{
				switchStatus = ReceiveSerial(1000, out line);
				switchStatus = SendSerial("AT*TSTCR=24,0," + text2, out line);
				if (switchStatus != 0)
				{
					return switchStatus;
				}
			}
			// Up to three further 5 s reads; the result is Switched whatever they hold.
			for (int i = 1; i < 4; i++)
			{
				switchStatus = ReceiveSerial(5000, out line);
				if (switchStatus == SwitchStatus.Timeout)
				{
					break;
				}
			}
			return SwitchStatus.Switched;
		}
		catch (Exception ex)
		{
			tracer.WriteErrorLine(ex.ToString());
			return SwitchStatus.Exception;
		}
		finally
		{
			if (flag)
			{
				// The power-down reply is discarded, then the port is closed.
				SendSerial("AT*ZPOWERDOWN", out var _);
			}
			CloseSerial();
		}
	}

	/// <summary>
	/// Selects the menu and submenu with ZSTM/ZSELM/ZSELI, then resets the modem with AT+CFUN=1,1
	/// and waits for it.
	/// </summary>
	private static SwitchStatus SwitchZte3G(string portName, ImsiType imsiType)
	{
		string[] array = new string[2] { ",487574636820526F616D", ",496E7465726E6174696F6E616C20526F616D696E67" };
		string[] array2 = new string[2] { ",4875746368;", ",566F6461666F6E6520494E;" };
		string[] array3 = new string[1] { ",496E7465726E6174696F6E616C;" };
		SwitchStatus switchStatus = SwitchStatus.Unsupported;
		string text = string.Empty;
		string key = string.Empty;
		bool flag = false;
		using Tracer tracer = new Tracer("Port=" + portName + ", Type=" + imsiType);
		try
		{
			switchStatus = OpenSerial(portName, 115200, 5000, 2000);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			ReceiveSerial(999, out text);
			ReceiveSerial(999, out text);
			SendSerial("ATE0", out text);
			SendSerial("AT+CMEE=2", out text);
			SendSerial("ATI", out text);
			// The flag marks that a reset is still owed. It is cleared only after the normal reset
			// path, so early returns and exceptions get CFUN=1,1 and a 2 s pause in the finally
			// block.
			flag = true;
			switchStatus = SendSerial("AT+ZSTM", out text);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			key = FindEntry(text, array);
			if (key == string.Empty)
			{
				ObraTo.logger.Log(TraceLevel.Warning, "Menu entry not found");
				return SwitchStatus.Unsupported;
			}
			ObraTo.logger.Log(TraceLevel.Info, "Menu entry: " + key);
			switchStatus = SendSerial("AT+ZSELM=" + key, out text);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			// A missing +ZSTI is only logged. The submenu search still runs on this line and
			// returns Unsupported if nothing matches.
			switchStatus = ReceiveSerial(3000, out text);
			int num = text.IndexOf("+ZSTI:");
			if (num < 0)
			{
				ObraTo.logger.Log(TraceLevel.Error, "+ZSTI: missing, sub menu entry not reported. Line=" + text);
			}
			string text2;
			if (imsiType == ImsiType.International)
			{
				text2 = FindEntry(text, array3);
				if (text2 == string.Empty)
				{
					ObraTo.logger.Log(TraceLevel.Warning, "Submenu entry international not found");
					return SwitchStatus.Unsupported;
				}
			}
			else
			{
				text2 = FindEntry(text, array2);
				if (text2 == string.Empty)
				{
					ObraTo.logger.Log(TraceLevel.Warning, "Submenu entry national not found");
					return SwitchStatus.Unsupported;
				}
			}
			switchStatus = SendSerial("AT+ZSELI=" + text2, out text);
			if (switchStatus != 0)
			{
				return switchStatus;
			}
			// The statuses of these reads and of ZBK=0 are overwritten unchecked; only the
			// CFUN=1,1 result decides the outcome.
			switchStatus = ReceiveSerial(3000, out text);
			switchStatus = SendSerial("AT+ZBK=0", out text);
			switchStatus = ReceiveSerial(3000, out text);
			switchStatus = ReceiveSerial(3000, out text);
			switchStatus = SendSerial("AT+CFUN=1,1", out text);
			Thread.Sleep(50000);
			// A 1 ms read after the 50 s wait picks up one pending line; its status is ignored.
			ReceiveSerial(1, out text);
			flag = false;
			// A nonzero status from the reset command maps to Switched, and zero maps to Success.
			if (switchStatus != 0)
			{
				return SwitchStatus.Switched;
			}
			return SwitchStatus.Success;
		}
		catch (Exception ex)
		{
			tracer.WriteErrorLine(ex.ToString());
			return SwitchStatus.Exception;
		}
		finally
		{
			if (flag)
			{
				switchStatus = SendSerial("AT+CFUN=1,1", out text);
				Thread.Sleep(2000);
			}
			CloseSerial();
		}
	}

	/// <summary>
	/// Port settings are applied before Open, and buffers are discarded after it, so stale bytes
	/// are not parsed. On any failure the port is closed and Exception returned.
	/// </summary>
	private static SwitchStatus OpenSerial(string portName, int baudRate, int readTimeout, int writeTimeout)
	{
		try
		{
			sp.PortName = portName;
			sp.BaudRate = baudRate;
			sp.ReadTimeout = readTimeout;
			sp.WriteTimeout = writeTimeout;
			sp.Open();
			sp.DiscardInBuffer();
			sp.DiscardOutBuffer();
			// NewLine sets the terminator WriteLine appends and the separator ReadLine splits on.
			sp.NewLine = "\r\n";
			return SwitchStatus.Success;
		}
		catch (Exception ex)
		{
			ObraTo.logger.Log(TraceLevel.Error, "OpenSerial\n" + ex);
			CloseSerial();
			return SwitchStatus.Exception;
		}
	}

	/// <summary>
	/// Swallows every error and always returns Success, so finally blocks can call it even when the
	/// port never opened.
	/// </summary>
	private static SwitchStatus CloseSerial()
	{
		try
		{
			sp.Close();
		}
		catch (Exception)
		{
		}
		return SwitchStatus.Success;
	}

	/// <summary>
	/// Sends one command and collects reply lines, joined with "\r\n", until a final line. That
	/// line gives the status: "OK" gives Success, "COMMAND NOT SUPPORT" gives Unsupported, and any
	/// line containing "ERROR" gives Exception. A read timeout returns Timeout.
	/// </summary>
	private static SwitchStatus SendSerial(string command, out string line)
	{
		line = string.Empty;
		try
		{
			ObraTo.logger.Log(TraceLevel.Info, "> " + command);
			sp.WriteLine(command);
			string text;
			do
			{
				// Blank lines are retried up to 1800 times, 100 ms apart. The count restarts for
				// each reply line, and each ReadLine still throws after ReadTimeout.
				int num = 1800;
				while (true)
				{
					text = sp.ReadLine().Trim();
					if (text.Length != 0 || num <= 0)
					{
						break;
					}
					num--;
					Thread.Sleep(100);
				}
				ObraTo.logger.Log(TraceLevel.Info, "< " + text);
				line = line + text + "\r\n";
			}
			while (text != "OK" && !text.Contains("ERROR") && !text.Contains("COMMAND NOT SUPPORT"));
			if (text == "OK")
			{
				return SwitchStatus.Success;
			}
			if (text.Contains("COMMAND NOT SUPPORT"))
			{
				return SwitchStatus.Unsupported;
			}
			return SwitchStatus.Exception;
		}
		catch (TimeoutException)
		{
			ObraTo.logger.Log(TraceLevel.Error, "SendSerial - timeout");
			return SwitchStatus.Timeout;
		}
		catch (Exception ex)
		{
			ObraTo.logger.Log(TraceLevel.Error, "SendSerial - system\n" + ex);
			return SwitchStatus.Exception;
		}
	}

	/// <summary>
	/// Reads the first non-blank line under a temporary read timeout. A timeout returns Exception,
	/// except with the value 999, where it is swallowed and Success returned with an empty line.
	/// </summary>
	private static SwitchStatus ReceiveSerial(int timeout, out string line)
	{
		line = string.Empty;
		int readTimeout = sp.ReadTimeout;
		sp.ReadTimeout = timeout;
		try
		{
			int num = 1800;
			while (true)
			{
				line = sp.ReadLine().Trim();
				if (line.Length != 0 || num <= 0)
				{
					break;
				}
				num--;
				Thread.Sleep(100);
			}
			ObraTo.logger.Log(TraceLevel.Info, "< " + line);
			return SwitchStatus.Success;
		}
		catch (TimeoutException)
		{
			if (timeout != 999)
			{
				ObraTo.logger.Log(TraceLevel.Warning, "ReceiveSerial - timeout");
				return SwitchStatus.Exception;
			}
		}
		catch (Exception ex)
		{
			ObraTo.logger.Log(TraceLevel.Error, "ReceiveSerial - system\n" + ex);
			return SwitchStatus.Exception;
		}
		finally
		{
			// Restores the caller's read timeout on every path.
			sp.ReadTimeout = readTimeout;
		}
		return SwitchStatus.Success;
	}
}
