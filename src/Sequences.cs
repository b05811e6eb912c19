using DG.Tweening;
using UnityEngine;

/// <summary>
/// Builds a Sequence on the target:
/// Append: move up, then scale down on Y after the move;
/// Join: rotate at the same time as the move;
/// Insert: a relative move on X from the start, lasting the whole sequence;
/// SetLoops: four loops, back and forth.
/// </summary>
public class Sequences : MonoBehaviour
{
    public Transform target;

    private void Start()
    {
        var s = DOTween.Sequence();
        s.Append(target.DOMoveY(2, 1));
        s.Join(target.DORotate(new Vector3(0, 135, 0), 1));
        s.Append(target.DOScaleY(0.2f, 1));
        // Duration() here is 2, the two 1-second appends, so the X move spans the whole sequence.
        s.Insert(0, target.DOMoveX(4, s.Duration()).SetRelative());
        // Yoyo with 4 loops plays forward, back, forward, back.
        s.SetLoops(4, LoopType.Yoyo);
    }
}
