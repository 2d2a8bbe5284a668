/*
 * Enumerates three states: fading in, fading out, or not fading.
 */
namespace Galrotro.View.SecondaryWindows
{
    internal enum FadeDirection
    {
        FadeIn,
        FadeOut,
        NotFading
    }
}
