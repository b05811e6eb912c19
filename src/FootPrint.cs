/*
 * Fades out and destroys a sprite. Its 1.5 second timer counts down, and at 0.5 a half-second fade
 * starts, with destruction just after.
 */
using UnityEngine;
using DG.Tweening;
public class FootPrint : MonoBehaviour {
    private float _fadeDur = 1.5f;
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        if (_fadeDur <= 0.5) {
            return;
        }
        _fadeDur -= Time.deltaTime;
        if (_fadeDur <= 0.5) {
            this.transform.GetComponent<SpriteRenderer>().DOFade(0, 0.5f);
            Destroy(gameObject, 0.51f);
        }
    }
    public void UpdateDur() {
        if (_fadeDur > 1) {
            _fadeDur = 1;
        }
    }

}
