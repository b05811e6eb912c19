/*
 * Shows incoming ShowMessage text in the child PanelMessageBox, keeping its current title; Start
 * subscribes the handler and OnDestroy unsubscribes it.
 */
using Game;
using UnityEngine;

public class CanvasUI : MonoBehaviour
{
    private Transform _panelMessageBox;
    /// <summary>
    /// Stored so OnDestroy can remove the exact delegate that Start added.
    /// </summary>
    private System.Action<string> _onMessage;

    void Start()
    {
        _panelMessageBox = transform.Find("PanelMessageBox");
        _onMessage = (s) => {
            PanelMessageBox box = _panelMessageBox.gameObject.GetComponent<PanelMessageBox>();
            box.Init(box.title.text, s);
            box.gameObject.SetActive(true);
        };
        EventCenter.AddListener(EGameEvent.ShowMessage, _onMessage);
    }

    void OnDestroy()
    {
        EventCenter.RemoveListener(EGameEvent.ShowMessage, _onMessage);
    }
}
