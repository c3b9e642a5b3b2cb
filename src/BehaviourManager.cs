/*
 * Runs one movement behaviour and one general behaviour for a single Mutato and keeps lists of
 * registered behaviour types. Each behaviour is built by reflection, passing the Mutato as its
 * only constructor argument. SelectNewBehaviours replaces the movement behaviour with a new
 * instance of the first registered movement type. When that behaviour raises OnBehaviourFinished,
 * the manager selects again, plays again and plays a sound, so the movement behaviour restarts for
 * as long as the event keeps firing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BehaviourManager
{
    /// <summary>
    /// Both lists hold types and not instances, and the Add methods keep each type in a list at
    /// most once.
    /// </summary>
    private List<System.Type> _movementBehaviours;
    private List<System.Type> _behaviours;
    private MovementBehaviourBase _currentMovementBehaviour;
    private BehaviourBase _currentBehaviour;
    private Mutato _mutato;

    public BehaviourManager(Mutato mutato)
    {
        _mutato = mutato;

        _movementBehaviours = new List<Type>();
        _behaviours = new List<Type>();
    }

    /// <summary>
    /// The setter is empty, so the value is always worked out from the current movement behaviour.
    /// </summary>
    public bool isPlaying { get { return _currentMovementBehaviour != null && _currentMovementBehaviour.isPlaying; } private set { } }

    public void Destroy()
    {
        _mutato = null;

        if (_currentMovementBehaviour != null)
        {
            // The handler is removed before Destroy so the old instance can no longer call back
            // into this manager.
            _currentMovementBehaviour.OnBehaviourFinished -= OnMovementBehaviourFinished;
            _currentMovementBehaviour.Destroy();
            _currentMovementBehaviour = null;
        }

        if (_currentBehaviour != null)
        {
            _currentBehaviour.Destroy();
            _currentBehaviour = null;
        }

        _movementBehaviours = null;
        _behaviours = null;
    }

    public void Update()
    {
        if (_currentMovementBehaviour != null)
        {
            _currentMovementBehaviour.Update();
        }

        if (_currentBehaviour != null)
        {
            _currentBehaviour.Update();
        }
    }

    public void AddMovementBehaviour<T>() where T : MovementBehaviourBase
    {
        if (!_movementBehaviours.Contains(typeof(T)))
        {
            _movementBehaviours.Add(typeof(T));
        }
    }

    public void OverrideMovementBehaviour<T>() where T : MovementBehaviourBase
    {
        if (_currentMovementBehaviour != null)
        {
            _currentMovementBehaviour.OnBehaviourFinished -= OnMovementBehaviourFinished;
            _currentMovementBehaviour.Destroy();
            _currentMovementBehaviour = null;
        }

        // Activator needs a constructor on T that takes a Mutato, and throws if no such
        // constructor is found.
        _currentMovementBehaviour = (MovementBehaviourBase)Activator.CreateInstance(typeof(T), new object[] { _mutato });
        _currentMovementBehaviour.OnBehaviourFinished += OnMovementBehaviourFinished;

        _mutato.audioManager.PlayNormalSound();
    }

    public void AddBehaviour<T>() where T : BehaviourBase
    {
        if (!_behaviours.Contains(typeof(T)))
        {
            _behaviours.Add(typeof(T));
        }
    }

    public void OverrideBehaviour<T>() where T : BehaviourBase
    {
        // This builds a new general behaviour without calling Destroy on the one it replaces.
        _currentBehaviour = (BehaviourBase)Activator.CreateInstance(typeof(T), new object[] { _mutato });
    }

    public void PlayBehaviours()
    {
        // Behaviours move the body themselves, so physics is switched off here. A hard enough hand
        // hit switches it back on.
        _mutato.GetComponent<Rigidbody>().isKinematic = true;

        if (_currentMovementBehaviour != null)
        {
            _currentMovementBehaviour.Play();
        }

        if (_currentBehaviour != null)
        {
            _currentBehaviour.Play();
        }
    }

    public void StopBehaviours()
    {
        if (_currentMovementBehaviour != null)
        {
            _currentMovementBehaviour.Stop();
        }

        if (_currentBehaviour != null)
        {
            _currentBehaviour.Stop();
        }
    }

    /// <summary>
    /// Only the first registered movement type is used, so registering a second one changes nothing
    /// here. The general behaviour is destroyed but not rebuilt, so only OverrideBehaviour sets it
    /// again.
    /// </summary>
    public void SelectNewBehaviours()
    {
        StopBehaviours();

        if (_currentMovementBehaviour != null)
        {
            _currentMovementBehaviour.OnBehaviourFinished -= OnMovementBehaviourFinished;
            _currentMovementBehaviour.Destroy();
            _currentMovementBehaviour = null;
        }

        if (_currentBehaviour != null)
        {
            _currentBehaviour.Destroy();
            _currentBehaviour = null;
        }

        // With no movement types registered, both slots stay null, and PlayBehaviours then only
        // makes the body kinematic.
        if (_movementBehaviours.Count > 0)
        {
            _currentMovementBehaviour = (MovementBehaviourBase)Activator.CreateInstance(_movementBehaviours[0], new object[] { _mutato });
            _currentMovementBehaviour.OnBehaviourFinished += OnMovementBehaviourFinished;
        }
    }

    /// <summary>
    /// Calling this from the finished event makes a new behaviour take over at once, which keeps
    /// the creature moving.
    /// </summary>
    private void OnMovementBehaviourFinished()
    {
        SelectNewBehaviours();
        PlayBehaviours();
        _mutato.audioManager.PlayNormalSound();
    }
}
