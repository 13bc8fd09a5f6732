/*
 * Spins this transform about the z axis at RotationSpeed degrees per second, but only while its
 * parent is active in the hierarchy.
 */
using System;
using UnityEngine;

using Random = UnityEngine.Random;

namespace Sniper.Menu.CustomUI
{
    public class TransformRotater : MonoBehaviour
    {
        public float RotationSpeed = 0f;

        // Update is called once per frame
        void Update()
        {
            if (transform.parent.gameObject.activeInHierarchy)
            {
                transform.Rotate(Vector3.back * RotationSpeed * Time.deltaTime);
            }
        }
    }
}
