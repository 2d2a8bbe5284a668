/*
 * Manages dial-up entries by name: lists them as connection profiles, adds, deletes, sets a
 * default, and reports locked entries and prefixes.
 */
using System.Collections.Generic;


using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IDialUpModel  
  {
    List<Galrotro.Contracts.Common.IConnectionProfile> GetDialUpProfiles();
    bool DeleteProfil( string entry );
    void SetDefaultEntry( string entryName );
    bool IsLockedEntry( string entryName );
    string EntryPrefix( string entryName );
    void AddProfil( string entry, string prefix, bool isDefault );
  }
}
