/*
 * Carries only a callback, Response, which is set once in the constructor and takes a list of
 * IL0RankModule.
 */
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Base.Contracts;
using System;
using System.Collections.Generic;

namespace Galrotro.Model.Connection
{
    internal sealed class GetRankModulesRequest : IGetRankModulesRequest
    {   
        public Action<IList<IL0RankModule>> Response { get; private set; }

        public GetRankModulesRequest(Action<IList<IL0RankModule>> response)
        {
            Response = response;
        }
    }
}
