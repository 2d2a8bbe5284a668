/*
 * Request object whose Response callback receives the list of rank modules.
 */
using System;
using System.Collections.Generic;

using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;

namespace Galrotro.Contracts.Model
{
  public interface IGetRankModulesRequest 
  {
    Action<IList<IL0RankModule>> Response { get; }
  }
}
