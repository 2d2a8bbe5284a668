/*
 * Turns a DeviceLookupDataBase object graph into XML by walking it top-down.
 * Write8_DeviceLookupTable opens the document and hands the root to Write7. Write7 writes the
 * scalar fields and then each array, passing every nested object to the method for its type
 * (manufacturer, family, device, network adapter, SerializerHelper). Each per-type method follows
 * the same pattern: handle null, check the exact runtime type, open the element, write attributes
 * before child content, then close with WriteEndElement(o). The order of these calls fixes the
 * element order in the output document.
 */
using System;
using System.Xml.Serialization;
using System.Xml;
using System.Xml.Schema;
using Galrotro.Base.Internals.DeviceLookupTable.Serializer;
using Galrotro.LogEngine;


namespace Galrotro.Base.Internals.DeviceLookupTable.Serializer {
#pragma warning disable 0162
    internal class XmlSerializationWriterDeviceLookupDataBase : System.Xml.Serialization.XmlSerializationWriter {
        /// <summary>
        /// Public entry point. The argument is cast to DeviceLookupDataBase, so any other non-null
        /// type throws InvalidCastException after the document start has been written.
        /// </summary>
        public void Write8_DeviceLookupTable(object o) {
            WriteStartDocument();
            // A null root still gives a well-formed document: an empty DeviceLookupTable element
            // with no xsi:nil marker.
            if (o == null) {
                WriteEmptyTag("DeviceLookupTable", "");
                return;
            }
            // Marks the top-level element in the base class state. The WriteStartElement and
            // WriteEndElement(o) pairs below rely on that state.
            TopLevelElement();
            // The root is never written as nil, and its runtime type must be exactly
            // DeviceLookupDataBase.
            Write7_DeviceLookupDataBase("DeviceLookupTable", "", ((DeviceLookupDataBase)o), false, false);
        }

        void Write7_DeviceLookupDataBase(string n, string ns, DeviceLookupDataBase o, bool isNullable, bool needType) {
            // A null object writes nothing unless the caller allows nil, in which case an xsi:nil
            // element with the given name takes its place. Every Write method here follows this
            // rule.
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            // When needType is false, the runtime type must match exactly. A subclass instance
            // throws instead of being written with an xsi:type.
            if (!needType) {
                System.Type t0 = o.GetType();
                if (t0 != typeof(DeviceLookupDataBase)) throw CreateUnknownTypeException(o);
            }

            // The object is passed to the base class, which pairs it with WriteEndElement(o) at
            // the end of this method. The two calls must stay balanced.
            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("DeviceLookupDataBase", "");
            // A null Version or Timestamp makes WriteElementString write no element at all.
            WriteElementString("Version", "", o.Version);
            WriteElementString("Timestamp", "", o.Timestamp);
            // Because isNullable is false, a missing definitions object is omitted rather than
            // written as nil.
            Write2_SerializerHelper("LibraryAndDriverVersionDefinitions", "", ((SerializerHelper)o.LibraryAndDriverVersionDefinitions), false, false);
            {
                string[] a = (string[])o.ImportantGuids;
                // A null array leaves out the ImportantGuids wrapper, but an empty array still
                // writes an empty wrapper. A null entry becomes an ImportantGuid element marked
                // xsi:nil.
                if (a != null) {
                    WriteStartElement("ImportantGuids", "", null, false);
                    for (int ia = 0; ia < a.Length; ia++) {
                        WriteNullableStringLiteral("ImportantGuid", "", a[ia]);
                    }
                    WriteEndElement();
                }
            }
            {
                NetworkAdapterSetting[] a = (NetworkAdapterSetting[])o.NetworkAdapters;
                if (a != null) {
                    WriteStartElement("NetworkAdapters", "", null, false);
                    for (int ia = 0; ia < a.Length; ia++) {
                        // Array items pass isNullable as true, so a null adapter keeps its
                        // position as a nil NetworkAdapter element. The same holds for
                        // manufacturers, families, devices and Option items.
                        Write3_NetworkAdapterSetting("NetworkAdapter", "", ((NetworkAdapterSetting)a[ia]), true, false);
                    }
                    WriteEndElement();
                }
            }
            {
                DeviceManufacturer[] a = (DeviceManufacturer[])o.DeviceManufacturers;
                if (a != null) {
                    WriteStartElement("DeviceManufacturers", "", null, false);
                    for (int ia = 0; ia < a.Length; ia++) {
                        Write6_DeviceManufacturer("DeviceManufacturer", "", ((DeviceManufacturer)a[ia]), true, false);
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }

        void Write6_DeviceManufacturer(string n, string ns, DeviceManufacturer o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t0 = o.GetType();
                if (t0 != typeof(DeviceManufacturer)) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("DeviceManufacturer", "");
            // Attributes must be written before any child element. A null Name skips the
            // attribute.
            WriteAttribute("Name", "", o.Name);
            {
                // Families are written before devices, so inside a manufacturer the DeviceFamilies
                // wrapper always comes before the Devices wrapper.
                DeviceFamily[] a = (DeviceFamily[])o.DeviceFamilies;
                if (a != null) {
                    WriteStartElement("DeviceFamilies", "", null, false);
                    for (int ia = 0; ia < a.Length; ia++) {
                        Write4_DeviceFamily("DeviceFamily", "", ((DeviceFamily)a[ia]), true, false);
                    }
                    WriteEndElement();
                }
            }
            {
                Device[] a = (Device[])o.Devices;
                if (a != null) {
                    WriteStartElement("Devices", "", null, false);
                    for (int ia = 0; ia < a.Length; ia++) {
                        Write5_Device("Device", "", ((Device)a[ia]), true, false);
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }

        void Write5_Device(string n, string ns, Device o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t0 = o.GetType();
                if (t0 != typeof(Device)) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("Device", "");
            WriteAttribute("Reference", "", o.Reference);
            // Both single helpers are omitted when null. Support then wraps zero or more Option
            // elements of the same SerializerHelper shape.
            Write2_SerializerHelper("DeviceInstances", "", ((SerializerHelper)o.DeviceInstances), false, false);
            Write2_SerializerHelper("ExtraInformation", "", ((SerializerHelper)o.ExtraInformation), false, false);
            {
                SerializerHelper[] a = (SerializerHelper[])o.Support;
                if (a != null) {
                    WriteStartElement("Support", "", null, false);
                    for (int ia = 0; ia < a.Length; ia++) {
                        Write2_SerializerHelper("Option", "", ((SerializerHelper)a[ia]), true, false);
                    }
                    WriteEndElement();
                }
            }
            WriteEndElement(o);
        }

        /// <summary>
        /// Writes any SerializerHelper under the element name chosen by the caller. The same shape
        /// serves DeviceInstances, ExtraInformation, Option and LibraryAndDriverVersionDefinitions.
        /// </summary>
        void Write2_SerializerHelper(string n, string ns, SerializerHelper o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t0 = o.GetType();
                if (t0 != typeof(SerializerHelper)) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("SerializerHelper", "");
            // Family and Library are optional attributes, and each is left out when null.
            WriteAttribute("Family", "", o.Family);
            WriteAttribute("Library", "", o.Library);
            {
                // Value holds raw XmlElement nodes that are copied as direct children with no
                // wrapper element. A null array writes no children.
                System.Xml.XmlElement[] a = o.Value;
                if (a != null) {
                    for (int ia = 0; ia < a.Length; ia++) {
                        // With any set to true, the node keeps its own name and namespace instead
                        // of taking the empty name passed here.
                        WriteElementLiteral(a[ia], "", null, false, true);
                    }
                }
            }
            WriteEndElement(o);
        }

        void Write4_DeviceFamily(string n, string ns, DeviceFamily o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (t != typeof(DeviceFamily)) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("DeviceFamily", "");
            // A family has only its Type attribute and an optional DeviceInstances child.
            WriteAttribute("Type", "", o.Type);
            Write2_SerializerHelper("DeviceInstances", "", ((SerializerHelper)o.DeviceInstances), false, false);
            WriteEndElement(o);
        }

        void Write3_NetworkAdapterSetting(string n, string ns, NetworkAdapterSetting o, bool isNullable, bool needType) {
            if ((object)o == null) {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            if (!needType) {
                System.Type t = o.GetType();
                if (t != typeof(NetworkAdapterSetting)) throw CreateUnknownTypeException(o);
            }

            WriteStartElement(n, ns, o, false, null);
            if (needType) WriteXsiType("NetworkAdapterSetting", "");
            // An adapter is written as an empty element with Service and Type attributes. A null
            // value drops the matching attribute.
            WriteAttribute("Service", "", o.Service);
            WriteAttribute("Type", "", o.Type);
            WriteEndElement(o);
        }

        /// <summary>
        /// The base class declares this method abstract. No callbacks are registered, because the
        /// explicit methods above write every type.
        /// </summary>
        protected override void InitCallbacks() {
        }
    }
#pragma warning restore 0162
}
