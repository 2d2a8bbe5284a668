/*
 * Carries an UltraTilePanel's state through .NET serialization. The internal constructor wraps a
 * live panel, and GetObjectData hands all writing to that panel's own GetObjectData. On
 * deserialization, the private constructor runs without a panel and fills the assembly-visible
 * fields from the stream, matching entries by name. A streamer built from a panel therefore writes
 * but leaves its fields at their defaults. A deserialized streamer holds the read values, but its
 * GetObjectData writes nothing.
 */
using System;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Security.Permissions;
using System.Drawing;

using Infragistics.Shared.Serialization;
using Infragistics.Win;
using Infragistics.Win.UltraWinScrollBar;

namespace Infragistics.Win.Misc
{
    #region UltraTilePanelStreamer

    /// <summary>
    /// Class used to serialize the data for a <see cref="UltraTilePanel"/>.
    /// </summary>
    /// <see cref="Serializable"/>
    /// <see cref="GetObjectData"/>
    /// <see cref="UltraTilePanelStreamer"/>
    [Serializable]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public sealed class UltraTilePanelStreamer : ISerializable
    {
        #region Private Members

        /// <summary>
        /// Reference-typed fields stay null unless the stream has a matching entry.
        /// </summary>
        internal AppearancesCollection appearances = null;
        internal AppearancesManager appearancesManager = null;
        /// <summary>
        /// Starts true, so a stream without an "AnimationsEnabled" entry leaves animations enabled.
        /// </summary>
        internal bool animationsEnabled = true;
        /// <summary>
        /// Starts from the panel's static default rather than an empty color when the entry is
        /// absent.
        /// </summary>
        internal Color backColorInternal = UltraTilePanel.DefaultBackColorInternal;
        /// <summary>
        /// The enum and int fields below have no initializer, so a missing entry leaves them at
        /// zero.
        /// </summary>
        internal UIElementBorderStyle borderStyle;
		internal UIElementBorderStyle dropAreaBorderStyle;
		internal UIElementBorderStyle emptyTileAreaBorderStyle;
        internal TileOrientation largeTileOrientation;
        internal LargeTilePosition largeTilePosition;
		internal int maximumColumns;
		internal int maximumRows;
        internal int maximumVisibleLargeTiles;
        internal int minimumColumns;
        internal int minimumRows;
        /// <summary>
        /// Starts from the panel's static default minimum size when the stream lacks
        /// "MinimumTileSize".
        /// </summary>
        internal Size minimumTileSize = UltraTilePanel.DefaultMinimumTileSize;
        internal ScrollBarLook scrollBarLook = null;
        internal TileCollection tiles;
        internal UltraTileSettings tileSettings;

        /// <summary>
        /// Set only by the internal constructor; it is null for an instance built by
        /// deserialization.
        /// </summary>
        private UltraTilePanel tilePanel;
        #endregion Private Members

        #region Constructor

        /// <summary>
        /// Constructor for <see cref="UltraTilePanelStreamer"/>
        /// </summary>
        /// <param name="tilePanel">The <see cref="UltraTilePanel"/> to serialize its data.</param>
        /// <see cref="UltraTilePanel"/>
        internal UltraTilePanelStreamer(UltraTilePanel tilePanel)
        {
            this.tilePanel = tilePanel;
        }
        #endregion Constructor

        #region Constructor

        /// <summary>
        /// Entries are visited in stream order and dispatched by name. Their order does not matter,
        /// names with no case are skipped, and if a name repeats, the later entry overwrites the
        /// earlier.
        /// </summary>
        private UltraTilePanelStreamer(SerializationInfo info, StreamingContext context)
        {
            foreach (SerializationEntry entry in info)
            {
                switch (entry.Name)
                {
                    case "AnimationsEnabled":
                        // Each read passes the field's current value to Utils.DeserializeProperty
                        // along with the expected type, so the initializer value is what the
                        // helper receives for that property.
                        this.animationsEnabled = (bool)Utils.DeserializeProperty(entry, typeof(bool), this.animationsEnabled);
                        break;
                    case "Appearances":
                        this.appearances = (AppearancesCollection)Utils.DeserializeProperty(entry, typeof(AppearancesCollection), this.appearances);
                        break;
                    case "AppearancesManager":
                        this.appearancesManager = (AppearancesManager)Utils.DeserializeProperty(entry, typeof(AppearancesManager), this.appearancesManager);
                        break;
                    case "BackColorInternal":
                        this.backColorInternal = (Color)Utils.DeserializeProperty(entry, typeof(Color), this.backColorInternal);
                        break;
                    case "BorderStyle":
                        this.borderStyle = (UIElementBorderStyle)Utils.DeserializeProperty(entry, typeof(UIElementBorderStyle), this.borderStyle);
                        break;
                    case "DropAreaBorderStyle":
                        this.dropAreaBorderStyle = (UIElementBorderStyle)Utils.DeserializeProperty(entry, typeof(UIElementBorderStyle), this.dropAreaBorderStyle);
                        break;
					case "EmptyTileAreaBorderStyle":
						this.emptyTileAreaBorderStyle = (UIElementBorderStyle)Utils.DeserializeProperty(entry, typeof(UIElementBorderStyle), this.emptyTileAreaBorderStyle);
						break;
                    case "LargeTileOrientation":
                        this.largeTileOrientation = (TileOrientation)Utils.DeserializeProperty(entry, typeof(TileOrientation), this.largeTileOrientation);
                        break;
                    case "LargeTilePosition":
                        this.largeTilePosition = (LargeTilePosition)Utils.DeserializeProperty(entry, typeof(LargeTilePosition), this.largeTilePosition);
                        break;
					case "MaximumColumns":
						this.maximumColumns = (int)Utils.DeserializeProperty(entry, typeof(int), this.maximumColumns);
						break;
					case "MaximumRows":
						this.maximumRows = (int)Utils.DeserializeProperty(entry, typeof(int), this.maximumRows);
						break;
                    case "MaximumVisibleLargeTiles":
                        this.maximumVisibleLargeTiles = (int)Utils.DeserializeProperty(entry, typeof(int), this.maximumVisibleLargeTiles);
                        break;
                    case "MinimumColumns":
                        this.minimumColumns = (int)Utils.DeserializeProperty(entry, typeof(int), this.minimumColumns);
                        break;
                    case "MinimumRows":
                        this.minimumRows = (int)Utils.DeserializeProperty(entry, typeof(int), this.minimumRows);
                        break;
                    case "MinimumTileSize":
                        this.minimumTileSize = (Size)Utils.DeserializeProperty(entry, typeof(Size), this.minimumTileSize);
                        break;
                    case "ScrollBarLook":
                        this.scrollBarLook = (ScrollBarLook)Utils.DeserializeProperty(entry, typeof(ScrollBarLook), this.scrollBarLook);
                        break;
                    case "Tiles":
                        // The tile collection is read whole as one entry rather than tile by tile.
                        this.tiles = (TileCollection)Utils.DeserializeProperty(entry, typeof(TileCollection), this.tiles);
                        break;
                    case "TileSettings":
                        this.tileSettings = (UltraTileSettings)Utils.DeserializeProperty(entry, typeof(UltraTileSettings), this.tileSettings);
                        break;
                }
            }
        }
        #endregion //Constructor

        #region ISerializable Members

        /// <summary>
        /// The LinkDemand requires the immediate caller to hold the SerializationFormatter
        /// permission before this method can be linked.
        /// </summary>
        [SecurityPermissionAttribute(SecurityAction.LinkDemand, Flags = SecurityPermissionFlag.SerializationFormatter)]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // A streamer that came from deserialization has no panel, so serializing it again
            // produces no entries.
            if (this.tilePanel == null)
                return;

            // The names the panel writes must match the case labels in the deserializing
            // constructor, or those values are skipped when read back.
            this.tilePanel.GetObjectData(info, context);
        }
        #endregion //ISerializable Members       
    }
    #endregion UltraTilePanelStreamer
}
