/*
 * Cycles a Text label through one, two and three dots after its starting text, pausing between
 * steps, then starts the coroutine again so the cycle never ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class LoadingText : MonoBehaviour
{

    public Text textComponent;
	protected string text;
    public float waitTime = 3f;

    public void Start()
    {
        text = textComponent.text;
        StartCoroutine(loadingTextEffect(2.0f));
    }

    /// <summary>
    /// The parameter hides the waitTime field, and every call passes 2 seconds, so each step lasts
    /// 2 seconds.
    /// </summary>
    IEnumerator loadingTextEffect(float waitTime)
    {
        textComponent.text = text + ".";
        yield return new WaitForSeconds(waitTime);
        textComponent.text = text + "..";
        yield return new WaitForSeconds(waitTime);
        textComponent.text = text + "...";
        yield return new WaitForSeconds(waitTime);
		StartCoroutine(loadingTextEffect(2.0f));
	}
}
