using System.Windows.Forms;

namespace Galrotro.View.Shared
{
    /// <summary>
    /// Adds behaviour to a control after it is created.
    /// </summary>
    public interface IBehavior
    {
        /// <summary>
        /// Binds this object with the parent object.
        /// </summary>
        void Attach(Control c);

        /// <summary>
        /// 	<para>Unbinds this</para>
        ///
        /// </summary>
        void Detach();
    }
}
