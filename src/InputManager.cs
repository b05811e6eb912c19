/*
 * Turns touches into a per-frame input snapshot in the static InputWrapper: a short tap sets
 * Fire1, and a longer touch becomes a one-axis swipe of plus or minus 1. Update clears the
 * snapshot, fills it, then broadcasts PlayerInput so listeners read it in the same frame. A tap
 * also raycasts from the mouse position to play the ClickAudio on the object it hits.
 */
using Game;
using UnityEngine.SceneManagement;
using UnityEngine;
using UnityEngine.UI;

public class InputManager : MonoBehaviour
{
    Vector2 nowFingerPos;
    Vector2 startFingerPos;
    float touchStartTime = 0;
    float xMoveDistance = 0;
    float yMoveDistance = 0;
    bool startPosFlag = true;

    /// <summary>
    /// Values are zeroed every frame, so a tap or swipe is visible only in the one frame where the
    /// finger lifts.
    /// </summary>
    public void Update()
    {
        InputWrapper.Horizontal = 0f;
        InputWrapper.Vertical = 0f;
        InputWrapper.Fire1 = false;
        if (Input.touchCount > 0)
        {
            judgeFinger();
        }
        InputWrapper.Position = Input.mousePosition;
        EventCenter.Broadcast(EGameEvent.PlayerInput);

        if (InputWrapper.Fire1)
        {
            checkMouse();
        }
    }
    /// <summary>
    /// Raycasts from the main camera through the current mouse position and returns the hit point,
    /// or the origin when nothing is hit.
    /// </summary>
    private Vector3 checkMouse()
    {
        Vector3 hitPoint = new Vector3(0f, 0f, 0f);
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            hitPoint = hit.point;
            hit.collider.gameObject.GetComponent<ClickAudio>().Play();
        }
        return hitPoint;
    }

    /// <summary>
    /// Only the first touch is read, and startPosFlag keeps the recorded start until release.
    /// Example: start (100, 100), release at (180, 130) after 0.3 s gives dx 80 &gt; dy 30, so
    /// Horizontal becomes 1. Equal distances fall to the vertical branch.
    /// </summary>
    private void judgeFinger()
    {
        if (Input.GetTouch(0).phase == TouchPhase.Began && startPosFlag)
        {
            Debug.Log("======开始触摸=====");
            startFingerPos = Input.GetTouch(0).position;
            touchStartTime = Time.time;
            startPosFlag = false;
        }

        if (Input.GetTouch(0).phase == TouchPhase.Ended)
        {
            Debug.Log("======释放触摸=====");
            startPosFlag = true;
            if (Time.time - touchStartTime < 0.15f)//认为在0.15秒内释放就是 点击操作
            {
                InputWrapper.Fire1 = true;
                InputWrapper.Horizontal = 0;
                InputWrapper.Vertical = 0;
                return;
            }
            else
            {
                InputWrapper.Fire1 = false;
            }

            nowFingerPos = Input.GetTouch(0).position;
            xMoveDistance = Mathf.Abs((nowFingerPos.x) - (startFingerPos.x));
            yMoveDistance = Mathf.Abs((nowFingerPos.y) - (startFingerPos.y));
            if (xMoveDistance > yMoveDistance)
            {
                if (nowFingerPos.x - startFingerPos.x > 0)
                {
                    InputWrapper.Horizontal = 1;
                    InputWrapper.Vertical = 0;
                }
                else
                {
                    InputWrapper.Horizontal = -1;
                    InputWrapper.Vertical = 0;
                }
            }
            else
            {
                if (nowFingerPos.y - startFingerPos.y > 0)
                {
                    InputWrapper.Horizontal = 0;
                    InputWrapper.Vertical = 1;
                }
                else
                {
                    InputWrapper.Horizontal = 0;
                    InputWrapper.Vertical = -1;
                }
            }

        }
    }
}
/// <summary>
/// Shared static snapshot. InputManager rewrites Horizontal, Vertical, Fire1 and Position each
/// frame.
/// </summary>
public static class InputWrapper
{
    public static float Horizontal;
    public static float Vertical;
    public static bool Fire1;
    public static bool Fire2;
    public static bool Fire3;
    public static bool Fire4;
    public static Vector3 Position;

    /// <summary>
    /// Projects the mouse position into world space and flattens z to 0.
    /// </summary>
    public static Vector3 MouseToWorld()
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        pos.z = 0;
        return pos;
    }

}
