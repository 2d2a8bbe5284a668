using System.Runtime.CompilerServices;

// The GUI factory (092) asks Spring for this part's internal presenters and models by type.
[assembly: InternalsVisibleTo("Galrotro.Gui.Factory")]

// 044's ABC help pages (Galrotro.View.AbcHelp) stand on this part's internal AbcHelpBase and AbcHelpSelectedOptions.
[assembly: InternalsVisibleTo("Galrotro.View.AbcHelp")]

// 126's shortcut page presenter (Galrotro.View.Shortcut) stands on this part's shortcut ribbon tab and settings dialogs.
[assembly: InternalsVisibleTo("Galrotro.View.Shortcut")]
