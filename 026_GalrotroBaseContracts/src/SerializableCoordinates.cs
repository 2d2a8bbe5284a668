using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml.Serialization;
using System;
using System.Text;
using System.Windows.Forms;

namespace Galrotro.Base.Contracts
{
    /// <summary>
    /// Xml Form Size
    /// </summary>
    [Serializable]
    public sealed class FormSize
    {
        string name;
        int width;
        int height;

        /// <summary>
        /// Default Constructor
        /// </summary>
        public FormSize()
        {
        }

        /// <summary>
        /// Constructor for Coordinates
        /// </summary>
        /// <param name="name">The name of the form</param>
        /// <param name="width">The with of the form</param>
        /// <param name="height">The height of the form</param>
        public FormSize(string name, int width, int height)
        {
            if(name == null)
            {
                throw new ArgumentNullException("name");
            }

            this.name = name;
            
            // Zero or negative values fall back to the default size of 700 by 330.
            if(width > 0)
            {
                this.width = width;
            }
            else
            {
                // Only the constructor applies this default; the Width setter and XML
                // deserialization accept any value, including zero.
                this.width = 700;
            }

            if(height > 0)
            {
                this.height = height;
            } 
            else
            {
                // Only the constructor applies this default; the Height setter and XML
                // deserialization accept any value, including zero.
                this.height = 330;
            }
        }

        /// <summary>
        /// Name of the form
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        /// <summary>
        /// Width of the form
        /// </summary>
        [XmlAttribute]
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        /// <summary>
        /// Height of the form
        /// </summary>
        [XmlAttribute]
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        /// <summary>
        /// Returns Name and value for error checking
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.name + ": " + "w=" + this.width + "; " + "h=" + this.height;
        }
    }

    /// <summary>
    /// Xml Form Location
    /// </summary>
    [Serializable]
    public sealed class Location
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public Location()
        {
        }

        /// <summary>
        /// Constructor for Coordinates
        /// </summary>
        /// <param name="name">The name of the form</param>
        /// <param name="x">The x axis value of the form</param>
        /// <param name="y">The y axis value of the form</param>
        public Location(string name, int x, int y)
        {
            if(name == null)
            {
                throw new ArgumentNullException("name");
            }

            this.Name = name;
                            
            // Zero or negative coordinates are clamped to 1, so a window at the screen edge (0,0)
            // is stored as (1,1).
            if(x > 0)
            {
                this.X = x;
            } 
            else
            {
                this.X = 1;
            }

            if(y > 0)
            {
                this.Y = y;
            }
            else
            {
                this.Y = 1;
            }
        }
        
        /// <summary>
        /// Name of the form
        /// </summary>
        [XmlAttribute]
        public string Name
        {
            get; 
            set;
        }

        /// <summary>
        /// X coordinate of the form
        /// </summary>
        [XmlAttribute]
        public int X
        {
            get; 
            set;
        }

        /// <summary>
        /// Y coordinate of the form
        /// </summary>
        [XmlAttribute]
        public int Y
        {
            get;
            set;
        }

        /// <summary>
        /// Returns Name and value for error checking
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return Name + ": " + "X=" + X.ToString() + "; " + "Y=" + Y.ToString();
        }
    }

    /// <summary>
    /// A collection of all all windows
    /// </summary>
    [Serializable]
    public sealed class WindowsSettings
    {
        private Rectangle rec;
        private Size size;

        int primaryScreenHeight;
        int primaryScreenWidth;
        int numberOfScreens;

        /// <summary>
        /// The height of the primary screen
        /// </summary>
        public int PrimaryScreenHeight
        {
            get { return primaryScreenHeight; }
            set { primaryScreenHeight = value; }
        }

        /// <summary>
        /// The width of the primary screen
        /// </summary>
        public int PrimaryScreenWidth
        {
            get { return primaryScreenWidth; }
            set { primaryScreenWidth = value; }
        }

        /// <summary>
        /// The total number of screens
        /// </summary>
        public int NumberOfScreens
        {
            get { return numberOfScreens; }
            set { numberOfScreens = value; }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public WindowsSettings()
        {
            // Defaults to one screen so a fresh instance matches a single-monitor setup until
            // SaveScreenResolution runs.
            numberOfScreens = 1;
        }
        
        /// <summary>
        /// List with the XML Locations
        /// </summary>
        [XmlElement("Windows", typeof(Location))]
        public List<Location> ListOfWindows = new List<Location>();

        /// <summary>
        /// List with the XMLSizes
        /// </summary>
        [XmlElement("Size", typeof(FormSize))]
        public List<FormSize> ListOfSizes = new List<FormSize>();

        /// <summary>
        /// Adds a new window location
        /// </summary>
        /// <param name="name">The name of the windows</param>
        /// <param name="x">The x axis coordinate of the windows</param>
        /// <param name="y">The y axis coordinate of the windows</param>
        public void Add(string name, int x, int y)
        {
            if(name == null)
            {
                throw new ArgumentNullException("name");
            }
            // Negative coordinates are silently dropped, and zero passes here but the Location
            // constructor turns it into 1.
            if (x >= 0 && y >= 0)
            {
                Location tempLoc = new Location(name, x, y);
                ListOfWindows.Add(tempLoc);
            }
        }

        /// <summary>
        /// Alternate way to add a new windows location
        /// </summary>
        /// <param name="loc">A object of the Xml Location class</param>
        public void Add(Location loc)
        {
            // Does not check for an existing name, so duplicates are possible; the indexer then
            // returns only the first match.
            ListOfWindows.Add(loc);
        }

        /// <summary>
        /// Determines if a location for a windows exists
        /// </summary>
        /// <param name="loc">A object of the Xml Location class</param>
        /// <returns>True - If window location already exists</returns>
        /// <returns>False - If window location does not exist</returns>
        public bool Exist(Location loc)
        {
            foreach (Location l in ListOfWindows)
            {
                // Name comparison here is case-sensitive, unlike ReadSize and SaveSize which
                // ignore case. A null loc throws NullReferenceException.
                if (l.Name == loc.Name)        // Bind, if win form location setting exist
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Special indexer that selects element via the string
        /// </summary>
        /// <param name="id">The string that should be found</param>
        /// <returns>The found object or null</returns>
        public Location this[string id]
        {
            get
            {
                // Loop through all elements and return the first with the given string
                foreach (Location loc in ListOfWindows)
                {
                    // Returns the first match only, so a later duplicate added via Add is never
                    // seen.
                    if (loc.Name == id)
                    {
                        return loc;
                    }
                }

                // In case of not finding the element
                return null;
            }   // end: get()
        }   // end: property this[]

        /// <summary>
        /// Special enumerator over all windows in <see cref="ListOfWindows" />
        /// </summary>
        /// <returns>A special enumerator</returns>
        public System.Collections.Generic.IEnumerator<Location> GetEnumerator()
        {
            // Loop once over each element and return it (iterator method)
            foreach (Location loc in ListOfWindows)
            {
                // A public GetEnumerator lets foreach iterate this object directly even though it
                // implements no enumerable interface.
                yield return loc;
            }   // end: foreach
        }   // end: method GetEnumerator()

        /// <summary>
        /// Returns the size of the specified window
        /// </summary>
        /// <param name="name">The name of the form</param>
        /// <returns>The required FormSize or null</returns>
        public FormSize ReadSize(string name)
        {
            foreach(FormSize fs in this.ListOfSizes)
            {
                // Case-insensitive using the current culture; a null name matches only an entry
                // with a null Name.
                if(string.Compare(fs.Name, name, true) == 0)
                {
                    return fs;
                }
            }

            return null;
        }

        /// <summary>
        /// Saves the size of the supplied form into
        /// <see cref="ListOfSizes" />
        /// </summary>
        /// <param name="mySize">The size object</param>
        public void SaveSize(FormSize mySize)
        {
            foreach (FormSize fs in this.ListOfSizes)
            {
                // Updates the existing entry in place instead of adding, keeping at most one entry
                // per name (ignoring case). A null mySize throws here or, with an empty list, is
                // added as null.
                if (string.Compare(fs.Name, mySize.Name, true) == 0)
                {
                    fs.Width = mySize.Width;
                    fs.Height = mySize.Height;
                    return;
                }
            }

            // The passed object itself is stored, so later changes by the caller show up in the
            // list.
            this.ListOfSizes.Add(mySize);
        }

        /// <summary>
        /// Returns Name and value for error checking
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder(200);
            foreach(Location loc in this.ListOfWindows)
            {
                builder.AppendLine(loc.ToString());
            }

            foreach(FormSize size in ListOfSizes)
            {
                builder.AppendLine(size.ToString());
            }

            return builder.ToString();
        }

        /// <summary>
        /// Is the supplied location valid
        /// </summary>
        /// <param name="loc">The location to test</param>
        /// <returns>True if the 
        /// <paramref name="loc" />
        /// is valid. Otherwise
        /// false</returns>
        public bool IsLocationValid(Location loc)
        {
            Rectangle primaryScreen = Screen.PrimaryScreen.Bounds;
            Size ps = primaryScreen.Size;

            // Any change to primary resolution or screen count since SaveScreenResolution
            // invalidates every saved location, not just offscreen ones.
            if (ps.Height != this.primaryScreenHeight)
            {
                return false;
            }

            if (primaryScreen.Size.Width != this.primaryScreenWidth)
            {
                return false;
            }

            if (this.numberOfScreens != Screen.AllScreens.Length)
            {
                return false;
            }

            // Requires at least 60 pixels of the window inside the primary screen. Example: width
            // 1920 allows X up to 1860. Only the primary screen is checked, so positions on other
            // monitors fail.
            if (loc.X + 60 > primaryScreen.Width)
            {
                return false;
            }

            if (loc.Y + 60 > primaryScreen.Height)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Saves the screen resolution
        /// </summary>
        public void SaveScreenResolution()
        {
            // Must be called before the settings are saved, otherwise IsLocationValid compares
            // against zeros and rejects every location.
            this.rec = Screen.PrimaryScreen.Bounds;
            this.size = rec.Size;
            this.primaryScreenHeight = this.size.Height;
            this.primaryScreenWidth = this.size.Width;
            this.numberOfScreens = Screen.AllScreens.Length;
        }
    }
}
