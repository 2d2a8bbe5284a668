using System.Xml.Serialization;

namespace Quickstartsdk.Level1.Galrotro
{
    /// <summary>
    /// This class represents all answer elements.
    /// </summary>
    [XmlRoot(ElementName = "QuickStart")]
    public class PostProfilesSelectAnswer
    {
        /// <summary>
        /// Gets or sets the profiles.
        /// </summary>
        public PostProfilesSelectProfiles Profiles { get; set; }
    }

    /// <summary>
    /// Maps one "Profile" element of the profile select answer. The profile number arrives as the
    /// "id" attribute, not as a child element, so renaming the attribute name breaks the match.
    /// </summary>
    public class PostProfilesSelectProfile
    {
        /// <summary>
        /// Gets or sets the profile ID.
        /// </summary>
        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the IsCurrent.
        /// </summary>
        public string IsCurrent { get; set; }

        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name { get; set; }

		/// <summary>
		/// Gets or sets the Apn.
		/// </summary>
        [XmlElement(ElementName = "APN")]
        public string Apn { get; set; }

		/// <summary>
		/// Gets or sets the UserName.
		/// </summary>
		public string UserName { get; set; }

		/// <summary>
		/// Gets or sets the Password.
		/// </summary>
		public string Password { get; set; }

		/// <summary>
		/// Gets or sets the Authentication.
		/// </summary>
		public string Authentication { get; set; }

		/// <summary>
		/// Gets or sets the IpAddress.
		/// </summary>
		[XmlElement(ElementName = "IPAddress")]
		public string IpAddress { get; set; }

		/// <summary>
		/// Gets or sets the PrimaryDns.
		/// </summary>
		[XmlElement(ElementName = "PrimaryDNS")]
		public string PrimaryDns { get; set; }

		/// <summary>
		/// Gets or sets the SecondaryDns.
		/// </summary>
		[XmlElement(ElementName = "SecondaryDNS")]
		public string SecondaryDns { get; set; }

		/// <summary>
		/// Gets or sets the PrimaryWins.
		/// </summary>
		[XmlElement(ElementName = "PrimaryWINS")]
		public string PrimaryWins { get; set; }
    }

    /// <summary>
    /// Maps the "Profiles" element that wraps the profile select response.
    /// </summary>
    public class PostProfilesSelectProfiles
    {
        /// <summary>
        /// Gets or sets the response.
        /// </summary>
        public PostProfilesSelectResponse Response { get; set; }
    }

    /// <summary>
    /// Maps the "Response" element of the profile select answer.
    /// </summary>
    public class PostProfilesSelectResponse
    {
        /// <summary>
        /// Gets or sets the select.
        /// </summary>
        public PostProfilesSelectSelect Select { get; set; }
    }

    /// <summary>
    /// Maps the "Select" element. Each "Profile" child is gathered straight into the array with no
    /// wrapping element; when none are present the array is left null, not empty.
    /// </summary>
    public class PostProfilesSelectSelect
    {
        /// <summary>
        /// Gets or sets the array of profiles.
        /// </summary>
        [XmlElement(ElementName = "Profile")]
        public PostProfilesSelectProfile[] Profiles { get; set; }
    }
}
