/*
 * While enabled, fills the image from empty to full over one second and back again, looping
 * endlessly; disabling it kills the tween.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LoadingAnimation : MonoBehaviour
{
    public Image image;

    private Tween tween;

    void OnEnable()
    {        
        image.fillAmount = 0f;
        tween = image.DOFillAmount(1f, 1).SetRelative().SetLoops(-1, LoopType.Yoyo).OnStepComplete(SwitchOrder);
    }

    private void SwitchOrder()
    {
    }

    void OnDisable()
    {
        tween.Kill(false);
    }
}
