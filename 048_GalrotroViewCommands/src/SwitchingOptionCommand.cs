using System.Collections.Generic;
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// The Class SwitchingOptionCommand
    /// </summary>
    internal sealed class SwitchingOptionCommand : ICommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SwitchingOptionCommand"/> class.
        /// </summary>
        public SwitchingOptionCommand()
        {
        }

        #region ICommand Members

        /// <summary>
        /// Executes the specified command with the specified tag.
        /// </summary>
        /// <param name="tag">The tag.</param>
        public void Execute(params object[] tag)
        {
            // The cast succeeds only when the caller passes an IOption array as the whole params
            // array; single options wrapped in an object array will not cast.
            var options = (IList<IOption>)tag;
            if (options == null || options.Count < 1)
            {
                return;
            }

            // Wraps around: with three options and the last selected, the first becomes selected.
            if (options[options.Count - 1].Selected)
            {
                options[options.Count - 1].Selected = false;
                options[0].Selected = true;
            }
            else
            {
                // Moves only the first selected entry one step forward; if none is selected,
                // nothing changes.
                for (var i = 0; i < options.Count - 1; i++)
                {
                    if (options[i].Selected)
                    {
                        options[i].Selected = false;
                        options[i + 1].Selected = true;
                        break;
                    }
                }
            }
        }

        #endregion
    }
}
