using UnityEngine;
using UnityEngine.SceneManagement;

public class ButtonManager : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    /// <summary>
    /// targetScene is a build index, so it must be listed in Build Settings for the load to
    /// succeed.
    /// </summary>
    public void LevelStartButtonClick(int targetScene)
    {
        GameManager.CurrentLevel = targetScene;
        SceneManager.LoadScene(targetScene);
    }

    public void QuitButtonClick()
    {
        Application.Quit();
    }
}
