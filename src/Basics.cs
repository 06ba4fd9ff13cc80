using UnityEngine;
using DG.Tweening;

///////////////////////////
/// DOTween Basics Demo ///
/////////////////////////

// This demo shows how a simple Tweener can be applied to an object
public class Basics : MonoBehaviour
{
    public Transform cubeA;
    public Transform cubeB;

    /// <summary>
    /// Both cubes get the same tween. Starting from where each one is, it moves by (-2,2,0) over 1
    /// second and back, forever (-1 loops).
    /// </summary>
    void Start()
    {
        // Use safe mode to automatically prevent breaking on error (default) and show Unity errors.
        // IMPORTANT: set it before doing anything, otherwise it will only be applied from the next time you restart the application
        DOTween.Init(false, true, LogBehaviour.ErrorsOnly);

        // Shortcut extension + tween settings
        // - Infinite ping pong
        // - Relative value
        cubeA.DOMove(new Vector3(-2, 2, 0), 1).SetRelative().SetLoops(-1, LoopType.Yoyo);

        // Or we could use a standard Tweener
        DOTween.To(() => cubeB.position, x => cubeB.position = x, new Vector3(-2, 2, 0), 1)
            .SetRelative()
            .SetLoops(-1, LoopType.Yoyo);
    }


}
