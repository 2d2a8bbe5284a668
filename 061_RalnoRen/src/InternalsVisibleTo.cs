using System.Runtime.CompilerServices;

// the product's test suite reaches the map model and the startup checks
[assembly: InternalsVisibleTo("Galrotro.Tests")]
