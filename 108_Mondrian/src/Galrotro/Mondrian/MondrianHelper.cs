/*
 * Static helpers that read strings from a current-user registry key and pull text out of XML or
 * marked-up strings. The two registry readers change their ref argument only when a stored value
 * is found, so callers set a default first. SelectXmlValue and ExtractBetweenMarkers match
 * case-insensitively by lowercasing their inputs. On any failure they log at Info level when a
 * logger is given and return an empty string.
 */
using Galrotro.LogEngine;
using Microsoft.Win32;
using System.Xml;
using System;
using System.IO;
namespace Galrotro.Mondrian
{
    /// <summary>
    /// 提供Mondrian支持类公共操作
    /// </summary>
    public static class MondrianHelper
    {
        /// <summary>
        /// Overwrites value only when the key exists and the stored value differs from the default
        /// passed to GetValue; otherwise the caller's value is kept.
        /// </summary>
        internal static void ReadRegistryValue(ref string value)
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(StringTable.bn(67565246));
            if (rk != null)
            {
                // GetValue returns its second argument when the name is absent, so the comparison
                // below treats that default as "not set".
                object o_mondrianURL = rk.GetValue(StringTable.bn(67560111),StringTable.bn(67560158));
                if (o_mondrianURL.ToString()!=StringTable.bn(67560158))
                {
                    value = o_mondrianURL.ToString();
                }
            }
        }
        /// <summary>
        /// Reads a file path from the registry and loads that file's whole text into value; a
        /// missing key, an empty or default path, or any read error leaves value unchanged.
        /// </summary>
        internal static void ReadConfigFile(ref string value)
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(StringTable.bn(67565246));
            if (rk == null)
            {
                return;
            }
            object o_mondrianFilePath = rk.GetValue(StringTable.bn(67560140),StringTable.bn(67560158));
            if (!(string.IsNullOrEmpty(o_mondrianFilePath.ToString()))&&o_mondrianFilePath.ToString()!=StringTable.bn(67560158))
            {
                try
                {
                    value = File.ReadAllText(o_mondrianFilePath.ToString());

                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Both the XML and the XPath are lowercased, so element names match in any case, but the
        /// returned InnerText is lowercase as well.
        /// </summary>
        internal static string SelectXmlValue(Logger logger, string xml, string xpath)
        {
            if (string.IsNullOrEmpty(xml) || string.IsNullOrEmpty(xpath)) return string.Empty;
            XmlDocument xmlDoc = null;
            try
            {
                xmlDoc = new XmlDocument();
                // With no resolver, external DTDs and entities are not fetched while loading.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xml.ToLower());
            }
            catch
            {
                if (logger != null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info,StringTable.bn(67560166)+ Environment.NewLine+ xml);
                }
                return string.Empty;
            }
            try
            {
                // SelectSingleNode returns null when nothing matches; the resulting exception is
                // caught below and yields an empty string.
                return xmlDoc.SelectSingleNode(xpath.ToLower()).InnerText;
            }
            catch
            {
                if (logger != null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info,StringTable.bn(67559728) + xpath + StringTable.bn(67559724));
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Finds the first start and end markers built around the lowercased tagName in a
        /// lowercased copy of text, then cuts the original-case text between them.
        /// </summary>
        internal static string ExtractBetweenMarkers(Logger logger, string text, string tagName)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(tagName))
                return string.Empty;

            string temp_str;
            string start_tag = StringTable.bn(67559764)+tagName.ToLower()+StringTable.bn(67559772);
            string end_tag = StringTable.bn(67559748)+tagName.ToLower()+StringTable.bn(67559772);
            int startIndex = text.ToLower().IndexOf(start_tag);
            int endIndex = text.ToLower().IndexOf(end_tag);
            try
            {
                // Example: startIndex 5, marker length 6, endIndex 20 gives Substring(11, 9). A
                // missing end marker (-1) or one before the start gives a negative length, which
                // throws and is caught.
                temp_str = text.Substring(startIndex + start_tag.Length, endIndex - startIndex - start_tag.Length);
            }
            catch
            {
                if (logger != null)
                {
                    logger.Log(System.Diagnostics.TraceLevel.Info, StringTable.bn(67559728) + tagName + StringTable.bn(67559724));
                }
                temp_str = string.Empty;
            }
            return temp_str;
        }
    }
}
