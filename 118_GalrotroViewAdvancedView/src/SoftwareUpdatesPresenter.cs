/*
 * Keeps the update tool's visibility matched to the options model's availability. It sets
 * visibility once at construction and refreshes it whenever the locking model raises its
 * locking-changed event.
 */
using System;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.Model;

namespace Galrotro.View.AdvancedView
{
    internal sealed class SoftwareUpdatesPresenter
    {
        private readonly IOptionsModel model;
        private readonly ILockingModel lockingModel;
        private readonly ITool updateTool;

        #region Constructor

        public SoftwareUpdatesPresenter(IOptionsModel model, ILockingModel lockingModel, ITool updateTool)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (lockingModel == null)
            {
                throw new ArgumentNullException("lockingModel");
            }
            if (updateTool == null)
            {
                throw new ArgumentNullException("updateTool");
            }

            this.model = model;
            this.lockingModel = lockingModel;
            this.updateTool = updateTool;

            // Sets the starting visibility, so the tool is correct before the first locking change
            // arrives.
            this.updateTool.Visible = model.IsAvailable;

            this.lockingModel.LockingChanged += this.LockingChanged;
        }

        #endregion

        #region Event handler

        private void LockingChanged()
        {
            // Visibility follows the options model's availability, not the locking state; the
            // locking event only triggers a fresh read.
            this.updateTool.Visible = this.model.IsAvailable;
        }

        #endregion
    }
}
