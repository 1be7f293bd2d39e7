/*
 * Shows and edits a search filter for video search through dropdowns, numeric fields and toggles.
 * Awake fills each dropdown from the keys of a label-to-value dictionary. SetData copies a
 * filter's values into the controls and then subscribes the controls so that each change is
 * written straight back into that same filter object. The subscriptions last until the component
 * is disabled. GoBack hides the window and then sends the filter through the command given by
 * SetCommand.
 */
#region

using System.Collections.Generic;
using System.Linq;
using TelneMex.Models.PixabayVideo;
using JetBrains.Annotations;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

#endregion

namespace TelneMex.Views.PixabayVideo
{
    public class PixabaySearchVideoFilterView : MonoBehaviour, IWindowHidden, ICommandReceiver, IPixabayVideoFilterProcessor
    {
        [SerializeField] private Dropdown _categoryDropdown;
        /// <summary>
        /// Stays null when SetCommand receives a command of another type argument, and GoBack then
        /// only hides the window.
        /// </summary>
        private ReactiveCommand<PixabaySearchVideoFilter> _command;

        [SerializeField] private Toggle _editorsChoiceToggle;

        private PixabaySearchVideoFilter _filter;

        [SerializeField] private Dropdown _languageDropdown;

        [SerializeField] private InputField _minHeightField;
        [SerializeField] private InputField _minWidthField;

        [SerializeField] private Dropdown _orderDropdown;

        [SerializeField] private Toggle   _safeSearchToggle;
        [SerializeField] private Dropdown _videoTypeDropdown;

        /// <summary>
        /// Keys are the dropdown labels and values go into the filter. The label any maps to an
        /// empty string, and every other label maps to itself.
        /// </summary>
        private readonly Dictionary<string, string> _categoryCollection = new Dictionary<string, string>
        {
            {"any", string.Empty},
            {"fashion", "fashion"},
            {"nature", "nature"},
            {"backgrounds", "backgrounds"},
            {"science", "science"},
            {"education", "education"},
            {"people", "people"},
            {"feelings", "feelings"},
            {"religion", "religion"},
            {"health", "health"},
            {"places", "places"},
            {"animals", "animals"},
            {"industry", "industry"},
            {"food", "food"},
            {"computer", "computer"},
            {"sports", "sports"},
            {"transportation", "transportation"},
            {"travel", "travel"},
            {"buildings", "buildings"},
            {"business", "business"},
            {"music", "music"}
        };

        /// <summary>
        /// Labels are language names and values are two-letter language codes, such as English to
        /// en.
        /// </summary>
        private readonly Dictionary<string, string> _languageCollection = new Dictionary<string, string>
        {
            {"English", "en"},
            {"Czech", "cs"},
            {"Danish", "da"},
            {"German", "de"},
            {"Spanish", "es"},
            {"French", "fr"},
            {"Indonesian", "id"},
            {"Italian", "it"},
            {"Hungarian", "hu"},
            {"Dutch", "nl"},
            {"Norwegian", "no"},
            {"Polish", "pl"},
            {"Portuguese", "pt"},
            {"Romanian", "ro"},
            {"Slovak", "sk"},
            {"Finnish", "fi"},
            {"Swedish", "sv"},
            {"Turkish", "tr"},
            {"Vietnamese", "vi"},
            {"Thai", "th"},
            {"Bulgarian", "bg"},
            {"Russian", "ru"},
            {"Greek", "el"},
            {"Japanese", "ja"},
            {"Korean", "ko"},
            {"Chinese", "zh"}
        };

        private readonly Dictionary<string, string> _sortOrderCollection = new Dictionary<string, string>
        {
            {"popular", "popular"},
            {"latest", "latest"}
        };

        private readonly Dictionary<string, string> _videoTypeCollection = new Dictionary<string, string>
        {
            {"all", "all"},
            {"film", "film"},
            {"animation", "animation"}
        };

        /// <inheritdoc />
        public void SetCommand<T>(ReactiveCommand<T> command)
        {
            _command = command as ReactiveCommand<PixabaySearchVideoFilter>;
        }

        /// <inheritdoc />
        public void SetData(PixabaySearchVideoFilter filter)
        {
            _filter = filter;

            // An index is found by searching the dictionary's values, and the option list came
            // from its keys in the same order. For example, Language en gives index 0, which is
            // English. A value that is not in the dictionary gives IndexOf -1.
            _languageDropdown.value = _languageCollection.Values.ToList()
                                                         .IndexOf(filter.Language);
            _videoTypeDropdown.value = _videoTypeCollection.Values.ToList()
                                                           .IndexOf(filter.TypeOfVideo);
            _categoryDropdown.value = _categoryCollection.Values.ToList()
                                                         .IndexOf(filter.Category);
            _orderDropdown.value = _sortOrderCollection.Values.ToList()
                                                       .IndexOf(filter.SortOrder);

            // The numbers are written as plain integer text, such as 640.
            _minWidthField.text = filter.MinimalWidth.ToString();
            _minHeightField.text = filter.MinimalHeight.ToString();
            _editorsChoiceToggle.isOn = filter.EditorsChoice;
            _safeSearchToggle.isOn = filter.SafeSearch;

            // The controls are set before these subscriptions exist, so the assignments above do
            // not reach these handlers. TakeUntilDisable ends every subscription when the window
            // is hidden, so SetData has to run again before later edits reach a filter.
            _languageDropdown.OnValueChangedAsObservable()
                             .TakeUntilDisable(this)
                             .Subscribe(value => { filter.Language = _languageCollection[_languageDropdown.options[value].text]; });

            _videoTypeDropdown.OnValueChangedAsObservable()
                              .TakeUntilDisable(this)
                              .Subscribe(value => { filter.TypeOfVideo = _videoTypeCollection[_videoTypeDropdown.options[value].text]; });

            _categoryDropdown.OnValueChangedAsObservable()
                             .TakeUntilDisable(this)
                             .Subscribe(value => { filter.Category = _categoryCollection[_categoryDropdown.options[value].text]; });

            _orderDropdown.OnValueChangedAsObservable()
                          .TakeUntilDisable(this)
                          .Subscribe(value => { filter.SortOrder = _sortOrderCollection[_orderDropdown.options[value].text]; });

            _minWidthField.OnValueChangedAsObservable()
                          .TakeUntilDisable(this)
                          .Subscribe(value =>
                          {
                              int width;
                              // Text that does not parse, such as an empty field or 12a, leaves
                              // the previous width in the filter. Text like 640 sets 640.
                              if (int.TryParse(value, out width))
                              {
                                  filter.MinimalWidth = width;
                              }
                          });

            _minHeightField.OnValueChangedAsObservable()
                           .TakeUntilDisable(this)
                           .Subscribe(value =>
                           {
                               int height;
                               // Same rule for height: unparsable text keeps the last valid value.
                               if (int.TryParse(value, out height))
                               {
                                   filter.MinimalHeight = height;
                               }
                           });

            _editorsChoiceToggle.OnValueChangedAsObservable()
                                .TakeUntilDisable(this)
                                .Subscribe(value => { filter.EditorsChoice = value; });

            _safeSearchToggle.OnValueChangedAsObservable()
                             .TakeUntilDisable(this)
                             .Subscribe(value => { filter.SafeSearch = value; });
        }

        private void Awake()
        {
            // Options are built here, before any SetData, because the index lookup in SetData
            // depends on the options matching the dictionary order.
            _languageDropdown.options = _languageCollection.Select(item => new Dropdown.OptionData(item.Key))
                                                           .ToList();
            _videoTypeDropdown.options = _videoTypeCollection.Select(item => new Dropdown.OptionData(item.Key))
                                                             .ToList();
            _categoryDropdown.options = _categoryCollection.Select(item => new Dropdown.OptionData(item.Key))
                                                           .ToList();
            _orderDropdown.options = _sortOrderCollection.Select(item => new Dropdown.OptionData(item.Key))
                                                         .ToList();
        }

        /// <inheritdoc />
        [UsedImplicitly]
        public void GoBack()
        {
            // Hiding first disables the object, which also ends the SetData subscriptions before
            // the filter is sent.
            HideWindow();

            if (_command != null)
            {
                // The filter sent is the same object the controls have been editing, not a copy.
                _command.Execute(_filter);
            }
        }

        /// <inheritdoc />
        public void ShowWindow()
        {
            gameObject.SetActive(true);
        }

        /// <inheritdoc />
        public void HideWindow()
        {
            // Deactivating the object is what triggers TakeUntilDisable for every subscription
            // made in SetData.
            gameObject.SetActive(false);
        }
    }
}
