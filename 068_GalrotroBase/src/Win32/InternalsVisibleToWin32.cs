using System.Runtime.CompilerServices;

// Galrotro.Win32 (part 135) logs through Win32Common and calls the native imports of this assembly.
[assembly: InternalsVisibleTo("Galrotro.Win32")]
