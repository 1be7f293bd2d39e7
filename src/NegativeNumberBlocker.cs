/*
 * Removes a leading minus sign from the InputField on the same object each time its value changes,
 * so its text never starts with '-'.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex
{
	[RequireComponent(typeof(InputField))]
	public class NegativeNumberBlocker : MonoBehaviour
	{
		[UsedImplicitly]
		public void OnValueChanged(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				if (value[0].Equals('-'))
				{
					// Setting the text raises the change event again, which checks the new value
					// too.
					_field.text = value.Remove(0, 1);
				}
			}
		}

		private void Awake()
		{
			_field = GetComponent<InputField>();
		}
		
		private InputField _field;
	}
}
