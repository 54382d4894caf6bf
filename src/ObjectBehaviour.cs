/*
 * Carries the ice from penguin to penguin. Update pins it to the holder's ObjectPosition each
 * frame. The coroutine from Start waits, asks the holder for its next destination and, if there is
 * one, hands the ice over. Die stops this and hides the ice.
 */
using System.Collections;
using UnityEngine;

public class ObjectBehaviour : MonoBehaviour
{
    public ConnexionBehaviour HolderEntity;

    public float PassDelay = 1f;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        StartCoroutine(PassAlong());
    }

    private void Update()
    {
        transform.position = HolderEntity.ObjectPosition.position;
    }

    IEnumerator PassAlong()
    {
        // PassDelay is read only once, here, so changing it later does not alter the interval.
        WaitForSeconds delay = new WaitForSeconds(PassDelay);
        while (true)
        {
            yield return delay;
            ConnexionBehaviour next = HolderEntity.GetNextDestination();
            if (next)
            {
                HolderEntity.LastTimeHadObject = Time.time;
                HolderEntity.Entity.ThrowIce();
                next.Entity.ReceivedIce();
                HolderEntity = next;
            }
        }
    }

    public void Die()
    {
        StopAllCoroutines();
        HolderEntity = null;
        gameObject.SetActive(false);
    }

    private static ObjectBehaviour instance;

    public static ObjectBehaviour GetInstance()
    {
        return instance;
    }
}
