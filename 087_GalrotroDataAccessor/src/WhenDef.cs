using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using Galrotro.Common;

namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// When definition of a <see cref="ConditionDef"/>: its <see cref="SetDef"/> objects,
    /// <see cref="CallDef"/> and sub <see cref="ConditionDef"/> run when the published value
    /// matches <see cref="Value"/>. The branch itself is that of <see cref="OtherwiseDef"/>.
    /// </para></summary>
    public class WhenDef : OtherwiseDef
    {
        /// <summary><para type="description">
        /// Initialize a new instance of the <see cref="WhenDef"/> class.
        /// </para></summary>
        public WhenDef()
        {
            Name = string.Empty;
            Value = string.Empty;
            Compare = CompareType.Exact;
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
