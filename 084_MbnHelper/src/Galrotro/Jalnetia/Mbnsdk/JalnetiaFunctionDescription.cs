/*
 * Immutable pair of an interface type and a method name, set once by the internal constructor and
 * exposed read-only through IJalnetiaFunctionDescription. Neither value is validated, and the
 * method name is not checked against the type.
 */
using System;
using Galrotro.Jalnetia.Contracts;

namespace Galrotro.Jalnetia.Mbnsdk
{
    internal class JalnetiaFunctionDescription : IJalnetiaFunctionDescription
    {
        #region IJalnetiaFunctionDescription Members

        public Type InterfaceType
        {
            get;
            private set;
        }

        public string MethodName
        {
            get;
            private set;
        }

        #endregion

        internal JalnetiaFunctionDescription(Type interfaceType, string methodName)
        {
            this.InterfaceType = interfaceType;
            this.MethodName = methodName;
        }
    }
}
