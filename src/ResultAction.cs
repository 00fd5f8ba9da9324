/*
 * Shows a result panel. ShowResult picks one of two atlas rows by score, and ResultSequence fades
 * the image in, waits for its sound to finish, then fades it out. RefBusy reports true from
 * ShowResult until the panel has been hidden again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ResultAction : MonoBehaviour
{
    [SerializeField]
    private Texture2D itsBaseTexture;
    private GameObject itsResultPanel;
    private Image itsResultImage;
    private AudioSource itsAudio;
    /// <summary>
    /// Stays 0 until the first ShowResult, so the first call always builds a sprite.
    /// </summary>
    private int itsSpriteLevel;
    private bool itsBusyFlag;

    private void Awake()
    {
        itsResultPanel = transform.Find("ResultPanel").gameObject;
        itsResultImage = itsResultPanel.GetComponent<Image>();
        itsAudio = GetComponent<AudioSource>();
    }

    public void ShowResult(int theNumberClear)
    {
        // Scores below 16000 use level 1 (atlas row 0); anything else uses level 2 (row 128).
        int theCurrentLevel = theNumberClear < 16000 ? 1 : 2;
        // Set before the coroutine starts, so callers polling RefBusy see busy straight away,
        // including during the 0.2 s delay.
        itsBusyFlag = true;

        // The sprite is rebuilt only when the level changes.
        if (itsSpriteLevel != theCurrentLevel)
        {
            Vector2 thePivot = new Vector2(0.5f, 0.5f);
            float thePixelsUnit = 100f;
            uint theExtrude = 0u;
            SpriteMeshType theMeshType = SpriteMeshType.FullRect;
            int targetRowOffset = (theCurrentLevel - 1) * 128;
            itsResultImage.sprite = Sprite.Create(itsBaseTexture, new Rect(0, targetRowOffset, 512, 128), thePivot, thePixelsUnit, theExtrude, theMeshType);
            itsSpriteLevel = theCurrentLevel;
        }
        StartCoroutine(ResultSequence());
    }

    private IEnumerator ResultSequence()
    {
        float theResultAlpha = 0f;
        Color theResultColor = new Color(1f, 1f, 1f, 0f);

        yield return new WaitForSeconds(0.2f);
        itsResultImage.color = theResultColor;
        itsResultPanel.SetActive(true);
        itsAudio.Play();

        // Fades in at 10 per second (about 0.1 s) and later out at 4 per second (about 0.25 s);
        // alpha is clamped to 0..1 before it is applied.
        while (theResultAlpha < 1f)
        {
            theResultAlpha += 10f * Time.deltaTime;
            if (theResultAlpha < 1f)
            {
                theResultColor.a = theResultAlpha;
            }
            else
            {
                theResultColor.a = 1f;
            }
            itsResultImage.color = theResultColor;

            yield return null;
        }

        // Holds at full opacity until the clip stops playing.
        yield return new WaitWhile(() => itsAudio.isPlaying);

        while (0f < theResultAlpha)
        {
            theResultAlpha -= 4f * Time.deltaTime;
            if (0f < theResultAlpha)
            {
                theResultColor.a = theResultAlpha;
            }
            else
            {
                theResultColor.a = 0f;
            }
            itsResultImage.color = theResultColor;

            yield return null;
        }

        itsResultPanel.SetActive(false);

        yield return null;
        // One extra frame passes after the panel is hidden before the busy flag clears.
        itsBusyFlag = false;
    }

    public bool RefBusy()
    {
        return itsBusyFlag;
    }
}
