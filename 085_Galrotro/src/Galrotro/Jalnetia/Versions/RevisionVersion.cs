namespace Galrotro.Jalnetia.Versions
{
    /// <summary>
    /// This class should only be used by the continuous integration process, where the specific revision is stuffed in the Version variable. Do not manually check in this file with a specific revision other than the build process.
    /// All non-dal projects should have the <Content Include="$(ProjectDir)\..\Galrotro.Jalnetia.QuickstartRevisionVersionController\RevisionVersion.cs" /> linked in their projects.
    /// and
    /// <UsingTask AssemblyFile="..\Galrotro.Jalnetia.QuickstartRevisionVersionController\bin\$(Version)\Galrotro.Jalnetia.QuickstartRevisionVersionController.dll" TaskName="RevisionVersionController.RevisionVersionControlerTask" /> 
    /// within the target BeforeBuild.
    /// </summary>
    internal class RevisionVersion
    {
        /// <summary>
        /// Defines the version number. This should zero unless specified by the CI process.
        /// </summary>
        internal const string Version = "42062";
    }
}
