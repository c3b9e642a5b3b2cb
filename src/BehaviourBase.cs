/*
 * Base for behaviours that run on a Mutato: the constructor stores the Mutato, Play and Stop set
 * isPlaying, Update does nothing by default, and Destroy drops the reference.
 */
using UnityEngine;

public class BehaviourBase
{
    public delegate void BehaviourEvent();

    public event BehaviourEvent OnBehaviourFinished;
    public bool isPlaying { get; protected set; }

    protected Mutato _mutato;

    public BehaviourBase (Mutato mutato)
    {
        _mutato = mutato;
        isPlaying = false;
    }

    public virtual void Destroy ()
    {
        _mutato = null;
    }

    public virtual void Play ()
    {
        isPlaying = true;
    }

    public virtual void Update ()
    {

    }

    public virtual void Stop ()
    {
        isPlaying = false;
    }
}
