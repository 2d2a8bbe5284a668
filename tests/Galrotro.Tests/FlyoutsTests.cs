using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Galrotro.Gui.Interfaces.Model;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// The main program's standard window with its flyouts (the objects configuration's StandardPresenter plug-ins: 095's
    /// alerts and messaging presenters).
    /// </summary>
    public partial class MainProgramDomain
    {
        /// <summary>A flyout of the program's windows (by its type name) clicked open: the window it stands in, its
        /// title, whether its content shows, the texts in its content; then clicked shut: whether its content shows. The
        /// standard window is shown first.</summary>
        public string[] OpenFlyout(string typeName)
        {
            ShowStandardWindow();
            Control flyout = null;
            Assert.True(SpinWait.SpinUntil(() => (flyout = OpenForms().SelectMany(Controls).FirstOrDefault(c => c.GetType().Name == typeName)) != null, Wait));
            return (string[])flyout.Invoke((Func<string[]>)(() =>
            {
                MethodInfo click = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);
                click.Invoke(flyout, new object[] { EventArgs.Empty });
                Control content = flyout.Controls.Cast<Control>().Single();
                var texts = new List<string> { flyout.FindForm().GetType().FullName, flyout.Text, content.Visible.ToString() };
                texts.AddRange(Controls(content).Skip(1).Select(c => c.Text));
                click.Invoke(flyout, new object[] { EventArgs.Empty });
                texts.Add(content.Visible.ToString());
                return texts.ToArray();
            }));
        }

        /// <summary>The message that the messaging flyout was given by its model (the objects configuration's
        /// StatusModel): its file.</summary>
        public string Message()
        {
            return ObjectFactory.GetObject<IMessagingModel>("StatusModel").MessagingObject?.Uri;
        }
    }

    public partial class MainProgramTests
    {
        [Fact]
        public void TheAlertsFlyoutOfTheStandardWindowOpensWithTheOperatorsAlerts()
        {
            // The alerts of the profile's Features/AlertsPath (Opco/00101 Test/Alerts.xml).
            string[] flyout = running.Program.OpenFlyout("VsraUpdatesView");
            Assert.Equal("Galrotro.View.StandardView.View", flyout[0]);
            Assert.Equal("Alerts", flyout[1]);
            Assert.Equal("True", flyout[2]);
            Assert.Contains(flyout, text => text.EndsWith("Security update"));
            Assert.Contains("A security update for Galrotro Mobile Broadband is available from Test Network.", flyout);
            Assert.Equal("False", flyout[flyout.Length - 1]);
        }

        [Fact]
        public void TheMessagingFlyoutOfTheStandardWindowShowsTheOperatorsMessage()
        {
            // The operator's message page (the profile folder's custombrowser/*.htm), which 067 hands to the status model
            // at the start; the flyout's browser is given it (Mono's WebBrowser has no engine here: it is not drawn).
            string[] flyout = running.Program.OpenFlyout("MessagingView");
            Assert.Equal("Galrotro.View.StandardView.View", flyout[0]);
            Assert.Equal("Messages", flyout[1]);
            Assert.Equal("True", flyout[2]);
            Assert.Equal("False", flyout[flyout.Length - 1]);
            Assert.Contains("Welcome to Test Network.", File.ReadAllText(running.Program.Message()));
        }
    }
}
