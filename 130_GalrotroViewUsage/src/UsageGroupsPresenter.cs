/*
 * Makes the limits and data ribbon groups visible only while the model's view type is List,
 * PlanDetails or UsageDetails, and hides both for any other type. The rule runs once on
 * construction and again on every ViewTypeChanged event.
 */
using Galrotro.Contracts.Common;
using Galrotro.Contracts.Model;
using Galrotro.Data;

namespace Galrotro.View.Usage
{
    public class UsageGroupsPresenter
    {
        private readonly IUsageModel model;
        private readonly IGroup limitsGroup;
        private readonly IGroup dataGroup;

        public UsageGroupsPresenter(IUsageModel model, IGroup limitsGroup, IGroup dataGroup)
        {
            this.model = model;
            this.limitsGroup = limitsGroup;
            this.dataGroup = dataGroup;
          
            Initialize();

        }

        private void Initialize()
        {

            model.ViewTypeChanged += (sender, e) => ShowGroupsWhenDefaultViewType();
            // This direct call makes the groups match the current view type before any change
            // event fires.
            ShowGroupsWhenDefaultViewType();
        }

        private void ShowGroupsWhenDefaultViewType()
        {
            bool show = false;
            if (model.ViewType == ViewType.List || model.ViewType == ViewType.PlanDetails || model.ViewType == ViewType.UsageDetails)
            {
                show = true;
            }       

            limitsGroup.Visible = show;
            dataGroup.Visible = show;
        }
    }
}
