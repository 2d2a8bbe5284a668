/*
 * Builds one HTML report by appending to a single file. The constructor writes the page header,
 * and Save writes the footer with the expand/collapse script. Between them, text is buffered in
 * three strings: content for plain lines, collapsed for the body of a collapsible section, and
 * table for rows. Buffered content is written out before a section or table starts, so output
 * keeps the order of the calls. A section needs InitCollapsed, then the *2Collapsed lines, then
 * WriteCollapsed. A table needs InitTable, then the *2Table rows, then SaveTable or
 * WriteTable2Collapsed.
 */
using System;
using System.IO;
using Galrotro.LogEngine;

namespace Galrotro
{
	public class HtmlWriter
	{

		private const string HTML_HEADER =
		"<html xmlns:msxsl=\"urn:schemas-microsoft-com:xslt\" xmlns:shfb=\"urn:shfb-extensions\">\r\n" +
		"<head>\r\n" +
		"	<title>OPCO Data</title>\r\n" +
		"	<meta http-equiv=\"Content-Type\" content=\"text/html; charset=UTF-8\" />\r\n" +
		"	<style>\r\n" +
		"		body\r\n" +
		"		{\r\n" +
		"			font-size: 10pt;\r\n" +
		"			font-family: Arial, Verdana, sans-serif;\r\n" +
		"			color: black;\r\n" +
		"			background-color: white;\r\n" +
		"		}\r\n" +
		"		H1\r\n" +
		"		{\r\n" +
		"			background-color: #003366;\r\n" +
		"			border-bottom: #336699 6px solid;\r\n" +
		"			color: #ffffff;\r\n" +
		"			font-size: 130%;\r\n" +
		"			font-weight: normal;\r\n" +
		"			margin: 0em 0em 0em -20px;\r\n" +
		"			padding-bottom: 8px;\r\n" +
		"			padding-left: 30px;\r\n" +
		"			padding-top: 16px;\r\n" +
		"		}\r\n" +
		"		H2\r\n" +
		"		{\r\n" +
		"			color: #000000;\r\n" +
		"			font-size: 90%;\r\n" +
		"			font-weight: bold;\r\n" +
		"			margin-bottom: 3px;\r\n" +
		"			margin-left: 10px;\r\n" +
		"			margin-top: 20px;\r\n" +
		"			padding-left: 0px;\r\n" +
		"		}\r\n" +
		"		H3\r\n" +
		"		{\r\n" +
		"			color: #000000;\r\n" +
		"			font-size: 80%;\r\n" +
		"			font-weight: bold;\r\n" +
		"			margin-bottom: -5px;\r\n" +
		"			margin-left: 10px;\r\n" +
		"			margin-top: 20px;\r\n" +
		"		}\r\n" +
		"		.infotable\r\n" +
		"		{\r\n" +
		"			font-weight: bold;\r\n" +
		"			background-color: #f0f0e0;\r\n" +
		"			border-bottom: #ffffff 0px solid;\r\n" +
		"			border-collapse: collapse;\r\n" +
		"			border-left: #ffffff 0px solid;\r\n" +
		"			border-right: #ffffff 0px solid;\r\n" +
		"			border-top: #ffffff 0px solid;\r\n" +
		"			font-size: 100%;\r\n" +
		"			margin-left: 10px;\r\n" +
		"		}\r\n" +
		"		.content\r\n" +
		"		{\r\n" +
		"			background-color: #e7e7ce;\r\n" +
		"			border-bottom: #ffffff 1px solid;\r\n" +
		"			border-left: #ffffff 1px solid;\r\n" +
		"			border-right: #ffffff 1px solid;\r\n" +
		"			border-top: #ffffff 1px solid;\r\n" +
		"			font-size: 90%;\r\n" +
		"			padding-left: 3px;\r\n" +
		"		}\r\n" +
		"		.issue\r\n" +
		"		{\r\n" +
		"			background-color: Fuchsia;\r\n" +
		"			border-bottom: #dcdcdc 1px solid;\r\n" +
		"			border-top: #dcdcdc 1px solid;\r\n" +
		"			font-size: 90%;\r\n" +
		"			padding-left: 3px;\r\n" +
		"		}\r\n" +
		"		pre\r\n" +
		"		{\r\n" +
		"			font-family: Consolas, \"Courier New\" , Courier, monospace;\r\n" +
		"			font-size: 10pt;\r\n" +
		"			margin-top: 0px;\r\n" +
		"			margin-left: 20px;\r\n" +
		"			margin-bottom: 20px;\r\n" +
		"			padding: 0px;\r\n" +
		"		}\r\n" +
		"		.SectionHeader\r\n" +
		"		{\r\n" +
		"			background-color: #0066cc;\r\n" +
		"			color: white;\r\n" +
		"			padding: 5px;\r\n" +
		"			width: 95%;\r\n" +
		"			margin-left: 0px;\r\n" +
		"			margin-right: 2px;\r\n" +
		"			margin-top: 0px;\r\n" +
		"			padding: 2px;\r\n" +
		"		}\r\n" +
		"		.CollapsedHeader\r\n" +
		"		{\r\n" +
		"			background-color: #dcdcdc;\r\n" +
		"			color: black;\r\n" +
		"			padding: 5px;\r\n" +
		"			width: 95%;\r\n" +
		"			margin-left: 0px;\r\n" +
		"			margin-right: 2px;\r\n" +
		"			margin-top: 0px;\r\n" +
		"			padding: 2px;\r\n" +
		"		}\r\n" +
		"		.Warning\r\n" +
		"		{\r\n" +
		"			font-weight: bold;\r\n" +
		"			background-color: #D9D9D9;\r\n" +
		"			padding: 1px;\r\n" +
		"		}\r\n" +
		"		.Error\r\n" +
		"		{\r\n" +
		"			font-weight: bold;\r\n" +
		"			background-color: #b22222;\r\n" +
		"			color: #ffffff;\r\n" +
		"			padding: 1px;\r\n" +
		"		}\r\n" +
		"		.CollapseBox\r\n" +
		"		{\r\n" +
		"			cursor: pointer;\r\n" +
		"			color: black;\r\n" +
		"			text-align: center;\r\n" +
		"			border-style: solid;\r\n" +
		"			border-width: 1px;\r\n" +
		"			border-color: gray;\r\n" +
		"			margin-left: 0px;\r\n" +
		"			margin-right: 2px;\r\n" +
		"			margin-top: 0px;\r\n" +
		"			padding: 2px;\r\n" +
		"			width: 20px;\r\n" +
		"		}\r\n" +
		"		.ScriptName\r\n" +
		"		{\r\n" +
		"			font-weight: bold;\r\n" +
		"		}\r\n" +
		"		.PlugIn\r\n" +
		"		{\r\n" +
		"			border-left: black 5px solid;\r\n" +
		"			padding-top: 5px;\r\n" +
		"			padding-bottom: 5px;\r\n" +
		"			padding-left: 10px;\r\n" +
		"		}\r\n" +
		"		.PlugInHeader\r\n" +
		"		{\r\n" +
		"			background-color: #cccc99;\r\n" +
		"			color: black;\r\n" +
		"			width: 95%;\r\n" +
		"			padding: 2px;\r\n" +
		"		}\r\n" +
		"	</style>\r\n" +
		"</head>\r\n" +
		"<body>\r\n" +
		"	<H1>\r\n" +
		"		OPCO Data\r\n" +
		"	</H1>";

		/// <summary>
		/// Used only for the first heading, which also carries the Collapse All / Expand All links.
		/// </summary>
		private const string HTML_FIRSTH2 =
		"	<H2>\r\n" +
		"		%H2%\r\n" +
		"	</H2>\r\n" +
		"	<br />\r\n" +
		"	<hr />\r\n" +
		"	<a href=\"#\" onclick=\"javascript: ExpandCollapseAll(false);\">Collapse All</a> <a href=\"#\"\r\n" +
		"		onclick=\"javascript: ExpandCollapseAll(true);\">Expand All</a>\r\n" +
		"	<hr />";

		/// <summary>
		/// Later headings get a horizontal rule in front to separate them from the previous block.
		/// </summary>
		private const string HTML_H2 =
		"	<hr />\r\n" +
		"	<H2>\r\n" +
		"		%H2%\r\n" +
		"	</H2>\r\n" +
		"	<br />";

		/// <summary>
		/// ExpandCollapse shows one span and hides the other. ExpandCollapseAll finds spans whose
		/// id starts with "col_" and pairs each with the "exp_" span of the same suffix, which
		/// relies on the id scheme in COLLAPSED_BOX.
		/// </summary>
		private const string HTML_FOOTER =
		"	<hr />\r\n" +
		"	<a href=\"#\" onclick=\"javascript: ExpandCollapseAll(false);\">Collapse All</a> <a href=\"#\"\r\n" +
		"		onclick=\"javascript: ExpandCollapseAll(true);\">Expand All</a>\r\n" +
		"	<script type=\"text/javascript\">\r\n" +
		"		// Expand/collapse a section\r\n" +
		"		function ExpandCollapse(showId, hideId) {\r\n" +
		"			var showSpan = document.getElementById(showId),\r\n" +
		"		hideSpan = document.getElementById(hideId);\r\n" +
		"\r\n" +
		"			showSpan.style.display = \"inline\";\r\n" +
		"			hideSpan.style.display = \"none\";\r\n" +
		"		}\r\n" +
		"\r\n" +
		"		// Expand or collapse all sections\r\n" +
		"		function ExpandCollapseAll(expand) {\r\n" +
		"			var spans = document.getElementsByTagName(\"span\")\r\n" +
		"			var spanIdx, id;\r\n" +
		"\r\n" +
		"			for (spanIdx = 0; spanIdx != spans.length - 1; spanIdx++) {\r\n" +
		"				id = spans[spanIdx].getAttribute('id');\r\n" +
		"\r\n" +
		"				if (id != null && id.substr(0, 4) == \"col_\")\r\n" +
		"					if (expand)\r\n" +
		"					ExpandCollapse(\"exp_\" + id.substr(4), id);\r\n" +
		"				else\r\n" +
		"					ExpandCollapse(id, \"exp_\" + id.substr(4));\r\n" +
		"			}\r\n" +
		"		}\r\n" +
		"	</script>\r\n" +
		"</body>\r\n" +
		"</html>";

		/// <summary>
		/// Each section is a pair of spans: "col_&lt;id&gt;" (hidden, title only) and
		/// "exp_&lt;id&gt;" (shown, with the body). The body sits inside pre, so its line breaks
		/// appear in the page.
		/// </summary>
		private const string COLLAPSED_BOX =
		"\r\n" +
		"	<span id=\"col_%ID%\" style=\"display: none;\">\r\n" +
		"		<span class=\"CollapseBox\" onclick=\"javascript: ExpandCollapse('exp_%ID%', 'col_%ID%');\">+</span>\r\n" +
		"		<span>\r\n" +
		"			<span class=\"CollapsedHeader\">%TEXT%</span>\r\n" +
		"			<br />\r\n" +
		"			<br />\r\n" +
		"		</span>\r\n" +
		"	</span>\r\n" +
		"	<span id=\"exp_%ID%\" style=\"display: inline;\">\r\n" +
		"		<span class=\"CollapseBox\" onclick=\"javascript: ExpandCollapse('col_%ID%', 'exp_%ID%');\">-</span>\r\n" +
		"		<span class=\"SectionHeader\">%TEXT%</span>\r\n" +
		"				<br />\r\n" +
		"				<br />\r\n" +
		"				<pre>\r\n" +
		"%CONTENT%\r\n" +
		"				</pre>\r\n" +
		"	</span>";

		/// <summary>
		/// Row markup built by the *2Table methods replaces %TABLE%.
		/// </summary>
		private const string TABLE =
			"<table cellpadding=\"2\" cellspacing=\"0\" width=\"98%\" border=\"1\" bordercolor=\"white\" class=\"infotable\">\r\n" +
			"<tr>\r\n" +
			"<td nowrap=\"1\" class=\"header\" _locid=\"Filename\">OPCO File</td>\r\n" +
			"<td nowrap=\"1\" class=\"header\" _locid=\"Errors\">Description / Remarks</td>\r\n" +
			"</tr>\r\n" +
			"%TABLE%\r\n" +
			"</table>";

		private const string TABLE_ERROR_INFO =
			"<tr class=\"row\"><td class=\"content\">%OPCOFILE%</td><td class=\"content\">%HINTS%</td></tr>";

		private const string TABLE_WARNING_INFO =
			"<tr class=\"row\"><td class=\"content\">%OPCOFILE%</td><td class=\"Warning\">%HINTS%</td></tr>";

		/// <summary>
		/// Both cells use the issue class, while the info and warning rows style only the message
		/// cell.
		/// </summary>
		private const string TABLE_ERROR_LINE =
			"<tr class=\"row\"><td class=\"issue\">%OPCOFILE%</td><td class=\"issue\">%ERRORS%</td></tr>";

		private string htmlFilename;

		/// <summary>
		/// Static, so ids stay unique across every HtmlWriter in the process. The first
		/// InitCollapsed("Languages", ...) gives "Languages1", the next "Languages2", and so on.
		/// </summary>
		private static int CollapsedNb;
		private string CollapsedID = string.Empty;
		private string CollapsedText = string.Empty;

		private string collapsed = string.Empty;
		private string content = string.Empty;

		/// <summary>
		/// False until the first WriteH2 call, which decides which heading template is used.
		/// </summary>
		private bool firstH2;

		private string table = string.Empty;

		/// <summary>
		/// An existing file is appended to rather than replaced. Errors are reported through
		/// CheckOpCoFiles.ReportError and not rethrown, so the object still exists afterwards.
		/// </summary>
		public HtmlWriter(string misaliaDirectory, string pathName)
		{
			if (string.IsNullOrEmpty(misaliaDirectory) == true)
				throw new ArgumentNullException("misaliaDirectory");
			if (Directory.Exists(misaliaDirectory) == false)
				throw new FileNotFoundException(misaliaDirectory);

			if (string.IsNullOrEmpty(pathName))
				throw new ArgumentNullException("pathName");

			using (Tracer tracer = new Tracer(pathName))
			{
				try
				{
					htmlFilename = pathName;
					FileInfo fi = new FileInfo(htmlFilename);
					StreamWriter sw;

					if (fi.Exists == false)
						sw = fi.CreateText();
					else
						sw = fi.AppendText();

					sw.WriteLine(HTML_HEADER.Replace("%DIRECTORY%", misaliaDirectory));
					sw.Flush();
					sw.Close();
				}
				catch (Exception exc)
				{
					CheckOpCoFiles.ReportError(exc);
				}
			}
		}

		/// <summary>
		/// Writes the heading directly without flushing content first, so buffered lines appear
		/// after it.
		/// </summary>
		public void WriteH2(string h2)
		{
			if (firstH2 == false)
			{
				Write(HTML_FIRSTH2.Replace("%H2%", h2));
				firstH2 = true;
			}
			else
			{
				Write(HTML_H2.Replace("%H2%", h2));
			}
		}

		/// <summary>
		/// The text is inserted as-is, so any markup in it is kept as HTML.
		/// </summary>
		public void Info(string s)
		{
			content += s + Environment.NewLine;
		}

		public void Warning(string s)
		{
			content += "<span class=\"Warning\">Warn: </span>" + s + Environment.NewLine;
		}

		public void Error(string s)
		{
			content += "<span class=\"Error\">Error:</span>" + s + Environment.NewLine;
		}

		/// <summary>
		/// Flushes pending content so it comes before the new section. It does not clear collapsed,
		/// so lines added before this call land in the new section.
		/// </summary>
		public void InitCollapsed(string id, string text)
		{
			if (string.IsNullOrEmpty(content) == false)
			{
				Write(content);
			}
			content = string.Empty;
			CollapsedNb++;
			CollapsedID = id + CollapsedNb.ToString();
			CollapsedText = text;
		}

		public void Info2Collapsed(string s)
		{
			collapsed += s + Environment.NewLine;
		}

		public void Warning2Collapsed(string s)
		{
			collapsed += "<span class=\"Warning\">Warn: </span>" + s + Environment.NewLine;
		}

		public void Error2Collapsed(string s)
		{
			collapsed += "<span class=\"Error\">Error:</span>" + s + Environment.NewLine;
		}

		/// <summary>
		/// Replaces any collapsed lines already gathered with the wrapped table and clears the
		/// rows. WriteCollapsed must still be called to emit it.
		/// </summary>
		public void WriteTable2Collapsed()
		{
			if (string.IsNullOrEmpty(content) == false)
			{
				Write(content);
			}
			content = string.Empty;
			collapsed = TABLE.Replace("%TABLE%", table);
			table = string.Empty;
		}

		/// <summary>
		/// %CONTENT% is substituted first, so any "%ID%" or "%TEXT%" text inside the messages is
		/// replaced as well.
		/// </summary>
		public void WriteCollapsed()
		{
			Write(COLLAPSED_BOX.Replace("%CONTENT%", collapsed).
				Replace("%ID%", CollapsedID).
				Replace("%TEXT%", CollapsedText));
			collapsed = string.Empty;
		}

		/// <summary>
		/// Discards rows from an earlier unfinished table and flushes pending content so the table
		/// follows it.
		/// </summary>
		public void InitTable()
		{
			table = string.Empty;

			if (string.IsNullOrEmpty(content) == false)
			{
				Write(content);
			}
			content = string.Empty;
		}

		public void Info2Table(string opcoFile, string infoMessage)
		{
			table += TABLE_ERROR_INFO.Replace("%OPCOFILE%", opcoFile).
				Replace("%HINTS%", infoMessage);
		}

		public void Warning2Table(string opcoFile, string infoMessage)
		{
			table += TABLE_WARNING_INFO.Replace("%OPCOFILE%", opcoFile).
				Replace("%HINTS%", infoMessage);
		}

		public void Error2Table(string opcoFile, string errorMessage)
		{
			table += TABLE_ERROR_LINE.Replace("%OPCOFILE%", opcoFile).
				Replace("%ERRORS%", errorMessage);
		}

		/// <summary>
		/// Writes the table straight into the page, outside any collapsible section.
		/// </summary>
		public void SaveTable()
		{
			if (string.IsNullOrEmpty(content) == false)
			{
				Write(content);
			}
			content = string.Empty;

			Write(TABLE.Replace("%TABLE%", table));
			table = string.Empty;
		}

		/// <summary>
		/// Flushes only content and then the footer. Collapsed lines or table rows still buffered
		/// are not written.
		/// </summary>
		public void Save()
		{
			using (Tracer tracer = new Tracer())
			{

				try
				{
					FileInfo fi = new FileInfo(htmlFilename);
					StreamWriter sw = fi.AppendText();

					if (string.IsNullOrEmpty(content) == false)
						sw.WriteLine(content);
					content = string.Empty;
					sw.WriteLine(HTML_FOOTER);
					sw.Flush();
					sw.Close();
				}
				catch (Exception exc)
				{
					CheckOpCoFiles.ReportError(exc);
				}
			}
		}

		/// <summary>
		/// Opens, appends one line and closes the file on every call. There is no exception
		/// handling here, so failures reach the caller, such as the catch in CheckLanguages.Check.
		/// </summary>
		private void Write(string s)
		{
			FileInfo fi = new FileInfo(htmlFilename);
			StreamWriter sw = fi.AppendText();

			sw.WriteLine(s);
			sw.Flush();
			sw.Close();
		}
	}
}
