/*
 * Unity component whose Start and Update hooks are both empty.
 */
using UnityEngine;

public class RectHighlighter : MonoBehaviour
{

    void Start()
    {

    }

    void Update()
    {

    }
}
