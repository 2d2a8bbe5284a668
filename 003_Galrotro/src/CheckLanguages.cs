/*
 * Checks that each subfolder's language list matches the one in the bin directory and logs the
 * result into one collapsible section of the HTML report. Check reads Languages.xml as the
 * reference list, then reads Languages_<folder>.XML from each subfolder it does not skip. It
 * compares the two lists by count and then, position by position, by Key and Code, logging each
 * mismatch. CheckLanguagesXML parses the files and writes per-file OK or missing-file lines
 * through the same HtmlWriter, which Check must set first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro
{
	public class CheckLanguages
	{

		/// <summary>
		/// Static, so the total is shared by all instances and never reset here. Only missing files
		/// raise it; content mismatches are logged but not counted.
		/// </summary>
		private static int numberOfErrors;

		private HtmlWriter htmlWriter;

		public int Check(string binDirectory, HtmlWriter hw)
		{
			if (string.IsNullOrEmpty(binDirectory))
				throw new ArgumentNullException("binDirectory");
			if (Directory.Exists(binDirectory) == false)
				throw new FileNotFoundException(binDirectory);
			if (hw == null)
				throw new ArgumentNullException("hw");


			using (Tracer tr = new Tracer(binDirectory))
			{
				try
				{
					htmlWriter = hw;
					// Opens the section that every message until WriteCollapsed in the finally
					// block goes into.
					htmlWriter.InitCollapsed("Languages", "Languages.xml");
					//check default languages
					List<Language> defaultLang = CheckLanguagesXML(binDirectory + "\\Languages.xml");


					string[] subFolders = Directory.GetDirectories(binDirectory);
					foreach (string subFolder in subFolders)
					{
						// Skips version-control folders and any folder path that contains
						// "QUALALIACallManager".
						if (!subFolder.EndsWith(".svn") && !subFolder.Contains("QUALALIACallManager"))
						{
							DirectoryInfo di = new DirectoryInfo(subFolder);
							// For a subfolder "bin\DE" this yields "bin\DE\Languages_DE.XML".
							string filename = subFolder + "\\Languages_" + di.Name + ".XML";
							List<Language> opcoLang = CheckLanguagesXML(filename);
							// Null only when reading threw. A missing file gives an empty list, so
							// with a non-empty reference it also gets a "Count" error below.
							if (opcoLang == null)
								continue;

							if (defaultLang.Count != opcoLang.Count)
							{
								htmlWriter.Error2Collapsed(di.Name + " different languages (Count)!");
							}
							else
							{
								bool isTheSame = true;
								string diff = string.Empty;

								// Compares by index, so Name is ignored and order matters.
								// Reference [EN|en, DE|de] against [DE|de, EN|en] reports "EN|en
								// DE|de ".
								for (int i = 0; i < defaultLang.Count; i++)
								{
									if (defaultLang[i].Key != opcoLang[i].Key || defaultLang[i].Code != opcoLang[i].Code)
									{
										diff += defaultLang[i].Key + "|" + defaultLang[i].Code + " ";
										isTheSame = false;
									}
								}

								if (isTheSame == false)
								{
									htmlWriter.Error2Collapsed(di.Name + " different language content (Key, Code): " + diff);
								}


							}
						}
					}

					return (numberOfErrors);
				}
				catch (Exception exc)
				{
					CheckOpCoFiles.ReportError(exc);
					return (numberOfErrors);
				}
				finally
				{
					// Runs even after an exception, so the section is always written out.
					htmlWriter.WriteCollapsed();
				}

			}

		}

		/// <summary>
		/// Returns one Language per L element. A missing file gives an empty list plus a counted
		/// error, and any exception gives null.
		/// </summary>
		private List<Language> CheckLanguagesXML(string fn)
		{
			XmlDocument xmldoc;
			List<Language> languages = new List<Language>(30);

			using (Tracer tr = new Tracer(fn))
			{
				try
				{
					if (File.Exists(fn) == true)
					{
						FileInfo fi = new FileInfo(fn);
						string UIName = fi.Directory.Name + "\\" + fi.Name;
						int errorFn = 0;

						xmldoc = new XmlDocument();
						// With no resolver, Load does not fetch external DTDs or entities.
						xmldoc.XmlResolver = null;
						xmldoc.Load(fn);

						// "//L" matches L elements at any depth in document order, and that order
						// sets the indices Check compares.
						XmlNodeList xmlnode = xmldoc.SelectNodes("//L");
						foreach (XmlNode nodes in xmlnode)
						{
							if (nodes != null)
							{
								// A missing Key, Code or Name attribute yields null, and reading
								// InnerText then throws, so the whole file returns null.
								XmlAttribute attributeKey = nodes.Attributes["Key"];
								string key = attributeKey.InnerText;

								XmlAttribute attributeCode = nodes.Attributes["Code"];
								string code = attributeCode.InnerText;

								XmlAttribute attributeName = nodes.Attributes["Name"];
								string name = attributeName.InnerText;

								languages.Add(new Language(key, code, name));
							}

						}

						if (errorFn == 0)
						{
							htmlWriter.Info2Collapsed(UIName + " *OK*");
						}
						else
						{
							errorFn++;

						}
					}
					else
					{
						numberOfErrors++;
						htmlWriter.Error2Collapsed(fn + " does not exist!");
					}

					return languages;
				}

				catch (Exception exc)
				{
					CheckOpCoFiles.ReportError(exc);
					return null;
				}
			}

		}


	}
}
