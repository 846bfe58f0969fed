/*
 * Arranges a panel's child controls in a single column or row, spaced by their sizes.
 */
using Microsoft.Xna.Framework;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace UserInterfaceSample.Controls
{
	#region PanelControl

	public class PanelControl : Control
	{
		/// <summary>
		/// Stacks children top to bottom at xMargin; with yMargin 10, spacing 5 and heights 20 and
		/// 30, children sit at y 10 and 35.
		/// </summary>
		public void LayoutColumn (float xMargin, float yMargin, float ySpacing)
		{
			float y = yMargin;
			for (int i = 0; i < ChildCount; i++)
			{
				Control child = this[i];
				child.Position = new Vector2 { X = xMargin, Y=y };
				y += child.Size.Y + ySpacing;
			}
			InvalidateAutoSize();
		}

		/// <summary>
		/// Same as LayoutColumn, but places children left to right using their widths.
		/// </summary>
		public void LayoutRow (float xMargin, float yMargin, float xSpacing)
		{
			float x = xMargin;
			for (int i = 0; i < ChildCount; i++)
			{
				Control child = this[i];
				child.Position = new Vector2 { X=x, Y=yMargin };
				x += child.Size.X + xSpacing;
			}
			InvalidateAutoSize();
		}
	}

	#endregion
}
