using DG.Tweening;
using UnityEngine;

/// <summary>
/// Moves cubeA and cubeB by the same relative offset, endlessly back and forth (Yoyo loops).
/// cubeA uses the DOMove shortcut, cubeB the generic DOTween.To with a getter and a setter.
/// </summary>
public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    private void Start()
    {
        // Init runs before any tween is created. Only errors are logged.
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
        // SetRelative makes the target an offset from the start position. -1 loops forever, and
        // Yoyo plays back and forth.
        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1)
        .SetRelative()
        .SetLoops(-1, LoopType.Yoyo);
    }
}
