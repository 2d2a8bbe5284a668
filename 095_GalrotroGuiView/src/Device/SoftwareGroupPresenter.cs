/*
 * Presents the software ribbon group by showing or hiding the IMSI switch tool together with its
 * group. It also sets the IMSI registration checkbox from the current options and enables the tool
 * only while roaming. The constructor requires the container's custom tool to be an option tool
 * and applies the initial group visibility; later changes go through UpdateImsiOptions.
 */
using System;
using System.Diagnostics;
using Galrotro.Gui.Interfaces.Common;
using Galrotro.Gui.Interfaces.View;
using Galrotro.LogEngine;

namespace Galrotro.Gui.View.Device
{
    
    internal sealed class SoftwareGroupPresenter : GroupPresenterBase
    {
        private readonly Logger logger;

        private readonly IOptionTool imsiOptionTool;
        private readonly ITool imsiTool;

        private readonly IGroup swGroup;

        /// <summary>
        /// Any exception raised by the tool updates is logged at error level and not rethrown, so
        /// steps applied before it stay in effect.
        /// </summary>
        internal void UpdateImsiOptions(bool imsiSwitchToolIsVisible,
                                        ImsiSwitchOptions imsiOptions,
                                        bool roaming)
        {
            try
            {
                logger.Log(TraceLevel.Verbose, "Updating IMSI tools");

                // When the tool is hidden, the option state and enabled flag are left as they were,
                // and the group is hidden with it.
                if (!ShowTool(imsiTool, imsiSwitchToolIsVisible))
                {
                    swGroup.Visible = imsiSwitchToolIsVisible;
                    return;
                }

                SetImsiOption(imsiOptionTool, imsiOptions);
                imsiTool.Enabled = roaming;

                swGroup.Visible = imsiSwitchToolIsVisible;
            }
            catch (Exception ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        private void SetImsiOption(IOptionTool tool, ImsiSwitchOptions currentImsiOptions)
        {
            try
            {
                // Only the ImsiRegistration option is ever set. It is checked exactly when the
                // current options equal that value, so any other value leaves it unchecked.
                ImsiSwitchOptions optionToSet = ImsiSwitchOptions.ImsiRegistration;
                bool optionChecked = currentImsiOptions == optionToSet;
                tool.SetOption(new Option<ImsiSwitchOptions>(optionToSet, optionChecked));
            }
            catch (ArgumentException ex)
            {
                logger.Log(TraceLevel.Error, ex);
            }
        }

        internal SoftwareGroupPresenter(IContainerTool imsiTool, IGroup swGroup,
                                           bool imsiSwitchToolIsVisible)
        {
            logger = LoggerProvider.GetKnownLogger(KnownLoggerType.GuiViewLogger);

            // The as cast yields null for a custom tool of another type, and the constructor then
            // throws an ArgumentException naming imsiTool.
            imsiOptionTool = imsiTool.CustomTool as IOptionTool;

            if (imsiOptionTool == null)
            {
                throw new ArgumentException("Tools custom tool must implement IOptionTool", "imsiTool");
            }

            this.swGroup = swGroup;
            this.imsiTool = imsiTool;
            this.swGroup.Visible = imsiSwitchToolIsVisible;
        }
    }
}
