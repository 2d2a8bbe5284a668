using System;
using System.Windows.Forms;
using Galrotro.Core.Contracts;
using Galrotro.Platform;

namespace Galrotro.View.ShortcutBar
{
    /// <summary>
    /// One program's button on the shortcut bar: its small image and name; a click asks for the
    /// program to be started.
    /// </summary>
    internal sealed class ProgramShortcut : Button
    {
        public ProgramShortcut(IProgram program)
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            TextImageRelation = TextImageRelation.ImageBeforeText;
            Update(program);
        }

        public IProgram Program { get; private set; }

        public event EventHandler<GenericEventArgs<IProgram>> StartProgram;

        public void Update(IProgram program)
        {
            Program = program;
            Text = program.Name;
            Image = program.LowResolutionImage;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            StartProgram?.Invoke(this, new GenericEventArgs<IProgram>(Program));
        }
    }
}
