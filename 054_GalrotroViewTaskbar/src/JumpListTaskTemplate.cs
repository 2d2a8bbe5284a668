using System;
using System.Diagnostics;
using Microsoft.WindowsAPICodePack.Taskbar;

namespace Galrotro.View.Taskbar
{
    /// <summary>
    /// Wraps a <see cref="JumpListTask"/> with a small extension.
    /// </summary>
    [DebuggerDisplay("JumpListTask={Text}")]
    internal sealed class JumpListTaskTemplate : IEquatable<JumpListTaskTemplate>
    {
        #region Properties
        /// <summary>
        /// Gets the text to display for the task.
        /// </summary>
        public string Text { get; private set; }
        /// <summary>
        /// Used internally to determine which images to choose for the jumplist item.
        /// </summary>
        public int ImageLocator { get; private set; }
        /// <summary>
        /// Gets the JumpListTask.
        /// </summary>
        public JumpListTask JumpListTask { get; private set;}
        #endregion

        #region Public methods
        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        public JumpListTaskTemplate(JumpListTask jumpListTask, string text) : this(jumpListTask, text, -1)
        {
            // Every task the presenter builds comes through this constructor, so ImageLocator is
            // always -1 there and equality reduces to Text.
            this.Text = text;
            this.JumpListTask = jumpListTask;
        }
        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        public JumpListTaskTemplate(JumpListTask jumpListTask, string text, int imageLocator)
        {
            this.Text = text;
            this.JumpListTask = jumpListTask;
            this.ImageLocator = imageLocator;
        }

        /// <summary>
        /// Checks if two JumpListTaskTemplates are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as JumpListTaskTemplate);
        }
        /// <summary>
        /// Checks if this JumpListTaskTemplate and another JumpListTaskTemplate is the same.
        /// </summary>
        public bool Equals(JumpListTaskTemplate other)
        {
            if (other == null)
            {
                return false;
            }

            // Strings are compared with ==, which is ordinal and case-sensitive.
            if (Text == other.Text &&
                ImageLocator == other.ImageLocator)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the hashcode of the jumplist task.
        /// </summary>
        public override int GetHashCode()
        {
            // The sum of the hashes matches Equals: equal templates share Text and ImageLocator
            // and therefore the hash. A null Text adds nothing.
            int hash = ImageLocator.GetHashCode();
            
            if (Text != null)
            {
                hash += Text.GetHashCode();
            }

            return hash;
        }
        /// <summary>
        /// Returns the jumpListTask text.
        /// </summary>
        public override string ToString()
        {
            return Text;
        }
        #endregion
    }
}
