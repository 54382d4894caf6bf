/*
 * Holds the level's end screens and its living penguins. Awake stores the last woken instance,
 * which GetInstance returns (null before any Awake). GameOver and Win show their canvas and switch
 * off the mouse controller's input. EntityDied drops a penguin from the list that CountPinguins
 * counts.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManagerBehaviour : MonoBehaviour
{
    public GameObject CanvasGameOver;

    public GameObject CanvasWin;

    public List<ConnexionBehaviour> Pinguins = new List<ConnexionBehaviour>();

    private void Awake()
    {
        instance = this;
    }

    public void GameOver()
    {
        CanvasGameOver.SetActive(true);
        MouseController.GetInstance().EnableControl = false;
    }

    public void Win()
    {
        CanvasWin.SetActive(true);
        MouseController.GetInstance().EnableControl = false;
    }

    public void EntityDied(ConnexionBehaviour entity)
    {
        Pinguins.Remove(entity);
    }

    public int CountPinguins()
    {
        return Pinguins.Count;
    }

    private static GameManagerBehaviour instance;

    public static GameManagerBehaviour GetInstance()
    {
        return instance;
    }
}
