/*
 * Asset holding a target's ID, two resource paths and its bullseye point.
 */
using UnityEngine;

namespace Sniper.Entity
{
    public class Target : ScriptableObject
    {
        public int ID;

        public string ColorMapPath;
        public string ConfigPath;

        public Vector2 bullsEye;
    }
}
