/*
 * Stores a contact's id plus its name and phone, each in two forms: the text as entered and a
 * derived form. Setting DisplayName or DisplayPhone recomputes the matching Name or Phone, which
 * have no setters, so each pair stays in step.
 */
using System;

namespace Galrotro.SmsContactManager
{
    public class Contact
    {
        private Guid id;   
        private string displayName;
        private string name;
        private string displayPhone;
        private string phone;

        public Contact()
        {
            name = string.Empty;
            phone = string.Empty;
            displayName = string.Empty;
            displayPhone = string.Empty;
        }

        public Contact(Guid id, string name, string phone)
        {
            this.id = id;
            displayName = name;
            this.displayPhone = phone;

            // Only the stored name is lowercased and trimmed, so "  Ann " keeps its spaces in
            // DisplayName but becomes "ann" in Name.
            this.name = GetInternalName(name);
            this.phone = Platform.Tools.GetNormalizedPhoneNumber(phone);
        }

        public Guid Id
        {
            get { return id; }
            set { id = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                displayName = value;
                name = GetInternalName(displayName);
            }
        }

        public string Name
        {
            get { return name; }
        }


        public string DisplayPhone
        {
            get { return displayPhone; }
            set
            {
                displayPhone = value;
                phone = Platform.Tools.GetNormalizedPhoneNumber(displayPhone);
            }
        }

        public string Phone
        {
            get { return phone; }
        }

        public override string ToString()
        {
            // Uses the derived forms, not the display ones, so "Ann" prints as "ann".
            return string.Concat(name, "|", phone, "(", id, ")");
        }

        private static string GetInternalName(string name)
        {
            // A null name gives an empty Name instead of throwing.
            if (name == null)
            {
                return string.Empty;
            }

            // ToLower without arguments follows the current culture.
            return name.ToLower().Trim();
        }
    }
}
