/*
 * Shows each ShowMonologue message as a new MsgText line under Viewport/Content. Each line fades
 * in over 3 s, fades out over 0.5 s and is destroyed at 3.6 s. A coroutine then scrolls the view
 * to the bottom.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 滚动视野
/// </summary>
public class TextScrollView : MonoBehaviour
{
    private Transform _content;

    // 滚动组件
    private ScrollRect _scrollRect;

    /// <summary>
    /// The delegate is kept in a field so that OnDestroy removes the same instance it added; a new
    /// lambda would not match.
    /// </summary>
    private System.Action<string> _onMonologue;

    private void Start()
    {
        _content = transform.Find("Viewport/Content");
        _scrollRect = gameObject.GetComponentInChildren<ScrollRect>();

        // 添加文本
        _onMonologue = delegate(string s)
        {
            // 将加载的本体赋值给GameObject
            GameObject msgText = Instantiate(Resources.Load<GameObject>("MsgText"));
            Text content = msgText.GetComponent<Text>();
            content.text = s;
            //创建出来的物体的父物体是Content
            msgText.transform.SetParent(_content);
            // Resets the scale after reparenting so the text keeps its prefab size.
            msgText.transform.localScale = Vector3.one;

            content.DOFade(1, 3).OnComplete(delegate
            {
                content.CrossFadeAlpha(0, 0.5f, false);
            });


            // 3.6 s covers the 3 s fade-in plus the 0.5 s fade-out.
            DestroyObject(msgText, 3.6f);
            StartCoroutine(FixScroll());
        };
        EventCenter.AddListener(EGameEvent.ShowMonologue, _onMonologue);
    }

    private void OnDestroy()
    {
        EventCenter.RemoveListener(EGameEvent.ShowMonologue, _onMonologue);
    }

    private IEnumerator FixScroll()
    {
        // Waits a moment so the new line is in the content before scrolling. A normalized y of 0
        // is the bottom of the scroll view.
        yield return new WaitForSeconds(0.03f);
        _scrollRect.normalizedPosition = new Vector2(0.5f, 0);
    }
}
