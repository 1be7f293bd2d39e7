using UnityEngine;

namespace TelneMex.UI.DesignSettings
{
    /// <summary>
    /// A cell of a design panel.
    /// </summary>
    public abstract class BaseDesignCell : MonoBehaviour
    {
    }
}
