using UnityEngine;
//Unity SceneManagement library
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Holds a build index, not a count; it is static, so it persists across scene loads and must
    /// match the loaded scene.
    /// </summary>
    public static int CurrentLevel = 1;

    void Start()
    {

    }

    void Update()
    {

    }

    public static void CompleteLevel()
    {
        //The 'if' statement checks the build index of the next level and sees if it is less than the total levels in Build Settings
        if (CurrentLevel + 1 < SceneManager.sceneCountInBuildSettings)
        {
            //This increments the CurrentLevel number and loads the next level
            CurrentLevel++;
            SceneManager.LoadScene(CurrentLevel);
        }
        else
        {
            //If on last level, print "You Win!" and restart at the first scene
            print("You Win!");
            // Index 0 is the first scene in Build Settings, so finishing the last level returns
            // there.
            CurrentLevel = 0;
            SceneManager.LoadScene(CurrentLevel);
        }
    }
}
