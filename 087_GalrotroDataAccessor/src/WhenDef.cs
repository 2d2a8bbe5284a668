using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Galrotro.Common;
using Galrotro.LogEngine;

namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// When definition of a <see cref="ConditionDef"/>: its <see cref="SetDef"/> objects,
    /// <see cref="CallDef"/> and sub <see cref="ConditionDef"/> run when the published value
    /// matches <see cref="Value"/>.
    /// </para></summary>
    [Serializable]
    public class WhenDef
    {
        /// <summary><para type="description">
        /// Initialize a new instance of the <see cref="WhenDef"/> class.
        /// </para></summary>
        public WhenDef()
        {
            Name = string.Empty;
            Value = string.Empty;
            Compare = CompareType.Exact;
            Sets = new List<SetDef>();
            Written = DateTime.MinValue;
        }

        /// <summary><para type="description">
        /// Gets or sets the name of the branch.
        /// </para></summary>
        [XmlAttribute("Name")]
        public string Name { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the value the published value is compared with.
        /// </para></summary>
        [XmlAttribute("Value")]
        public string Value { get; set; }

        /// <summary><para type="description">
        /// Gets or sets how the published value is compared with <see cref="Value"/>.
        /// </para></summary>
        [XmlAttribute("Compare")]
        public CompareType Compare { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the list of sub <see cref="SetDef"/> objects.
        /// </para></summary>
        [XmlElement("Set", typeof(SetDef))]
        public List<SetDef> Sets { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the sub <see cref="ConditionDef"/> object.
        /// </para></summary>
        [XmlElement("Condition", typeof(ConditionDef))]
        public ConditionDef Condition { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the sub <see cref="CallDef"/> object.
        /// </para></summary>
        [XmlElement("Call", typeof(CallDef))]
        public CallDef Call { get; set; }

        /// <summary><para type="description">
        /// Used when saving to indicate if this definition has been
        /// modified by being called and writing data.
        /// </para></summary>
        [XmlIgnore]
        public bool Modified { get; set; }

        /// <summary><para type="description">
        /// The date and time the last time this definition wrote data.
        /// </para></summary>
        [XmlIgnore]
        public DateTime Written { get; set; }

        /// <summary><para type="description">
        /// True if the published value matches <see cref="Value"/> as <see cref="Compare"/> says.
        /// </para></summary>
        internal bool Matches(string value)
        {
            if (value == null)
                value = string.Empty;
            switch (Compare)
            {
                case CompareType.RegExp:
                    return Regex.IsMatch(value, Value);
                case CompareType.CaseInvariant:
                    return string.Equals(value, Value, StringComparison.OrdinalIgnoreCase);
                default:
                    return string.Equals(value, Value, StringComparison.Ordinal);
            }
        }

        /// <summary><para type="description">
        /// Writes the values of all <see cref="SetDef"/> objects.
        /// </para></summary>
        /// <returns><para type="description">
        /// True iif any one target field's value was changed.
        /// </para></returns>
        internal bool SetData(Tracer tracer)
        {
            bool isWrite = false;
            foreach (SetDef sd in Sets)
            {
                if (sd.SetData(tracer))
                {
                    sd.Modified = true;
                    this.Written = DateTime.Now;
                    isWrite = true;
                }
            }
            if (isWrite)
                Modified = true;
            return (isWrite);
        }

        /// <summary><para type="description">
        /// Creates and returns a string representation of the <see cref="WhenDef"/> class.
        /// </para></summary>
        /// <returns><para type="description">
        /// The string representation of the <see cref="WhenDef"/> class.
        /// </para></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(120);
            builder.Append("-When ").Append(Name).Append(" ").Append(Compare).Append(" '").Append(Value).Append("' ");
            builder.Append(Modified.TF());
            if (Written != DateTime.MinValue)
            {
                builder.Append(" at ");
                builder.Append(Written.ToString("dd/MM/yyyy HH:mm:ss"));
            }
            builder.AppendLine();
            foreach (SetDef sd in Sets)
                builder.AppendLine(sd.ToString());
            if (Call != null)
                builder.AppendLine(Call.ToString());
            if (Condition != null)
                builder.AppendLine(Condition.ToString());
            return (builder.ToString());
        }

    } // End of WhenDef
}
