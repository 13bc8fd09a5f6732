// Stands in for the Unity engine (UnityEngine): Random, the engine's random numbers (seed from env SNIPER_SEED or InitState).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random generator = CreateGenerator();

        private static System.Random CreateGenerator()
        {
            string seed = Environment.GetEnvironmentVariable("SNIPER_SEED");
            int value;
            if (!string.IsNullOrEmpty(seed) && int.TryParse(seed.Trim(), out value)) return new System.Random(value);
            return new System.Random();
        }

        /// <summary>Restarts the sequence from the given seed (the same seed gives the same numbers).</summary>
        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>A float in [0, 1] inclusive.</summary>
        public static float value
        {
            get { return (float)(generator.Next(0, 16777217) / 16777216.0); }
        }

        /// <summary>An int in [min, max) (max exclusive); min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            if (max <= min) return min;
            return generator.Next(min, max);
        }

        /// <summary>A float in [min, max] inclusive.</summary>
        public static float Range(float min, float max)
        {
            return min + (max - min) * value;
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                double angle = generator.NextDouble() * 2.0 * Math.PI;
                double radius = Math.Sqrt(generator.NextDouble());
                return new Vector2((float)(Math.Cos(angle) * radius), (float)(Math.Sin(angle) * radius));
            }
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                double z = generator.NextDouble() * 2.0 - 1.0;
                double angle = generator.NextDouble() * 2.0 * Math.PI;
                double r = Math.Sqrt(1.0 - z * z);
                return new Vector3((float)(r * Math.Cos(angle)), (float)(r * Math.Sin(angle)), (float)z);
            }
        }

        public static Vector3 insideUnitSphere
        {
            get
            {
                double radius = Math.Pow(generator.NextDouble(), 1.0 / 3.0);
                return onUnitSphere * (float)radius;
            }
        }
    }
}
