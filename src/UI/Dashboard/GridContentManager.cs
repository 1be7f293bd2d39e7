/*
 * Recomputes the column or row count of a GridLayoutGroup when the viewport resizes, using the
 * cell size, spacing and padding read in Start. With flexible spacing it fits as many cells as
 * possible with minSpacing between them and spreads the leftover space evenly. Otherwise it keeps
 * the layout's own spacing.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace TelneMex.UI.Dashboard
{
	public class GridContentManager : MonoBehaviour
	{
		[SerializeField]
		private bool flexibleSpacing;
		
		[SerializeField]
		private GridLayoutGroup gridLayout;
		
		private float gridElementHeight = 225f;

		private float gridElementWidth = 275f;
		
		private float horizontalPadding;

		[SerializeField]
		private float minSpacing = 5f;

		private float offsetHeight = 35f;

		private float offsetWidth = 35f;
		
		[FormerlySerializedAs("contentTransform")]
		[SerializeField]
		private RectTransform viewportTransform;

		private float verticalPadding;
		
		public void Start()
		{
			gridElementWidth = gridLayout.cellSize.x;
			gridElementHeight = gridLayout.cellSize.y;
			offsetWidth = gridLayout.spacing.x;
			offsetHeight = gridLayout.spacing.y;
			horizontalPadding = gridLayout.padding.left + gridLayout.padding.right;
			verticalPadding = gridLayout.padding.top + gridLayout.padding.bottom;
		}
		
		public void OnRectTransformDimensionsChange()
		{
			// The recount runs 0.1 seconds later through Invoke, which calls the method by its
			// name.
			Invoke("UpdateGridContentSize", 0.1f);
		}
		
		private void UpdateGridContentSize()
		{
			// Only fixed column or fixed row constraints are adjusted; a flexible constraint is
			// left as it is.
			if (gridLayout.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
			{
				var columnCount = 1;
				if (flexibleSpacing)
				{
					// Example: a viewport 900 wide, cells 275, padding 20 and minSpacing 5 give 1
					// + (int)(605 / 280) = 3 columns. The free width is 900 - 825 - 20 = 55, so
					// the spacing becomes 27.5.
					columnCount = columnCount + (int)
						((viewportTransform.rect.width - gridElementWidth - horizontalPadding) /
						(gridElementWidth + minSpacing));
					gridLayout.constraintCount = columnCount;
					var freeWidth = viewportTransform.rect.width - gridElementWidth * columnCount - horizontalPadding;
					// With a single column no spacing is computed, which also avoids a division by
					// zero.
					if (columnCount > 1)
					{
						var x = freeWidth / (columnCount - 1);
						gridLayout.spacing = new Vector2(x, gridLayout.spacing.y);
					}
					return;
				}
				
				columnCount = columnCount + (int)
					((viewportTransform.rect.width - gridElementWidth - horizontalPadding) /
					(gridElementWidth + offsetWidth));
				gridLayout.constraintCount = columnCount;
			}
			else if (gridLayout.constraint == GridLayoutGroup.Constraint.FixedRowCount)
			{
				var rowCount = 1;
				if (flexibleSpacing)
				{
					// Rows use the same formula with height, vertical padding and the vertical
					// spacing.
					rowCount = rowCount + (int) ((viewportTransform.rect.height - gridElementHeight - verticalPadding) /
								 (gridElementHeight + minSpacing));
					gridLayout.constraintCount = rowCount;
					var freeHeight = viewportTransform.rect.height - gridElementHeight * rowCount - verticalPadding;
					if (rowCount > 1)
					{
						var y = freeHeight / (rowCount - 1);
						gridLayout.spacing = new Vector2(gridLayout.spacing.x, y);
					}
					return;
				}

				rowCount = rowCount + (int) ((viewportTransform.rect.height - gridElementHeight - verticalPadding) /
							 (gridElementHeight + offsetHeight));
				gridLayout.constraintCount = rowCount;
			}
		}
	}
}
