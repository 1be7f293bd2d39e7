/*
 * Binds one menu option's label and click callback; old click listeners are removed first, so a
 * reused option fires only its newest callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace TelneMex.Views.PixabayVideo
{
	internal class PixabayVideoCellContextOption : MonoBehaviour, IPixabayVideoCellContextOption
	{
		[SerializeField]
		private Button _button;

		[SerializeField]
		private Text _nameLabel;

		public void Set(string optionName, Action callback)
		{
			_nameLabel.text = optionName;
			_button.onClick.RemoveAllListeners();
			_button.onClick.AddListener(callback.Invoke);
		}
	}
}
