using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Galrotro.Core.GlobalWifi")]
[assembly: InternalsVisibleTo("Galrotro.Tests")]
[assembly: InternalsVisibleTo("QUALALIA.ApplicationHost.Impl")]
