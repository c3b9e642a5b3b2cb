// Stand-in for UnityEngine.Random (the Unity engine cannot be had here): one seedable generator (InitState makes
// runs repeatable).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed)
        {
            _random = new System.Random(seed);
        }

        /// <summary>
        /// Between 0 and 1, both included.
        /// </summary>
        public static float value
        {
            get { return (float)(_random.Next(int.MaxValue) / (double)(int.MaxValue - 1)); }
        }

        /// <summary>
        /// From min included to max excluded (min when max is not above it).
        /// </summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : min + _random.Next(max - min);
        }

        /// <summary>
        /// From min to max, both included.
        /// </summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                while (true)
                {
                    Vector3 point = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
                    if (point.sqrMagnitude <= 1f)
                    {
                        return point;
                    }
                }
            }
        }

        /// <summary>
        /// A uniformly random rotation.
        /// </summary>
        public static Quaternion rotation
        {
            get
            {
                double u1 = _random.NextDouble();
                double u2 = _random.NextDouble() * 2.0 * Math.PI;
                double u3 = _random.NextDouble() * 2.0 * Math.PI;
                double a = Math.Sqrt(1.0 - u1);
                double b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
    }
}
