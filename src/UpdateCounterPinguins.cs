using UnityEngine;
using UnityEngine.UI; 

public class UpdateCounterPinguins : MonoBehaviour
{
    public Text counter;

    


    // Start is called before the first frame update
    void Start()
    { 
    }


    void Update()
    {
        counter.text = GameManagerBehaviour.GetInstance().CountPinguins().ToString();
    }
}
