using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;

namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// Condition definition of a <see cref="Customization"/>: when an event of its
    /// <see cref="Category"/> is published, the first <see cref="WhenDef"/> whose value
    /// matches the published value runs, otherwise the <see cref="OtherwiseDef"/>.
    /// </para></summary>
    [Serializable]
    public class ConditionDef
    {
        /// <summary><para type="description">
        /// Initialize a new instance of the <see cref="ConditionDef"/> class.
        /// </para></summary>
        public ConditionDef()
        {
            Name = string.Empty;
            Category = string.Empty;
            In = Host.Both;
            OpCos = string.Empty;
            Vendor = string.Empty;
            Whens = new List<WhenDef>();
        }

        /// <summary><para type="description">
        /// Gets or sets the name of the condition.
        /// </para></summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the event the condition waits for: the name of an
        /// <see cref="L0Hotspot"/> or of a <see cref="WatchType"/>.
        /// </para></summary>
        [XmlAttribute("Category")]
        public string Category { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the application the condition runs in.
        /// </para></summary>
        [XmlAttribute("In")]
        public Host In { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the operators (PLMNs separated by ',' or ';') the condition
        /// applies to; empty for every operator.
        /// </para></summary>
        [XmlAttribute("OpCos")]
        public string OpCos { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the product vendor the condition applies to; empty for every vendor.
        /// </para></summary>
        [XmlAttribute("Vendor")]
        public string Vendor { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the list of <see cref="WhenDef"/> branches.
        /// </para></summary>
        [XmlElement("When", typeof(WhenDef))]
        public List<WhenDef> Whens { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the branch that runs when no <see cref="WhenDef"/> matches.
        /// </para></summary>
        [XmlElement("Otherwise", typeof(OtherwiseDef))]
        public OtherwiseDef Otherwise { get; set; }

        /// <summary><para type="description">
        /// True when the condition applies to the application, operator and vendor given.
        /// </para></summary>
        internal bool Applies(Host host, string plmn, string vendor)
        {
            if (In == Host.Never || (In != Host.Both && In != host))
                return false;
            if (!string.IsNullOrEmpty(OpCos) &&
                Array.IndexOf(OpCos.Split(new char[] { ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries), plmn) < 0)
                return false;
            return string.IsNullOrEmpty(Vendor) || string.Equals(Vendor, vendor, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary><para type="description">
        /// Runs the first matching <see cref="WhenDef"/>, or the <see cref="OtherwiseDef"/>
        /// when none matches.
        /// </para></summary>
        /// <returns><para type="description">
        /// True if the branch that ran wrote any data.
        /// </para></returns>
        internal bool Determine(Tracer tracer, string value)
        {
            foreach (WhenDef wd in Whens)
            {
                if (wd.Matches(value))
                {
                    tracer.WriteTraceLine("Condition " + Name + ": When " + wd.Name + " matches '" + value + "'");
                    return Run(tracer, wd.SetData(tracer), wd.Call, wd.Condition, value);
                }
            }
            if (Otherwise == null)
                return false;
            tracer.WriteTraceLine("Condition " + Name + ": Otherwise for '" + value + "'");
            return Run(tracer, Otherwise.SetData(tracer), Otherwise.Call, Otherwise.Condition, value);
        }

        /// <summary>
        /// The call and the nested condition of a branch run after its Set entries.
        /// </summary>
        private static bool Run(Tracer tracer, bool isWrite, CallDef call, ConditionDef condition, string value)
        {
            if (call != null)
                call.Execute(tracer);
            if (condition != null && condition.Determine(tracer, value))
                isWrite = true;
            return isWrite;
        }

        /// <summary><para type="description">
        /// Creates and returns a string representation of the <see cref="ConditionDef"/> class.
        /// </para></summary>
        /// <returns><para type="description">
        /// The string representation of the <see cref="ConditionDef"/> class.
        /// </para></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(200);
            builder.Append("Condition ").Append(Name).Append(" Category=").Append(Category).Append(" In=").Append(In);
            builder.Append(" OpCos=").Append(OpCos).Append(" Vendor=").AppendLine(Vendor);
            foreach (WhenDef wd in Whens)
                builder.Append(wd.ToString());
            if (Otherwise != null)
                builder.Append(Otherwise.ToString());
            return (builder.ToString());
        }

    } // End of ConditionDef
}
