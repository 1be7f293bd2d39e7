namespace UnityEngine.UI
{
	[AddComponentMenu("UI/Loop Vertical Scroll Rect", 51)]
	[DisallowMultipleComponent]
	public class LoopVerticalScrollRect : LoopScrollRect
	{
		protected override float GetSize (RectTransform item)
		{
			float size = contentSpacing;
			if (m_GridLayout != null) {
				size += m_GridLayout.cellSize.y;
			} else {
				size += LayoutUtility.GetPreferredHeight (item);
			}
			return size;
		}

		protected override float GetDimension (Vector2 vector)
		{
			return vector.y;
		}

		protected override Vector2 GetVector (float value)
		{
			return new Vector2 (0, value);
		}

		protected override void Awake ()
		{
			base.Awake ();

			directionSign = -1;

			GridLayoutGroup layout = content.GetComponent<GridLayoutGroup> ();
			if (layout != null && layout.constraint != GridLayoutGroup.Constraint.FixedColumnCount) {
				Debug.LogError ("[LoopHorizontalScrollRect] unsupported GridLayoutGroup constraint");
			}
		}

		protected override bool UpdateItems (Bounds viewBounds, Bounds contentBounds)
		{
			bool changed = false;
			if (viewBounds.min.y < contentBounds.min.y) {
				// add content at end
				// --------- viewbounds
				// --------- contentBounds
				// ----------------- expected viewBounds
				// --------- real viewBounds when scroll to bottom

				// |  |  |  |  #  |  |  |  @
				// |  #  |  |  |  #  |  @  |
				// |  #  |  |  |  |  @  |  |
				// |  #  |  @  |  |  |  |  |
				// #  |  @  |  |  |  |  |  |

				// @ means added items when calling NewItemAtEnd
				// # means removed items when calling DeleteItemAtStart
				// | is item

				float size = NewItemAtEnd ();
				// avoid add too many items in one frame
				float totalSize = size;
				while (size > 0 && viewBounds.min.y < contentBounds.min.y - totalSize) {
					size = NewItemAtEnd ();
					totalSize += size;
				}
				if (totalSize > 0) {
					changed = true;
				}
			} else if (viewBounds.min.y > contentBounds.min.y + threshold) {
				// delete items from end if they are not visible
				// content.y += deletedSize
				// --------- viewbounds
				// --------- contentBounds
				// ----------------- expected contentBounds

				// using viewbounds in case there are not enough content to scroll
				// before: after = viewbounds:contentBounds.min.y
				// |  |  |  |  #  |  |  |  #
				// #  |  |  |  #  |  @  |  @
				// |  #  |  |  |  |  @  |  |
				// |  #  |  @  |  !  !  !  !
				// |  #  |  |  !  !  !  !  !
				// #  |  @  |  !  !  !  !  !

				// @ means added items when calling NewItemAtStart
				// # means removed items when calling DeleteItemAtEnd
				// ! means moved items due to content's position changed
				float size = DeleteItemAtEnd ();
				// avoid delete too many items in one frame
				float totalSize = size;
				while (size > 0 && viewBounds.min.y > contentBounds.min.y + threshold + totalSize) {
					size = DeleteItemAtEnd ();
					totalSize += size;
				}
				if (totalSize > 0) {
					changed = true;
				}

			}

			if (viewBounds.max.y > contentBounds.max.y) {
				// add items at begining
				// ----------------- viewbounds
				// --------- contentBounds
				// --------- expected viewBounds when all items are filled

				// before: after = viewbounds:contentBounds.max.y
				// @  |  #  |  |  |  !  !  !  !
				// |  @  |  #  |  |  !  !  !  !
				// |  |  @  |  #  |  !  !  !  !
				// |  |  |  @  |  #  |  |  |  !
				// |  |  |  |  @  |  |  |  |  |

				// @ means added items when calling NewItemAtStart
				// # means removed items when calling DeleteItemAtEnd
				// ! means moved items due to content's position changed
				float size = NewItemAtStart ();
				// avoid add too many items in one frame
				float totalSize = size;
				while (size > 0 && viewBounds.max.y > contentBounds.max.y + totalSize) {
					size = NewItemAtStart ();
					totalSize += size;
				}
				if (totalSize > 0) {
					changed = true;
				}
			} else if (viewBounds.max.y < contentBounds.max.y - threshold) {
				// delete items if they are not visible
				// content.y -= deletedSize
				// ----------------- viewbounds
				// --------- contentBounds
				// ----------------- expected viewBounds
				// before: after = viewbounds:contentBounds.max.y
				// !  ***********  |  |  |  #  |  |  |  #
				// !  ***********  |  #  |  |  |  #  |  @
				// !  ***********  |  #  |  @  |  |  |  |
				// !  ***********  |  #  |  |  @  |  |  |
				// #  |  @  |  |  |  @  |  !  !  !  !  !

				// @ means added items when calling NewItemAtStart
				// # means removed items when calling DeleteItemAtEnd
				// ! means moved items due to content's position changed
				float size = DeleteItemAtStart ();
				// avoid delete too many items in one frame
				float totalSize = size;
				while (size > 0 && viewBounds.max.y < contentBounds.max.y - threshold - totalSize) {
					size = DeleteItemAtStart ();
					totalSize += size;
				}
				if (totalSize > 0) {
					changed = true;
				}
			}
			return changed;
		}
	}
}
