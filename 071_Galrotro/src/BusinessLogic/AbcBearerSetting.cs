/*
 * Holds one bearer's configuration as a mutable value type: its type, a priority, and enabled,
 * connect and disconnect flags, and renders them as a single text line. Because it is a struct,
 * copies are independent, so changing a copied value leaves the original untouched.
 */
using System;
using System.Linq;
using System.Text;
using Galrotro.BusinessLogic.Contracts;
using Galrotro.Device.Contracts.Abc;

namespace Galrotro.BusinessLogic
{
    internal struct AbcBearerSetting
    {
        #region Internal Fields

        public AbcBearerType type;
        public Int32 priority;
        public Boolean isEnabled;
        public Boolean connectEnabled;
        public Boolean disconnectEnabled;

        #endregion

        #region Internal Constructors

        public AbcBearerSetting(AbcBearerType type, Boolean isEnabled)
        {
            this.type            = type;
            this.isEnabled       = isEnabled;
            // Only type and isEnabled come from the caller; priority starts at -1 and both connect
            // flags start false.
            this.priority        = -1;
            this.connectEnabled  = false;
            this.disconnectEnabled = false;
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("AbcBearerSetting =>");
            // Type is left-aligned in 13 columns and each boolean in 5, so lines for different
            // settings line up; priority has no padding.
            sb.Append(String.Format(" type: {0,-13};", type));
            sb.Append(String.Format(" priority: {0}", priority));
            sb.Append(String.Format(" isEnabled: {0,-5}", isEnabled));
            sb.Append(String.Format(" connectEnabled: {0,-5}", connectEnabled));
            sb.Append(String.Format(" disconnectEnabled: {0,-5}", disconnectEnabled));
            return sb.ToString();
        }

        #endregion
    }
}
