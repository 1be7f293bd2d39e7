/*
 * Rebuilds the layer rows each time the accordion opens. It clears every row except the hidden
 * template, then clones the template once per element of the selected slide. Rows are ordered with
 * any watermark first, then by descending element order, and each row is named and labelled with
 * the element's object name. Instance is set in Awake, so it refers to the most recently awakened
 * controller.
 */
using System.Linq;
using TelneMex.SlideElements;
using TelneMex.UI.Slides;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace TelneMex.UI.Layers
{
    /// <summary>
    /// The layers accordion: one row per element of the selected slide, the top one first.
    /// </summary>
    public class LayersControler : MonoBehaviour
    {
        [SerializeField] private AccordionElement _accordionElement;
        [SerializeField] private LayoutElement _layoutElementOfLayers;
        [SerializeField] private Transform _rowsContainer;
        [SerializeField] private GameObject _rowTemplate;

        public static LayersControler Instance { get; private set; }

        public AccordionElement AccordionElement => _accordionElement;

        public LayoutElement LayoutElementOfLayers => _layoutElementOfLayers;

        private void Awake()
        {
            Instance = this;
        }

        public void OnAccorditionOpen()
        {
            foreach (Transform row in _rowsContainer)
            {
                // The template lives in the same container, so it must be skipped here or a later
                // rebuild would have nothing to clone.
                if (row.gameObject != _rowTemplate)
                    Destroy(row.gameObject);
            }

            var slide = SlidesManager.Instance.SelectedSlide;
            if (slide == null)
                return;

            var elements = slide.ElementList.OrderByDescending(element => element is WatermarkElement).ThenByDescending(element => element.Data.Order);
            foreach (var element in elements)
            {
                var row = Instantiate(_rowTemplate, _rowsContainer, false);
                row.name = element.name;
                row.GetComponentInChildren<Text>(true).text = element.name;
                row.SetActive(true);
            }
        }

        public void UpdateElementOrderAccordition()
        {
            SlideController.UpdateElementOrderAccordition();
        }
    }
}
