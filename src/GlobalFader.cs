using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Full-screen overlay that opens the scene: optionally fades in from black, then runs the start
/// action registered by another object's Awake after its delay.
/// </summary>
public class GlobalFader : MonoBehaviour
{
    [SerializeField]
    private float itsFadeTime = 0.5f;

    // Static, since SetStartAction may be called before this object's Awake.
    private static float itsStartDelay;
    private static Action itsStartAction;
    private static bool isFadeIn;

    private Image itsImage;

    //-------------------------------------------

    public static void SetStartAction(float theDelay, Action theAction, bool theFadeIn)
    {
        itsStartDelay = theDelay;
        itsStartAction = theAction;
        isFadeIn = theFadeIn;
    }

    private void Awake()
    {
        itsImage = GetComponent<Image>();
        // The overlay is black before the first frame, only if the scene is to fade in.
        itsImage.color = new Color(0f, 0f, 0f, isFadeIn ? 1f : 0f);
        itsImage.enabled = isFadeIn;
    }

    private void Start()
    {
        StartCoroutine(StartSequence());
    }

    private IEnumerator StartSequence()
    {
        if (isFadeIn)
        {
            Color theColor = new Color(0f, 0f, 0f, 1f);
            itsImage.color = theColor;
            itsImage.enabled = true;
            while (0f < theColor.a)
            {
                yield return null;
                theColor.a = (0f < itsFadeTime) ? Mathf.Max(theColor.a - Time.deltaTime / itsFadeTime, 0f) : 0f;
                itsImage.color = theColor;
            }
        }
        itsImage.enabled = false;

        yield return new WaitForSeconds(itsStartDelay);

        // Taken before the call, so an action runs once even if it registers another.
        Action theAction = itsStartAction;
        itsStartAction = null;
        theAction?.Invoke();
    }
}
