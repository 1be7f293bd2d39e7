using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TelneMex.Views.PixabayVideo
{
	internal class PixabayVideoCellContext : MonoBehaviour, IPixabayVideoCellContext
	{
		[SerializeField]
		private RectTransform _content;

		[SerializeField]
		private GameObject _optionTemplate;

		private readonly List<GameObject> _options = new List<GameObject>();

		public void Set(IEnumerable<string> select, Action<int> action)
		{
			var selectArray = select.ToArray();
			int index = 0;
			for (; index < selectArray.Length; index++)
			{
				var optionIndex = index;
				if (_options.Count > index)
				{
					var optionView = _options[index].GetComponent<IPixabayVideoCellContextOption>();
					optionView.Set(selectArray[index], ()=>action(optionIndex));
				}
				else
				{
					var newOptionView = Instantiate(_optionTemplate, _content, false);
					newOptionView.SetActive(true);
					var optionView = newOptionView.GetComponent<IPixabayVideoCellContextOption>();
					_options.Add(newOptionView);
					optionView.Set(selectArray[index], ()=>action(optionIndex));
				}
			}

			if (selectArray.Length >= _options.Count)
			{
				return;
			}
			
			for (; index < _options.Count; index++)
			{
				Destroy(_options[index]);
			}
				
			_options.RemoveRange(selectArray.Length, _options.Count - selectArray.Length);
		}
	}
}
