using UnityEngine;
using UnityEngine.SceneManagement;

namespace TelneMex
{
    /// <summary>
    /// Lives in the Preload scene and is kept for the whole run: it sets the frame cap and opens the
    /// dashboard.
    /// </summary>
    public class Loader : MonoBehaviour
    {
        public static Loader Instance { get; private set; }

        private void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(this);
            PerformanceManager.Initialize();
        }

        private void Start()
        {
            LoadScene(Constants.DASHBOARD_SCENE);
        }

        public void LoadScene(string sceneName)
        {
            SceneManager.LoadScene(sceneName);
        }
    }
}
