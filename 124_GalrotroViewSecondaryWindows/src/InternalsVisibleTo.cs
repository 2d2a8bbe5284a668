using System.Runtime.CompilerServices;

// The GUI factory (092) asks Spring for this part's internal presenters and models by type.
[assembly: InternalsVisibleTo("Galrotro.Gui.Factory")]
[assembly: InternalsVisibleTo("Galrotro.Tests")]
