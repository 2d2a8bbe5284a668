/*
 * Starts Outlook through COM and lists its contacts as "name#mobile" strings. The constructor
 * creates the Outlook application object from a class ID and keeps it and the default Contacts
 * folder in static fields, so every instance shares them and each new instance replaces them.
 * ReadContacts then walks that folder's items.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Outlook;
using Galrotro.LogEngine;

namespace Galrotro.SmsContactManager
{
    /// <summary>
    /// Connector to Microsoft Outlook. This object helps to access to Outlook Contact
    /// object.
    /// </summary>
    internal sealed class OutlookConnector
    {
        /// <summary> Register as user to Outlook. </summary>
        internal OutlookConnector()
        {
            Tracer tracer = new Tracer();
            try
            {
                Object objApp = Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("0006F03A-0000-0000-C000-000000000046")));
                outlookObj = (Microsoft.Office.Interop.Outlook.Application)objApp;
                mapiFolder = outlookObj.Session.GetDefaultFolder(OlDefaultFolders.olFolderContacts);
            }
            catch (System.Exception ex)
            {
                tracer.WriteTraceLine(ex.Message);
                // Rethrows after logging, so a caller gets no instance when Outlook cannot be
                // reached.
                throw;
            }
            finally
            {
                tracer.Dispose();
            }
        }

        /// <summary> Return the list of contact in a form "LastFirstname#telephone" </summary>
        internal List<String> ReadContacts()
        {
            Items folder = null;
            List<String> list = new List<string>();
            Tracer tracer = new Tracer();
            try
            {
                folder = mapiFolder.Items; 

                // Outlook item collections are indexed from 1 to Count inclusive.
                for (int i = 1; i <= folder.Count; i++)
                {
                    // An item that throws is skipped without logging, so one bad entry does not
                    // stop the rest.
                    try
                    {
                        // Items that are not contacts come back null here and are ignored.
                        ContactItem contact = folder[i] as ContactItem;
                        if (contact != null)
                        {
                            string firstname = string.Empty;
                            string telephone = string.Empty;
                            if (contact.FirstName != null)
                            {
                                // The trailing space is removed by the Trim below when there is no
                                // last name.
                                firstname = contact.FirstName + " ";
                            }
                            if (contact.LastName != null)
                            {
                                firstname += contact.LastName;
                            }
                            // Contacts without a mobile number are left out. Example: first "Ann",
                            // last null, mobile " 0612 " gives "Ann" and "0612", then "Ann#0612".
                            if (!string.IsNullOrEmpty(contact.MobileTelephoneNumber))
                            {
                                firstname = firstname.Trim();
                                telephone = contact.MobileTelephoneNumber.Trim();
                                if (!string.IsNullOrEmpty(firstname) && !string.IsNullOrEmpty(telephone))
                                {
                                    list.Add(firstname + "#" + telephone);
                                }                                                                
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
            catch (System.Exception ex)
            {
                // A failure outside the per-item loop is logged and the partial list is still
                // returned.
                tracer.WriteTraceLine( ex.Message);
            }
            finally
            {
                tracer.Dispose();
            }

            return list;
        }

        private static Microsoft.Office.Interop.Outlook.Application outlookObj;
        private static Microsoft.Office.Interop.Outlook.MAPIFolder mapiFolder;        
    }
}
