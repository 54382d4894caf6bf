/*
 * Runs the title screen: a click loads level selection, a countdown reveals a second title panel,
 * and penguins spawn repeatedly at random points.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TitleScreenManager : MonoBehaviour
{

    public float Timer;
    public GameObject TitleScreen2;
    public Transform[] spawnPoint; 
    public float spawnTime;
    public GameObject Pingouin;


    void Start()
    {

        // Spawn is looked up by name and first runs after spawnTime seconds, then every spawnTime
        // seconds.
        InvokeRepeating("Spawn", spawnTime, spawnTime);
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            LoadSelectLevelScene();
        }

        if(Timer >=0)
        {
            Timer -= Time.deltaTime;
        }
        if(Timer<=0)
        {
            TitleScreen2.SetActive(true);
        }
             
    }
    void LoadSelectLevelScene()
    {
        SceneManager.LoadScene("SelectLevel");
    }

    void Spawn()
    {
        // The integer overload of Random.Range excludes its maximum, so the index always stays
        // inside the array.
        int spawnPointIndex = Random.Range(0, spawnPoint.Length);
        Instantiate(Pingouin, spawnPoint[spawnPointIndex].position, spawnPoint[spawnPointIndex].rotation);
    }
}
