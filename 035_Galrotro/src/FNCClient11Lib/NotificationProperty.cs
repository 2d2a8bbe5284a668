/*
 * Lists the property keys a notification can carry, such as title, download URL, product code,
 * dates and flags, as one COM-identified enum whose numeric values come only from member order.
 */
namespace FNCClient11Lib
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// The Guid gives the enum a fixed interop identity, so moving, inserting or removing members
    /// changes the numbers that code outside .NET sees for the same names.
    /// </summary>
    [Guid("62AF7C1A-E11A-4561-8442-EA199E5D623E")]
    public enum NotificationProperty
    {
        /// <summary>
        /// No values are assigned, so NP_TITLE is 0 and each later member adds one, ending at
        /// NP_CLIENT_ACTION with 35.
        /// </summary>
        NP_TITLE,
        NP_DOWNLOAD_URL,
        NP_PRODUCT_CODE,
        NP_PRODUCT_VERSION,
        NP_ID,
        NP_PRODUCT_NAME,
        NP_DOWNLOAD_SIZE,
        NP_COMMAND_LINE,
        NP_TARGETDIR,
        NP_ADDITIONAL_INFO_URL,
        NP_DESCRIPTION,
        NP_CATEGORY,
        NP_LOCAL_FILENAME,
        NP_BASKET_PRIORITY,
        NP_BASKETABLE,
        NP_INSTALL_PACKAGE_TYPE,
        NP_AUTHENTICATION_REQUIRED,
        NP_INSTALL_INSTRUCTIONS,
        NP_TYPE,
        NP_AUTHENTICATION_QUESTION,
        NP_AUTHENTICATION_NOT_ENTITLED_MSG,
        NP_AUTHENTICATION_INFO_URL,
        NP_CALLOUT_URL,
        NP_SECURITY_TYPE,
        NP_SECURITY_SIGNATURE,
        NP_START_DATE,
        NP_EXPIRE_DATE,
        NP_NEW,
        NP_HIDDEN,
        NP_SECONDARY_URL,
        NP_DOWNLOAD_TYPE,
        NP_DBVERSION_ID,
        NP_PRODUCT_DISPLAY_NAME,
        NP_ELEVATION_REQUIRED,
        NP_SEVERITY,
        NP_CLIENT_ACTION
    }
}
