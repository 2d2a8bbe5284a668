/*
 * Chooses the fit test that matches an ellipsis option for a given drawing surface, font and
 * target rectangle. A null result means no fitting is done: the option is None, or the rectangle
 * has a negative width or height. An unknown option value throws ArgumentOutOfRangeException.
 */
using System;
using System.Drawing;
using JetBrains.Annotations;
using Galrotro.Windows.Gdi;

namespace Galrotro.View.Shared
{
	internal class StringFitTestFactory
	{
		[CanBeNull]
		public IStringFitTest Create (EllipsisModificationOptions option, Graphics graphics, Font font, Rectangle rectangle)
		{
			if (rectangle.Width < 0 || rectangle.Height < 0)
			{
				return null;
			}

			switch (option)
			{
				case EllipsisModificationOptions.None:
					return null;
				case EllipsisModificationOptions.WidthOnly:
					return new WidthFitTest (graphics, font, rectangle);
				case EllipsisModificationOptions.FillHeight:
					return new HeightAndWidthFitTest (graphics, font, rectangle);
				case EllipsisModificationOptions.LimitLines:
					return new LimitLinesFitTest (graphics, font, rectangle);
				default:
					throw new ArgumentOutOfRangeException ("option");
			}
		}

	}
}
