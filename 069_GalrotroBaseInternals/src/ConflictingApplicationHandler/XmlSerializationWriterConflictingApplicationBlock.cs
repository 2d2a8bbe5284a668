/*
 * Turns a ConflictingApplicationBlock into XML one level per method. The document entry writes the
 * root. Write4 writes Revision, Interval and then one ConflictingApplication element per list item
 * directly under the root. Write3 writes each application's fields followed by its Component
 * elements, and Write2 writes each component. Every nested call passes isNullable and needType as
 * false, so a null item at any level writes nothing and a subclass of a model type throws.
 * Elements come out in a fixed order set by the sequence of calls in each method.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Galrotro.Base.Internals.ConflictingApplicationHandler
{
    /// <summary>
    /// Writes a ConflictingApplicationBlock as the ConflictingApplications document, in the element
    /// order of the model. Each WriteN method accepts only its exact type.
    /// </summary>
    internal class XmlSerializationWriterConflictingApplicationBlock : XmlSerializationWriter
    {
        /// <summary>
        /// Entry point for a whole document; a null argument writes an empty root element.
        /// </summary>
        public void Write5_ConflictingApplications(object o)
        {
            // The document start is written before the null test, so even a null argument yields a
            // complete document whose only content is an empty ConflictingApplications element.
            WriteStartDocument();
            if (o == null)
            {
                WriteEmptyTag("ConflictingApplications", "");
                return;
            }
            // TopLevelElement marks the next element written as the document root for the base
            // writer.
            TopLevelElement();
            // The cast throws InvalidCastException for an object of an unrelated type; a subclass
            // passes the cast and is rejected by the exact-type check instead.
            Write4_ConflictingApplications("ConflictingApplications", "", (ConflictingApplicationBlock)o, false, false);
        }

        void Write4_ConflictingApplications(string n, string ns, ConflictingApplicationBlock o, bool isNullable, bool needType)
        {
            // Every caller here passes isNullable false, so a null object is left out rather than
            // written as an xsi:nil element.
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            // With needType false only the exact type is accepted. When needType is set, the check
            // is skipped and an xsi:type attribute names the type instead.
            if (!needType)
            {
                Type t = o.GetType();
                if (t != typeof(ConflictingApplicationBlock)) throw CreateUnknownTypeException(o);
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("ConflictingApplications", "");
            // Revision and Interval are always written, in XmlConvert's culture-invariant text,
            // before any application, so they lead the root's children.
            WriteElementStringRaw("Revision", "", System.Xml.XmlConvert.ToString(o.Revision));
            WriteElementStringRaw("Interval", "", System.Xml.XmlConvert.ToString(o.Interval));
            // The applications have no wrapper element: each item becomes a ConflictingApplication
            // sibling of Revision and Interval, and a null list and an empty list both write none.
            List<ConflictingApplication> a = o.Applications;
            if (a != null)
            {
                for (int ia = 0; ia < a.Count; ia++)
                {
                    Write3_ConflictingApplication("ConflictingApplication", "", a[ia], false, false);
                }
            }
            WriteEndElement(o);
        }

        void Write3_ConflictingApplication(string n, string ns, ConflictingApplication o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                Type t = o.GetType();
                if (t != typeof(ConflictingApplication)) throw CreateUnknownTypeException(o);
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("ConflictingApplication", "");
            // Null strings write no element, so unset values are left out of the document.
            WriteElementStringRaw("Id", "", System.Xml.XmlConvert.ToString(o.Id));
            WriteElementString("GuiName", "", o.GuiName);
            WriteElementString("OEM", "", o.Oem);
            WriteElementString("OS", "", o.Os);
            WriteElementString("Type", "", o.TypeString);
            WriteElementString("Shutdown", "", o.ShutdownString);
            WriteElementString("Restart", "", o.RestartString);
            WriteElementString("SpLib", "", o.SpecialDllName);
            // Components follow SpLib inside their application, one Component element each and
            // with no wrapper.
            List<ConflictingApplicationComponent> a = o.Components;
            if (a != null)
            {
                for (int ia = 0; ia < a.Count; ia++)
                {
                    Write2_Component("Component", "", a[ia], false, false);
                }
            }
            WriteEndElement(o);
        }

        void Write2_Component(string n, string ns, ConflictingApplicationComponent o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType)
            {
                Type t = o.GetType();
                if (t != typeof(ConflictingApplicationComponent)) throw CreateUnknownTypeException(o);
            }
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("ConflictingApplicationComponent", "");
            // The attribute must come before any child element.
            WriteAttribute("Type", "", o.TypeString);
            WriteElementString("Name", "", o.Name);
            // Each version becomes its own Version element between Name and Shutdown, so a list of
            // two strings writes two Version siblings; a null entry writes none.
            List<string> a = o.Versions;
            if (a != null)
            {
                for (int ia = 0; ia < a.Count; ia++)
                {
                    WriteElementString("Version", "", a[ia]);
                }
            }
            WriteElementString("Shutdown", "", o.ShutdownString);
            WriteElementString("SdOrder", "", o.ShutdownOrderString);
            WriteElementString("Restart", "", o.RestartString);
            WriteElementString("RsOrder", "", o.RestartOrderString);
            WriteEndElement(o);
        }

        /// <summary>
        /// No callbacks are registered, since every type here is written by its own WriteN method.
        /// </summary>
        protected override void InitCallbacks()
        {
        }
    }
}
