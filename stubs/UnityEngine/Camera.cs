// Stands in for the Unity engine (UnityEngine): Camera (Camera.main, view settings as data); nothing is rendered.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

        /// <summary>The first enabled Camera on an active GameObject tagged "MainCamera", or null.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.SceneObjectsSnapshot())
                {
                    if (!go.IsAliveAndActive || go.tag != "MainCamera")
                    {
                        continue;
                    }
                    foreach (Component component in go.m_Components)
                    {
                        if (component is Camera camera && !camera.m_Destroyed && camera.enabled)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }
    }
}
