namespace Galrotro.Data
{
  using Microsoft.Win32;

  /// <param name="args">event args</param>
  public delegate void RegistryChangedEventHandler(object sender, RegistryChangedArgs args);
} // ..namespace
