/*
 * Shows three toggles for left, center and right text alignment and reports the chosen one as an
 * upper-row TextAnchor through a serializable UnityEvent. SetValue turns on only the matching
 * toggle, so an anchor outside the upper row turns all three off.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TelneMex.Views
{
	public class TextAlignmentSelector : MonoBehaviour
	{
		#region inner types

		[System.Serializable]
		public class TextAlignmentSelectedEvent : UnityEvent<TextAnchor>
		{
		}

		#endregion

		#region fields

		[SerializeField]
		private Toggle _leftToggle;

		[SerializeField]
		private Toggle _middleToggle;

		[SerializeField]
		private Toggle _rightToggle;

		[SerializeField]
		[CanBeNull] private TextAlignmentSelectedEvent _onValueChanged;

		#endregion

		#region public methods

		public void SetValue(TextAnchor value)
		{
			// Each toggle compares against one exact anchor, so, for example, MiddleLeft leaves
			// every toggle off.
			_leftToggle.isOn = value == TextAnchor.UpperLeft;
			_middleToggle.isOn = value == TextAnchor.UpperCenter;
			_rightToggle.isOn = value == TextAnchor.UpperRight;
		}

		#endregion

		#region callbacks

		[UsedImplicitly]
		public void LeftTriggerWasChanged(bool value)
		{
			if (_onValueChanged == null)
			{
				return;
			}

			// A toggle turning off raises nothing, so moving from one option to another reports
			// only the newly selected anchor.
			if (!value)
			{
				return;
			}

			_onValueChanged.Invoke(TextAnchor.UpperLeft);
		}

		[UsedImplicitly]
		public void MiddleTriggerWasChanged(bool value)
		{
			if (_onValueChanged == null)
			{
				return;
			}

			if (!value)
			{
				return;
			}

			_onValueChanged.Invoke(TextAnchor.UpperCenter);
		}

		[UsedImplicitly]
		public void RightTriggerWasChanged(bool value)
		{
			if (_onValueChanged == null)
			{
				return;
			}

			if (!value)
			{
				return;
			}

			_onValueChanged.Invoke(TextAnchor.UpperRight);
		}

		#endregion
	}
}
