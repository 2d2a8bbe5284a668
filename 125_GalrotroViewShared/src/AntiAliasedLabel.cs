namespace Galrotro.View.Shared
{
	#region Using Directives

	using System.Windows.Forms;

	#endregion

	/// <summary>
	/// Creating an anti-aliased label from the simple windows label
	/// </summary>
	public class AntiAliasedLabel : Label
	{
		#region Protected Methods

		/// <summary>
		/// Applies the shared text rendering hint before the label draws its text.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.TextRenderingHint = Fonts.GetFonts().TextRenderingHint;
			base.OnPaint(e); 
		}

		#endregion
	}
}
