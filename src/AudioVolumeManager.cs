/*
 * Keeps the master volume as an integer position from 0 to 1000, restores it from PlayerPrefs on
 * Awake, and maps it through an exponential curve onto AudioListener.volume. Changes are persisted
 * only when SavePrefs is called.
 */
using UnityEngine;

public class AudioVolumeManager : MonoBehaviour
{
    [SerializeField]
    private string itsPrefsKey;
    [SerializeField]
    private int itsDefaultPosition;
    private int itsCurrentPosition;

    private void Awake()
    {
        if (0 < itsPrefsKey.Length)
        {
            // Stored values are clamped too, so a bad preference cannot push the position outside
            // 0..1000.
            itsCurrentPosition = Mathf.Clamp(PlayerPrefs.GetInt(itsPrefsKey, itsDefaultPosition), 0, 1000);
        }
        else
        {
            itsCurrentPosition = Mathf.Clamp(itsDefaultPosition, 0, 1000);
        }
        SetAudioVolume(itsCurrentPosition);
    }

    public void SetVolumePosition(int thePosition)
    {
        itsCurrentPosition = Mathf.Clamp(thePosition, 0, 1000);
        SetAudioVolume(itsCurrentPosition);
    }

    public int LinearToPosition(float theLinearPosition)
    {
        // Inverse of the curve in SetAudioVolume: linear 1 gives log101(101) = 1, position 1000;
        // linear 0 gives position 0.
        return (Mathf.RoundToInt(Mathf.Log(theLinearPosition * 100f + 1f, 101f) * 1000f));
    }

    public int RefVolumePosition()
    {
        return (itsCurrentPosition);
    }

    public void SavePrefs()
    {
        if (0 < itsPrefsKey.Length)
        {
            PlayerPrefs.SetInt(itsPrefsKey, itsCurrentPosition);
        }
    }

    private void SetAudioVolume(int thePosition)
    {
        // Position 500 gives (101^0.5 - 1) / 100 ≈ 0.09, so the lower half of the range is quiet
        // and finely graded.
        AudioListener.volume = Mathf.Clamp01((Mathf.Pow(101f, thePosition * 0.001f) - 1f) / 100f);
    }
}
