/*
 * Defines a large ribbon state tool whose caption, image and tooltips come from resources and
 * which keeps the option set it is given in OptionSetInternal. Infragistics copies tools through
 * Clone, which builds a bare instance from the key and then calls InitializeFrom, so the copy also
 * becomes first in its group.
 */
using System.Drawing;

using Galrotro.Contracts.View;
using Galrotro.View.Shared;
using Galrotro.View.Commands;
using Galrotro.Data;
using Galrotro.Contracts.Model;
using Infragistics.Win.UltraWinToolbars;

namespace Galrotro.View.Status
{
	/// <summary>
	/// Ribbon state tool that switches ABC on
	/// </summary>
	internal class AbcOnTool : StateTool
	{
		#region Constructor
		/// <summary>
		/// Registers under the fixed KEY so every instance and clone of this tool shares one
		/// toolbar key.
		/// </summary>
		public AbcOnTool( IToolbar toolbar, IOptionSet optionSet )
			:
			base( AbcOnTool.KEY, toolbar )
		{
			OptionSetInternal = optionSet;

			// set decoration
			Decoration.Caption = Resources.StringsResolverProxy.GetString( Resources.Strings.AbcOnToolName );
			Decoration.Image = Resources.Images.ABC_On_32x32;
			Decoration.TooltipTitle = Resources.StringsResolverProxy.GetString( Resources.Strings.AbcOnTooltipTitle );
			Decoration.Tooltip = Resources.StringsResolverProxy.GetString( Resources.Strings.AbcOnTooltip );
			ToolSize = RibbonToolSize.Large;
		}

		/// <summary>
		/// Used only by Clone, where base.InitializeFrom supplies the rest of the state.
		/// </summary>
		private AbcOnTool( string key )
			: base( key )
		{
		}
		#endregion

		#region Infragistics method overrides
		protected override ToolBase Clone( bool cloneNewInstance )
		{
			var clone = new AbcOnTool( Key );
			clone.InitializeFrom( this, cloneNewInstance );
			return clone;
		}

		/// <summary>
		/// IsFirstInGroup is set only after the base copy, so the copied values cannot overwrite
		/// it; with no InstanceProps, nothing is marked.
		/// </summary>
		protected override void InitializeFrom( ToolBase sourceTool, bool cloneNewInstance )
		{
			base.InitializeFrom( sourceTool, cloneNewInstance );

			if ( InstanceProps == null )
			{
				return;
			}
			InstanceProps.IsFirstInGroup = true;
		}

		#endregion
		private const string KEY = "StatusRibbonTab.Abc.On";
	}
}
