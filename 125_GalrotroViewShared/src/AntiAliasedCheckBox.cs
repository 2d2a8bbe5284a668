namespace Galrotro.View.Shared
{
	#region Using Directives

	using System.Windows.Forms;

	#endregion

	/// <summary>
	/// Creating an anti-aliased checkbox from the simple windows checkbox
	/// </summary>
	public class AntiAliasedCheckBox : CheckBox
	{
		#region Protected Methods

		/// <summary>
		/// Applies the shared text rendering hint before the standard checkbox painting.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.TextRenderingHint = Fonts.GetFonts().TextRenderingHint;
			base.OnPaint(e); 
		}
		#endregion
	}
}
