/*
 * Reloads the active scene by name when restartCurrentScene is called, then hides the game-over
 * canvas.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class RestartButton : MonoBehaviour
{
    public GameObject CanvasGameOver;
    void Start()
    {
    }


    // Update is called once per frame
    void Update()
    {
    }

    public void restartCurrentScene()
    {
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        CanvasGameOver.SetActive(false);
    }
}
