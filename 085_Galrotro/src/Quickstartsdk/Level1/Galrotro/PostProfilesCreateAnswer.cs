using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    // ReSharper disable InconsistentNaming
    // ReSharper disable MemberHidesStaticFromOuterClass
    [XmlRoot(ElementName = "QuickStart")]
    public class PostProfilesCreateAnswer
    {
        /// <summary>
        /// Gets or sets the profiles.
        /// </summary>
        public PostProfilesCreateProfiles Profiles { get; set; }
    }

    /// <summary>
    /// This class represents the "Profiles" element.
    /// </summary>
    public class PostProfilesCreateProfiles
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostProfilesCreateResponse Response { get; set; }
    }

    /// <summary>
    /// This class represents the "Response" element.
    /// </summary>
    public class PostProfilesCreateResponse
    {
        /// <summary>
        /// Gets or sets the create.
        /// </summary>
        public string Create { get; set; }
    }
}
