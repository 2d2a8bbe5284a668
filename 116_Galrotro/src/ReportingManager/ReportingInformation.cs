/*
 * Defines a serializable snapshot of reporting data: the last update time, a device list, a SIM
 * list, system data (OEM, OS, default browser and default email) and product data with its privacy
 * flags and quantile definition. Constructors fill every nested object with non-null parts and
 * empty strings, so a fresh instance can be printed and compared without null checks. Each IsEqual
 * method compares the current snapshot with a last-sent one, logging the first difference at
 * Verbose level through ReportingManager.Logger. Devices and Sims first compare counts and then
 * match entries by Guid id or by IMSI. Check methods on the leaf classes pass their string fields
 * through FormatHandler.Check and report whether any call flagged a change, while the Xml
 * attributes shape how XmlSerializer writes the data.
 */
using System;

namespace Galrotro.ReportingManager
{
	/// <summary>
	/// All serializable reporting information! SHOULD NOT ENHANCE WITH LOGIC!
	/// </summary>
	[Serializable]
	public sealed class ReportingInformation
	{
		#region Data

		/// <summary>
		/// The constructor creates all four parts, but the setters accept any value, including
		/// null, which ToString tolerates by skipping that part.
		/// </summary>
		ReportingInformation.Devices				devices;
		ReportingInformation.Sims					sims;
		ReportingInformation.SystemData					system;
		ReportingInformation.ProductData				product;
		/// <summary>
		/// Set to DateTime.Now, which is local time, when the object is constructed; the setter can
		/// overwrite it afterwards.
		/// </summary>
		DateTime lastUpdateDate;

		#endregion
		#region Properties 

		/// <summary>
		/// Date of last Discovery.
		/// </summary>
		public DateTime LastUpdateDate
		{
			get { return this.lastUpdateDate; }
			set{ this.lastUpdateDate = value;}
		}


		/// <summary>
		/// List of Devices/hardware in Motherboard
		/// </summary>
		public ReportingInformation.Devices DeviceList
		{
			get{ return this.devices;}
			set{this.devices = value;}
		}	
	
		/// <summary>
		/// List of SIM cards from Motherboard
		/// </summary>
		public ReportingInformation.Sims SimCards
		{
			get{ return this.sims;}
			set{this.sims = value;}
		}	
	
		/// <summary>
		/// System  information - OEM, Email, Browser information
		/// </summary>
		public ReportingInformation.SystemData System
		{
			get{ return this.system;}
			set{this.system = value;}
		}
	

		/// <summary>
		/// Product / OPCO information
		/// </summary>
		public ReportingInformation.ProductData Product
		{
			get{ return this.product;}
			set{this.product = value;}
		}
		#endregion

		#region ObjectMembers

		

		/// <summary>
		/// Builds multi-line text, starting with the update time and then each non-null part.
		/// Devices and SIMs get a header line, while system and product text is appended without
		/// one. The capacity of 800 is only an initial size hint.
		/// </summary>
		public override string  ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder(800);
			
			// DateTime.ToString() without arguments formats with the current culture, so this line
			// differs between machines.
			sb.Append("LastUpdate=").AppendLine(lastUpdateDate.ToString());
			if(devices != null)
			{
				sb.AppendLine("Devices:");
				sb.AppendLine(devices.ToString());
			}

			if(sims != null)
			{
				sb.AppendLine("SIMs:");
				sb.AppendLine(sims.ToString());
			}

			if(system != null)
				sb.AppendLine(system.ToString());

			if(product != null)
				sb.AppendLine(product.ToString());

			return sb.ToString();
		}	
#endregion

		#region Constructor

		/// <summary>
		/// Creating every part here lets ToString and the IsEqual chains on a new instance reach
		/// non-null children.
		/// </summary>
		public ReportingInformation()
		{
			lastUpdateDate = DateTime.Now;
			devices = new ReportingInformation.Devices();
			sims = new ReportingInformation.Sims();
			system = new ReportingInformation.SystemData();
			product = new ReportingInformation.ProductData();
		}
#endregion
		#region Nested Structures

		// ---------------------------------------------------- SystemData ----------------------------------------------------
		[Serializable]
		public class SystemData
		{
			#region Data
			/// <summary>
			/// All four are created by the SystemData constructor and are the objects IsEqual reads
			/// through its properties.
			/// </summary>
			ReportingInformation.OEM oem;
			ReportingInformation.Os os;
			ReportingInformation.DefaultBrowser browser;
			ReportingInformation.DefaultEmail email;
			#endregion
			#region Properties

			public ReportingInformation.OEM Oem
			{
				get{ return this.oem;}
				set{this.oem = value;}
			}
		
			public ReportingInformation.Os OS
			{
				get{ return this.os;}
				set{this.os = value;}
			}
	
			public ReportingInformation.DefaultBrowser Browser
			{
				get{ return this.browser;}
				set{this.browser = value;}
			}
	
			public ReportingInformation.DefaultEmail Email
			{
				get{ return this.email;}
				set{this.email = value;}
			}
		#endregion
		#region ObjectMembers

			/// <summary>
			/// Concatenating a null object with + yields an empty string, so a nulled part just
			/// drops out of the text. Browser and email share the last line, separated by a tab.
			/// </summary>
			public override string ToString()
			{
				return oem + Environment.NewLine + os +
					Environment.NewLine + browser + "\t" + email;
			}
#endregion
			#region constructor
			/// <summary>
			/// Ensures each child exists, so IsEqual can dereference Browser, Email, Oem and OS on
			/// a fresh instance.
			/// </summary>
			public SystemData()
			{
				oem = new ReportingInformation.OEM();
				os = new ReportingInformation.Os();
				browser = new ReportingInformation.DefaultBrowser();
				email = new ReportingInformation.DefaultEmail();
			}
#endregion
			#region Internal
			/// <summary>
			/// Comparison with System data from Motherboard
			/// </summary>
			public bool IsEqual(ReportingInformation.SystemData lastSent)
			{
				// Compares thirteen fields across browser, email, OEM and OS, using ordinal value
				// equality for the strings. Any exception, for example from a child set to null,
				// is caught, logged at Error level and reported as not equal, so a broken snapshot
				// counts as changed.
				try
				{
					// A null lastSent means there is nothing to compare against, so the data is
					// treated as changed.
					if(lastSent == null)
						return false;
					if (this.Browser.Name != lastSent.Browser.Name ||
						this.Browser.Version != lastSent.Browser.Version ||
						this.Email.Name != lastSent.Email.Name ||
						this.Email.Version != lastSent.Email.Version ||
						this.Oem.Determined != lastSent.Oem.Determined ||
						this.Oem.Id != lastSent.Oem.Id ||
						this.Oem.Model != lastSent.Oem.Model ||
						this.Oem.ProcessorName != lastSent.Oem.ProcessorName ||
						this.Oem.VendorIdentifier != lastSent.Oem.VendorIdentifier ||
						this.OS.Language != lastSent.OS.Language ||
						this.OS.Name != lastSent.OS.Name ||
						this.OS.Platform != lastSent.OS.Platform ||
						this.OS.Version != lastSent.OS.Version)
					{
						// Logs both complete snapshots at Verbose level before returning false, so
						// the log shows what changed.
						ReportingManager.Logger.Log(global::System.Diagnostics.TraceLevel.Verbose, "IsEqual:IsSysChanged: Curr=" +	
							this.ToString() + Environment.NewLine + "LastSent:" + lastSent.ToString());
						return false;
					}									
					return true;
				}
				catch(Exception exc)
				{
					ReportingManager.Logger.Log(global::System.Diagnostics.TraceLevel.Error, exc, "IsEqual");
					return false;					
				}
			}		
#endregion

		}//system data

		// ---------------------------------------------------- OEM ----------------------------------------------------
		[Serializable]
		public class OEM
		{	
			#region Data

			/// <summary>
			/// Determined is an int; every other field is a string that Check passes through
			/// FormatHandler.Check.
			/// </summary>
			string id;
			string model;
			int determined;
			string vendorIdentifier;
			string processorName;
#endregion
			#region Internal
			/// <summary>
			/// Each string field is replaced by what FormatHandler.Check returns for it, given a
			/// label and a limit of 64, or 100 for ProcessorName. All calls share one ref flag, so
			/// once any call sets it the method returns false.
			/// </summary>
			internal bool Check()
			{
				bool changed = false;
				id = Galrotro.Common.FormatHandler.Check("Id", id, 64, ref changed);
				model = Galrotro.Common.FormatHandler.Check("Model", model, 64, ref changed);
				vendorIdentifier = Galrotro.Common.FormatHandler.Check("VendorIdentifier", vendorIdentifier, 64, ref changed);
				processorName = Galrotro.Common.FormatHandler.Check("ProcessorName", processorName, 100, ref changed);

				// Inverted: true means no call set the flag.
				return !changed;
			}
		#endregion
			
			#region Properties
			
			public string Id
			{
				get{ return this.id;}
				set{this.id = value;}
			}

			
			public string Model
			{
				get{ return this.model;}
				set{this.model = value;}
			}

			public int Determined
			{
				get{ return this.determined;}
				set{this.determined = value;}
			}

			public string VendorIdentifier
			{
				get{ return this.vendorIdentifier;}
				set{this.vendorIdentifier = value;}
			}

			public string ProcessorName
			{
				get{ return this.processorName;}
				set{this.processorName = value;}
			}
			#endregion
			#region ObjectMembers
			/// <summary>
			/// Single-line summary used inside SystemData.ToString and its Verbose log output.
			/// </summary>
			public override string ToString()
			{
				return "Model=" + model + ";Id=" + id + ";Det=" + determined + 
					";Proc=" + processorName + ";Vendor=" + vendorIdentifier;
			}
#endregion
			#region Constructor
			/// <summary>
			/// Determined keeps its default of 0; the strings start empty rather than null.
			/// </summary>
			public OEM()
			{
				model = string.Empty;
				id = string.Empty;
				processorName = string.Empty;
				vendorIdentifier = string.Empty;
			}
#endregion
		}//OEM

		// ---------------------------------------------------- OS ----------------------------------------------------
		[Serializable]
		public class Os
		{
			#region Data

			/// <summary>
			/// Check covers platform, name and version; language is compared in IsEqual and
			/// printed, but not passed through FormatHandler.
			/// </summary>
			string platform;
			string name;
			string version;
			string language;
#endregion
			#region Internal
			/// <summary>
			/// Limits are 64 for Platform and OsName and 32 for OsVersion; the shared ref flag
			/// makes the result false if any of the three calls sets it.
			/// </summary>
			internal bool Check()
			{
				bool changed = false;
				platform = Galrotro.Common.FormatHandler.Check("Platform", platform, 64, ref changed);
				name = Galrotro.Common.FormatHandler.Check("OsName", name, 64, ref changed);
				version = Galrotro.Common.FormatHandler.Check("OsVersion", version, 32, ref changed);
				return !changed;
			}

			#endregion
			
			#region Properties

			public string Platform
			{
				get{ return this.platform;}
				set{this.platform = value;}
			}
	
			public string Name
			{
				get{ return this.name;}
				set{this.name = value;}
			}
	
			public string Version
			{
				get{ return this.version;}
				set{this.version = value;}
			}
	
			public string Language
			{
				get{ return this.language;}
				set{this.language = value;}
			}
#endregion
			#region ObjectMembers
			
			/// <summary>
			/// Output starts with "OS " followed directly by the platform value.
			/// </summary>
			public override string  ToString()
			{
				return "OS " + platform + ";N=" + name + ";Ver=" + version + ";Lang=" + language; 
			}
#endregion
			#region Constructor
			/// <summary>
			/// Empty strings, not null, so that comparisons and string concatenation see consistent
			/// values on a new instance.
			/// </summary>
			public Os()
			{
				platform = string.Empty;
				name = string.Empty;
				version = string.Empty;
				language = string.Empty;
			}
#endregion

		}//OS

		// ---------------------------------------------------- Browser ----------------------------------------------------
		[Serializable]
		public class DefaultBrowser
		{
			#region Data
			
			/// <summary>
			/// Compared by SystemData.IsEqual and limited by Check.
			/// </summary>
			string name;
			string version;
#endregion
			#region Internal
			/// <summary>
			/// Name is checked with limit 64 and version with 32; returns true only when neither
			/// call sets the shared flag.
			/// </summary>
			internal bool Check()
			{
				bool changed = false;
				name = Galrotro.Common.FormatHandler.Check("BrowserName", name, 64, ref changed);
				version = Galrotro.Common.FormatHandler.Check("BrowserVersion", version, 32, ref changed);
				return !changed;
			}
		#endregion
			
			#region Properties

			public string Name
			{
				get{ return this.name;}
				set{this.name = value;}
			}
	
			public string Version
			{
				get{ return this.version;}
				set{this.version = value;}
			}
#endregion
			#region ObjectMembers
			/// <summary>
			/// Printed on the same line as the email text in SystemData.ToString.
			/// </summary>
			public override string ToString()
			{
				return "Browser: " + name + ";V=" + version;
			}
#endregion
			#region Constructor
			/// <summary>
			/// Starts both fields empty rather than null.
			/// </summary>
			public DefaultBrowser()
			{
				name = string.Empty;
				version = string.Empty;
			}
#endregion
		}// Browser

		// ---------------------------------------------------- Email ----------------------------------------------------
		[Serializable]
		public class DefaultEmail
		{

			#region Data
			/// <summary>
			/// Compared by SystemData.IsEqual and limited by Check.
			/// </summary>
			string name;
			string version;
#endregion
			#region Internal
			/// <summary>
			/// Same pattern as DefaultBrowser.Check: limit 64 for the name and 32 for the version,
			/// and true only if nothing was flagged.
			/// </summary>
			internal bool Check()
			{
				bool changed = false;
				name = Galrotro.Common.FormatHandler.Check("EmailName", name, 64, ref changed);
				version = Galrotro.Common.FormatHandler.Check("EmailVersion", version, 32, ref changed);
				return !changed;
			}
		#endregion
			
			#region Properties
	
			public string Name
			{
				get{ return this.name;}
				set{this.name = value;}
			}
	
			public string Version
			{
				get{ return this.version;}
				set{this.version = value;}
			}
#endregion
			#region ObjectMembers
			public override string ToString()
			{
				// Follows the tab separator in the SystemData.ToString output.
				return "Email: " + name + ";V=" + version;
			}
#endregion
			#region Constructor
			public DefaultEmail()
			{
				// Starts both fields empty rather than null.
				name = string.Empty;
				version = string.Empty;
			}
#endregion

		} //DefaultEmail



		

		// ---------------------------------------------------- Product ----------------------------------------------------
		
		[Serializable]
		public class ProductData
		{
			#region Data
				/// <summary>
				/// The six strings start empty. privacy and defQuantiles are created in the
				/// constructor, and the two feature ints start at 0.
				/// </summary>
				string language;
				string opco; 
				string routeToMarket; 
				string fromLite; 
				string fromLiteToProf;
				string package; 
				ReportingInformation.OpcoFlags privacy;         	
				ReportingInformation.QDef	defQuantiles;
				int supportedFeatures;
				int enabledFeatures;
#endregion			
			
			
			#region Properties

			public string Language
			{
				get{ return this.language;}
				set{this.language = value;}
			}
			
			public string Opco
			{
				get{ return this.opco;}
				set{this.opco = value;}
			}
			
			public int SupportedFeatures
			{
				get{ return this.supportedFeatures;}
				set{this.supportedFeatures = value;}
			}
			
			public int EnabledFeatures
			{
				get{ return this.enabledFeatures;}
				set{this.enabledFeatures = value;}
			}
			
			public string RouteToMarket
			{
				get{ return this.routeToMarket;}
				set{this.routeToMarket = value;}
			}
			
			public string FromLite
			{
				get{ return this.fromLite;}
				set{this.fromLite = value;}
			}
			
			public string FromLiteToProf
			{
				get{ return this.fromLiteToProf;}
				set{this.fromLiteToProf = value;}
			}
			
			public string Package
			{
				get{ return this.package;}
				set{this.package = value;}
			}
			
			public ReportingInformation.OpcoFlags Privacy
			{
				get{ return this.privacy;}
				set{this.privacy = value;}
			}
	
			/// <summary>
			/// Written by XmlSerializer as an element named Q instead of DefQuantiles.
			/// </summary>
			[System.Xml.Serialization.XmlElement("Q")]
			public ReportingInformation.QDef DefQuantiles
			{
				get{ return this.defQuantiles;}
				set{this.defQuantiles = value;}
			}
#endregion
			#region Internal
			
			/// <summary>
			/// Compares eight product fields and the five privacy flags. DefQuantiles is not part
			/// of the comparison, so changing only it still returns true. A null lastSent returns
			/// false, meaning nothing has been sent yet.
			/// </summary>
			internal bool IsEqual(ReportingInformation.ProductData lastSent)
			{
				if(lastSent == null)
					return false;

				if(this.Language != lastSent.Language ||
					this.Opco != lastSent.Opco ||
					this.SupportedFeatures != lastSent.SupportedFeatures ||
					this.EnabledFeatures != lastSent.EnabledFeatures ||
					this.RouteToMarket != lastSent.RouteToMarket ||
					this.FromLite != lastSent.FromLite ||
					this.FromLiteToProf != lastSent.FromLiteToProf ||
					this.Package != lastSent.Package ||
					this.Privacy.ReportingOn != lastSent.Privacy.ReportingOn ||
					this.Privacy.APN != lastSent.Privacy.APN ||
					this.Privacy.Cell != lastSent.Privacy.Cell ||
					this.Privacy.LAC != lastSent.Privacy.LAC ||
					this.Privacy.Hashed != lastSent.Privacy.Hashed)
						{
							// Logs both full product texts at Verbose level before reporting the
							// change.
							ReportingManager.Logger.Log(global::System.Diagnostics.TraceLevel.Verbose, "IsEqual:IsProductChanged: Curr=" + this.ToString() +
								Environment.NewLine + "LastSent:" + lastSent.ToString());
							return false;
						}									
			   return true;
			}
#endregion
		#region ObjectMembers
			
			public override string ToString()
			{
				// Reads EnabledFeatures through its property and the other fields directly; the
				// value is the same. The privacy and quantile texts each go on their own indented
				// line.
				return "MC-Lang=" + language + ";OPCO=" + opco + ";SupFeatures=" + supportedFeatures +
					";EnaFeatures=" + EnabledFeatures + ";ToMarket=" + routeToMarket + ";FromLite=" +
					fromLite + ";FromLiteToProf=" + fromLiteToProf + ";Package=" + package + Environment.NewLine +
					" " + privacy + Environment.NewLine + " " + this.defQuantiles;

			}
#endregion
		#region constructor
			/// <summary>
			/// Creates privacy and defQuantiles so that IsEqual and ToString can dereference them
			/// on a new instance.
			/// </summary>
			public ProductData()
			{
				this.opco = string.Empty;
				this.language = string.Empty;
				this.routeToMarket  = string.Empty; 
				this.fromLite= string.Empty;
				this.fromLiteToProf= string.Empty;
				this.package = string.Empty; 

				privacy = new ReportingInformation.OpcoFlags();
				defQuantiles = new ReportingInformation.QDef();
			}
#endregion
		}// Product

		/// <summary>
		/// Five flags, all false by default, that XmlSerializer writes as attributes rather than
		/// child elements.
		/// </summary>
		[Serializable]
		public class OpcoFlags
		{
			#region Data

			bool allowed;
			bool hashed;
			bool lac;
			bool cell;
			bool apn;
	#endregion
			#region Properties

		/// <summary>
		/// The ReportingOn attribute is backed by the field allowed, and ToString prints it under
		/// the label "Reporting".
		/// </summary>
		[System.Xml.Serialization.XmlAttribute("ReportingOn")]
		public bool ReportingOn
		{
			get{ return this.allowed;}
			set{this.allowed = value;}
		}

		[System.Xml.Serialization.XmlAttribute("Hashed")]
		public bool Hashed
		{
			get{ return this.hashed;}
			set{this.hashed = value;}
		}
		
		[System.Xml.Serialization.XmlAttribute("LAC")]
		public bool LAC
		{
			get{ return this.lac;}
			set{this.lac = value;}
		}
		
		[System.Xml.Serialization.XmlAttribute("Cell")]
		public bool Cell
		{
			get{ return this.cell;}
			set{this.cell = value;}
		}
		
		[System.Xml.Serialization.XmlAttribute("APN")]
		public bool APN
		{
			get{ return this.apn;}
			set{this.apn = value;}
		}
	#endregion
			#region ObjectMembers
			public override string ToString()
			{
				// Prints the bool values as True or False.
				return "Reporting " + allowed + ";Hashed=" + hashed +
					";LAC=" + lac + ";Cell=" + cell + ";APN=" + apn;
			}
		#endregion
		}//OpCoFlags

		/// <summary>
		/// Holds a definition string and two ints that are serialized as attributes, plus a fixed
		/// quantile table exposed through methods.
		/// </summary>
		[Serializable]
		public class QDef
		{
			#region Data

			string def;
			int idleThreshold;
			int sampleInterval;
	#endregion
			#region Properties

			/// <summary>
			/// Fixed at 5, matching the valid indexes 1 to 5 of Quantile.
			/// </summary>
			public int NumberQuantiles
			{get{return 5;}
			}

			/// <summary>
			/// One-based lookup: Quantile(1) returns 5 and Quantile(5) returns 95, while 0, 6 or a
			/// negative index throws InvalidDataException. The values are hard-coded and do not
			/// read Def, so setting Def leaves them unchanged.
			/// </summary>
			public int Quantile(int index)
			{
				switch(index)
				{
					case 1:
						return 5;
					case 2:
						return 15;
					case 3:
						return 50;
					case 4:
						return 85;
					case 5:
						return 95;
					default:
						throw new System.IO.InvalidDataException("Invalid index!");
				}
			}

	/// <summary>
	/// Written as the Def attribute of the Q element.
	/// </summary>
	[System.Xml.Serialization.XmlAttribute("Def")]
		public string Def
		{
			get{ return this.def;}
			set{this.def = value;}
		}
		
		[System.Xml.Serialization.XmlAttribute("IdleThreshold")]
		public int IdleThreshold
		{
			get{ return this.idleThreshold;}
			set{this.idleThreshold = value;}
		}
		
		[System.Xml.Serialization.XmlAttribute("SampleInterval")]
		public int SampleInterval
		{
			get{ return this.sampleInterval;}
			set{this.sampleInterval = value;}
		}
	#endregion
			#region  ObjectMembers
			public override string ToString()
			{
				// Lists only the three serialized values, not the fixed quantile table.
				return "Def " + def + ";IdleThreshold=" + idleThreshold + ";SampleInterval=" + sampleInterval;
			}
		#endregion
			#region Constructor
			public QDef()
			{
				// The default Def lists the same five values that Quantile returns, separated by
				// commas.
				def = "5,15,50,85,95";
				idleThreshold = 40;
				sampleInterval = 30;
			}
		#endregion

		}//QDef

		#endregion


		// ---------------------------------------------------- Devices  ------------------------------------------------	
		#region Devices

		[Serializable]
		[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public class Devices
		{
			#region Data
			/// <summary>
			/// Created empty in the constructor; the Devs setter can replace it.
			/// </summary>
			System.Collections.Generic.List<ReportingInformation.Device> deviceList;
			#endregion
			#region Constructor
			public Devices()
			{
				deviceList = new System.Collections.Generic.List<ReportingInformation.Device>();
			}
	#endregion
		   #region Properties

			/// <summary>
			/// Each entry is written as a repeated Device element, with no extra wrapper element
			/// for the list.
			/// </summary>
			[System.Xml.Serialization.XmlElement("Device", typeof(ReportingInformation.Device))]
			public System.Collections.Generic.List<ReportingInformation.Device> Devs
			{
				get{ return this.deviceList;}
				set{this.deviceList = value;}
			}

			/// <summary>
			/// Linear search that returns the first device whose Id matches, or null when there is
			/// none. With duplicate ids, later entries are never returned.
			/// </summary>
			[System.Xml.Serialization.XmlIgnore]
			public ReportingInformation.Device this[Guid id]
			{
				get
				{
					foreach(ReportingInformation.Device device in deviceList)
					{
						if(device.Id == id)
							return device; 
					}
					return null;		
				}
			}
#endregion

			#region ObjectMembers
			/// <summary>
			/// Produces one block per device; any exception is turned into an "Error:" text instead
			/// of being thrown.
			/// </summary>
			public override string ToString()
			{
				try
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder(800);
					foreach (ReportingInformation.Device device in deviceList)
						sb.AppendLine(device.ToString());
					return sb.ToString();
				}
				catch(Exception exc){return "Error: " + exc.ToString();}
			}
#endregion
			#region Internal

			/// <summary>
			/// Counts must match first, and then every device of compareWith must be found by Id in
			/// this list and be field-equal. For example, this [A,B] against [A,C] fails at C's
			/// lookup. Because each lookup returns the first match, duplicate ids can pass while
			/// some entry of this list is never visited, e.g. [A,B] against [A,A]. A null
			/// compareWith throws inside the try and becomes a logged false.
			/// </summary>
			internal bool IsEqual(ReportingInformation.Devices compareWith)
			{
				try
				{
					if(this.Devs.Count != compareWith.Devs.Count)
						return false;

					ReportingInformation.Device refDev;
					foreach (ReportingInformation.Device device in compareWith.Devs)
					{
						refDev = this[device.Id];
						if(refDev == null)
							return false;
						
						if(!refDev.IsEqual(device))
						{
							// Logs the incoming device and the stored one so the differing fields
							// can be seen.
							ReportingManager.Logger.Log(global::System.Diagnostics.TraceLevel.Verbose, "IsEqual: " + device + Environment.NewLine +
								" != " + refDev);
							return false;
						}
					}
					return true;
				}
				catch(Exception exc)
				{
					ReportingManager.Logger.Log(global::System.Diagnostics.TraceLevel.Error, exc, "IsEqual");
					return false;					
				}
			}
		#endregion
		}//Devices

		#endregion	
	
		// ---------------------------------------- SimCards ------------------------------------------------		
		#region SimCards

		[Serializable]
		[System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
		public class Sims
		{
			#region Data

			/// <summary>
			/// Created empty in the constructor; the SimList setter can replace it.
			/// </summary>
			System.Collections.Generic.List<ReportingInformation.Sim> simList;
#endregion
			#region Constructor
			public Sims()
			{
				simList = new System.Collections.Generic.List<ReportingInformation.Sim>();
			}
	#endregion
			#region Properties
			/// <summary>
			/// Each entry is written as a repeated Sim element directly under the Sims element.
			/// </summary>
			[System.Xml.Serialization.XmlElement("Sim", typeof(ReportingInformation.Sim))]
			public System.Collections.Generic.List<ReportingInformation.Sim> SimList
			{
				get{ return this.simList;}
				set{this.simList = value;}
			}

			/// <summary>
			/// Has no access modifier, so it is private and used here by IsEqual. A null IMSI
			/// throws ArgumentNullException, and otherwise the first Sim with the same IMSI is
			/// returned, or null if there is none.
			/// </summary>
			[System.Xml.Serialization.XmlIgnore]
			ReportingInformation.Sim this[string imsi]
			{
				get
				{
					if(imsi == null)
						throw new ArgumentNullException("imsi");
					foreach(ReportingInformation.Sim sim in simList)
					{
						if(sim.IMSI == imsi)
							return sim;
					}
			
					return null;				
				}
			}
			#endregion

			#region ObjectMembers

			/// <summary>
			/// One line per SIM; exceptions are turned into "Error:" text.
			/// </summary>
			public override string ToString()
			{
				try
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder(400);

					foreach (ReportingInformation.Sim sim in simList)
						sb.AppendLine(sim.ToString());
					return sb.ToString();
				}
				catch(Exception exc){return "Error: " + exc.ToString();}
			}

	#endregion
			#region Internal

			/// <summary>
			/// Uses the same count-then-lookup scheme as Devices.IsEqual, keyed by IMSI. A Sim in
			/// compareWith with a null IMSI makes the indexer throw, which is caught, logged at
			/// Error level and reported as not equal.
			/// </summary>
			internal bool IsEqual(ReportingInformation.Sims compareWith)
			{
				try
				{
					if(this.SimList.Count != compareWith.SimList.Count)
						return false;

					ReportingInformation.Sim refSim;
					foreach (ReportingInformation.Sim sim in compareWith.SimList)
					{
						refSim = this[sim.IMSI];
						if(refSim == null)
							return false;
						if(refSim.IsEqual(sim) == false)
						{
							// Logs both SIM texts at Verbose level before reporting a difference.
							ReportingManager.Logger.Log(global::System.Diagnostics.TraceLevel.Verbose, "IsEqual: " + sim  + Environment.NewLine + 
								" != " + refSim);
							return false;
						}
					}
					return true;
				}
				catch(Exception exc)
				{
					ReportingManager.Logger.Log(global::System.Diagnostics.TraceLevel.Error, exc, "IsEqual"); 
					return false;					
				}
			}
		#endregion
		}//Sims

		
		// ---------------------------------- Device, Sims --------------------------------		
		[Serializable]		
		public class Device
		{
			#region Data

			/// <summary>
			/// The Guid id is the key that Devices matches on; the four ints start at 0 and are
			/// compared but not passed to Check.
			/// </summary>
			System.Guid id;
			string	model;
			string	manufacturer;
			string	firmwareVersion;
			string	driverVersion;
			string imei;
			string name;
			int type;
			int connectivity;
			int supportedConnection;
			int preferredConnection;
#endregion			
			
			#region Internal
			
			/// <summary>
			/// Limits are 255 for model, manufacturer and firmware, 32 for the driver version, 20
			/// for IMEI and 100 for the name. One shared ref flag makes the result false if any
			/// call sets it.
			/// </summary>
			internal bool Check()
			{
				bool changed = false;
				model = Galrotro.Common.FormatHandler.Check("Model", model, 255, ref changed);
				manufacturer = Galrotro.Common.FormatHandler.Check("Manufacturer", manufacturer, 255, ref changed);
				driverVersion = Galrotro.Common.FormatHandler.Check("DriverVersion", driverVersion, 32, ref changed);
				firmwareVersion = Galrotro.Common.FormatHandler.Check("FirmwareVersion", firmwareVersion, 255, ref changed);
				imei = Galrotro.Common.FormatHandler.Check("IMEI", imei, 20, ref changed);

				name = Galrotro.Common.FormatHandler.Check("DeviceName", name, 100, ref changed);

				return !changed;
			}
		#endregion
			
			#region Properties

			/// <summary>
			/// Written as an Id attribute; the other members become child elements.
			/// </summary>
			[System.Xml.Serialization.XmlAttribute("Id")]
			public System.Guid Id
			{
				get{ return this.id;}
				set{this.id = value;}
			}
			public string Model
			{
				get{ return this.model;}
				set{this.model = value;}
			}
	
			public string Manufacturer
			{
				get{ return this.manufacturer;}
				set{this.manufacturer = value;}
			}
	
			public string DriverVersion
			{
				get{ return this.driverVersion;}
				set{this.driverVersion = value;}
			}
	
			public string FirmwareVersion
			{
				get{ return this.firmwareVersion;}
				set{this.firmwareVersion = value;}
			}
	
			public string IMEI
			{
				get{ return this.imei;}
				set{this.imei = value;}
			}

			public int Connectivity
			{
				get{ return this.connectivity;}
				set{this.connectivity = value;}
			}

			

			public string Name
			{
				get{ return this.name;}
				set{this.name = value;}
			}
			
			public int Type
			{
				get{ return this.type;}
				set{this.type = value;}
			}
			
			public int SupportedConnection
			{
				get{ return this.supportedConnection;}
				set{this.supportedConnection = value;}
			}
			
			public int PreferredConnection
			{
				get{ return this.preferredConnection;}
				set{this.preferredConnection = value;}
			}
#endregion
			#region Constructor
			/// <summary>
			/// Chains to the two-argument constructor with Guid.Empty and an empty name.
			/// </summary>
			public Device()
			:this(Guid.Empty, string.Empty)
			{
			}

			/// <summary>
			/// The name is stored as given and may be null, unlike the other strings, which start
			/// empty.
			/// </summary>
			public Device(Guid id, string deviceName)
			{
				this.id = id;
				name = deviceName;
				model = string.Empty;
				manufacturer = string.Empty;
				firmwareVersion = string.Empty;
				driverVersion = string.Empty;
				imei = string.Empty;
			}
	#endregion

			#region Internal
			
			/// <summary>
			/// Returns true only when all eleven fields match, with the strings compared by value.
			/// A null compareWith throws, which Devices.IsEqual catches.
			/// </summary>
			internal bool IsEqual(ReportingInformation.Device compareWith)
			{
				if(this.id == compareWith.Id &&
				   this.name == compareWith.Name &&
				   this.imei == compareWith.IMEI &&
				   this.model == compareWith.Model &&
				   this.manufacturer == compareWith.Manufacturer &&
				   this.firmwareVersion == compareWith.FirmwareVersion &&
				   this.driverVersion == compareWith.DriverVersion &&
				   this.connectivity == compareWith.Connectivity &&
				   this.type == compareWith.Type &&
				   this.SupportedConnection == compareWith.SupportedConnection &&
				   this.preferredConnection == compareWith.PreferredConnection)
					return true;
				return false;			
			}
#endregion

			#region ObjectMembers
			public override string ToString()
			{				
				// Spreads across three lines: identity, then versions and vendor, then the
				// connection ints.
				return "Dev ID=" + id + ";N=" + name + ";IMEI=" + imei + ";T=" + type + 
					Environment.NewLine + " FW=" + firmwareVersion + ";DW=" + driverVersion + ";Man=" + manufacturer
					+ ";Model=" + model + Environment.NewLine + " Conn=" + connectivity + ";SuppCon=" + SupportedConnection +
					";PrefCon=" + PreferredConnection;
			}
	#endregion
		}//Device
		
		[Serializable]
		public class Sim
		{
			#region Data
			/// <summary>
			/// Only the first four are compared by IsEqual; the three NH fields are stored,
			/// serialized and printed.
			/// </summary>
			string	imsi;
			string ownNumber;
			string homeOpId;
			string iccId;
			string imsiNH;
			string ownNumberNH;
			string iccIdNH;
	#endregion
		   #region Properties

	/// <summary>
	/// All seven SIM fields are serialized as attributes of the Sim element.
	/// </summary>
	[System.Xml.Serialization.XmlAttribute("IccId")]
		public string IccId
		{
			get{ return this.iccId;}
			set{this.iccId = value;}
		}

		[System.Xml.Serialization.XmlAttribute("HomeOpId")]
		public string HomeOpId
		{
			get{ return this.homeOpId;}
			set{this.homeOpId = value;}
		}
	

		[System.Xml.Serialization.XmlAttribute("IMSI")]
		public string IMSI
		{
			get{ return this.imsi;}
			set{this.imsi = value;}
		}

		[System.Xml.Serialization.XmlAttribute("OwnNumber")]
		public string OwnNumber
		{
			get{ return this.ownNumber;}
			set{this.ownNumber = value;}
		}
		
		[System.Xml.Serialization.XmlAttribute("IccIdNH")]
		public string IccIdNH
		{
			get{ return this.iccIdNH;}
			set{this.iccIdNH = value;}
		}
		
		[System.Xml.Serialization.XmlAttribute("IMSINH")]
		public string IMSINH
		{
			get{ return this.imsiNH;}
			set{this.imsiNH = value;}
		}
		
		[System.Xml.Serialization.XmlAttribute("OwnNumberNH")]
		public string OwnNumberNH
		{
			get{ return this.ownNumberNH;}
			set{this.ownNumberNH = value;}
		}
#endregion
		#region Constructor
			/// <summary>
			/// Every shorter constructor chains to the four-argument one, filling the missing
			/// values with empty strings.
			/// </summary>
			public Sim()
			:this(string.Empty, string.Empty, string.Empty, string.Empty)
			{}

			public Sim(string iccId)
			:this(iccId, string.Empty, string.Empty, string.Empty)
			{}

			public Sim(string iccId, string imsi, string homeOpId)
			:this(iccId, imsi, homeOpId, string.Empty)
			{
			}
			
			/// <summary>
			/// The given strings are stored as passed, including null; the NH fields always start
			/// empty.
			/// </summary>
			public Sim(string iccId, string imsi, string homeOpId, string ownNumber)
			{
				this.iccId = iccId;
				this.imsi = imsi;
				this.homeOpId = homeOpId;
				this.ownNumber = ownNumber;
				this.imsiNH = string.Empty;
				this.ownNumberNH = string.Empty;
				this.iccIdNH = string.Empty;
			}
		#endregion

			#region Internal
			
			/// <summary>
			/// Compares only IccId, IMSI, HomeOpId and OwnNumber, so a change in any NH field alone
			/// still counts as equal.
			/// </summary>
			internal bool IsEqual(ReportingInformation.Sim compareWith)
			{
				if(this.iccId == compareWith.IccId &&
					this.imsi == compareWith.IMSI && 
					this.homeOpId == compareWith.HomeOpId &&
					this.ownNumber == compareWith.OwnNumber)
					return true;
				return false;
			}
		#endregion
			#region ObjectMembers
				public override string ToString()
				{
					// Pairs each value with its NH counterpart, separated by "|".
					return "SIM IccId=" + iccId + "|" + iccIdNH + ";IMSI=" + imsi + "|" + imsiNH + 
						";OpID=" + homeOpId + ";OwnNb=" + ownNumber + "|" + ownNumberNH;
				}
			#endregion
		}//Sim
		



		#endregion
	}	
}
