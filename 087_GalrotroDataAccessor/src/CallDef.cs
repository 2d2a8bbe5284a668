using System;
using System.Linq;
using System.Xml.Serialization;
using Galrotro.Platform;
using Galrotro.Common;
using Galrotro.Data;
using Galrotro.LogEngine;


namespace Galrotro.DataAccessor
{
    /// <summary><para type="description">
    /// Method call definition contained in a <see cref="OtherwiseDef"/> and a <see cref="ConditionDef"/>.
    /// <para>
    /// It is a Query - Method pair which will querying a data
    /// field from the value returned from the method call.
    /// </para>
    /// <para>
    ///	>To call a static function then specify the Query as empty string (it is required).
    /// </para>
    /// </para></summary>
    [Serializable]
    public class CallDef
    {
        /// <summary><para type="description">
        /// Construct a new instance of the <see cref="CallDef"/> class.
        /// </para></summary>
        public CallDef() { Query = string.Empty; Method = string.Empty; Result = null; }

        /// <summary><para type="description">
        /// Gets or sets the query string to use when choosing which
        /// component or object to process a method call on.
        /// </para></summary>
        [XmlAttribute("Query")]
        public string Query { get; set; }

        /// <summary><para type="description">
        /// Gets or sets the method call string. This method must have
        /// no parameters. However, parameters can be set via properties
        /// of the target component.
        /// </para>
        /// <para>
        /// All methods are invoked from the root object based on the query
        /// in the <see cref="Query"/> property.
        /// </para>
        /// </para></summary>
        [XmlAttribute("Method")]
        public string Method { get; set; }

        /// <summary>
        /// Holds the last call's outcome as text only for the trace summary, and is not written to
        /// the XML. It stays null until Execute runs and after any failure.
        /// </summary>
        [XmlIgnore]
        internal string Result { get; set; }

        /// <summary><para type="description">
        /// Internal method to set the value to the defined field.
        /// </para></summary>
        internal void Execute(Tracer tracer)
        {
            // Any exception from the reflective call is caught here, so a bad query or method name
            // never stops the rule from being processed.
            try
            {
                // The value is whatever the parameterless method returns on the object selected by
                // Query. A null return and a void result are both kept as a null Result.
                object value = Reflections.CallMethod(tracer, Query, Method);
                if (value == null)
                    Result = null;
                else
                    Result = value.ToString();
            }
            catch (Exception ex)
            {
                // Clearing Result keeps a value from an earlier successful call from showing in
                // the trace as if this call had produced it.
                Result = null;
                tracer.WriteTraceLine("??? Method " + Query + ":" + Method + "=" + ex.Message);
            }
        }

        /// <summary><para type="description">
        /// Creates and returns a string representation of the <see cref="CallDef"/> class.
        /// </para></summary>
        /// <returns><para type="description">
        /// The string representation of the <see cref="CallDef"/> class.
        /// </para></returns>
        public override string ToString()
        {
            // With no result the quote-wrapped suffix is left off, so a null result reads
            // differently from an empty string, which renders as ''.
            if (Result == null)
                return " | Call " + Query + ":" + Method;
            else
                return " | Call " + Query + ":" + Method + "='" + Result + "'";
        }


    } // End of CallDef

}
