using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Galrotro.Core.GlobalWifi")]
