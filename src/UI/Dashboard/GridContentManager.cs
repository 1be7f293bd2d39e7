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
			Invoke("UpdateGridContentSize", 0.1f);
		}
		
		private void UpdateGridContentSize()
		{
			if (gridLayout.constraint == GridLayoutGroup.Constraint.FixedColumnCount)
			{
				var number = 1;
				if (flexibleSpacing)
				{
					number = number + (int)
						((viewportTransform.rect.width - gridElementWidth - horizontalPadding) /
						(gridElementWidth + minSpacing));
					gridLayout.constraintCount = number;
					var num = viewportTransform.rect.width - gridElementWidth * number - horizontalPadding;
					if (number > 1)
					{
						var x = num / (number - 1);
						gridLayout.spacing = new Vector2(x, gridLayout.spacing.y);
					}
					return;
				}
				
				number = number + (int)
					((viewportTransform.rect.width - gridElementWidth - horizontalPadding) /
					(gridElementWidth + offsetWidth));
				gridLayout.constraintCount = number;
			}
			else if (gridLayout.constraint == GridLayoutGroup.Constraint.FixedRowCount)
			{
				var number2 = 1;
				if (flexibleSpacing)
				{
					number2 = number2 + (int) ((viewportTransform.rect.height - gridElementHeight - verticalPadding) /
								 (gridElementHeight + minSpacing));
					gridLayout.constraintCount = number2;
					var num2 = viewportTransform.rect.height - gridElementHeight * number2 - verticalPadding;
					if (number2 > 1)
					{
						var y = num2 / (number2 - 1);
						gridLayout.spacing = new Vector2(gridLayout.spacing.x, y);
					}
					return;
				}

				number2 = number2 + (int) ((viewportTransform.rect.height - gridElementHeight - verticalPadding) /
							 (gridElementHeight + offsetHeight));
				gridLayout.constraintCount = number2;
			}
		}
	}
}
