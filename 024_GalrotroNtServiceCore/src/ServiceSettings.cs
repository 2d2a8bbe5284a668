/*
 * Defines the root of the service settings XML as a list of Setting elements, plus a writer shaped
 * like XmlSerializer-generated code that emits it. Write5_ServiceSettings is the entry point and
 * writes the root through Write4_ServiceSettings. That writes each entry through Write3_Setting,
 * which turns the handling type into text through Write1_HandlingType.
 */
using System.Collections.Generic;
using System.CodeDom.Compiler;
using System.Xml;
using System;
using System.Xml.Serialization;
using System.Collections;
using System.Globalization;

namespace Galrotro.NtService.Core
{
    [System.Xml.Serialization.XmlRootAttribute("ServiceSettings", IsNullable = false)]
    internal class ServiceSettings
    {
        [System.Xml.Serialization.XmlElementAttribute("Setting", IsNullable = false)]
        public List<Setting> Content { get; set; }

        /// <summary>
        /// Content starts as an empty list, so a new instance serializes as a root element with no
        /// Setting children.
        /// </summary>
        public ServiceSettings()
        {
            this.Content = new List<Setting>();
        }
    }

    internal class XmlSerializationWriterServiceSettings : XmlSerializationWriter
    {
        /// <summary>
        /// A null argument yields a single empty ServiceSettings element. Otherwise the object must
        /// be exactly ServiceSettings, or the cast or the type check below throws.
        /// </summary>
        public void Write5_ServiceSettings(object o)
        {
            this.WriteStartDocument();

            if (o == null)
            {
                this.WriteEmptyTag("ServiceSettings", string.Empty);
                return;
            }

            this.TopLevelElement();
            this.Write4_ServiceSettings("ServiceSettings", string.Empty, (Galrotro.NtService.Core.ServiceSettings)o, false, false);
        }

        private void Write4_ServiceSettings(string n, string ns, Galrotro.NtService.Core.ServiceSettings o, bool isNullable, bool needType)
        {
            if (o == null)
            {
                if (isNullable)
                {
                    this.WriteNullTagLiteral(n, ns);
                }

                return;
            }

            // With needType false, subclasses are refused instead of being written with an
            // xsi:type attribute.
            if (!needType)
            {
                System.Type t = o.GetType();

                if (t != typeof(ServiceSettings))
                {
                    throw this.CreateUnknownTypeException(o);
                }
            }

            this.WriteStartElement(n, ns, o, false, null);

            if (needType)
            {
                this.WriteXsiType("ServiceSettings", string.Empty);
            }

            List<Setting> a_Content = o.Content;

            if (a_Content != null)
            {
                // Entries are written in list order. A null entry writes nothing because
                // Write3_Setting is called with isNullable false.
                for (int i = 0; i < ((ICollection)a_Content).Count; i++)
                {
                    this.Write3_Setting("Setting", string.Empty, ((Setting)a_Content[i]), false, false);
                }
            }

            WriteEndElement(o);
        }

        private void Write3_Setting(string n, string ns, Setting o, bool isNullable, bool needType)
        {
            if (o == null)
            {
                if (isNullable)
                {
                    this.WriteNullTagLiteral(n, ns);
                }

                return;
            }

            if (!needType)
            {
                System.Type t = o.GetType();

                if (t != typeof(Setting))
                {
                    throw this.CreateUnknownTypeException(o);
                }
            }

            this.WriteStartElement(n, ns, o, false, null);

            if (needType)
            {
                this.WriteXsiType("Setting", string.Empty);
            }

            // Child elements always appear in the order Domain, User, Revision, Type, Deactivated,
            // Ignored. Numbers go through XmlConvert, so their text does not depend on culture.
            this.WriteElementString("Domain", string.Empty, o.Domain);
            this.WriteElementString("User", string.Empty, o.User);
            this.WriteElementStringRaw("Revision", string.Empty, XmlConvert.ToString(o.Revision));
            this.WriteElementString("Type", string.Empty, this.Write1_HandlingType(o.Type));
            List<short> a_Deactivated = o.Deactivated;

            // A null list omits the Deactivated element entirely, while an empty list writes an
            // empty one. Each id becomes one Id child. Ignored follows the same rule.
            if (a_Deactivated != null)
            {
                this.WriteStartElement("Deactivated", string.Empty, null, false);

                for (int i = 0; i < ((ICollection)a_Deactivated).Count; i++)
                {
                    this.WriteElementStringRaw("Id", string.Empty, XmlConvert.ToString(((short)a_Deactivated[i])));
                }

                this.WriteEndElement();
            }

            List<short> a_Ignored = o.Ignored;

            if (a_Ignored != null)
            {
                this.WriteStartElement("Ignored", string.Empty, null, false);

                for (int i = 0; i < ((ICollection)a_Ignored).Count; i++)
                {
                    this.WriteElementStringRaw("Id", string.Empty, XmlConvert.ToString(((short)a_Ignored[i])));
                }

                this.WriteEndElement();
            }

            WriteEndElement(o);
        }

        /// <summary>
        /// Maps the three known values to their names. Any other value, such as one cast from an
        /// arbitrary number, throws with that number in invariant form.
        /// </summary>
        private string Write1_HandlingType(Galrotro.NtService.Core.HandlingType v)
        {
            string s = null;

            switch (v)
            {
                case Galrotro.NtService.Core.HandlingType.Notify:
                    s = "Notify";
                    break;

                case Galrotro.NtService.Core.HandlingType.Deactivate:
                    s = "Deactivate";
                    break;

                case Galrotro.NtService.Core.HandlingType.Ignore:
                    s = "Ignore";
                    break;

                default:
                    throw this.CreateInvalidEnumValueException(((long)v).ToString(CultureInfo.InvariantCulture), "Galrotro.NtService.Core.HandlingType");
            }

            return s;
        }

        /// <summary>
        /// Left empty because this writer registers no callbacks; the base class requires the
        /// override.
        /// </summary>
        protected override void InitCallbacks()
        {
        }
    }
}
