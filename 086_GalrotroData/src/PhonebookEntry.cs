using System;
using System.Runtime.InteropServices;

namespace Galrotro.Data
{
	/// <summary>
	/// Phonebook Entry with Name and Phone number only.
	/// <para />
	/// This structure is \idata
	/// </summary>
	[Serializable]
	[ClassInterface(ClassInterfaceType.AutoDispatch)]
	public class PhonebookEntry
	{
		/// <summary>
		/// Name.
		/// <para />
		/// Maximum length depends on memory space - see PhonebookData methods, properties and state.
		/// </summary>
		/// <value>Name or empty if not readable.</value>
		public String Name { get; set; }

		/// <summary>
		/// \copydoc vfd_peph
		/// </summary>
		public String Phone { get; set; }

		/// \copydoc idPhonebookDefPE
		public PhonebookEntry()
		{
			// Empty strings mean an entry built this way never holds null.
			this.Name = String.Empty;
			this.Phone = String.Empty;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="name">\copydoc welcome</param>
		/// <param name="phone">\copydoc vfd_peph</param>
		public PhonebookEntry(String name, String phone)
		{
			// Nothing is checked here, so null values stay null. ToString then shows them as
			// empty, as in "N=;Nb=".
			this.Name = name;
			this.Phone = phone;
		}

		/// <summary>
		/// Dumps all available data in arbitrary format.
		/// </summary>
		/// <returns>The data dump string</returns>
		public override String ToString()
		{
			// A name "Home" and phone "123" give "N=Home;Nb=123".
			return "N=" + this.Name + ";Nb=" + this.Phone;
		}
	}
}
