/*
 * Scene picker that survives scene loads: Start adds one button per scene in the build settings,
 * labelled with the scene's file name without extension. Clicking a button loads that scene
 * through Loader and hides the panel.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TelneMex;

public class LoadScenes : MonoBehaviour
{
    [SerializeField]
    GameObject panel;

    [SerializeField]
    Transform parentForScenes;

    [SerializeField]
    Button sceneButtonTemplate;

    

    private void Awake()
    {
        DontDestroyOnLoad(this);
    }

    void Start()
    {
        int countScene = SceneManager.sceneCountInBuildSettings;
        string[] scenePathArr = new string[countScene];

        for (int i = 0; i < countScene; i++)
        {
            // Instantiating the Button copies its whole game object under the parent, so each copy
            // brings its own child Text to use as the label.
            GameObject buttonObject = Instantiate(sceneButtonTemplate, parentForScenes).GetComponent<Button>().gameObject;
            Button button = buttonObject.GetComponent<Button>();
            scenePathArr[i] = Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i));
            CreateListener(scenePathArr[i], button);
        }
    }



    void CreateListener(string sceneName, Button btn)
    {
        btn.GetComponentInChildren<Text>().text = sceneName;
        btn.onClick.AddListener(() =>
        {
            LoadScene(sceneName);
        });
    }

    public void LoadScene(string name)
    {
        Loader.Instance.LoadScene(name);
        panel.SetActive(false);
    }
}
