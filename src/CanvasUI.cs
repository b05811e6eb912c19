using Game;
using UnityEngine;

public class CanvasUI : MonoBehaviour
{
    private Transform _panelMessageBox;

    void Start()
    {
        // Looked up once at Start; a missing child leaves this null.
        _panelMessageBox = transform.Find("PanelMessageBox");
        EventCenter.AddListener<string>(EGameEvent.ShowMessage, (s) => { _panelMessageBox.gameObject.GetComponent<PanelMessageBox>(); });
    }
}
