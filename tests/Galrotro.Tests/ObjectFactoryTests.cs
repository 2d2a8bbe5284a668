/*
 * Checks that the object factory builds its objects from the program's configuration file and
 * loads only the resources allowed by the defined condition and phase. The test writes a
 * configuration file and three object files to a fresh temporary folder. It then starts an
 * application domain with that configuration file and asks ConfiguredProgram inside it which
 * objects exist. A separate domain is needed because the factory reads the configuration file of
 * the domain it runs in.
 */
using System;
using System.IO;
using QUALALIA.InstanceProvider.Impl;
using Xunit;

namespace Galrotro.Tests
{
    /// <summary>
    /// 016's ObjectFactory over the objects configuration of a program's configuration file, with its
    /// esDefine/esPhase/esCondition filtering of the configuration's resources, in a program (application
    /// domain) of its own with that file.
    /// </summary>
    public class ObjectFactoryTests
    {
        public class ConfiguredProgram : MarshalByRefObject
        {
            /// <summary>
            /// Runs inside the configured domain and returns strings, so the results cross back by
            /// value.
            /// </summary>
            public string[] Objects()
            {
                // No object is a Uri, so a lookup by type alone must throw ArgumentException.
                Assert.Throws<ArgumentException>(() => ObjectFactory.GetObject<Uri>());
                return new[]
                {
                    ObjectFactory.GetObject<Version>("Always").ToString(),
                    ObjectFactory.ContainsObject("Prepay").ToString(),
                    ObjectFactory.ContainsObject("Contract").ToString(),
                    ObjectFactory.ContainsObject("LaterPhase").ToString(),
                };
            }
        }

        /// <summary>
        /// Writes an objects file holding one Version built from the version string and returns a
        /// file URI for a resource element.
        /// </summary>
        private static string Objects(string folder, string name, string id, string version)
        {
            string path = Path.Combine(folder, name);
            File.WriteAllText(path, "<objects xmlns=\"http://www.springframework.net\"><object id=\"" + id
                + "\" type=\"System.Version, mscorlib\"><constructor-arg value=\"" + version + "\"/></object></objects>");
            return "file://" + path;
        }

        [Fact]
        public void OnlyTheResourcesOfTheDefinedConditionAndPhaseAreLoaded()
        {
            string folder = Path.Combine(Path.GetTempPath(), "objectfactory-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string configuration = Path.Combine(folder, "program.config");
            // esDefine sets condition Prepay and phase Start. The inline objects always load;
            // prepay.xml matches the condition; contract.xml does not; later.xml sits inside the
            // Running phase. So the expected results are 1.2, True, False, False.
            File.WriteAllText(configuration,
                "<configuration><configSections><sectionGroup name=\"spring\">"
                + "<section name=\"context\" type=\"QUALALIA.InstanceProvider.Impl.SpringContextHandler, QUALALIA.InstanceProvider.Impl\"/>"
                + "<section name=\"objects\" type=\"Spring.Context.Support.DefaultSectionHandler, Spring.Core\"/>"
                + "</sectionGroup></configSections><spring><context>"
                + "<esDefine condition=\"Prepay\" phase=\"Start\"/>"
                + "<resource uri=\"config://spring/objects\"/>"
                + "<resource uri=\"" + Objects(folder, "prepay.xml", "Prepay", "2.0") + "\" esCondition=\"Prepay\"/>"
                + "<resource uri=\"" + Objects(folder, "contract.xml", "Contract", "3.0") + "\" esCondition=\"Contract\"/>"
                + "<esPhase name=\"Running\"><resource uri=\"" + Objects(folder, "later.xml", "LaterPhase", "4.0") + "\"/></esPhase>"
                + "</context><objects xmlns=\"http://www.springframework.net\">"
                + "<object id=\"Always\" type=\"System.Version, mscorlib\"><constructor-arg value=\"1.2\"/></object>"
                + "</objects></spring></configuration>");

            var setup = AppDomain.CurrentDomain.SetupInformation;
            // SetupInformation returns a copy, so changing it leaves this domain's configuration
            // file as it was.
            setup.ConfigurationFile = configuration;
            AppDomain program = AppDomain.CreateDomain("configured program", null, setup);
            try
            {
                var configured = (ConfiguredProgram)program.CreateInstanceAndUnwrap(typeof(ConfiguredProgram).Assembly.FullName, typeof(ConfiguredProgram).FullName);
                Assert.Equal(new[] { "1.2", "True", "False", "False" }, configured.Objects());
            }
            finally
            {
                // Unloading and deleting the folder happen in finally, so they run even when the
                // assertion fails.
                AppDomain.Unload(program);
                Directory.Delete(folder, true);
            }
        }
    }
}
