// SKELETON
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace TelneMex.UI.Layers
{
    public class LayersControler : MonoBehaviour
    {
        public static LayersControler Instance { get; private set; }

        public AccordionElement AccordionElement => throw new System.NotImplementedException();

        public LayoutElement LayoutElementOfLayers => throw new System.NotImplementedException();

        public void OnAccorditionOpen() => throw new System.NotImplementedException();

        public void UpdateElementOrderAccordition() => throw new System.NotImplementedException();
    }
}
