// SKELETON
using UnityEngine;

namespace TelneMex.UI.Dashboard
{
    public class PresentationElement : MonoBehaviour
    {
    }
}
