/*
 * Enlarges a loading indicator by half and spins it one degree around its own y axis each frame.
 */
using Game;
using UnityEngine.SceneManagement;
using UnityEngine;

public class Loading : MonoBehaviour
{
     void Start()
    {
        transform.localScale = new Vector3(1.5f, 1.5f, 0);
    }

    void Update()
    {
        transform.Rotate(Vector3.up, Space.Self);
    }
}
