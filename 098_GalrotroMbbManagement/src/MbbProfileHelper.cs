/*
 * Connects MbbProfile objects to the connection profile manager. Stored profiles are listed per
 * device and new ones are created from generated XML. Existing profiles are updated and deleted
 * through their own COM object. Every write starts from the ProfileXml template, which
 * GenProfileXml fills or trims with SetupNode. Each failure is recorded on the profile through
 * HandleException rather than thrown. A created profile gets a fresh name from GetNewProfileName
 * before its XML is built.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using MbnApi;

namespace Galrotro.MbbManagement
{
    /// <summary>
    /// Reads, creates, updates and deletes the connection profiles of the devices through the
    /// connection profile manager; profiles are written as MBN profile XML.
    /// </summary>
    internal class MbbProfileHelper
    {
        /// <summary>
        /// The template for every written profile. Its non-empty elements are the defaults a create
        /// keeps when the profile leaves a value empty.
        /// </summary>
        private const string ProfileXml = @"<?xml version=""1.0"" encoding=""UTF-8"" ?>
<MBNProfile xmlns=""http://www.microsoft.com/networking/WWAN/profile/v1"">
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
</MBNProfile>
";

        private readonly MbbManager m_mbbManager;
        private readonly IMbnConnectionProfileManager m_mbnConnectionProfileManager;

        public MbbProfileHelper(MbbManager manager, IMbnConnectionProfileManager connectionProfileManager)
        {
            this.m_mbbManager = manager;
            this.m_mbnConnectionProfileManager = connectionProfileManager;
        }

        /// <summary> The stored profiles of a device, null when they cannot be read. </summary>
        internal IMbnConnectionProfile[] GetConnectionProfiles(string deviceId)
        {
            // The interface comes from MbbManager; an unknown device gives null without any call
            // to the profile manager.
            IMbnInterface mbnInterface = this.m_mbbManager.GetMbnInterface(deviceId);
            if (mbnInterface != null)
            {
                try
                {
                    // The manager's result is cast to a profile array; a failed cast lands in the
                    // general catch and gives null.
                    return (IMbnConnectionProfile[])this.m_mbnConnectionProfileManager.GetConnectionProfiles(mbnInterface);
                }
                catch (COMException e)
                {
                    MbnError err = (MbnError)(uint)e.ErrorCode;
                    // The same four expected SIM and pending states that MbbFunctionLib.LogError
                    // treats as normal; here they are logged at Warning.
                    if (err == MbnError.E_MBN_PIN_REQUIRED || err == MbnError.E_PENDING || err == MbnError.E_MBN_BAD_SIM || err == MbnError.E_MBN_SIM_NOT_INSERTED)
                    {
                        MbbLogger.LogMessage(TraceLevel.Warning, "GetConnectionProfiles: " + err);
                    }
                    else
                    {
                        MbbLogger.LogException(e, "GetConnectionProfiles");
                    }
                }
                catch (Exception e)
                {
                    MbbLogger.LogException(e, "GetConnectionProfiles");
                }
            }

            return null;
        }

        public void CreateProfile(MbbProfile profile)
        {
            // Reset first, so a profile reused after a failure does not keep its old error.
            profile.IsValid = true;
            profile.Error = MbnError.E_MBN_OK;
            try
            {
                // The name is replaced before the XML is built, and it stays replaced even if the
                // create fails.
                profile.Name = GetNewProfileName(profile.HomeProviderName);
                XmlDocument xmlProfile = this.GenProfileXml(profile, false);
                this.m_mbnConnectionProfileManager.CreateConnectionProfile(xmlProfile.InnerXml);
            }
            catch (COMException e)
            {
                HandleException(profile, (MbnError)(uint)e.ErrorCode, "CreateProfile()", e);
            }
            catch (Exception e)
            {
                HandleException(profile, MbnError.ERROR_NOT_FOUND, "CreateProfile()", e);
            }
        }

        public void UpdateProfile(MbbProfile profile)
        {
            profile.IsValid = true;
            profile.Error = MbnError.E_MBN_OK;
            try
            {
                // Needs profile.MbnProfile, which profiles read from a device carry. Without it
                // the call throws and the profile ends with ERROR_NOT_FOUND.
                XmlDocument xmlProfile = this.GenProfileXml(profile, true);
                profile.MbnProfile.UpdateProfile(xmlProfile.InnerXml);
            }
            catch (COMException e)
            {
                HandleException(profile, (MbnError)(uint)e.ErrorCode, "UpdateProfile()", e);
            }
            catch (Exception e)
            {
                HandleException(profile, MbnError.ERROR_NOT_FOUND, "UpdateProfile()", e);
            }
        }

        /// <summary> A deleted profile is no longer valid, even when the delete succeeded. </summary>
        public void DeleteProfile(MbbProfile profile)
        {
            // Marked invalid before the call, so the object counts as gone whether or not the
            // delete succeeds.
            profile.IsValid = false;
            profile.Error = MbnError.E_MBN_OK;
            try
            {
                profile.MbnProfile.Delete();
            }
            catch (COMException e)
            {
                HandleException(profile, (MbnError)(uint)e.ErrorCode, "DeleteProfile()", e);
            }
            catch (Exception e)
            {
                HandleException(profile, MbnError.ERROR_NOT_FOUND, "DeleteProfile()", e);
            }
        }

        /// <summary> "MISALIA_" + home provider name (or "Unnamed_Network") + "_" + a random number. </summary>
        private static string GetNewProfileName(string homeProviderName)
        {
            StringBuilder name = new StringBuilder("MISALIA_");
            name.Append(string.IsNullOrEmpty(homeProviderName) ? "Unnamed_Network" : homeProviderName).Append("_");
            // Each of the 4 random bytes is appended as its decimal value with no separator. For
            // example, bytes 7, 200, 0 and 45 give "7200045", so the suffix is 4 to 12 digits
            // long.
            byte[] random = new byte[4];
            using (RNGCryptoServiceProvider provider = new RNGCryptoServiceProvider())
            {
                provider.GetBytes(random);
            }

            foreach (byte value in random)
            {
                name.Append(value);
            }

            return name.ToString();
        }

        /// <summary>
        /// Fills the template with the profile's values. An empty value removes its element; on an
        /// update the icon is left out, as it cannot be changed.
        /// </summary>
        private XmlDocument GenProfileXml(MbbProfile profile, bool isUpdate)
        {
            XmlDocument xmlProfile = new XmlDocument();
            // A fresh copy is loaded for each call, so elements removed for one profile never
            // affect the next.
            xmlProfile.LoadXml(ProfileXml);
            XmlElement root = xmlProfile.DocumentElement;

            SetupNode(root, "ConnectionMode", profile.ConnectionMode, isUpdate);
            SetupNode(root, "Name", profile.Name, isUpdate);
            SetupNode(root, "SubscriberID", profile.SubscriberId, isUpdate);
            SetupNode(root, "AccessString", profile.AccessString, isUpdate);
            SetupNode(root, "AuthProtocol", profile.AuthProtocol, isUpdate);
            SetupNode(root, "Compression", profile.Compression, isUpdate);
            if (isUpdate)
            {
                SetupNode(root, "ICONFilePath", string.Empty, true);
            }
            else
            {
                SetupNode(root, "ICONFilePath", profile.IconFilePath, false);
            }

            // bool.ToString gives "True" or "False", and ToLower makes the XML's "true" or
            // "false". The value is never empty, so IsDefault is always written.
            SetupNode(root, "IsDefault", profile.IsDefault.ToString().ToLower(), isUpdate);
            SetupNode(root, "ProfileCreationType", profile.ProfileCreationType, isUpdate);
            // With a user name but no password, IgnorePassword keeps its template value true and
            // the empty Password element is removed.
            if (!string.IsNullOrEmpty(profile.UserName) || !string.IsNullOrEmpty(profile.Password))
            {
                SetupNode(root, "UserName", profile.UserName, isUpdate);
                if (!string.IsNullOrEmpty(profile.Password))
                {
                    SetupNode(root, "IgnorePassword", "false", isUpdate);
                    SetupNode(root, "Password", profile.Password, isUpdate);
                }
            }
            else
            {
                // When neither a user name nor a password is set, the whole UserLogonCred element
                // is dropped.
                XmlNode credentials = root.GetElementsByTagName("UserLogonCred")[0];
                credentials.ParentNode.RemoveChild(credentials);
            }

            // On a create, an empty description keeps the template's text; on an update, it
            // removes the element.
            SetupNode(root, "Description", profile.Description, isUpdate);
            return xmlProfile;
        }

        /// <summary>
        /// Sets the element to the value; without a value the element is removed on an update, or
        /// on a create when the template has no value for it either.
        /// </summary>
        private static void SetupNode(XmlElement root, string elementName, string value, bool isUpdate)
        {
            // XmlNodeList's indexer gives null past its end, so a name absent from the template,
            // or already removed with its parent, is skipped.
            XmlNode node = root.GetElementsByTagName(elementName)[0];
            if (node == null)
            {
                return;
            }

            // Example: an empty AuthProtocol on a create keeps the template's CHAP. An empty
            // AccessString on a create is removed, since the template's is empty too.
            if (!string.IsNullOrEmpty(value))
            {
                node.InnerText = value;
            }
            else if (isUpdate || node.InnerText.Length == 0)
            {
                node.ParentNode.RemoveChild(node);
            }
        }

        private static void HandleException(MbbProfile profile, MbnError error, string function, Exception ex)
        {
            profile.IsValid = false;
            profile.Error = error;
            // Unlike MbbFunctionLib.LogError, every error here is logged with its exception,
            // expected SIM states included.
            MbbLogger.LogException(ex, function + " => " + error);
        }
    }
}
