/*
 * Turns a Customization object graph into XML by walking it depth first on top of the
 * XmlSerializationWriter base class, which holds the output writer. Write13_Customization starts
 * the document and hands the root to Write12_Customization. That method writes the Watchers
 * element and then each condition. Conditions recurse through When and Otherwise elements, each of
 * which can carry Set elements, a nested Condition and a Call. Every element method follows the
 * same sequence: a null check, an exact-type check, the start tag, attributes, children and the
 * end tag. Enum values become attribute text through small switch helpers that throw on values
 * outside their cases.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Xml;
using System.Xml.Schema;

using Galrotro.DataAccessor;
using Galrotro.Serializer.Customization;

namespace Galrotro.Serializer.Customization
{
    /// <summary>
    /// Provides a way to plugin additionnal business code directly in the code that a xsd.exe tool 
    /// would generate
    /// </summary>
    public class XmlSerializationWriterCustomization : System.Xml.Serialization.XmlSerializationWriter
    {
        /// <summary>
        /// Takes an object and casts it to Customization, so passing any other non-null type throws
        /// InvalidCastException before anything beyond the document start is written.
        /// </summary>
        public void Write13_Customization(object o)
        {
            // The document is started before the null test, so a null root still produces a
            // document, holding a single Customization element marked as nil.
            WriteStartDocument();

            if (o == null)
            {
                WriteNullTagLiteral(@"Customization", @"");
                return;
            }

            TopLevelElement();
            // isNullable is true but already irrelevant because null returned above; needType
            // false means the root must be exactly Customization, so a subclass instance throws.
            Write12_Customization(@"Customization", @"", ((Galrotro.DataAccessor.Customization)o), true, false);
        }

        /// <summary>
        /// Shared contract of the element writers: n and ns are the element name and namespace,
        /// isNullable decides whether null becomes a nil element, needType adds an xsi:type
        /// attribute instead of rejecting subclasses.
        /// </summary>
        private void Write12_Customization(string n, string ns, Galrotro.DataAccessor.Customization o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                // Every internal call in this class passes isNullable false, so null child objects
                // and null list items are silently omitted rather than written as nil.
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            System.Type type = o.GetType();
            if (!needType)
            {
                // The comparison is on the exact runtime type, not assignability, and needType is
                // never true here, so any derived instance anywhere in the graph aborts
                // serialization.
                if (type != typeof(Galrotro.DataAccessor.Customization))
                {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, ((object)o), false, null);
            if (needType) WriteXsiType(@"Customization", @"");
            // Watchers is written before the conditions, which fixes the child order in the output
            // regardless of how the object's members are declared.
            Write4_Watchers(@"Watchers", @"", ((Watchers)o.WatchList), false, false);
            {
                // A null or empty Conditions list writes no Condition elements; items are written
                // as direct siblings under Customization with no wrapper element, in list order.
                List<ConditionDef> a = (List<ConditionDef>)((List<ConditionDef>)o.Conditions);
                if (a != null)
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        Write11_ConditionDef(@"Condition", @"", ((ConditionDef)a[i]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }

        private void Write11_ConditionDef(string n, string ns, ConditionDef o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            System.Type type = o.GetType();
            if (!needType)
            {
                if (type != typeof(ConditionDef))
                {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, ((object)o), false, null);
            if (needType) WriteXsiType(@"ConditionDef", @"");
            WriteAttribute(@"Name", @"", ((string)o.Name));
            WriteAttribute(@"Category", @"", ((string)o.Category));
            // The enum is converted before WriteAttribute runs, so an undefined Host value throws
            // after the start tag and earlier attributes have already gone to the output, leaving
            // a partial element.
            WriteAttribute(@"In", @"", Write5_Host(((Galrotro.Base.Contracts.Host)o.In)));
            WriteAttribute(@"OpCos", @"", ((string)o.OpCos));
            WriteAttribute(@"Vendor", @"", ((string)o.Vendor));
            {
                // Each When becomes a sibling element directly inside the Condition, written in
                // list order, after all of the Condition's attributes.
                List<WhenDef> a = (List<WhenDef>)((List<WhenDef>)o.Whens);
                if (a != null)
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        Write9_WhenDef(@"When", @"", ((WhenDef)a[i]), false, false);
                    }
                }
            }
            // Otherwise is written after all When elements, so in the output it always follows
            // them inside the same Condition.
            Write10_OtherwiseDef(@"Otherwise", @"", ((OtherwiseDef)o.Otherwise), false, false);
            WriteEndElement(o);
        }

        private void Write10_OtherwiseDef(string n, string ns, OtherwiseDef o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            System.Type type = o.GetType();
            if (!needType)
            {
                if (type != typeof(OtherwiseDef))
                {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, ((object)o), false, null);
            if (needType) WriteXsiType(@"OtherwiseDef", @"");
            {
                // Sets come first inside Otherwise, then the nested Condition, then the Call;
                // WhenDef uses the same order.
                List<SetDef> a = (List<SetDef>)((List<SetDef>)o.Sets);
                if (a != null)
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        Write7_SetDef(@"Set", @"", ((SetDef)a[i]), false, false);
                    }
                }
            }
            // An Otherwise can hold a whole nested Condition, so the recursion goes as deep as the
            // conditions nest in the object graph.
            Write11_ConditionDef(@"Condition", @"", ((ConditionDef)o.Condition), false, false);
            Write8_CallDef(@"Call", @"", ((CallDef)o.Call), false, false);
            WriteEndElement(o);
        }

        private void Write8_CallDef(string n, string ns, CallDef o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            System.Type type = o.GetType();
            if (!needType)
            {
                if (type != typeof(CallDef))
                {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, ((object)o), false, null);
            if (needType) WriteXsiType(@"CallDef", @"");
            // Call carries only attributes and has no child elements.
            WriteAttribute(@"Query", @"", ((string)o.Query));
            WriteAttribute(@"Method", @"", ((string)o.Method));
            WriteEndElement(o);
        }

        private void Write7_SetDef(string n, string ns, SetDef o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            System.Type type = o.GetType();
            if (!needType)
            {
                if (type != typeof(SetDef))
                {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, ((object)o), false, null);
            if (needType) WriteXsiType(@"SetDef", @"");
            WriteAttribute(@"Query", @"", ((string)o.Query));
            WriteAttribute(@"Key", @"", ((string)o.Key));
            WriteAttribute(@"Value", @"", ((string)o.Value));
            // SpecialVar is a bool, so unlike the string attributes it is always present, written
            // as "true" or "false" through XmlConvert.
            WriteAttribute(@"SpecialVar", @"", System.Xml.XmlConvert.ToString(((bool)o.SpecialVar)));
            WriteEndElement(o);
        }

        private void Write9_WhenDef(string n, string ns, WhenDef o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            System.Type type = o.GetType();
            if (!needType)
            {
                if (type != typeof(WhenDef))
                {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, ((object)o), false, null);
            if (needType) WriteXsiType(@"WhenDef", @"");
            WriteAttribute(@"Name", @"", ((string)o.Name));
            WriteAttribute(@"Value", @"", ((string)o.Value));
            // Compare goes through the CompareType helper, which throws for any value outside its
            // three named cases.
            WriteAttribute(@"Compare", @"", Write6_CompareType(((Galrotro.DataAccessor.CompareType)o.Compare)));
            {
                List<SetDef> a = (List<SetDef>)((List<SetDef>)o.Sets);
                if (a != null)
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        Write7_SetDef(@"Set", @"", ((SetDef)a[i]), false, false);
                    }
                }
            }
            // A When can also nest a full Condition, recursing back into Write11_ConditionDef.
            Write11_ConditionDef(@"Condition", @"", ((ConditionDef)o.Condition), false, false);
            Write8_CallDef(@"Call", @"", ((CallDef)o.Call), false, false);
            WriteEndElement(o);
        }

        /// <summary>
        /// Maps each named CompareType member to its own name, for example CompareType.RegExp
        /// becomes "RegExp"; any other numeric value, such as one cast from an int, throws with
        /// that number formatted in invariant culture.
        /// </summary>
        string Write6_CompareType(Galrotro.DataAccessor.CompareType v)
        {
            string s = null;
            switch (v)
            {
                case Galrotro.DataAccessor.CompareType.Exact: s = @"Exact"; break;
                case Galrotro.DataAccessor.CompareType.RegExp: s = @"RegExp"; break;
                case Galrotro.DataAccessor.CompareType.CaseInvariant: s = @"CaseInvariant"; break;
                default:
                    throw CreateInvalidEnumValueException(((long)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.DataAccessor.CompareType");
            }
            return s;
        }

        /// <summary>
        /// Same mapping for Host across four names; Both is handled as its own named value rather
        /// than being built from MobileConnect and SMS.
        /// </summary>
        string Write5_Host(Galrotro.Base.Contracts.Host v)
        {
            string s = null;
            switch (v)
            {
                case Galrotro.Base.Contracts.Host.Never: s = @"Never"; break;
                case Galrotro.Base.Contracts.Host.MobileConnect: s = @"MobileConnect"; break;
                case Galrotro.Base.Contracts.Host.SMS: s = @"SMS"; break;
                case Galrotro.Base.Contracts.Host.Both: s = @"Both"; break;
                default:
                    throw CreateInvalidEnumValueException(((long)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.Base.Contracts.Host");
            }
            return s;
        }

        /// <summary>
        /// Watchers is a wrapper element: its list items are written as Watch children inside it,
        /// unlike conditions, which sit directly under the root.
        /// </summary>
        private void Write4_Watchers(string n, string ns, Galrotro.DataAccessor.Watchers o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            System.Type type = o.GetType();
            if (!needType)
            {
                if (type != typeof(Watchers))
                {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, ((object)o), false, null);
            if (needType) WriteXsiType(@"Watchers", @"");
            {
                // A null or empty Watchs list still produces an empty Watchers element, because
                // the start and end tags are written outside the list check.
                List<Watcher> a = (List<Watcher>)((List<Watcher>)o.Watchs);
                if (a != null)
                {
                    for (int i = 0; i < a.Count; i++)
                    {
                        Write3_Watcher(@"Watch", @"", ((Watcher)a[i]), false, false);
                    }
                }
            }
            WriteEndElement(o);
        }

        private void Write3_Watcher(string n, string ns, Watcher o, bool isNullable, bool needType)
        {
            if ((object)o == null)
            {
                if (isNullable) WriteNullTagLiteral(n, ns);
                return;
            }
            System.Type type = o.GetType();
            if (!needType)
            {
                if (type != typeof(Watcher))
                {
                    throw CreateUnknownTypeException(o);
                }
            }
            WriteStartElement(n, ns, ((object)o), false, null);
            if (needType) WriteXsiType(@"Watcher", @"");
            // The WatchType helper accepts only Directory and Registry, so any other value throws
            // here.
            WriteAttribute(@"Type", @"", Write1_WatchType(((Galrotro.DataAccessor.WatchType)o.Type)));
            WriteAttribute(@"Path", @"", ((string)o.Path));
            WriteAttribute(@"Filter", @"", ((string)o.Filter));
            WriteEndElement(o);
        }

        /// <summary>
        /// Two-case mapping; for example WatchType.Registry becomes "Registry".
        /// </summary>
        string Write1_WatchType(Galrotro.DataAccessor.WatchType v)
        {
            string s = null;
            switch (v)
            {
                case Galrotro.DataAccessor.WatchType.Directory: s = @"Directory"; break;
                case Galrotro.DataAccessor.WatchType.Registry: s = @"Registry"; break;
                default:
                    throw CreateInvalidEnumValueException(((long)v).ToString(System.Globalization.CultureInfo.InvariantCulture), @"Galrotro.DataAccessor.WatchType");
            }
            return s;
        }

        /// <summary>
        /// The base class requires this override; leaving it empty means no callbacks are
        /// registered, so every element in this object graph is written inline by the methods
        /// above.
        /// </summary>
        protected override void InitCallbacks()
        {
        }
    }
}
