using Game;
using UnityEngine;

public class CanvasUI : MonoBehaviour
{
    private Transform _panelMessageBox;

    void Start()
    {
        // Looked up once at Start; a missing child leaves this null.
        _panelMessageBox = transform.Find("PanelMessageBox");
        EventCenter.AddListener<string>(EGameEvent.ShowMessage, (s) => {
            PanelMessageBox box = _panelMessageBox.gameObject.GetComponent<PanelMessageBox>();
            box.Init(box.title.text, s);
            box.gameObject.SetActive(true);
        });
    }
}
