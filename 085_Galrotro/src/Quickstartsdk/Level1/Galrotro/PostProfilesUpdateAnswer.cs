using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostProfilesUpdateAnswer
    {
        /// <summary>
        /// Gets or sets the profiles.
        /// </summary>
        public PostProfilesUpdateProfiles Profiles { get; set; }
    }

    /// <summary>
    /// This class represents the "Profiles" element.
    /// </summary>
    public class PostProfilesUpdateProfiles
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostProfilesUpdateResponse Response { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostProfilesUpdateResponse
    {
        /// <summary>
        /// Gets or sets the update.
        /// </summary>
        public string Update { get; set; }
    }
}
