/*
 * Builds a typed text pattern from keyboard input each frame and treats backspace characters as
 * deletions. It raises _onChanged with the new pattern only when the text really changes.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;

namespace TelneMex.UI
{
	public class PatternInput : MonoBehaviour, IPatternInput
	{
		[Serializable]
		public class PatternInputWasChanged : UnityEvent<string>
		{
		}

		public string Pattern
		{
			get { return _pattern; }
			set { _pattern = value; }
		}

		public void SetEnable(bool value)
		{
			enabled = value;
		}

		private const char _BACKSPACE_CODE = (char)8;

		[NotNull]
		private string _pattern = string.Empty;

		[SerializeField]
		private PatternInputWasChanged _onChanged;

		void Update()
		{
			ProcessInputString(Input.inputString);
		}

		private void ProcessInputString(string inputString)
		{
			if (string.IsNullOrEmpty(inputString))
			{
				return;
			}

			var patternLenght = Pattern.Length;
			var newPattern = _pattern + inputString;
			
			// Only newly typed characters are scanned. A backspace removes itself and the
			// character before it; example: "ab" plus backspace gives "a", with i stepping back so
			// the next character is checked at the right index. A leading backspace removes just
			// itself.
			for (var i = patternLenght; i < newPattern.Length; i++)
			{
				if (newPattern[i] != _BACKSPACE_CODE)
				{
					continue;
				}

				var charactersToRemove = 1 + (i == 0 ? 0 : 1);
				var deleteFrom = i == 0 ? 0 : --i;
				i--;

				newPattern = newPattern.Remove(deleteFrom, charactersToRemove);
			}

			// Input made only of backspaces on an empty pattern leaves the text unchanged and
			// raises no event.
			if (string.Equals(_pattern, newPattern))
			{
				return;
			}

			_pattern = newPattern;
			if (_onChanged == null)
			{
				return;
			}

			_onChanged.Invoke(newPattern);
		}
	}
}
