using UnityEngine;
using DG.Tweening;

////////////////////////////
/// DOTween Sequence Demo///
////////////////////////////

// Demonstrates how to use Sequences
public class Sequences : MonoBehaviour
{
    public Transform target; // The object we will animate

    /// <summary>
    /// With 4 Yoyo loops, the 2-second sequence runs forward, back, forward, back. That takes 8
    /// seconds in all and ends where it started.
    /// </summary>
    void Start()
    {
        // Create a Sequence. Animations added to a Sequence (called "Tweens") are played one after the other, or in sync
        Sequence seq = DOTween.Sequence();
        seq.Append(target.DOMoveY(2, 1));       // Move to Y coordinate 2 in 1 second
        seq.Join(target.DORotate(new Vector3(0, 135, 0), 1)); // Rotate to the specified angles at the same time as the previous tween
        seq.Append(target.DOScaleY(0.2f, 1));   // Scale on the Y axis after the previous tween is finished
        // seq.Duration() is 2 at this point (1s for the joined move and rotate, plus 1s for the
        // scale). This insert must follow the Appends to span the whole sequence.
        seq.Insert(0, target.DOMoveX(4, seq.Duration()).SetRelative()); // Move the target X of +4 via an Insert,
        // meaning that the animation will start from 0 (instead of waiting for the other animations to be completed)
        // and last as long as the Sequence (so it will end with the other animations)

        // The whole sequence loops 4 times
        seq.SetLoops(4, LoopType.Yoyo);
    }
}
