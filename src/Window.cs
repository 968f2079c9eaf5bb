/*
 * Base for UI windows: on Awake each one moves under the object tagged UIROOT at the world origin.
 */
using UnityEngine;

public class Window : MonoBehaviour
{
    void Awake()
    {
        Vector3 _localScale = transform.localScale;
        transform.parent = GameObject.FindGameObjectWithTag("UIROOT").transform;
        transform.position = Vector3.zero;
        // Restores the local scale, because setting the parent keeps the world scale and would
        // change the local one.
        transform.localScale = _localScale;
    }
}
