/*
 * Drives one WLAN session through WlanUsage and checks the report it queues. The constructor runs
 * the install step into the test's base directory. The test clears the queued files that loading
 * leaves, then starts, connects and disconnects a session. Finally it reads the single queued file
 * back with the reporting serializer.
 */
using System;
using System.IO;
using Galrotro.Base.Contracts;
using Galrotro.LogEngine;
using Galrotro.Platform;
using Galrotro.ReportingManager;
using Galrotro.Serializer.Reporting;
using Xunit;
using Reports = Galrotro.ReportingManager.ReportingManager;

namespace Galrotro.Tests
{
    /// <summary>
    /// xUnit runs classes in one collection one after another, so this install does not overlap the
    /// installs of the other classes in the collection.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class ReportingTests
    {
        public ReportingTests()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
        }

        [Fact]
        public void FinishedWlanSessionIsQueuedForSending()
        {
            string userData = EnvironmentData.GetInstance().FileSystem.UserProfileDirectory;
            // On the first start after the install step, loading queues a report of its own.
            Reports.LoadReporting();
            foreach (string queued in Directory.GetFiles(userData, "ReportingToSend-*.xml"))
            {
                File.Delete(queued);
            }

            // A fresh device id means the DeviceId assertion can only match the id passed by this
            // session.
            Guid device = Guid.NewGuid();
            WlanUsage.ConnectingIsStarted(DateTime.Now, 10000);
            using (var tracer = new Tracer("WLAN session"))
            {
                WlanUsage.Connected(DateTime.Now, 12000, true, tracer, device);
            }
            WlanUsage.Disconnected(L0DisconnectReason.ManuallDisconnect, DateTime.Now, 15000);

            // Assert.Single fails on no file or on more than one, which is why the files queued by
            // loading were deleted first.
            var report = (Reporting)Tools.Deserialize(Assert.Single(Directory.GetFiles(userData, "ReportingToSend-*.xml")), new ReportingSerializer(), new Reporting(), true);
            ReportingUsage.Connection session = Assert.Single(report.ReportingUsage.Connections.List);
            Assert.Equal(device.ToString(), session.DeviceId);
            Assert.Equal("Carrier Authenticated", session.APN);
            Assert.Equal(20, session.DurationConnect);
            Assert.Equal("1", session.DisconnectReason);
        }
    }
}
