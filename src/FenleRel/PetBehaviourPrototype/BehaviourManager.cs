using System;

namespace FenleRel.PetBehaviourPrototype
{
	/// <summary>
	/// Makes the behaviours pets play. Random picks come only from behaviours that need no tracked
	/// toy; FollowObject and AttackNearestObject are asked for by type.
	/// </summary>
	public class BehaviourManager
	{
		private static BehaviourManager _instance;

		public static BehaviourManager instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new BehaviourManager();
				}
				return _instance;
			}
		}

		private readonly Type[] _randomBehaviours = new Type[] { typeof(RandomMotion), typeof(Dance) };

		/// <summary>
		/// A new behaviour of the given type for the pet; the type needs a constructor taking a
		/// PetController.
		/// </summary>
		public BehaviourBase GetBehaviour(PetController controller, Type behaviourType)
		{
			return (BehaviourBase)Activator.CreateInstance(behaviourType, new object[] { controller });
		}

		public BehaviourBase GetRandomBehaviour(PetController controller)
		{
			return GetBehaviour(controller, _randomBehaviours[UnityEngine.Random.Range(0, _randomBehaviours.Length)]);
		}
	}
}
