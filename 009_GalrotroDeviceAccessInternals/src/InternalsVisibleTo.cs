using System.Runtime.CompilerServices;

// The tests decode received PDUs as the SMS handler does.
[assembly: InternalsVisibleTo("Galrotro.Tests")]
