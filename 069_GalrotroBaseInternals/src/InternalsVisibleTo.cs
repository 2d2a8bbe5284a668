using System.Runtime.CompilerServices;

// BaseFactory (059) builds the internal singletons of this assembly.
[assembly: InternalsVisibleTo("Galrotro.Base.Factory")]

// The tests convert the current device information as the communicators do.
[assembly: InternalsVisibleTo("Galrotro.Tests")]
