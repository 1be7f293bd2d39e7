// SKELETON
using UnityEngine;

namespace TelneMex.UI.Dashboard
{
    public class DashboardController : MonoBehaviour
    {
    }
}
