/*
 * Exercises a named channel between the end that creates it, used as the service, and the end that
 * opens it, used as the client, inside one process. A device-manager command exported with a
 * process id crosses the channel and imports back intact. A queue that is full refuses the next
 * send but still delivers the earlier messages in order. Each test adds a fresh GUID to the
 * channel name, so it never opens a channel left by another run.
 */
using System;
using System.Collections.Generic;
using Galrotro.NtServiceMessaging;
using Xunit;

namespace Galrotro.Tests
{
    public class ChannelTests
    {
        [Fact]
        public void ProcessCommandPassesFromTheOpeningEndToTheCreatingEnd()
        {
            string name = "Global\\GalrotroTestChannel" + Guid.NewGuid().ToString("N");
            using (Channel service = Channel.CreateChannel(32, 256, name, true))
            using (Channel client = Channel.OpenChannel(name))
            {
                string exported;
                Assert.True(new DeviceManagerProcessCommand(DeviceManagerProcessCommand.CommandType.ConvertToModem, "COM3").Export(42, out exported));
                client.Send(exported);

                uint processId;
                List<BaseProcessMessage> messages;
                // Receive returns an object, so the text is cast before Import splits it into the
                // sender's process id and its messages.
                Assert.True(BaseProcessMessage.Import((string)service.Receive(1000), out processId, out messages));
                Assert.Equal(42u, processId);
                // IsType checks the kind of the one imported message and returns it typed, so its
                // fields can be read.
                var command = Assert.IsType<DeviceManagerProcessCommand>(Assert.Single(messages));
                Assert.Equal(DeviceManagerProcessCommand.CommandType.ConvertToModem, command.Type);
                Assert.Equal("COM3", command.Parameter);

                // Nothing more was sent: the next receive times out.
                Assert.Throws<ChannelException>(() => service.Receive(100));
            }
        }

        [Fact]
        public void FullQueueRefusesTheNextMessageAndKeepsTheOrder()
        {
            string name = "Global\\GalrotroTestChannel" + Guid.NewGuid().ToString("N");
            // With 2 as the first argument, two sends fill the queue, as the assertions below
            // show.
            using (Channel service = Channel.CreateChannel(2, 64, name, false))
            using (Channel client = Channel.OpenChannel(name))
            {
                client.Send("first", 100);
                client.Send("second", 100);
                // The third send waits its 100 ms and throws ChannelException instead of dropping
                // an older message.
                Assert.Throws<ChannelException>(() => client.Send("third", 100));
                Assert.Equal("first", service.Receive(100));
                Assert.Equal("second", service.Receive(100));
            }
        }
    }
}
