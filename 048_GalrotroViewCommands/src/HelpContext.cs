using System.Windows.Forms;
using Galrotro.Resources;

namespace Galrotro.View.Commands
{
    /// <summary>
    /// Simple help context container.
    /// </summary>
    internal sealed class HelpContext
    {
        /// <summary>
        /// Initializes a new instance of the HelpContext class based on the specified parameters.
        /// </summary>
        /// <param name="toc"><c>true</c> to navigation using HelpNavigator.TableOfContents, false to use HelpNavigator.Topic</param>
        /// <param name="parameter">The help topic to search for if <paramref name="toc"/> is set to false.</param>
        public HelpContext(bool toc, string parameter)
        {
            // Table of contents ignores the parameter; Topic opens the page named by it.
            Navigator = toc ? HelpNavigator.TableOfContents : HelpNavigator.Topic;
            Parameter = parameter;
        }

        /// <summary>
        /// Gets the value found in HelpNavigator which tells the help system to search..
        /// </summary>
        public HelpNavigator Navigator { get; private set; }

        /// <summary>
        /// Gets the optional help topic to search for.
        /// </summary>
        public string Parameter { get; private set; }
    }
}
