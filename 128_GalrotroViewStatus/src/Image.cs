/*
 * Supplies the images, indicator elements and throughput labels for the connection status view.
 * Each image provider holds two static dictionaries that map each of four BriefConnectionState
 * values to a small and a large image, plus a signal-strength lookup; Labels builds one provider
 * per connection kind and ImageLabels picks one by ServiceType. The UI elements take an
 * IMainConnection in Update, set their image, tooltip or text from it, and show, hide, resize or
 * repaint themselves only as the new values require.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Galrotro.Data;
using Galrotro.View.Shared;

namespace Galrotro.View.Status
{
	/// <summary>
	/// Mobile WLAN Connection labels
	/// </summary>
	internal class MobileWlanConnectionImagesBase
	{
		/// <summary>
		/// Loaded once per process; every subclass instance returns these same Image objects rather
		/// than copies.
		/// </summary>
		private static readonly Image Mobile_WLAN_signal_strength_off = Resources.Images.Mobile_WLAN_signal_strength_off;
		private static readonly Image Mobile_WLAN_signal_strength_1 = Resources.Images.Mobile_WLAN_signal_strength_1;
		private static readonly Image Mobile_WLAN_signal_strength_2 = Resources.Images.Mobile_WLAN_signal_strength_2;
		private static readonly Image Mobile_WLAN_signal_strength_3 = Resources.Images.Mobile_WLAN_signal_strength_3;
		private static readonly Image Mobile_WLAN_signal_strength_4 = Resources.Images.Mobile_WLAN_signal_strength_4;
		private static readonly Image Mobile_WLAN_signal_strength_5 = Resources.Images.Mobile_WLAN_signal_strength_5;

		#region Public Methods
		/// <summary>
		/// Mobile and airport providers get their signal-strength lookup from here. Any value not
		/// listed, including values outside the named cases, falls through to the fifth, strongest
		/// image.
		/// </summary>
		public Image GetSignalStrengthImage( SignalStrength signalStrength )
		{
			switch ( signalStrength )
			{
				case SignalStrength.NoSignal:
					return Mobile_WLAN_signal_strength_off;
				case SignalStrength.Weak:
					return Mobile_WLAN_signal_strength_1;
				case SignalStrength.BelowAverage:
					return Mobile_WLAN_signal_strength_2;
				case SignalStrength.Average:
					return Mobile_WLAN_signal_strength_3;
				case SignalStrength.AboveAverage:
					return Mobile_WLAN_signal_strength_4;
			}

			return Mobile_WLAN_signal_strength_5;
		}
		#endregion
	}

	/// <summary>
	/// Mobile Connection labels
	/// </summary>
	internal sealed class MobileConnectionImages : MobileWlanConnectionImagesBase, IImageProvider
	{
		/// <summary>
		/// Class constructor
		/// </summary>
		public MobileConnectionImages()
		{
			// Both properties point at the shared static dictionaries, so all instances see the
			// same four entries and a change made through one is seen by all.
			SmallImage = smallImages;
			LargeImage = largeImages;
		}

		#region IImageProvider implementation
		#region Public Properties
		public IDictionary<Contracts.Common.BriefConnectionState, Image> LargeImage { get; private set; }
		public IDictionary<Contracts.Common.BriefConnectionState, Image> SmallImage { get; private set; }
		#endregion
		#endregion

		#region Private Elements
		/// <summary>
		/// Holds exactly the four states Connected, ConnectedNoData, NotConnected and Disabled; no
		/// other key is present.
		/// </summary>
		private static readonly Dictionary<Contracts.Common.BriefConnectionState, Image> smallImages = new Dictionary<Contracts.Common.BriefConnectionState, Image>()
																										{
																											{Contracts.Common.BriefConnectionState.Connected,Resources.Images.Mobile_Connected_With_Data_40x54},
																											{Contracts.Common.BriefConnectionState.ConnectedNoData,Resources.Images.Mobile_Connected_No_Data_ani_40x54},
																											{Contracts.Common.BriefConnectionState.NotConnected,Resources.Images.Mobile_Not_Connected_40x54},
																											{Contracts.Common.BriefConnectionState.Disabled,Resources.Images.Mobile_Disabled_40x54}
																										};

		private static readonly Dictionary<Contracts.Common.BriefConnectionState, Image> largeImages = new Dictionary<Contracts.Common.BriefConnectionState, Image>()
																										{
																											{Contracts.Common.BriefConnectionState.Connected,Resources.Images.Mobile_Connected_With_Data_60x81},
																											{Contracts.Common.BriefConnectionState.ConnectedNoData,Resources.Images.Mobile_Connected_No_Data_ani_60x81},
																											{Contracts.Common.BriefConnectionState.NotConnected,Resources.Images.Mobile_Not_Connected_60x81},
																											{Contracts.Common.BriefConnectionState.Disabled,Resources.Images.Mobile_Disabled_60x81}
																										};
		#endregion
	}

	/// <summary>
	/// LAN Connection labels
	/// </summary>
	internal sealed class LanConnectionImages : IImageProvider
	{
		/// <summary>
		/// LAN uses four strength images, one fewer than the mobile and WLAN set.
		/// </summary>
		private static readonly Image LAN_signal_strength_off = Resources.Images.LAN_signal_strength_off;
		private static readonly Image LAN_signal_strength_1 = Resources.Images.LAN_signal_strength_1;
		private static readonly Image LAN_signal_strength_2 = Resources.Images.LAN_signal_strength_2;
		private static readonly Image LAN_signal_strength_3 = Resources.Images.LAN_signal_strength_3;

		/// <summary>
		/// Class constructor
		/// </summary>
		public LanConnectionImages()
		{

			SmallImage = smallImages;	
			LargeImage = largeImages;
		}

		#region IImageProvider implementation
		#region Public Methods
		/// <summary>
		/// Only NoSignal, Average and AboveAverage have their own image; every other value, Weak
		/// and BelowAverage included, returns LAN_signal_strength_3.
		/// </summary>
		public Image GetSignalStrengthImage( SignalStrength signalStrength )
		{
			switch ( signalStrength )
			{
				case SignalStrength.NoSignal:
					return LAN_signal_strength_off;
				case SignalStrength.Average:
					return LAN_signal_strength_1;
				case SignalStrength.AboveAverage:
					return LAN_signal_strength_2;
			}

			return LAN_signal_strength_3;
		}
		#endregion
		#region Public Properties
		public IDictionary<Contracts.Common.BriefConnectionState, Image> LargeImage { get; private set; }
		public IDictionary<Contracts.Common.BriefConnectionState, Image> SmallImage { get; private set; }
		#endregion
		#endregion

		#region Private Elements
		/// <summary>
		/// Connected and ConnectedNoData share one image, as do NotConnected and Disabled, so the
		/// LAN icon shows only two visual states.
		/// </summary>
		private static readonly Dictionary<Contracts.Common.BriefConnectionState, Image> smallImages = new Dictionary<Contracts.Common.BriefConnectionState, Image>()
																										{
																											{Contracts.Common.BriefConnectionState.Connected,Resources.Images.Lan_Connected_Data_40x54},
																											{Contracts.Common.BriefConnectionState.ConnectedNoData,Resources.Images.Lan_Connected_Data_40x54},
																											{Contracts.Common.BriefConnectionState.NotConnected,Resources.Images.Lan_Disabled_40x54},
																											{Contracts.Common.BriefConnectionState.Disabled,Resources.Images.Lan_Disabled_40x54}
																										};

		private static readonly Dictionary<Contracts.Common.BriefConnectionState, Image> largeImages = new Dictionary<Contracts.Common.BriefConnectionState, Image>()
																										{
																											{Contracts.Common.BriefConnectionState.Connected,Resources.Images.LanConnected},
																											{Contracts.Common.BriefConnectionState.ConnectedNoData,Resources.Images.LanConnected},
																											{Contracts.Common.BriefConnectionState.NotConnected,Resources.Images.LanDisabledConnected},
																											{Contracts.Common.BriefConnectionState.Disabled,Resources.Images.LanDisabledConnected}
																										};

		#endregion
	}

	/// <summary>
	/// Takes its signal-strength lookup from the shared mobile and WLAN base and adds its own WLAN
	/// state images.
	/// </summary>
	internal sealed class AirportConnectionImages : MobileWlanConnectionImagesBase, IImageProvider
	{
		/// <summary>
		/// Class constructor
		/// </summary>
		public AirportConnectionImages()
		{
			SmallImage = smallImages;
			LargeImage = largeImages;

		}

		#region IImageProvider implementation
		#region Public Properties
		public IDictionary<Contracts.Common.BriefConnectionState, Image> LargeImage { get; private set; }
		public IDictionary<Contracts.Common.BriefConnectionState, Image> SmallImage { get; private set; }
		#endregion
		#endregion

		#region Private Elements
		private static readonly Dictionary<Contracts.Common.BriefConnectionState, Image> smallImages = new Dictionary<Contracts.Common.BriefConnectionState, Image>()
																										{
																											{Contracts.Common.BriefConnectionState.Connected,Resources.Images.WLAN_Connected_With_Data_40x54},
																											{Contracts.Common.BriefConnectionState.ConnectedNoData,Resources.Images.WLAN_Connected_No_Data_40x54},
																											{Contracts.Common.BriefConnectionState.NotConnected,Resources.Images.WLAN_Not_Connected_40x54},
																											{Contracts.Common.BriefConnectionState.Disabled,Resources.Images.WLAN_Disabled_40x54}
																										};

		private static readonly Dictionary<Contracts.Common.BriefConnectionState, Image> largeImages = new Dictionary<Contracts.Common.BriefConnectionState, Image>()
																										{
																											{Contracts.Common.BriefConnectionState.Connected,Resources.Images.WLAN_Connected_With_Data_60x81},
																											{Contracts.Common.BriefConnectionState.ConnectedNoData,Resources.Images.WLAN_Connected_No_Data_60x81},
																											{Contracts.Common.BriefConnectionState.NotConnected,Resources.Images.WLAN_Not_Connected_60x81},
																											{Contracts.Common.BriefConnectionState.Disabled,Resources.Images.WLAN_Disabled_60x81}
																										};
		#endregion
	}

	/// <summary>
	/// Small indicator that shows at most one symbol, chosen from the connection's
	/// ExtendedInformation.
	/// </summary>
	internal sealed class ExtendedConnectionInformationUIElement : LabelledImage
	{
		private static readonly Image RoamingIndicator = Resources.Images.Roaming_indicator;
		private static readonly Image HomeZoneIndicator = Resources.Images.HomeZone_indicator;
		private static readonly Image AirportEncryptionPadlock = Resources.Images.Airport_encryption_padlock;

		public ExtendedConnectionInformationUIElement( UIElement parentElement )
			: base( parentElement )
		{
		}

		/// <summary>
		/// Image and tooltip are always set together; any ExtendedInformation value other than the
		/// three handled clears both, and OnImageChanged then hides the element.
		/// </summary>
		internal void Update( Contracts.Model.IMainConnection connection )
		{
			switch ( connection.ExtendedInformation )
			{
				case Contracts.Common.ExtendedInformation.Roaming:
					Image = RoamingIndicator;
					// This tooltip is assigned from Resources.Strings directly, while the other
					// two cases resolve their text through StringsResolverProxy.GetString.
					TooltipText = Resources.Strings.TooltipRoamingSymbol;
					break;
				case Contracts.Common.ExtendedInformation.HomeZone:
					Image = HomeZoneIndicator;
					TooltipText = Resources.StringsResolverProxy.GetString( Resources.Strings.TooltipHomezoneSymbol );
					break;
				case Contracts.Common.ExtendedInformation.Secure:
					Image = AirportEncryptionPadlock;
					TooltipText = Resources.StringsResolverProxy.GetString( Resources.Strings.TooltipSecureWLANSymbol );
					break;
				default:
					Image = null;
					TooltipText = null;
					break;
			}
		}

		#region Overriden Properties
		/// <summary>
		/// the elements image is changed
		/// </summary>
		protected override void OnImageChanged( Image newValue )
		{
			// Visibility and size follow the image, so callers never toggle Visible themselves;
			// with an image the element takes the image's exact size.
			base.OnImageChanged( newValue );

			// make visible if an image is present
			if ( Image == null )
			{
				Visible = false;
				return;
			}

			Visible = true;

			// adjust to image size
			Size = Image.Size;
		}
		#endregion
	}

	/// <summary>
	/// Base for throughput elements that draw a rate value above a unit label. Subclasses implement
	/// ExtractRate to set Rate and Unit, and the setters mark the element dirty only when a value
	/// really changes.
	/// </summary>
	internal abstract class UpDownLinkUIElement : UnitAndValueUIElement
	{
		private string rate;
		private string unit;

		/// <summary>
		/// Width sample used to size the rate column; it stands for the widest value text expected.
		/// </summary>
		private const string LargestValue = "999,9";
		
		#region Overriden Methods
		/// <summary>
		/// paint the rate value and the currently selected unit
		/// </summary>
		public override void Update( Contracts.Model.IMainConnection connection )
		{
			// ExtractRate must run after the base update and before the flag is tested, because
			// the Rate and Unit setters are what raise updated.
			base.Update( connection );

			ExtractRate( connection );
			if ( updated )
			{
				// changed since last painting
				Invalidate();
				// Clearing the flag after Invalidate means an unchanged rate on the next Update
				// causes no repaint.
				updated = false;
			}
		}

		/// <summary>
		/// OnPaint
		/// </summary>
		protected override void OnPaint( System.Windows.Forms.PaintEventArgs e )
		{
			// Hidden elements and paint requests whose clip area lies outside this element return
			// before any drawing.
			if ( !VisibleResolved )
			{
				return;
			}

			// check if we need to redraw
			if ( !e.ClipRectangle.IntersectsWith( ClientRectangle ) )
			{
				// no redrawing needed
				return;
			}

			base.OnPaint( e );

			// create string layout
			var layout = new StringLayout( e.Graphics ) { UseRightToLeft = false };

			// Text area is the element's bounds shifted by TextOffset and shrunk by the same
			// amount; for example Left 10, Width 50 and TextOffset.Width 4 give x = 14 and width
			// 46.
			var area = new Rectangle( Left + TextOffset.Width,
									 Top + TextOffset.Height,
									 Width - TextOffset.Width,
									 Height - TextOffset.Height );

			// Rate and unit share one rectangle; the rate sits at the top right and the unit at
			// the bottom right, so both are right-aligned along the same edge.
			layout.DrawString( Rate, valueFont,
								ForeColor, area,
								ContentAlignment.TopRight );


			layout.DrawString( Unit, unitFont,
								ForeColor, area,
								ContentAlignment.BottomRight );
			
		}
		#endregion

		#region Protected Methods
		protected abstract void ExtractRate( Contracts.Model.IMainConnection connection );
		#endregion

		#region Protected Properties
		protected string Rate
		{
			get { return rate; }

			set
			{
				// Setting an equal string, null included, leaves the dirty flag alone.
				if ( rate == value )
					return;

				updated = true;
				rate = value;
			}
		}

		protected string Unit
		{
			get { return unit; }

			set
			{
				if ( unit == value )
					return;

				updated = true;
				unit = value;
			}
		}
		#endregion

		#region Public Properties

		/// <summary>
		/// Pixel width wide enough for the sample value or any unit label, plus one; computed once
		/// in the constructor.
		/// </summary>
		public int LargestStringSize
		{
			get;
			private set;
		}
		#endregion

		public int TextLayoutHeight { get; set; }
		#region Class Constructor
		/// <summary>
		/// Measurement runs in the constructor, so valueFont, unitFont and Graphics from the base
		/// must already be usable here.
		/// </summary>
		protected UpDownLinkUIElement( UIElement parentElement, Image connectedImage, Image disconnectedImage )
			: base( parentElement, connectedImage, disconnectedImage )
		{
			MeasureLargestStringSize();
			
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Keeps the widest of the sample value measured in valueFont and the four unit labels
		/// measured in unitFont. Widths are truncated to int before comparison, then 1 is added;
		/// for example a 41.7 value width and a 38.2 widest unit give 41, then 42.
		/// </summary>
		private void MeasureLargestStringSize()
		{
			try
			{
				if ( LargestStringSize != 0 )
				{
					// already initialized
					return;
				}

				// first limit the size of the measured value, we just need an approximation

				var sizeOfValue = Graphics.MeasureString( LargestValue, valueFont );
				if ( sizeOfValue.Width > LargestStringSize )
				{
					LargestStringSize = (int)sizeOfValue.Width;
				}

				// only 4 units all together are used
				// and the font that is used for it

				string[] units =
					{
						Resources.Strings.LabelUnitBps,
						Resources.Strings.LabelUnitKbps,
						Resources.Strings.LabelUnitMbps,
						Resources.Strings.LabelUnitGbps
					};

				foreach ( var currUnit in units )
				{
					var sizeOfUnit = Graphics.MeasureString( currUnit, unitFont );
					if ( sizeOfUnit.Width > LargestStringSize )
					{
						LargestStringSize = (int)sizeOfUnit.Width;
					}

				}

				// one pixel on left and right side padding
				LargestStringSize += 1;
			}
			catch ( Exception e )
			{
				// A measuring failure is logged and not rethrown, so LargestStringSize keeps
				// whatever width was reached, possibly 0, without the added padding.
				UserInterfaceLog.GetLogger().Log( System.Diagnostics.TraceLevel.Error, e );
			}
		}
		#endregion
	}

	/// <summary>
	/// Star shown only for connections flagged as preferred.
	/// </summary>
	class PreferredStarUIElement : LabelledImage
	{
		private static readonly Image PreferredAirPortStar = Resources.Images.Preferred_AirPort_star;

		public PreferredStarUIElement( UIElement parentElement )
			: base( parentElement )
		{
			TooltipText = Resources.StringsResolverProxy.GetString( Resources.Strings.TooltipPreferredWLANSymbol );
			ImageLayout = System.Windows.Forms.ImageLayout.Center;
			// Starting size before any image arrives; OnImageChanged replaces it with the star
			// image's own size once one is set.
			Size = new Size( 40, 40 );


		}

		internal void Update( Contracts.Model.IMainConnection connection )
		{
			// A non-preferred connection clears the image, which hides the element through
			// OnImageChanged.
			Image = connection.IsPreferred ? PreferredAirPortStar : null;
		}

		/// <summary>
		/// the elements image is changed
		/// </summary>
		protected override void OnImageChanged( Image newValue )
		{
			base.OnImageChanged( newValue );

			// make visible if an image is present
			if ( Image == null )
			{
				Visible = false;
				return;
			}

			Visible = true;

			// adjust to image size
			Size = Image.Size;
		}
	}


	/// <summary>
	/// Dial-up has state images but no signal-strength images.
	/// </summary>
	internal sealed class DialUpConnectionImages : IImageProvider
	{
		/// <summary>
		/// Class constructor
		/// </summary>
		public DialUpConnectionImages()
		{
			SmallImage = smallImages;
			LargeImage = largeImages;
		}

		#region IImageProvider Members

		/// <summary>
		/// Always returns null, so callers must allow for no signal image with dial-up.
		/// </summary>
		public Image GetSignalStrengthImage( SignalStrength signalStrength )
		{
			return null;
		}
		#region Public Properties
		public IDictionary<Contracts.Common.BriefConnectionState, Image> LargeImage { get; private set; }
		public IDictionary<Contracts.Common.BriefConnectionState, Image> SmallImage { get; private set; }
		#endregion
		#endregion

		#region Private Elements
		private static readonly Dictionary<Contracts.Common.BriefConnectionState, Image> smallImages = new Dictionary<Contracts.Common.BriefConnectionState, Image>()
																										{
																											{Contracts.Common.BriefConnectionState.Connected,Resources.Images.Fix_Dial_Up_Connected_With_Data_40x54},
																											{Contracts.Common.BriefConnectionState.ConnectedNoData,Resources.Images.Fix_Dial_Up_Connected_No_Data_ani_40x54},
																											{Contracts.Common.BriefConnectionState.NotConnected,Resources.Images.Fix_Dial_Up_Not_Connected_40x54},
																											{Contracts.Common.BriefConnectionState.Disabled,Resources.Images.Fix_Dial_Up_Disabled_40x54}
																										};

		private static readonly Dictionary<Contracts.Common.BriefConnectionState, Image> largeImages = new Dictionary<Contracts.Common.BriefConnectionState, Image>()
																										{
																											{Contracts.Common.BriefConnectionState.Connected,Resources.Images.Fix_Dial_Up_Connected_With_Data_60x81},
																											{Contracts.Common.BriefConnectionState.ConnectedNoData,Resources.Images.Fix_Dial_Up_Connected_No_Data_ani_60x81},
																											{Contracts.Common.BriefConnectionState.NotConnected,Resources.Images.Fix_Dial_Up_Not_Connected_60x81},
																											{Contracts.Common.BriefConnectionState.Disabled,Resources.Images.Fix_Dial_Up_Disabled_60x81}
																										};
		#endregion
	}
	/// <summary>
	/// Contains the default label, a custom label based on the connection type strength and a label that represent the state of the connection.
	/// </summary>	
	/// <remarks>All labels have the same texts with different connection type but the same style!</remarks>
	/// <seealso cref="LanConnectionImages"/>
	/// <seealso cref="MobileConnectionImages"/>
	/// <seealso cref="AirportConnectionImages"/>
	/// <seealso cref="LabelledImage"/>
	internal sealed class Labels
	{

		/// <summary>
		/// Built once in the static constructor and shared by every caller of ImageLabels.
		/// </summary>
		public static LanConnectionImages LanImages;
		public static MobileConnectionImages MobileImages;
		public static AirportConnectionImages AirportImages;
		public static WebSessionsConnectionImages WebSessionsImages;
		public static DialUpConnectionImages DialUpImages;

		/// <summary>
		/// Runs before the first use of Labels, so every provider field is set before ImageLabels
		/// can return one.
		/// </summary>
		static Labels()
		{
			// labels are hard-coded
			LanImages = new LanConnectionImages();
			MobileImages = new MobileConnectionImages();
			AirportImages = new AirportConnectionImages();

			WebSessionsImages = new WebSessionsConnectionImages();
			DialUpImages = new DialUpConnectionImages();
		}
		/// <summary>
		/// Helper function to provide the correct image provider
		/// </summary>
		public static IImageProvider ImageLabels( ServiceType mode )
		{
			// Maps each service type to its shared provider; Wifi returns the web sessions
			// provider, and any unlisted value falls back to the LAN provider rather than null.
			switch ( mode )
			{
				case ServiceType.Mobile:       // mobile broadband service
					return MobileImages;
				case ServiceType.Wifi: // web sessions service
					return WebSessionsImages;
				case ServiceType.Airport: // airport service
					return AirportImages;
				case ServiceType.Lan:
					return LanImages;
				case ServiceType.DialUp:
					return DialUpImages;
			}

			return LanImages;
		}
	}
}
