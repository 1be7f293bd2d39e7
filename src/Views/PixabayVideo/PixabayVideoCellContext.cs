/*
 * Fills a size menu with one option button per name. Option objects from earlier calls are reused,
 * missing ones are created from the template, and surplus ones are destroyed.
 */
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

		public void Set(IEnumerable<string> optionNames, Action<int> action)
		{
			var optionNameArray = optionNames.ToArray();
			int index = 0;
			for (; index < optionNameArray.Length; index++)
			{
				// A copy of index made on each pass, so each closure reports its own position
				// instead of the loop's final value.
				var optionIndex = index;
				if (_options.Count > index)
				{
					var optionView = _options[index].GetComponent<IPixabayVideoCellContextOption>();
					optionView.Set(optionNameArray[index], ()=>action(optionIndex));
				}
				else
				{
					var newOptionView = Instantiate(_optionTemplate, _content, false);
					newOptionView.SetActive(true);
					var optionView = newOptionView.GetComponent<IPixabayVideoCellContextOption>();
					_options.Add(newOptionView);
					optionView.Set(optionNameArray[index], ()=>action(optionIndex));
				}
			}

			// Example: 5 old options and 3 names leave index at 3; options 3 and 4 are destroyed,
			// and RemoveRange(3, 2) drops them from the list.
			if (optionNameArray.Length >= _options.Count)
			{
				return;
			}
			
			for (; index < _options.Count; index++)
			{
				Destroy(_options[index]);
			}
				
			_options.RemoveRange(optionNameArray.Length, _options.Count - optionNameArray.Length);
		}
	}
}
