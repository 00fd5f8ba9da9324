using System.Collections;
using UnityEngine;

/// <summary>
/// Loops the clip of this object's AudioSource, fading the volume in on play and out on stop.
/// </summary>
public class LoopAudio : MonoBehaviour
{
    private AudioSource itsAudio;
    // The volume set on the source is the level the fade-in reaches.
    private float itsBaseVolume;
    private Coroutine itsFadeSequence;

    private void Awake()
    {
        itsAudio = GetComponent<AudioSource>();
        itsBaseVolume = itsAudio.volume;
        itsAudio.loop = true;
    }

    public void PlayAudio(float theFadeTime)
    {
        StopFade();
        if (!itsAudio.isPlaying)
        {
            itsAudio.volume = 0f;
            itsAudio.Play();
        }
        itsFadeSequence = StartCoroutine(FadeSequence(itsBaseVolume, theFadeTime, false));
    }

    public void StopAudio(float theFadeTime)
    {
        StopFade();
        if (itsAudio.isPlaying)
        {
            itsFadeSequence = StartCoroutine(FadeSequence(0f, theFadeTime, true));
        }
    }

    private void StopFade()
    {
        if (itsFadeSequence != null)
        {
            StopCoroutine(itsFadeSequence);
            itsFadeSequence = null;
        }
    }

    private IEnumerator FadeSequence(float theTarget, float theFadeTime, bool theStopFlag)
    {
        // The rate covers the whole range in theFadeTime, so a fade from part way ends sooner.
        float theRate = (0f < theFadeTime) ? itsBaseVolume / theFadeTime : float.MaxValue;
        while (itsAudio.volume != theTarget)
        {
            float theStep = theRate * Time.deltaTime;
            if (Mathf.Abs(theTarget - itsAudio.volume) <= theStep)
            {
                itsAudio.volume = theTarget;
                break;
            }
            itsAudio.volume += (itsAudio.volume < theTarget) ? theStep : -theStep;
            yield return null;
        }
        if (theStopFlag)
        {
            itsAudio.Stop();
            itsAudio.volume = itsBaseVolume;
        }
        itsFadeSequence = null;
    }
}
