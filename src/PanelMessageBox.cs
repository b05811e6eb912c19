/*
 * Puts a title and message into two UI Text fields, and can hide the panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class PanelMessageBox : MonoBehaviour {
    public Text title;
    public Text content;
    /// <summary>
    /// Deactivates the whole GameObject, not only this component.
    /// </summary>
    public void Hide() {
        this.gameObject.SetActive (false);
    }

    public void Init(string t ,string c) {
        title.text = t;
        content.text = c;
    }

}
