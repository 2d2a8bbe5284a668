/*
 * Validates a template directory by checking four expected files and writing an OK or error entry
 * for each into a collapsed "Templates" report section. The database file is opened and closed to
 * prove it is readable. The two XML profiles are deserialized and passed to a Tracer created on
 * the directory. The text file is checked only for its size. Each file's failure is reported on
 * its own, so the remaining files are still checked, and the finally block writes the section and
 * disposes the tracer.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml.Serialization;
using System.Data.OleDb;
using Galrotro.Base.Contracts;
using Galrotro.Platform;
using Galrotro.LogEngine;
using Galrotro.Data;
using Galrotro.SmsProfileManager;

namespace Galrotro
{
	public class CheckTemplateFiles
	{
		private HtmlWriter htmlWriter;

		public void Check(string templateDirectory, HtmlWriter hw)
		{
            // Bad arguments throw before the report section is started or the tracer is created.
            if(String.IsNullOrEmpty(templateDirectory))
            {
                throw new System.ArgumentNullException("templateDirectory");
            }
            if (!Directory.Exists(templateDirectory))
            {
                throw new DirectoryNotFoundException(templateDirectory); 
            }
            if(hw == null)
            {
                throw new System.ArgumentNullException("hw");
            }
			Tracer capability = new Tracer(templateDirectory);
			try
			{
                htmlWriter = hw;
				htmlWriter.InitCollapsed("Templates", "Template Files");

				// The directory was already verified above, so the else branch runs only if it
				// disappears between the two checks.
				if (Directory.Exists(templateDirectory))
				{
					string dbFilename = templateDirectory + @"\GalrotroMobileBroadbandEmpty.mdb";
					if (File.Exists(dbFilename))
					{
						try
						{
							// Opening and immediately closing the connection is the whole test, so
							// a file the Jet provider cannot open throws and is reported under its
							// file name.
							OpenConnection(dbFilename);
							CloseConnection();

							this.htmlWriter.Info2Collapsed("'GalrotroMobileBroadbandEmpty.mdb' is OK");
						}
                        catch (Exception ex)
						{
							CheckOpCoFiles.ReportError(ex, dbFilename);
						}
					}
					else
					{
						this.htmlWriter.Error2Collapsed("Templates: 'GalrotroMobileBroadbandEmpty.mdb' is missing!");
					}

					string mobileBroadbandProfile = templateDirectory + @"\MobileBroadbandProfile.XML";
					if (File.Exists(mobileBroadbandProfile))
					{
						try
						{
							MobileConnectProfile profile = new MobileConnectProfile();
							// If the result is not of the expected type, the cast throws and is
							// reported the same way as a parse error.
							profile = (MobileConnectProfile)CheckOpCoFiles.Deserialize(mobileBroadbandProfile, profile);
							this.htmlWriter.Info2Collapsed("'MobileBroadbandProfile.XML' is OK");
							capability.WriteTraceLine(profile);
						}
                        catch (Exception ex)
						{
							CheckOpCoFiles.ReportError(ex, mobileBroadbandProfile);
						}
					}
					else
					{
						this.htmlWriter.Error2Collapsed("Templates: 'MobileBroadbandProfile.XML' is missing!");
					}

					string smsProfile = templateDirectory + @"\SmsProfile.XML";
					if (File.Exists(smsProfile))
					{
						try
						{
							SmsProfile profile = new SmsProfile();
							profile = (SmsProfile)CheckOpCoFiles.Deserialize(smsProfile, profile);
							this.htmlWriter.Info2Collapsed("'SmsProfile.XML' is OK");
							capability.WriteTraceLine(profile);
						}
                        catch (Exception ex)
						{
							CheckOpCoFiles.ReportError(ex, smsProfile);
						}
					}
					else
					{
						this.htmlWriter.Error2Collapsed("Templates: 'SmsProfile.XML' is missing!");
					}

					string mobileConnectId = templateDirectory + @"\MobileConnectId.txt";
					if (File.Exists(mobileConnectId))
					{
						try
						{
							FileInfo info = new FileInfo(mobileConnectId);
							// Only the length is checked, not the content: a 100-byte file passes
							// and a 101-byte file is reported as wrong.
							if (info.Length > 100)
							{
								this.htmlWriter.Error2Collapsed("Templates: 'MobileConnectId.txt' is wrong!");
							}
							else
							{
								this.htmlWriter.Info2Collapsed("'MobileConnectId.txt' is OK");
							}
						}
                        catch (Exception ex)
						{
							CheckOpCoFiles.ReportError(ex, mobileConnectId);
						}
					}
					else
					{
						this.htmlWriter.Error2Collapsed("Templates: 'MobileConnectId.txt' is missing!");
					}
				}
				else
				{
					this.htmlWriter.Error2Collapsed("Templates: " + templateDirectory + " is missing!");
				}
			}
            catch (Exception ex)
			{
				// This catches failures outside the per-file blocks, such as from InitCollapsed,
				// and reports them without a file name.
				CheckOpCoFiles.ReportError(ex);
			}
			finally
			{
				this.htmlWriter.WriteCollapsed();
				capability.Dispose();
			}
		}

		/// <summary>
		/// This holds the connection between OpenConnection and CloseConnection, and
		/// CloseConnection relies on OpenConnection having set it.
		/// </summary>
		private OleDbConnection myConnection;

		private void OpenConnection(string filename)
		{
			myConnection = new OleDbConnection(BuildConnectionString(filename));
			myConnection.Open();
		}

		private string BuildConnectionString(string filename)
		{
			OleDbConnectionStringBuilder cnnStrBuilder = new OleDbConnectionStringBuilder();
			cnnStrBuilder.DataSource = filename;
			cnnStrBuilder.Add("Provider", "Microsoft.Jet.Oledb.4.0");
			cnnStrBuilder.Add("Jet OLEDB:Database Locking Mode", 1);
			cnnStrBuilder.Add("Jet OLEDB:Engine Type", 5);
			// OleDbServices set to 0 turns off OLE DB services such as pooling, so Close releases
			// the file rather than returning it to a pool.
			cnnStrBuilder.OleDbServices = 0;
			return cnnStrBuilder.ToString();
		}

		private void CloseConnection()
		{
			myConnection.Close();
		}
	}
}
