/*
 * Parses alert XML from a text reader into VsraAlert objects and publishes the whole list through
 * Parsed. Every Alert element at any depth becomes one alert, built from its title attribute, its
 * date attribute and its inner text. Parsed is raised only after the whole document loads.
 * Malformed XML is logged and raises no event, so listeners keep their previous list.
 */
namespace Galrotro.Model.VsraPushingUpdates {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Xml;

    using Galrotro.Contracts.Model;
    using Galrotro.Data;
    using Galrotro.LogEngine;


    internal sealed class VsraAlertXmlParser : IVsraParser
    {
        private static readonly Logger logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GalrotroMainBusinessLayer);

        private const string AlertNode = "Alert";

        private const string TitleAttribute = "title";

        private const string DateAttribute = "date";

        public event EventHandler<GenericEventArgs<IEnumerable<IVsraAlert>>> Parsed;

        public void DoParse(TextReader reader)
        {
            List<IVsraAlert> alerts = new List<IVsraAlert>();
            try
            {

                var xmlDocument = new XmlDocument();
                // Without a resolver, external resources such as a referenced DTD are not fetched
                // while loading.
                xmlDocument.XmlResolver = null;
                xmlDocument.Load(reader);

                // The pattern becomes //Alert, which matches Alert elements anywhere in the
                // document, not just under the root.
                XmlNodeList alertNodes = xmlDocument.SelectNodes(string.Format("//{0}", AlertNode));
                foreach (XmlNode node in alertNodes)
                {
                    var alertElement = node as XmlElement;
                    if (alertElement != null)
                    {
                        // Read Title
                        string title = ReadTitle(alertElement);
                        // Read Date
                        DateTime creationDate = this.ReadDate(alertElement);
                        // Read Message
                        string message = this.ReadMessage(alertElement);
                        // Create IVsraAlert
                        alerts.Add(new VsraAlert(title, message, creationDate));
                    }
                }


                // Invoke Event
                this.OnParsed(new GenericEventArgs<IEnumerable<IVsraAlert>>(alerts));

            }
            catch (XmlException ex)
            {
                // Only XmlException is handled here; any other exception propagates to the caller,
                // such as DoCreateReader, which logs it.
                logger.Log(TraceLevel.Error, ex, "Xml could not be loaded. Corrupt?");
            }
        }

        private void OnParsed(GenericEventArgs<IEnumerable<IVsraAlert>> e)
        {
            var parsed = this.Parsed;
            if (parsed != null)
            {
                parsed(this, e);
            }
        }

        private string ReadMessage(XmlElement element)
        {
            // Read Message from xmlelement
            string message = element.InnerText;
            // InnerText joins the text of all descendant nodes, so nested markup inside an Alert
            // is flattened into the message.
            return message;
        }

        private DateTime ReadDate(XmlElement element)
        {
            // Read Date from xmlelement
            string dateString = this.ReadAttribute(element, DateAttribute);

            // A missing or empty date yields DateTime.MinValue; such an alert stays in the list
            // but never counts as new in Model, because MinValue is not later than any timestamp.
            if (string.IsNullOrEmpty(dateString))
            {
                // Return smallest date possible to make element visible all the time
                return DateTime.MinValue;
            }

            // Try parse the date
            try
            {
                // Parsing follows the current culture; text that matches no date format, such as
                // abc, throws FormatException and also falls back to MinValue.
                return DateTime.Parse(dateString);
            }
            catch(FormatException ex)
            {
                logger.Log(System.Diagnostics.TraceLevel.Error, ex, "Format of date seems to be corrupt: " + dateString);
            }


            // Return smallest date possible to make element visible all the time
            return DateTime.MinValue;
        }

        private string ReadTitle(XmlElement element)
        {
            // Read Title from xmlelement
            return this.ReadAttribute(element, TitleAttribute);
        }

        private string ReadAttribute(XmlElement element, string attribute)
        {
            // A missing attribute logs the attribute name and the element's XML as warnings and
            // gives an empty string; an attribute that is present but empty gives an empty string
            // without logging.
            if (!element.HasAttribute(attribute))
            {
                logger.Log(TraceLevel.Warning, "Attribute is missing: {0}", attribute);
                logger.Log(TraceLevel.Warning, element.OuterXml);
                return string.Empty;
            }

            return element.Attributes[attribute].Value;
        }
    }
}
