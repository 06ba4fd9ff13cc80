/*
 * Fades UI panels in and out by stepping CanvasGroup alpha once per frame, and reports when the
 * fade is done. DoFade sets inTransition, which other menus check to ignore input, and then runs
 * Fade. Fade fades out and deactivates the from group, then activates and fades in the to group.
 * After that, the optional callback runs and inTransition is cleared. Either group may be null for
 * a one-sided fade, and every finished fade refreshes the top bar's back button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FadeManager : MonoBehaviour {

    public static FadeManager instance;

    public bool inTransition;

    public System.Action callBack;

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        TopBar.instance.ShowBackButton(MenuManager.instance.CheckBack());
    }

    public void DoFade(CanvasGroup from, CanvasGroup to, System.Action cb = null)
    {
        inTransition = true;
        StartCoroutine("Fade", new FadeParameters(from , to));
        // callBack is first read only after a fade step has yielded, so setting it after the
        // coroutine starts still reaches this fade. A later DoFade replaces it for any fade still
        // running.
        callBack = cb;
    }

    IEnumerator Fade(FadeParameters parameters)
    {
        CanvasGroup from = parameters.from;
        CanvasGroup to = parameters.to;

        if(from != null)
        {
            yield return StartCoroutine(FadeOut(from));

            if(to != null)
            {
                yield return StartCoroutine(FadeIn(to));
            }
            if (callBack != null)
            {
                callBack();
            }
            inTransition = false;
        }
        else if(to != null)
        {
            yield return (StartCoroutine(FadeIn(to)));
            if (callBack != null)
            {
                callBack();
            }
            inTransition = false;
        }
        TopBar.instance.ShowBackButton(MenuManager.instance.CheckBack());
        yield return null;
    }

    IEnumerator FadeOut(CanvasGroup target)
    {
        target.gameObject.SetActive(true);

        target.alpha = 1;

        // At 0.1 per frame, going from opaque to hidden takes about ten frames.
        float speed = 0.1f;

        while(target.alpha >= 0.01f)
        {
            target.alpha -= speed;
            yield return new WaitForEndOfFrame();
        }
        target.gameObject.SetActive(false);
        // Alpha goes back to 1 after the group is deactivated, so the group is fully visible the
        // next time something switches it on directly.
        target.alpha = 1;
        yield return new WaitForEndOfFrame();
    }

    IEnumerator FadeIn(CanvasGroup target)
    {
        target.alpha = 0;
        target.gameObject.SetActive(true);

        float speed = 0.1f;

        while (target.alpha <= 0.99f)
        {
            target.alpha += speed;
            yield return new WaitForEndOfFrame();
        }

        // Sets full opacity after the stepped loop ends.
        target.alpha = 1;
        yield return new WaitForEndOfFrame();
    }

    public class FadeParameters
    {
        public CanvasGroup from, to;
        public FadeParameters(CanvasGroup _from, CanvasGroup _to)
        {
            from = _from;
            to = _to;
        }
    }
}
