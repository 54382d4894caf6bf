using UnityEngine;

public class PingouinLoL : MonoBehaviour
{

    public float Timer;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        Timer -= Time.deltaTime;
        if(Timer<=0)
        {
            Destroy(this.gameObject);
        }
    }
}
