using System.Runtime.CompilerServices;

// BaseFactory (059) builds the internal Win32 wrappers of this assembly.
[assembly: InternalsVisibleTo("Galrotro.Base.Factory")]
