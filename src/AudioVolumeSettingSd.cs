/*
 * Connects a UI slider to the AudioVolumeManager on the same object. Slider moves set a target
 * position, and a coroutine eases the applied volume toward it while a looping test sound plays.
 * Once the mouse button is released and the volume has caught up, the position is saved and the
 * test sound stops. AudioVolumeManager and LoopAudio must sit on the same GameObject.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AudioVolumeSettingSd : MonoBehaviour
{
    [SerializeField]
    private Slider itsAudioVolumeSlider;
    [SerializeField]
    private bool isSelfAvail;
    [SerializeField]
    private Text itsAudioVolumeDisplay;

    private AudioVolumeManager itsAudioVolumeManager;
    private LoopAudio itsLoopAudio;
    /// <summary>
    /// Positions in slider units (0..1000): target is what the slider asks for, current is what has
    /// been applied to the volume.
    /// </summary>
    private float itsTargetPosition, itsCurrentPosition;
    private bool isOperationAvail, isAudioTestOn;

    private void Awake()
    {
        itsAudioVolumeManager = GetComponent<AudioVolumeManager>();
        itsLoopAudio = GetComponent<LoopAudio>();
    }

    private void Start()
    {
        // Read in Start, after every Awake has run, so the manager has already loaded the stored
        // position.
        itsTargetPosition = itsAudioVolumeManager.RefVolumePosition();
        itsCurrentPosition = itsTargetPosition;
        // SetValueWithoutNotify keeps ChangeAudioVolume from firing, so no test sound starts when
        // the screen opens.
        itsAudioVolumeSlider.SetValueWithoutNotify(itsCurrentPosition);
        itsAudioVolumeDisplay.text = (itsCurrentPosition / 10f).ToString("N0");
        SetOperationAvail(isSelfAvail);
    }

    public void SetOperationAvail(bool theValue)
    {
        isOperationAvail = theValue;
        itsAudioVolumeSlider.interactable = theValue;
    }

    public void ChangeAudioVolume(float theValue)
    {
        if (isOperationAvail)
        {
            // The flag allows one test sequence at a time; later slider moves only update the
            // target, which the running coroutine picks up.
            if (!isAudioTestOn)
            {
                itsLoopAudio.PlayAudio(0.25f);
                isAudioTestOn = true;
                StartCoroutine("AudioTestSequence");
            }
            itsTargetPosition = theValue;
            // The label follows the target at once, while the audible volume catches up inside the
            // coroutine.
            itsAudioVolumeDisplay.text = Mathf.RoundToInt(theValue / 10f).ToString();
        }
    }

    private IEnumerator AudioTestSequence()
    {
        // Runs while the mouse is held or the applied volume lags the target, so the test sound
        // continues through a drag even when the slider pauses.
        while (Input.GetMouseButton(0) || itsTargetPosition != itsCurrentPosition)
        {
            if (itsTargetPosition != itsCurrentPosition)
            {
                if (itsTargetPosition < itsCurrentPosition)
                {
                    // Moves at most 4000 positions per second, so a full sweep from 0 to 1000
                    // takes a quarter second; the overshoot checks snap exactly onto the target.
                    itsCurrentPosition -= 4000f * Time.deltaTime;
                    if (itsCurrentPosition < itsTargetPosition)
                    {
                        itsCurrentPosition = itsTargetPosition;
                    }
                }
                else
                {
                    itsCurrentPosition += 4000f * Time.deltaTime;
                    if (itsTargetPosition < itsCurrentPosition)
                    {
                        itsCurrentPosition = itsTargetPosition;
                    }
                }
                itsAudioVolumeManager.SetVolumePosition(Mathf.RoundToInt(itsCurrentPosition));
            }
            yield return null;
        }

        yield return new WaitForSeconds(0.1f);
        // Saving happens here, once per drag, not on every slider change.
        itsAudioVolumeManager.SavePrefs();
        isAudioTestOn = false;
        itsLoopAudio.StopAudio(0.5f);
    }
}
