using System;
using System.Globalization;

namespace Galrotro.Base.Contracts
{    
    /// <summary>
    /// Default implementation of language information
    /// </summary>
    public class Language
    {
        /// <summary>
        /// Gets or sets the key from the registry
        /// </summary>
        /// <value>The Microsoft registry key that contains the presentation language</value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the code
        /// </summary>
        /// <value>The standard language code (ISO 639-1)</value>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        /// <value>The common name of the language (English name)</value>
        public string Name { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Language"/> class
        /// </summary>
        /// <param name="key">The Microsoft registry key that contains the presentation language</param>
        /// <param name="code">The standard language code (ISO 639-1)</param>
        /// <param name="name">The common name of the language (English name)</param>
        public Language(string key, string code, string name)
        {
            // IsNullOrEmpty also rejects empty strings, but empty input still raises
            // ArgumentNullException.
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException("key");
            }

            if (string.IsNullOrEmpty(code))
            {
                throw new ArgumentNullException("code");
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name");
            }

            this.Key = key;
            this.Code = code;
            this.Name = name;
        }

        /// <summary>
        /// Gets the decimal version of <see cref="Language.Key"/>
        /// </summary>
        /// <remarks>
        /// The Microsoft registry keys are hexadecimal numbers with a '0x' prefix
        /// </remarks>
        /// <value>The number</value>
        public string RegistryKey
        {
            get
            {
                // Assumes Key starts with a two-character prefix such as "0x"; a key shorter than
                // two characters throws ArgumentOutOfRangeException.
                string number = this.Key.Substring(2);
                // AllowHexSpecifier requires the prefix to be stripped first. Example: "0x0407"
                // gives "407" in hex, that is 1031 in decimal. Invalid hex throws FormatException.
                return int.Parse(number, NumberStyles.AllowHexSpecifier).ToString();
            }
        }

        /// <summary>
        /// Converts an object to a <see cref="string"/>
        /// </summary>
        /// <returns>The object as a textual string</returns>
        public override string ToString()
        {
            // Calls RegistryKey, so ToString throws for a Key that is not in hex form.
            return "Key=" + this.Key + "; Code=" + this.Code + "; Registry=" + this.RegistryKey + "; Name=" + this.Name;
        }
    }
}
