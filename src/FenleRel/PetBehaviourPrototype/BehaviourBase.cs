/*
 * Base for pet behaviours that run their work as coroutines on the shared PetController. Start
 * begins a loop that calls the virtual Update once per frame, and Stop halts it. Subclasses do
 * their own setup before calling base.Start, and may call StartTimeout so that they end through
 * HandleBehaviourFinished after a delay.
 */
using UnityEngine;
using System.Collections;

namespace FenleRel.PetBehaviourPrototype
{
	public class BehaviourBase
	{
		protected PetController _controller;

		private Coroutine _updateLoop;

		public bool isStarted
		{
			get { return _isStarted; }
		}

		protected bool _isStarted = false;

		public BehaviourBase(PetController controller)
		{
			_controller = controller;
		}
		
		private Coroutine _pickNewBehaviourTimout;
		
		public virtual void Cleanup()
		{
		}
		
		/// <summary>
		/// isStarted turns true only here, so a subclass that sets up first and calls base.Start
		/// last is not seen as started during its own setup.
		/// </summary>
		public virtual void Start()
		{
			_updateLoop = _controller.StartCoroutine(UpdateLoop());
			_isStarted = true;
		}

		protected void StartTimeout(float timeoutSeconds)
		{
			_pickNewBehaviourTimout = _controller.StartCoroutine(PickNewBehaviourTimeout(timeoutSeconds));
		}

		protected IEnumerator PickNewBehaviourTimeout(float seconds)
		{
			yield return new WaitForSeconds(seconds);
			HandlePickNewBehaviourTimeout();
		}

		/// <summary>
		/// Overridable so a subclass can restore state before the controller picks the next
		/// behaviour.
		/// </summary>
		protected virtual void HandlePickNewBehaviourTimeout()
		{
			_controller.HandleBehaviourFinished();
		}
		
		private IEnumerator UpdateLoop()
		{
			while (true)
			{
				Update();
				yield return null;
			}
		}
		
		public virtual void Update()
		{
		}
		
		public virtual void Stop()
		{
			_controller.StopCoroutine(_updateLoop);
			_isStarted = false;
		}
	}
}
