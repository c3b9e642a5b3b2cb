// Stand-in for UnityEngine.Object (the Unity engine cannot be had here): a name, Unity's "fake null" (a destroyed
// object compares equal to null and is false), Destroy, DestroyImmediate, Instantiate and the scene searches.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private string _name;

        internal bool _destroyed;

        public string name
        {
            get
            {
                Component component = this as Component;
                return component != null ? component.gameObject._name : _name;
            }
            set
            {
                Component component = this as Component;
                if (component != null)
                {
                    component.gameObject._name = value;
                }
                else
                {
                    _name = value;
                }
            }
        }

        /// <summary>
        /// Destroyed at the end of the frame in which the delay runs out.
        /// </summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            if ((object)obj != null)
            {
                EngineHost.Destroy(obj, t);
            }
        }

        /// <summary>
        /// Destroyed at once, not at the end of the frame (the form edit mode needs).
        /// </summary>
        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj != null)
            {
                EngineHost.DestroyNow(obj);
            }
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)EngineHost.Instantiate(original, false, Vector3.zero, Quaternion.identity);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)EngineHost.Instantiate(original, true, position, rotation);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            T[] found = FindObjectsOfType<T>();
            return found.Length > 0 ? found[0] : null;
        }

        /// <summary>
        /// Components of active objects in the running scene (prefabs excluded).
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> found = new List<T>();
            foreach (GameObject gameObject in EngineHost.SceneObjects())
            {
                if (!gameObject.activeInHierarchy)
                {
                    continue;
                }
                if (gameObject is T)
                {
                    found.Add(gameObject as T);
                }
                foreach (Component component in gameObject._components)
                {
                    if (component is T)
                    {
                        found.Add(component as T);
                    }
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// There is one scene per run, so nothing is unloaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
        }

        internal Object CloneMembers()
        {
            Object clone = (Object)MemberwiseClone();
            clone._destroyed = false;
            return clone;
        }

        private static bool IsNull(Object obj)
        {
            return (object)obj == null || obj._destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a);
            bool bNull = IsNull(b);
            if (aNull || bNull)
            {
                return aNull && bNull;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object obj)
        {
            return !IsNull(obj);
        }

        public override bool Equals(object other)
        {
            if (other == null)
            {
                return _destroyed;
            }
            Object otherObject = other as Object;
            return (object)otherObject != null && this == otherObject;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }
}
