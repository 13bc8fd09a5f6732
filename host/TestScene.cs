// The start: builds the "test" scene a developer opens to try two components no game scene holds: LTtest (a cube per
// curve moving with its ease) and SetRenderQueue (a cube whose material takes the queue values).
using UnityEngine;

namespace Host
{
    public static class TestScene
    {
        public static void Build()
        {
            var test = Wire.Obj("LTtest").AddComponent<LTtest>();
            test.Curves = new[] { LeanTweenType.linear, LeanTweenType.easeInQuad, LeanTweenType.easeOutQuad };

            GameObject cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.name = "QueueCube";
            cube.GetComponent<Renderer>().sharedMaterial = new Material();
            cube.AddComponent<SetRenderQueue>();
        }
    }
}
