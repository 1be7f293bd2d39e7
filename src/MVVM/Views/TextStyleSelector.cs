/*
 * Maps a FontStyle onto two toggles, one for bold and one for italic. It turns a change of either
 * toggle back into a single FontStyle, which it raises through a serializable UnityEvent. SetValue
 * pushes a style into the toggles. The two callbacks each read the other toggle's current state to
 * combine both flags before invoking the event.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TelneMex.MVVM.Views
{
	public class TextStyleSelector : MonoBehaviour
	{
		#region inner type

		[System.Serializable]
		public class FontStyleSelectedEvent : UnityEvent<FontStyle>
		{
		}

		#endregion

		#region fields

		[SerializeField]
		private Toggle _boldStyleToggle;

		[SerializeField]
		private Toggle _italicStyleToggle;

		[SerializeField]
		[CanBeNull] private FontStyleSelectedEvent _onValueChanged;

		#endregion

		#region public methods

		public void SetValue(FontStyle value)
		{
			// BoldAndItalic turns both toggles on, Normal turns both off, and Bold or Italic turns
			// on only its own toggle.
			_boldStyleToggle.isOn = value == FontStyle.Bold || value == FontStyle.BoldAndItalic;
			_italicStyleToggle.isOn = value == FontStyle.Italic || value == FontStyle.BoldAndItalic;
		}

		#endregion		

		#region callbacks

		[UsedImplicitly]
		public void BoldTriggerWasChanged(bool value)
		{
			// With no event assigned, the callback returns before reading the other toggle.
			if (_onValueChanged == null)
			{
				return;
			}

			var result = FontStyle.Normal;
			// For example, bold turned on while italic is on gives BoldAndItalic, and bold turned
			// off while italic is on gives Italic.
			if (value && _italicStyleToggle.isOn)
			{
				result = FontStyle.BoldAndItalic;
			}
			else if (value)
			{
				result = FontStyle.Bold;
			}
			else if (_italicStyleToggle.isOn)
			{
				result = FontStyle.Italic;
			}

			_onValueChanged.Invoke(result);
		}

		[UsedImplicitly]
		public void ItalicTriggerWasChanged(bool value)
		{
			if (_onValueChanged == null)
			{
				return;
			}

			var result = FontStyle.Normal;
			// Mirrors the bold callback with the roles swapped, so either toggle yields the same
			// four combinations.
			if (value && _boldStyleToggle.isOn)
			{
				result = FontStyle.BoldAndItalic;
			}
			else if (value)
			{
				result = FontStyle.Italic;
			}
			else if (_boldStyleToggle.isOn)
			{
				result = FontStyle.Bold;
			}

			_onValueChanged.Invoke(result);
		}

		#endregion
	}
}
