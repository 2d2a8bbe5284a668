using System.Runtime.CompilerServices;

// The core uses the internal members of the profile data (SIM list, own number, USSD/SMS replies).
[assembly: InternalsVisibleTo("Galrotro.Core.Internals")]
