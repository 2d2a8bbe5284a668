/*
 * Round-trips an operator profile through its XML serializer. The test changes a feature flag and
 * the message-panel location, writes the profile to an indented string, checks that the reader is
 * accepted, and reads the profile back. It then compares both fields and a second write of the
 * read-back profile.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Galrotro.Base.Contracts;
using Galrotro.Platform;
using Galrotro.Serializer.OPCO;
using Xunit;

namespace Galrotro.Tests
{
    public class OperatorProfileTests
    {
        public OperatorProfileTests()
        {
            // The installed product's common data folder, which a new profile's build version reads.
            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Galrotro"));
        }

        [Fact]
        public void OperatorProfileWrittenByItsSerializerReadsBackTheSame()
        {
            var opco = new OPCO();
            // Negating the current value, instead of setting it, makes the check hold whichever
            // value a new profile starts with.
            opco.Features.WLAN = !opco.Features.WLAN;
            opco.Misc.MessagePanel = L0MessagePanelLocation.AdvancedWindow;
            var serializer = new OPCOSerializer();

            string written = Write(serializer, opco);
            OPCO back;
            using (XmlReader reader = XmlReader.Create(new StringReader(written)))
            {
                Assert.True(serializer.CanDeserialize(reader));
                back = (OPCO)serializer.Deserialize(reader);
            }

            Assert.Equal(opco.Features.WLAN, back.Features.WLAN);
            Assert.Equal(L0MessagePanelLocation.AdvancedWindow, back.Misc.MessagePanel);
            // Comparing a second write with the first catches any field the read drops or changes,
            // not only the two asserted above.
            Assert.Equal(written, Write(serializer, back));
        }

        private static string Write(OPCOSerializer serializer, OPCO opco)
        {
            var builder = new StringBuilder();
            // The writer is disposed before ToString, which flushes its buffered output into the
            // builder.
            using (XmlWriter writer = XmlWriter.Create(builder, new XmlWriterSettings { Indent = true }))
            {
                serializer.Serialize(writer, opco);
            }

            return builder.ToString();
        }
    }
}
