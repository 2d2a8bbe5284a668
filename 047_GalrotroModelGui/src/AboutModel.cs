using System;
using System.Reflection;
using Galrotro.DataAccessor;
using Galrotro.Gui.Interfaces.Model;
using Galrotro.Platform;
using Galrotro.Resources;

namespace Galrotro.Model.Gui
{
    internal sealed class AboutModel : IAboutModel
    {
        #region Properties
        public string ProductName { get; private set; }
        public string Title { get; private set; }
        public string AboutText { get; private set; }
        public string Company { get; set; }
        public string Copyright { get; set; }
        public string Version { get; private set; }
        #endregion

        #region CTOR
        public AboutModel()
        {
            ProductName = OpcoSettings.Profile.DisplayNames.ApplicationName;

            // The title is resolved through StringsResolverProxy, while AboutText is read directly
            // from Strings without that lookup.
            Title = StringsResolverProxy.GetString(Strings.HelpAboutTitle);

            AboutText = Strings.HelpAboutText;

            // Both attributes are read from the assembly that contains AboutModel, and the first
            // attribute of each kind is used. Passing false means inherited attributes are not
            // searched.
            Type modelType = typeof(AboutModel);
            Type copyrightAttribute = typeof(AssemblyCopyrightAttribute);
            object[] rights = modelType.Assembly.GetCustomAttributes(copyrightAttribute, false);
            var copyright = (AssemblyCopyrightAttribute)rights[0];

            Type companyAttribute = typeof(AssemblyCompanyAttribute);
            object[] comps = modelType.Assembly.GetCustomAttributes(companyAttribute, false);
            var company = (AssemblyCompanyAttribute)comps[0];

            Company = company.Company;
            Copyright = copyright.Copyright;
            // Version reads "<Release> <build>". When the product is not the QUALALIA Professional
            // profile, the vendor follows on a second line.
            var buildVersion = EnvironmentData.GetInstance().Product.BuildVersion;
            // The release label and build version are joined with a single space, and the vendor
            // line, when present, is appended after that.
            var builder = string.Format("{0} {1}", Strings.Release, buildVersion);
            if (!EnvironmentData.GetInstance().Product.IsQualaliaProfessional)
            {
                builder += Environment.NewLine + EnvironmentData.GetInstance().Product.Vendor;
            }
            Version = builder;
        }
        #endregion
    }
}
