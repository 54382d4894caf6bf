/*
 * Pre-instantiates one inactive child for each configured FXData on Awake, then switches those
 * instances on and off by FXENUM type. StartFX activates an effect. When the effect's LifeTime is
 * positive, StartFX also schedules a coroutine that deactivates it, replacing any earlier schedule
 * for that entry.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
class FXData
{
    public GameObject Prefab;
    public FXENUM Type;
    public float LifeTime;

    [System.NonSerialized]
    public GameObject Instance;

    [System.NonSerialized]
    public Coroutine StopRoutine;
}
public class FXManager : MonoBehaviour
{
    [SerializeField] private List<FXData> Content;

    private void Awake()
    {
        foreach (FXData Data in Content)
        {
            Data.Instance = Instantiate(Data.Prefab, transform.position, Data.Prefab.transform.rotation, transform);
            Data.Instance.SetActive(false);
        }
    }


    private FXData GetData(FXENUM type)
    {
        // Returns the first entry with a matching type, or null, which StartFX and StopFX ignore.
        foreach (FXData Data in Content)
        {
            if (Data.Type == type)
            {
                return Data;
            }
        }
        return null;
    }

    /// <summary>
    /// Replaces the first entry's instance with a new one at identity rotation, then starts it.
    /// </summary>
    public void Debug()
    {
        if (Content.Count == 0)
        {
            return;
        }
        FXData Data = Content[0];        
        Data.Instance = Instantiate(Data.Prefab, transform.position, Quaternion.identity, transform);
        Data.Instance.SetActive(false);

        StartFX(Data.Type);
    }

    public void StartFX(FXENUM type)
    {
        FXData Data = GetData(type);
        if (Data == null)
        {
            return;
        }
        // Cancelling the earlier timer gives a restarted effect its full LifeTime. With a LifeTime
        // of 0 or less, the effect stays on until StopFX.
        if (Data.StopRoutine != null)
        {
            StopCoroutine(Data.StopRoutine);
            Data.StopRoutine = null;
        }
        Data.Instance.SetActive(true);
        if (Data.LifeTime > 0)
        {
           Data.StopRoutine = StartCoroutine(StopFXCoroutine(type, Data.LifeTime));
        }        
    }

    IEnumerator StopFXCoroutine(FXENUM type, float time)
    {
        yield return new WaitForSeconds(time);
        StopFX(type);
    }

    public void StopFX(FXENUM type)
    {
        FXData Data = GetData(type);
        if (Data == null)
        {
            return;
        }
        Data.Instance.SetActive(false);
    }

}
