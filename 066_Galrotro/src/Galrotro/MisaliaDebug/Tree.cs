/*
 * A TreeView that implements ITree and adds a settable IsChecked flag.
 */
namespace Galrotro.MisaliaDebug
{
    using System.Windows.Forms;

    public class Tree : System.Windows.Forms.TreeView, ITree
    {
        public bool IsChecked
        {
            get;
            set;
        }
        
        public Tree()
            : base()
        { }
    }
}
