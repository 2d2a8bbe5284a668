using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using Galrotro.Common;
using Galrotro.Platform;
using Galrotro.LogEngine;


namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// Otherwise definition which defines any <see cref="SetDef"/> objects,
    /// <see cref="CallDef"/> and <see cref="ConditionDef"/> objects that
    /// are called when the relevant <see cref="ConditionDef"/> condition
    /// fails.
    /// </para></summary>
    public class OtherwiseDef
    {
        /// <summary><para type="description">
        /// Initialize a new instance of the <see cref="OtherwiseDef"/> class.
        /// </para></summary>
        public OtherwiseDef() { Sets = new List<SetDef>(); Written = DateTime.MinValue; }


        /// <summary><para type="description">
        /// Gets or sets the list of sub <see cref="SetDef"/> objects.
        /// </para></summary>
        [System.Xml.Serialization.XmlElement("Set", typeof(SetDef))]
        public List<SetDef> Sets { get; set; }


        /// <summary><para type="description">
        /// Gets or sets the sub <see cref="ConditionDef"/> object.
        /// </para></summary>
        [System.Xml.Serialization.XmlElement("Condition", typeof(ConditionDef))]
        public ConditionDef Condition { get; set; }


        /// <summary><para type="description">
        /// Gets or sets the sub <see cref="CallDef"/> object.
        /// </para></summary>
        [System.Xml.Serialization.XmlElement("Call", typeof(CallDef))]
        public CallDef Call { get; set; }


        /// <summary><para type="description">
        /// Used when saving to indicate if this definition has been
        /// modified by being called and writing data.
        /// </para></summary>
        [System.Xml.Serialization.XmlIgnore]
        public bool Modified { get; set; }


        /// <summary><para type="description">
        /// The date and time the last time this definnition wrote data.
        /// </para></summary>
        [System.Xml.Serialization.XmlIgnore]
        public DateTime Written { get; set; }


        /// <summary><para type="description">
        /// Returns an enumeration object of this class.
        /// </para></summary>
        /// <returns><para type="description">
        /// An IEnumerator object supporting this class.
        /// </para></returns>
        /// <remarks><para type="description">
        /// This use of iterators and <see langword="yield"/> allows the
        /// whole collection from hierarchy of <see cref="ConditionDef"/>
        /// and teh sub <see cref="SetDef"/> and <see cref="CallDef"/>
        /// objects.
        /// </para></remarks>
        /// <example><para type="description">
        /// This example shows how to use the enumerator and <see langword="foreach"/>.
        ///	<code lang="CS">
        /// <![CDATA[
        ///		foreach (SetDef setDef in otherwiseDef)
        ///		{
        ///			// do something here
        ///		}
        /// ]]>
        ///	</code>
        /// </para></example>
        /// <seealso href="http://msdn.microsoft.com/en-us/library/9k7k7cf0(v=VS.100).aspx">C# Language Specification - Iterators</seealso>
        /// <seealso href="http://msdn.microsoft.com/en-us/library/9k7k7cf0(v=VS.100).aspx#yield">C# Language Specification - Yield Type</seealso>
        /// <seealso href="http://msdn.microsoft.com/en-us/library/xszfhb92.aspx">C# Language Reference - Yield</seealso>
        public IEnumerator<SetDef> GetEnumerator()
        {
            // Only the Set entries are enumerated. Call and Condition are not part of this
            // enumeration.
            foreach (SetDef sd in Sets)
                yield return (sd);
        }

        /// <summary><para type="description">
        /// Creates and returns a string representaqtion of the
        /// <see cref="OtherwiseDef"/> class.
        /// </para></summary>
        /// <returns><para type="description">
        /// The string representation of the <see cref="OtherwiseDef"/> class.
        /// </para></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(120);
            builder.Append("-Otherwise ");
            // Modified goes first so the trace shows at a glance whether any Set in this branch
            // wrote data.
            builder.Append(Modified.TF());
            // MinValue is the constructor's marker for never having written, so no timestamp is
            // shown until SetData writes something.
            if (Written != DateTime.MinValue)
            {
                builder.Append(" at ");
                // The format is fixed day-first with a 24-hour clock, independent of the current
                // culture's pattern order.
                builder.Append(Written.ToString("dd/MM/yyyy HH:mm:ss"));
            }
            builder.AppendLine();
            foreach (SetDef sd in Sets)
                builder.AppendLine(sd.ToString());

            // Call and Condition are optional XML elements and stay null when absent, so each one
            // is checked before it is rendered.
            if (Call != null)
                builder.AppendLine(Call.ToString());

            if (Condition != null)
                builder.AppendLine(Condition.ToString());
            return (builder.ToString());
        }

        /// <summary><para type="description">
        /// Checks if any value to be set not same with current value of target field.
        /// </para></summary>
        /// <returns><para type="description">
        /// True iif any one target field's current value contains any different
        /// value from the definitions value.
        /// </para></returns>
        internal bool SetData(Tracer tracer)
        {
            // Every SetDef is processed even after one reports a write. The loop does not stop at
            // the first change, so all target fields get updated.
            bool isWrite = false;
            foreach (SetDef sd in Sets)
            {
                if (sd.SetData(tracer))
                {
                    // The child's flag is set here, so a SetDef is marked even if its own SetData
                    // does not mark itself.
                    sd.Modified = true;
                    // Written takes the time of the last SetDef that wrote in this pass, not the
                    // first.
                    this.Written = DateTime.Now;
                    isWrite = true;
                }
            }
            // Modified is only ever raised here and never cleared, so it stays true across later
            // calls that write nothing.
            if (isWrite)
                Modified = true;
            return (isWrite);
        }


    } // End of OtherwiseDef

}
