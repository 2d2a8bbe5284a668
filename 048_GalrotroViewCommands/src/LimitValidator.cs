using Galrotro.CommonDialogs;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.Resources;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Validator ensure that the user input is within specified range (1 and chosen maximum)    
    /// </summary>
    internal class LimitValidator : MinMaxValidator
    {
        /// <summary>
        /// Lower bound fixed at 1, so zero and negatives are rejected.
        /// </summary>
        public LimitValidator(int maximum) : base(1, maximum)
        {
        }
    }
}
