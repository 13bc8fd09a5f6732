/*
 * Extends the uGUI grid layout so that cells stretch to fill the rect along one axis. Before each
 * base layout pass it recomputes cellSize from the rect size, padding, spacing and
 * constraintCount. Example: a width of 500, padding of 10 on each side, spacing of 20 and 3
 * columns give cells (500 − (20 + 40)) / 3 ≈ 146.7 wide.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Sniper.Menu.CustomUI
{
	public class GridLayoutDynamic : GridLayoutGroup
	{
		public enum ExpandType { Horizontal, Vertical, None}
		public ExpandType ChildExpand;
		
		public override void CalculateLayoutInputHorizontal()
		{
			Vector2 parentSize = rectTransform.rect.size;

			Vector2 childSize = cellSize;
			if (ChildExpand == ExpandType.Horizontal)
				childSize.x = (parentSize.x - (padding.left + padding.right + spacing.x * (constraintCount - 1))) / constraintCount;
			
			cellSize = childSize;
			
			base.CalculateLayoutInputHorizontal();
		}
		
		public override void CalculateLayoutInputVertical()
		{
			Vector2 parentSize = rectTransform.rect.size;
			
			Vector2 childSize = cellSize;
			if (ChildExpand == ExpandType.Vertical)
				childSize.y = (parentSize.y - (padding.top + padding.bottom + spacing.y * (constraintCount - 1))) / constraintCount;
			
			cellSize = childSize;
			
			base.CalculateLayoutInputVertical();
		}
	}
}
