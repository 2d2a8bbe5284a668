/*
 * Subscribes at construction to the static Customization.OnCondition notification and turns
 * matching configuration conditions into two parameterless events. Only conditions of category
 * "OnCurrentDevice" or "Registry" are examined. Within each When, a Set whose query is
 * "OPCO/UsageView" raises UsageViewUpdated. A Set with query "OPCO/Features" and key "ABC" raises
 * AbcFeatureUpdated.
 */
namespace Galrotro.BusinessLogic
{
    using System;

    using Galrotro.Core.Contracts;
    using Galrotro.LogEngine;
    using Galrotro.DataAccessor;

    internal class ConfigurationChangesHandler : IConfigurationChangesHandler
    {
        public event Action AbcFeatureUpdated;
        public event Action UsageViewUpdated;

        public ConfigurationChangesHandler()
        {
            Customization.OnCondition +=
                new EventHandler<ConditionEventArgs>(Customization_OnCondition);

        }

        private void Customization_OnCondition(object sender, ConditionEventArgs e)
        {
            using (Tracer tracer = new Tracer())
            {
                if (e.Condition.Category == "OnCurrentDevice" || e.Condition.Category == "Registry")
                {
                    foreach (WhenDef whenDef in e.Condition.Whens)
                    {
                        // The flags are reset for every When, so each event fires at most once per
                        // When but can fire again for a later When in the same condition.
                        bool executedUsageView = false;
                        bool executedAbcFeature = false;

                        foreach (SetDef setDef in whenDef.Sets)
                        {
                            if (setDef.Query == "OPCO/UsageView")
                            {
                                // The delegate is copied to a local before the null check, so the
                                // call cannot hit a field that a handler removal cleared between
                                // the check and the invocation.
                                Action usageViewUpdated = UsageViewUpdated;

                                if (usageViewUpdated != null && !executedUsageView)
                                {
                                    executedUsageView = true;
                                    tracer.WriteTraceLine("UsageViewUpdated");
                                    usageViewUpdated();
                                }
                            }

                            if (setDef.Query == "OPCO/Features" && setDef.Key == "ABC")
                            {
                                Action abcFeatureUpdated = AbcFeatureUpdated;

                                if (abcFeatureUpdated != null && !executedAbcFeature)
                                {
                                    executedAbcFeature = true;
                                    tracer.WriteTraceLine("AbcFeatureUpdated");
                                    abcFeatureUpdated();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
