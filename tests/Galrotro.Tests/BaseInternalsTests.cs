/*
 * Tests of the Base library internals against an installed environment: the constructor installs
 * the setup into the test's base directory, then the facts check the factory's device lookup
 * table, the text round trip of device information, and how the shared-memory channel recovers
 * when a holder of its mutex ended without releasing it or when its opening or creation failed
 * partway. Two private classes support them: one passes every kernel32 call through except file
 * mapping creation, and one stands for the device information the service found.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Galrotro.Base.Contracts;
using Galrotro.Base.Factory;
using Galrotro.Base.Internals.CurrentDeviceInformation;
using Galrotro.Base.Internals.ServiceProcessCommunication;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// Tests in one xUnit collection never run in parallel, so these facts don't race over the
    /// installed files.
    /// </summary>
    [Collection("InstalledEnvironment")]
    public class BaseInternalsTests
    {
        /// <summary>
        /// xUnit builds a new instance for each fact, so the installation runs again before every
        /// test.
        /// </summary>
        public BaseInternalsTests()
        {
            Galrotro.Setup.Program.Install(AppDomain.CurrentDomain.BaseDirectory, null);
        }

        [Fact]
        public void FactoryServesTheDeviceLookupTableOfTheSetupFolder()
        {
            IL0DeviceLookupTableInProcess table;
            Assert.True(BaseFactory.GetInstanceOf<IL0DeviceLookupTableHandler>().LoadDeviceLookupTable(out table));

            // The expected version and timestamp are those of the lookup table the constructor
            // installed.
            Assert.Equal("1.0", table.Version);
            Assert.Equal("2014-01-01", table.Timestamp);
        }

        [Fact]
        public void DeviceInformationPassesThroughItsTextForm()
        {
            // The composite modem has one Modem child and one Net child; later checks expect each
            // to come back from GetModems and GetNetworkAdapters respectively.
            var modem = new CompositeDevice { Manufacturer = "Test", Reference = "T1", ParentInstanceId = @"USB\VID_1234&PID_0001\1" };
            modem.Children.Add(new Child { Class = "Modem", InstanceId = @"USB\VID_1234&PID_0001&MI_00\2" });
            modem.Children.Add(new Child { Class = "Net", InstanceId = @"USB\VID_1234&PID_0001&MI_01\3" });
            var sent = new DeviceInformation { Timestamp = new DateTime(2014, 1, 2, 3, 4, 5, DateTimeKind.Utc), UniqueId = Guid.NewGuid(), Composite = modem };
            var handler = new CurrentDeviceInformationHandler();

            string text;
            Assert.True(handler.ConvertToString(sent, out text));
            IL0CurrentDeviceInformation received;
            Assert.True(handler.ConvertFromString(text, out received));

            Assert.Equal(sent.Timestamp, received.Timestamp);
            var mbnInterfaces = new List<Guid>();
            received.GetMbnInterfaces(mbnInterfaces);
            // The stub's GetMbnInterfaces adds its UniqueId, so exactly that one Guid must survive
            // the text form.
            Assert.Equal(sent.UniqueId, Assert.Single(mbnInterfaces));
            var adapters = new List<IL0NetworkAdapter>();
            received.GetNetworkAdapters(adapters);
            IL0NetworkAdapter adapter = Assert.Single(adapters);
            // 12L matters: Index is a long, and a boxed int 12 would not equal a boxed long 12 in
            // this array comparison.
            Assert.Equal(new object[] { sent.InstanceId, 12L, sent.UniqueId, L0NetworkAdapterType.Wlan }, new object[] { adapter.InstanceId, adapter.Index, adapter.UniqueId, adapter.Type });
            var devices = new List<IL0CompositeDevice>();
            received.GetCompositeDevices(devices);
            IL0CompositeDevice device = Assert.Single(devices);
            Assert.Equal(new[] { "Test", "T1", modem.ParentInstanceId }, new[] { device.Manufacturer, device.Reference, device.ParentInstanceId });
            var children = new List<string>();
            device.GetModems(children);
            Assert.Equal(modem.Children[0].InstanceId, Assert.Single(children));
            // The children list is reused, so the single-element check holds only if
            // GetNetworkAdapters leaves just the Net child in it.
            device.GetNetworkAdapters(children);
            Assert.Equal(modem.Children[1].InstanceId, Assert.Single(children));

            // Text of another kind is refused, not thrown at the receiving channel.
            Assert.False(handler.ConvertFromString("<ConflictingApplicationBlock />", out received));
            // On refusal the out value must also be null, not a partly filled object.
            Assert.Null(received);
        }

        [Fact]
        public void ChannelIsWrittenAfterAHolderOfItsMutexEndedWithoutReleasingIt()
        {
            IWriterChannel channel;
            // A fresh Guid in the name keeps kernel objects left by another run from being found.
            Assert.True(ChannelFactory.CreateWriterChannel(BaseFactory.GetInstanceOf<IWin32Kernel32Dll>(), 4, 64, "GalrotroTestChannel" + Guid.NewGuid().ToString("N"), out channel));
            using (channel)
            {
                // The holder ends while it owns the main mutex, as a process that exits while writing.
                var info = (ChannelInfo)typeof(Channel).GetField("channelInfo", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(channel);
                var holder = new Thread(() => info.MainMutex.WaitOne());
                holder.Start();
                // Join makes sure the holder has ended before the first write, so that write meets
                // the mutex already abandoned.
                holder.Join();

                Assert.Equal(ChannelResult.Success, channel.WriteMessage(1, 1, "first"));
                // The mutex was released again: another thread gets it.
                Task<ChannelResult> second = Task.Run(() => channel.WriteMessage(1, 2, "second"));
                // The second write runs on another thread; if the first write had kept the mutex,
                // this task would block and the 5000 ms wait would fail.
                Assert.True(second.Wait(5000));
                Assert.Equal(ChannelResult.Success, second.Result);
            }
        }

        [Fact]
        public void ChannelIsCreatedAgainAfterAHolderOfItsMutexEndedWithoutReleasingIt()
        {
            string name = "GalrotroTestChannel" + Guid.NewGuid().ToString("N");
            // The mutex of the channel's name is left held, as by a service that ended while writing.
            using (var mutex = new Mutex(false, name + ".Mutant"))
            {
                var holder = new Thread(() => mutex.WaitOne());
                holder.Start();
                holder.Join();

                IWriterChannel channel;
                // Creation must succeed even though the mutex of that name was left held by an
                // ended thread.
                Assert.True(ChannelFactory.CreateWriterChannel(BaseFactory.GetInstanceOf<IWin32Kernel32Dll>(), 4, 64, name, out channel));
                channel.Dispose();
            }
        }

        [Fact]
        public void ChannelMutexIsFreeAfterAnOpeningThatFoundNoMapping()
        {
            string name = "GalrotroTestChannel" + Guid.NewGuid().ToString("N");
            IWin32Kernel32Dll kernel32 = BaseFactory.GetInstanceOf<IWin32Kernel32Dll>();
            // The main mutex exists and is free, as just after its creator made it; the rest is not made yet.
            using (var mainMutex = Galrotro.Base.Internals.ServiceProcessCommunication.Semaphore.CreateSemaphore(kernel32, IntPtr.Zero, 1, 1, name + ".Mutant"))
            {
                // The opening finds no mapping and returns null.
                Assert.Null(Channel.OpenChannel(kernel32, true, name));

                // Acquire(0) succeeds only if the failed opening gave the mutex back.
                Assert.True(mainMutex.Acquire(0));
            }
        }

        [Fact]
        public void ChannelMutexIsFreeAfterACreationWhoseMappingFailed()
        {
            string name = "GalrotroTestChannel" + Guid.NewGuid().ToString("N");
            IWin32Kernel32Dll kernel32 = BaseFactory.GetInstanceOf<IWin32Kernel32Dll>();
            // An opener has the main mutex open and waits for the creator to finish.
            using (var mainMutex = new Mutex(false, name + ".Mutant"))
            using (var mainSemaphore = Galrotro.Base.Internals.ServiceProcessCommunication.Semaphore.CreateSemaphore(kernel32, IntPtr.Zero, 1, 1, name + ".Mutant"))
            {
                // Only the mapping fails, so the creation gets as far as taking the mutex before
                // returning null.
                Assert.Null(Channel.CreateChannel(new MappingFailingKernel32(kernel32), true, 4, 64, 0, 0, name));

                // WaitOne(0) runs on a pool thread because a Mutex already owned by the test
                // thread would be granted to it again and prove nothing.
                Assert.True(Task.Run(() => mainMutex.WaitOne(0)).Result);
                Assert.True(mainSemaphore.Acquire(0));
            }
        }

        /// <summary>The system's calls, apart from a file mapping that cannot be made.</summary>
        private class MappingFailingKernel32 : IWin32Kernel32Dll
        {
            private readonly IWin32Kernel32Dll kernel32;

            public MappingFailingKernel32(IWin32Kernel32Dll kernel32) { this.kernel32 = kernel32; }

            /// <summary>
            /// The one call that fails: it returns false with a zero handle, while every other call
            /// goes to the wrapped kernel32.
            /// </summary>
            public bool CliCreateFileMapping(Win32Page pageProtection, long maximumSize, string name, out IntPtr fileMappingHandle)
            {
                fileMappingHandle = IntPtr.Zero;
                return false;
            }

            public bool CliCloseHandle(IntPtr objectHandle) { return kernel32.CliCloseHandle(objectHandle); }
            public bool CliCreateEvent(bool manualReset, bool initialState, string name, out IntPtr eventHandle) { return kernel32.CliCreateEvent(manualReset, initialState, name, out eventHandle); }
            public bool CliGetModuleHandle(string moduleName, out IntPtr moduleHandle) { return kernel32.CliGetModuleHandle(moduleName, out moduleHandle); }
            public bool CliGetShortPathName(string longPath, out string shortPath) { return kernel32.CliGetShortPathName(longPath, out shortPath); }
            public bool CliMapViewOfFile(IntPtr fileMappingHandle, Win32FileMap desiredAccess, long fileOffset, long numberOfBytesToMap, out IntPtr baseAddress) { return kernel32.CliMapViewOfFile(fileMappingHandle, desiredAccess, fileOffset, numberOfBytesToMap, out baseAddress); }
            public bool CliOpenFileMapping(Win32FileMap desiredAccess, bool inheritHandle, string name, out IntPtr fileMappingHandle) { return kernel32.CliOpenFileMapping(desiredAccess, inheritHandle, name, out fileMappingHandle); }
            public bool CliSetProcessWorkingSetSize(IntPtr process) { return kernel32.CliSetProcessWorkingSetSize(process); }
            public bool CliUnmapViewOfFile(IntPtr baseAddress) { return kernel32.CliUnmapViewOfFile(baseAddress); }
            public bool CliWaitForSingleObject(IntPtr objectHandle) { return kernel32.CliWaitForSingleObject(objectHandle); }
        }

        /// <summary>What the service found: an MBN interface, its WLAN adapter and a composite modem.</summary>
        private class DeviceInformation : IL0CurrentDeviceInformation, IL0NetworkAdapter
        {
            public DateTime Timestamp { get; set; }

            public IL0CompositeDevice Composite { get; set; }

            /// <summary>
            /// The fixed instance id, index and type are what the round trip test compares after
            /// conversion.
            /// </summary>
            public string InstanceId { get { return @"PCI\VEN_8086&DEV_4237\1"; } }

            public long Index { get { return 12; } }

            public Guid UniqueId { get; set; }

            public L0NetworkAdapterType Type { get { return L0NetworkAdapterType.Wlan; } }

            /// <summary>
            /// Each Get method appends to the caller's list rather than replacing its content.
            /// </summary>
            public void GetMbnInterfaces(IList<Guid> uniqueIds)
            {
                uniqueIds.Add(UniqueId);
            }

            public void GetNetworkAdapters(IList<IL0NetworkAdapter> networkAdapters)
            {
                networkAdapters.Add(this);
            }

            public void GetCompositeDevices(IList<IL0CompositeDevice> compositeDevices)
            {
                compositeDevices.Add(Composite);
            }
        }
    }
}
