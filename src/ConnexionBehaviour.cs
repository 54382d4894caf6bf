/*
 * Represents a connexion point that learns its neighbouring connexions and an adjacent terminal
 * from 2D trigger events, then picks where to go next among those neighbours. Electrocution is
 * applied in two phases: UpdateElectrocutedState stores a pending value, and
 * ApplyElectrocutedState commits it once, updating the animator, sound, FX and the linked entity's
 * sound. If the connexion holds the shared object when it becomes electrocuted, the object dies
 * and the game ends.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class ConnexionBehaviour : MonoBehaviour
{
    public Transform ObjectPosition;
    public EntityBehaviour Entity;

    [HideInInspector]
    public float LastTimeHadObject = 0;

    public Animator mAnimator;

    public bool IsElectrocuted { get; private set; }
    public bool NextStateElectrocuted { get; private set; }

    public TerminalBehaviour ConnectedTerminal;
    
    public List<ConnexionBehaviour> Neighbours = new List<ConnexionBehaviour>();

    AudioSource audioSource;
    bool SoundPlayed;

    FXManager mFXManager;
    /// <summary>
    /// Set once the pending state is committed, so repeated ApplyElectrocutedState calls do nothing
    /// until UpdateElectrocutedState is called again.
    /// </summary>
    bool ElectrocutedStateApplied;

    private void Awake()
    {
        LastTimeHadObject = 0;
        ConnectedTerminal = null;
        NextStateElectrocuted = false;
        IsElectrocuted = false;
        audioSource = GetComponent<AudioSource>();
        mFXManager = GetComponentInParent<FXManager>();
        
    }

    public ConnexionBehaviour GetNextDestination()
    {
        if (Neighbours.Count == 0)
        {
          
            return null;
        }

        // The ordered, filtered list replaces Neighbours, so dead entities are also dropped from
        // the stored list. Example: times 5, 2 (dead) and 3 return the neighbour at 3.
        Neighbours = Neighbours.OrderBy(neighbour => neighbour.LastTimeHadObject).ToList();
        Neighbours = Neighbours.Where(neighbour => !neighbour.Entity.Dead).ToList();
        if (Neighbours.Count == 0)
        {

            return null;
        }
        return Neighbours.ElementAt(0);
    }

    public bool HasObject()
    {
        return ObjectBehaviour.GetInstance().HolderEntity == this;
    }

    public void UpdateElectrocutedState(bool enable)
    {
        ElectrocutedStateApplied = false;
        this.NextStateElectrocuted = enable;
    }
    public void ApplyElectrocutedState()
    {
        if(ElectrocutedStateApplied ==true)
        return;

        ElectrocutedStateApplied = true;
        IsElectrocuted = NextStateElectrocuted;

        if (mAnimator.GetBool("Electrocuted") != IsElectrocuted)
        {
            mAnimator.SetBool("Electrocuted",IsElectrocuted);         
        }

        // SoundPlayed limits the electrocution sound, the entity sound stop and the FX start to
        // once per electrocuted stretch. It is reset only when the state turns off.
        if (IsElectrocuted && !audioSource.isPlaying && !SoundPlayed)
        {
            audioSource.pitch = UnityEngine.Random.Range(0.99f, 1.5f);
            audioSource.Play();
            SoundPlayed = true;
            Entity.StopSound();
            mFXManager.StartFX(FXENUM.ELECTROCUTION_ENTITY);
        } else if(!IsElectrocuted)
        {
            SoundPlayed = false;
            Entity.StartSound();
            mFXManager.StopFX(FXENUM.ELECTROCUTION_ENTITY);
        }

        if (HasObject() && IsElectrocuted)
        {
            ObjectBehaviour.GetInstance().Die();
            GameManagerBehaviour.GetInstance().GameOver();
        }
    }

     

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("Entity"))
        {
            ConnexionBehaviour entity = other.GetComponent<ConnexionBehaviour>();
            if (entity && !Neighbours.Contains(entity))
            {
                Neighbours.Add(entity);
            }
        }        
        else if (other.CompareTag("Terminal"))
        {
            TerminalBehaviour terminal = other.GetComponent<TerminalBehaviour>();
            if (terminal)
            {
                ConnectedTerminal = terminal;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.CompareTag("Entity"))
        {
            ConnexionBehaviour entity = collision.GetComponent<ConnexionBehaviour>();
            if (entity && Neighbours.Contains(entity))
            {
                Neighbours.Remove(entity);
            }
        }
        else if(collision.CompareTag("Terminal"))
        {
            ConnectedTerminal = null;
        }
    }
}
