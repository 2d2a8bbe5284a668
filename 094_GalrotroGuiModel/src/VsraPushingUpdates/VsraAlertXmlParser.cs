/*
 * Turns an XML text stream into a list of alerts and raises Parsed with it. DoParse loads the
 * document, takes every Alert element at any depth, and builds a VsraAlert from its title
 * attribute, date attribute and inner text. Missing or unreadable fields are logged and replaced
 * by empty text or DateTime.MinValue, so the alert is kept rather than dropped. A document that
 * fails to load raises nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using Galrotro.Gui.Interfaces.Common;
using Galrotro.LogEngine;

namespace Galrotro.Gui.Model.VsraPushingUpdates
{
    internal sealed class VsraAlertXmlParser : IVsraParser
    {
        private const string AlertNode = "Alert";
        private const string TitleAttribute = "title";
        private const string DateAttribute = "date";

        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.Gui);

        public event Action<IEnumerable<IVsraAlert>> Parsed;

        #region Implementation of IVsraParser

        public void DoParse(TextReader reader)
        {
            var alertList = new List<IVsraAlert>();
            try
            {
                var doc = new XmlDocument();
                // With no resolver set, external DTDs and entities referenced by the file are not
                // fetched.
                doc.XmlResolver = null;
                doc.Load(reader);

                var alerts = doc.SelectNodes(string.Format("//{0}", AlertNode));

                foreach (XmlNode alert in alerts)
                {
                    XmlElement alertNode = alert as XmlElement;
                    if (alertNode == null)
                    {
                        continue;
                    }

                    string title = ReadTitle(alertNode);
                    DateTime date = ReadDate(alertNode);
                    string message = ReadMessage(alertNode);
                    alertList.Add(new VsraAlert(title, message, date));
                }

                // Raised after any successful load, even with zero alerts, so an empty document
                // clears the subscriber's list while a corrupt one leaves it in place.
                OnParsed(alertList);
            }
            catch (XmlException xmlException)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, xmlException, "Xml could not be loaded. Corrupt?");
            }
        }

        private void OnParsed(IEnumerable<IVsraAlert> alerts)
        {
            var parsedEvent = Parsed;
            if (parsedEvent != null)
            {
                parsedEvent(alerts);
            }
        }

        #endregion

        private string ReadMessage(XmlElement element)
        {
            // InnerText joins the text of every descendant node, so nested markup inside an alert
            // becomes one flat string.
            return element.InnerText;
        }

        private DateTime ReadDate(XmlElement element)
        {
            var potentialDate = ReadAttribute(element, DateAttribute);
            if (string.IsNullOrEmpty(potentialDate))
            {
                // No date is earlier than MinValue, so an undated alert never counts as newer than
                // any timestamp.
                return DateTime.MinValue;
            }

            try
            {
                // Parsed using the current culture's date rules.
                return DateTime.Parse(potentialDate);
            }
            catch (FormatException formatException)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, formatException, "Format of date seems to be corrupt: " + potentialDate);
            }

            return DateTime.MinValue;
        }

        private string ReadTitle(XmlElement element)
        {
            return ReadAttribute(element, TitleAttribute);
        }

        private string ReadAttribute(XmlElement element, string attribute)
        {
            if (!element.HasAttribute(attribute))
            {
                logger.Log(System.Diagnostics.TraceLevel.Warning, "Attribute is missing: {0}", attribute);
                logger.Log(System.Diagnostics.TraceLevel.Warning, element.OuterXml);
                return string.Empty;
            }

            return element.Attributes[attribute].Value;
        }
    }
}
