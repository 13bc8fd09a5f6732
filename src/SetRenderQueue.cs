/*
 * On Awake, assigns configured render queue values to this object's renderer materials, pairing
 * them by index.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
    protected void Awake()
    {
        var materials = GetComponent<Renderer>().materials;
        // Stops at the shorter array, so with three materials and the default single entry, only
        // the first material gets queue 3000.
        for (int i = 0; i < materials.Length && i < m_queues.Length; ++i)
        {
            materials[i].renderQueue = m_queues[i];
        }

    }

    [SerializeField]
    protected int[] m_queues = new int[] { 3000 };

}
