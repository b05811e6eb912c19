/*
 * Empty component with no fields or behaviour of its own.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class OnMyJoinedRoom : MonoBehaviour {
}
