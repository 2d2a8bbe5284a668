/*
 * Fetches ranked module lists from the core for the roaming and the non-roaming case and publishes
 * each one separately. ProcessGetRankModules runs both fetches in order under one Tracer, roaming
 * first, so each call gives an OnGetRankModules subscriber two results. Each list keeps only
 * modules the service manager has a service for. A failure while fetching or filtering yields an
 * empty list for that case instead of an exception.
 */
using System;
using System.Collections.Generic;
using Galrotro.Base.Contracts;
using Galrotro.Core.Contracts;
using Galrotro.Gui.Interfaces.Adapter;
using Galrotro.LogEngine;

namespace Galrotro.Model.Connection
{
    internal class RankModuleProvider
    {
        private readonly IServiceManager serviceManager;
        private readonly IL2CoreGuiSeparation coreGuiSeparation;

        public event Action<RankModuleProviderResult> OnGetRankModules;

        internal RankModuleProvider(IServiceManager serviceManager, IL2CoreLogic coreLogic,
            IL2CoreGuiSeparation coreGuiSeparation)
        {
            this.serviceManager = serviceManager;
            this.coreGuiSeparation = coreGuiSeparation;
        }

        public void ProcessGetRankModules()
        {
            // Both passes write their trace lines through this one tracer instance.
            using (Tracer tracer = new Tracer())
            {
                GetRankModulesRoaming(tracer);
                GetRankModulesNoRoaming(tracer);
            }
        }

        private void GetRankModulesRoaming(Tracer tracer)
        {
            InternalProcessGetRankModules(tracer, true);
        }

        private void GetRankModulesNoRoaming(Tracer tracer)
        {
            InternalProcessGetRankModules(tracer, false);
        }

        private void InternalProcessGetRankModules(Tracer tracer, bool forRoaming)
        {
            tracer.WriteTraceLine("RankModules roaming={0}", forRoaming);
            // Filled only with modules that pass the service check, and cleared on any exception,
            // so a partial list is never published.
            List<IL0RankModule> forRankModules = new List<IL0RankModule>();
            try
            {
                List<IL0RankModule> coreRankModules = new List<IL0RankModule>();
                // The core is handed this empty list to fill for the requested case.
                coreGuiSeparation.GetRankModules(forRoaming, coreRankModules);
                
                foreach (var rankModule in coreRankModules)
                {
                    // Modules without a matching service are traced and dropped. For example, core
                    // modules [A, B] with a service only for B publish [B].
                    if (!serviceManager.HasServiceOf(rankModule.ModuleType))
                    {
                        tracer.WriteTraceLine("No Service:{0}", rankModule.ModuleType);
                    }
                    else
                    {
                        tracer.WriteTraceLine(rankModule.ToString());
                        forRankModules.Add(rankModule);
                    }
                }
            }
            catch (Exception exception)
            {
                tracer.WriteErrorLine(exception);
                forRankModules.Clear();
            }
            // This runs after the try block, so a result is published for this case even when
            // fetching failed.
            InvokeOnGetRankModules(new RankModuleProviderResult(forRoaming, forRankModules));
        }

        private void InvokeOnGetRankModules(RankModuleProviderResult rankModules)
        {
            Action<RankModuleProviderResult> handler = OnGetRankModules;
            if (handler != null)
            {
                handler(rankModules);
            }
        }
    }

    /// <summary>
    /// Pairs a module list with the case it was fetched for, so one handler can tell apart the two
    /// results of ProcessGetRankModules.
    /// </summary>
    internal class RankModuleProviderResult
    {
        internal bool IsForRoaming { get; private set; }
        internal IEnumerable<IL0RankModule> RankModules { get; private set; }

        internal RankModuleProviderResult(bool isForRoaming, IEnumerable<IL0RankModule> rankModules)
        {
            IsForRoaming = isForRoaming;
            RankModules = rankModules;
        }
    }
}
