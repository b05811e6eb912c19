/*
 * Turns this object every frame to face the assigned camera transform.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    public Transform _cameraTrans;

    void Start()
    {
        
    }

    void Update()
    {
        transform.LookAt(_cameraTrans);
    }
}
