/*
 * Builds connection-profile XML from an MbbProfile and uses it to create, update and delete
 * profiles, and lists the profiles of an interface. Create, update and delete first reset the
 * profile's IsValid and Error, then write any failure back onto the same object through
 * HandleException instead of throwing, so callers read those two fields afterwards. Create and
 * update both go through GenProfileXml, which reparses the fixed template on every call and fills
 * or strips elements with SetupNode and RemoveNode. Create first replaces the profile's Name with
 * a generated one. The XML is logged with its password text masked, while the unmasked XML is what
 * gets submitted.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Security.Cryptography;
using System.Diagnostics;

using MbnApi;

namespace MbnHelper
{
	internal class MbbProfileHelper
	{
		/// <summary>
		/// Used only to turn an interface ID string into its IMbnInterface.
		/// </summary>
		MbbManager m_mbbManager;
		/// <summary>
		/// Lists and creates profiles; update and delete act on MbbProfile.MbnProfile instead.
		/// </summary>
		IMbnConnectionProfileManager m_mbnConnectionProfileManager;

		/// <summary>
		/// AutoConnectOnInternet is never touched, so it is always sent as true; the prefilled
		/// Description, ProfileCreationType, Compression and AuthProtocol survive a create when the
		/// profile's value is empty, but are removed on update.
		/// </summary>
		string ProfileXMLstring = @"<?xml version=""1.0"" encoding=""UTF-8"" ?>
<MBNProfile xmlns=""http://www.microsoft.com/networking/WWAN/profile/v1""
			xmlns:xs=""http://www.w3.org/2001/XMLSchema"">

	<Name></Name>
	<Description>created for MISALIA-Dashboard</Description>
	<ICONFilePath></ICONFilePath>
	<IsDefault>true</IsDefault>
	<ProfileCreationType>DeviceProvisioned</ProfileCreationType>
	<SubscriberID></SubscriberID>
	<AutoConnectOnInternet>true</AutoConnectOnInternet>
	<ConnectionMode></ConnectionMode>

	<Context>
		<AccessString></AccessString>
		<UserLogonCred>
			<UserName></UserName>
			<IgnorePassword>true</IgnorePassword>
			<Password></Password>
		</UserLogonCred>
		<Compression>DISABLE</Compression>
		<AuthProtocol>CHAP</AuthProtocol>
	</Context>

	<!-- Roaming Partner List is not implemented-->

</MBNProfile>
";
		public MbbProfileHelper(MbbManager manager, IMbnConnectionProfileManager connectionProfileManager)
		{
			m_mbbManager = manager;
			m_mbnConnectionProfileManager = connectionProfileManager;
		}

		/// <summary>
		/// Returns null when the ID resolves to no interface or when listing throws; PIN-required,
		/// pending, bad-SIM and SIM-not-inserted codes are logged as warnings, every other failure
		/// as an error.
		/// </summary>
		internal IMbnConnectionProfile[] GetConnectionProfiles(string interfaceId)
		{
			IMbnInterface mbnInterface = m_mbbManager.GetMbnInterface(interfaceId);
			if (mbnInterface != null)
			{
				try
				{
					return this.GetConnectionProfiles(mbnInterface);
				}
				catch (COMException e)
				{
					MbnError err = (MbnError)e.ErrorCode;
					if (err == MbnError.E_MBN_PIN_REQUIRED || err == MbnError.E_PENDING || err == MbnError.E_MBN_BAD_SIM || err == MbnError.E_MBN_SIM_NOT_INSERTED)
					{
						MbnHelperLogger.Log(TraceLevel.Warning, "GetConnectionProfile: " + err.ToString());
					}
					else
					{
						MbnHelperLogger.Log(TraceLevel.Error, "GetConnectionProfile: " + e.ToString());
					}
				}
				catch (Exception e)
				{
					MbnHelperLogger.Log(TraceLevel.Error, "GetConnectionProfile: " + e.ToString());
				}
			}
			return null;
		}

		/// <summary>
		/// Unlike the overload above, exceptions from the profile manager reach the caller; a null
		/// interface is logged and still passed to the manager.
		/// </summary>
		internal IMbnConnectionProfile[] GetConnectionProfiles(IMbnInterface mbnInterface)
		{
			if (mbnInterface == null)
			{
				MbnHelperLogger.Log(TraceLevel.Error, "GetConnectionProfile: mbnInterface = NULL");
			}

			return (IMbnConnectionProfile[])m_mbnConnectionProfileManager.GetConnectionProfiles(mbnInterface);
		}

		/// <summary>
		/// A success leaves IsValid true and Error at E_MBN_OK; on failure a COM error stores its
		/// HRESULT as MbnError, and any other exception stores ERROR_NOT_FOUND.
		/// </summary>
		public void UpdateProfile(MbbProfile profile)
		{
			profile.IsValid = true;
			profile.Error = MbnError.E_MBN_OK;
			try
			{
				XmlDocument xmlProfile = GetProfileXml4Update(profile);
				string xmlprofileString = ObscurePasswordBeforeLogging(xmlProfile.InnerXml);
				MbnHelperLogger.Log(TraceLevel.Info, "UpdateProfile() xml-Profile => " + xmlprofileString);
				// The device receives the real XML; only the logged copy is masked.
				profile.MbnProfile.UpdateProfile(xmlProfile.InnerXml);
			}
			catch (COMException e)
			{
				HandleException(profile, (MbnError)e.ErrorCode, "UpdateProfile() COMException", e);
			}
			catch (Exception e)
			{
				HandleException(profile, MbnError.ERROR_NOT_FOUND, "UpdateProfile() Exception", e);
			}
		}

		/// <summary>
		/// IsValid is cleared up front, so the object counts as invalid after a delete whether or
		/// not it succeeded; Error still reports the outcome.
		/// </summary>
		public void DeleteProfile(MbbProfile profile)
		{
			profile.IsValid = false;
			profile.Error = MbnError.E_MBN_OK;
			try
			{
				profile.MbnProfile.Delete();
			}
			catch (COMException e)
			{
				HandleException(profile, (MbnError)e.ErrorCode, "DeleteProfile() COMException", e);
			}
			catch (Exception e)
			{
				HandleException(profile, MbnError.ERROR_NOT_FOUND, "DeleteProfile() Exception", e);
			}
		}

		/// <summary>
		/// Same status handling as UpdateProfile, but the XML goes to the profile manager as a new
		/// profile.
		/// </summary>
		public void CreateProfile(MbbProfile profile)
		{
			profile.IsValid = true;
			profile.Error = MbnError.E_MBN_OK;
			try
			{
				// Must run before GenProfileXml so that the Name element receives the generated
				// name.
				this.SetUpProfile4Create(profile);

				XmlDocument xmlProfile = GetProfileXml4Create(profile);
				string xmlprofileString = ObscurePasswordBeforeLogging(xmlProfile.InnerXml);
				MbnHelperLogger.Log(TraceLevel.Info, "CreateProfile() xml-Profile => " + xmlprofileString);

				m_mbnConnectionProfileManager.CreateConnectionProfile(xmlProfile.InnerXml);
			}
			catch (COMException e)
			{
				HandleException(profile, (MbnError)e.ErrorCode, "CreateProfile() COMException", e);
			}
			catch (Exception e)
			{
				HandleException(profile, MbnError.ERROR_NOT_FOUND, "CreateProfile() Exception", e);
			}
		}

		/// <summary>
		/// Masks only the text between the first &lt;Password&gt; and the first &lt;/Password&gt;.
		/// Example: "&lt;Password&gt;abc&lt;/Password&gt;" gives start 0+10=10 and end 13, so "abc"
		/// becomes twelve x characters. With no such element, start is -1+10=9 and end is -1, the
		/// check fails and the text is returned unchanged; an exception also returns the input
		/// unmasked.
		/// </summary>
		private string ObscurePasswordBeforeLogging(string innerXml)
		{
			string logString = string.Copy(innerXml);

			try
			{
				int passwordStartPos = innerXml.IndexOf("<Password>");
				passwordStartPos += 10;
				int passwordEndPos = innerXml.IndexOf("</Password>");
				
				if (passwordStartPos <= passwordEndPos)
				{
					logString = logString.Remove(passwordStartPos, (passwordEndPos - passwordStartPos));
					logString = logString.Insert(passwordStartPos, "xxxxxxxxxxxx");
				}
			}
			catch (Exception ex)
			{
				MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
				return innerXml;
			}
			return logString;
		}
		/// <summary>
		/// Any Name the caller set is discarded.
		/// </summary>
		private void SetUpProfile4Create(MbbProfile profile)
		{
			profile.Name = GetNewProfileName(profile.HomeProviderName);
		}

		/// <summary>
		/// Example: provider "Net" with bytes 7, 200, 0, 15 gives "MISALIA_Net_7200015". Each byte is
		/// written as 1 to 3 digits without padding, so different byte sets can give the same name.
		/// </summary>
		private string GetNewProfileName(string name)
		{
			StringBuilder newName = new StringBuilder(64);
			newName.Append("MISALIA_");

			// A null or empty provider name is replaced by a fixed placeholder segment, so the
			// random digits always follow an underscore.
			if (!String.IsNullOrEmpty(name))
			{
				newName.Append(name).Append("_");
			}
			else
			{
				newName.Append("Unnamed_Network_");
			}

			// get a random number from the cryptographically strong RNGCryptoServiceProvider.
			byte[] randomValues = new byte[4];
			using (RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider())
			{
				// Fill the array with random numbers.
				provider.GetBytes(randomValues);

				newName.Append(randomValues[0].ToString());
				newName.Append(randomValues[1].ToString());
				newName.Append(randomValues[2].ToString());
				newName.Append(randomValues[3].ToString());

				return newName.ToString();
			}

		}

		/// <summary>
		/// Only the first element with the tag is touched, and a missing tag is ignored. An empty
		/// nodeValue removes the element on update, but on create only if the template left it
		/// empty, so on create AuthProtocol keeps its CHAP default when profile.AuthProtocol is
		/// empty.
		/// </summary>
		private void SetupNode(XmlElement root, string elementName, string nodeValue, bool isUpdate)
		{
			XmlNodeList nodeList = root.GetElementsByTagName(elementName);
			if (nodeList != null && nodeList[0] != null)
			{
				if (IsValid(nodeValue))	// only set to valid values
				{
					nodeList[0].InnerText = nodeValue;
				}
				else
				{
					if (!IsValid(nodeList[0].InnerText) || isUpdate)
					{
						// Only create or update. No value => remove.
						nodeList[0].ParentNode.RemoveChild(nodeList[0]);
					}
				}
			}
		}

		/// <summary>
		/// Failures are logged as warnings and swallowed, so building the XML continues.
		/// </summary>
		private void RemoveNode(XmlElement root, string elementName)
		{
			try
			{
				XmlNodeList nodeList = root.GetElementsByTagName(elementName);
				if (nodeList != null && nodeList[0] != null && nodeList[0].ParentNode != null)
				{
					nodeList[0].ParentNode.RemoveChild(nodeList[0]);
				}
			}
			catch (Exception e)
			{
				MbnHelperLogger.Log(TraceLevel.Warning, e.ToString());
			}
		}


		/// <summary>
		/// Null and empty are invalid; whitespace-only strings count as valid.
		/// </summary>
		private bool IsValid(string value)
		{
			return (value != null && value.Length > 0);
		}
		private XmlDocument GetProfileXml4Create(MbbProfile profile)
		{
			return this.GenProfileXml(profile, false);
		}

		private XmlDocument GetProfileXml4Update(MbbProfile profile)
		{
			return this.GenProfileXml(profile, true);
		}

		/// <summary>
		/// The template holds no HomeProviderName or SimIccID element, so the two RemoveNode calls
		/// for them leave the document unchanged.
		/// </summary>
		private XmlDocument GenProfileXml(MbbProfile profile, bool is4Update)
		{
			XmlDocument xmlProfile = new XmlDocument();
			xmlProfile.LoadXml(ProfileXMLstring);
			XmlElement root = xmlProfile.DocumentElement;

			// various read-only values which must not be part of the XML document
			RemoveNode(root, "HomeProviderName");

			// The SIM ICCID is removed from the profile to prevent having invalid profiles
			// after SIM change/removal
			RemoveNode(root, "SimIccID");

			// Connection settings
			SetupNode(root, "ConnectionMode", profile.ConnectionMode, is4Update);

			// Name, description and IDs
			SetupNode(root, "Name", profile.Name, is4Update);
			SetupNode(root, "SubscriberID", profile.SubscriberId, is4Update);

			// Context
			SetupNode(root, "AccessString", profile.AccessString, is4Update);
			SetupNode(root, "AuthProtocol", profile.AuthProtocol, is4Update);
			SetupNode(root, "Compression", profile.Compression, is4Update);

			//Icon
			if (is4Update) // not editable => set to NULL
			{
				// On update no icon path is sent, whatever the profile holds.
				RemoveNode(root, "ICONFilePath");
			}
			else
			{
				SetupNode(root, "ICONFilePath", profile.IconFilePath, is4Update);
			}
			// bool.ToString gives "True" or "False"; lowercasing yields "true" or "false", which
			// is never empty, so the element is always set.
			SetupNode(root, "IsDefault", profile.IsDefault.ToString().ToLower(), is4Update);
			SetupNode(root, "ProfileCreationType", profile.ProfileCreationType, is4Update);

			// UserLogonCred
			if (IsValid(profile.UserName) || IsValid(profile.Password))
			{
				// An empty UserName is removed on both create and update, because the template's
				// UserName is empty too.
				SetupNode(root, "UserName", profile.UserName, is4Update);
				// Without a password, IgnorePassword stays true and the empty Password element
				// remains.
				if (IsValid(profile.Password))
				{
					SetupNode(root, "IgnorePassword", "false", is4Update);
					SetupNode(root, "Password", profile.Password, is4Update);
				}
			}
			else
			{
				// remove the user cred node
				XmlNodeList nodeList = root.GetElementsByTagName("UserLogonCred");
				// With neither a user name nor a password, the whole UserLogonCred block, Password
				// included, is dropped.
				nodeList[0].ParentNode.RemoveChild(nodeList[0]);
			}

			// Description
			SetupNode(root, "Description", profile.Description, is4Update);

			return xmlProfile;
		}

		/// <summary>
		/// Marks the profile invalid, stores the error code and logs both the code and the full
		/// exception.
		/// </summary>
		private void HandleException(MbbProfile profile, MbnError err, string fncName, Exception ex)
		{
			profile.IsValid = false;
			profile.Error = err;
			MbnHelperLogger.Log(TraceLevel.Error, fncName + " => " + profile.Error);
			MbnHelperLogger.Log(TraceLevel.Error, ex.ToString());
		}
	}
}
