/*
 * Drives a splash banner. Start cuts sprites from a shared atlas texture and assigns them to the
 * banner, welcome and goodbye images, choosing some atlas rows by date. Awake passes GlobalFader a
 * callback that starts OpeningSequence, which plays a sound, shows the plus image, fades the
 * banner out, calls the close callback and then destroys the object. The callback given to
 * SetDelegate is invoked when the fade ends, so it must be set before then.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BannerAction : MonoBehaviour
{
    [SerializeField]
    private Texture2D itsBaseTexture;
    [SerializeField]
    private Transform itsByePanel;

    private Image itsFrameImage, itsHeadImage, itsBodyImage, itsPlusImage, itsAutherImage, itsIconImage;
    private Text itsVersionText;
    private Action itsCloseSignal;

    private void Awake()
    {
        // Fixes the date here, so the CheckAprilFool and CheckNewYear calls with true in Start
        // read this same moment instead of the clock.
        DateTimeUtil.SetNow();
        GlobalFader.SetStartAction(0.1f, () => StartCoroutine(OpeningSequence()), false);
    }

    private void Start()
    {
        Vector2 thePivot = new Vector2(0.5f, 0.5f);
        float thePixelsUnit = 100f;
        uint theExtrude = 0u;
        SpriteMeshType theMeshType = SpriteMeshType.FullRect;
        Vector4 theBorder = new Vector4(12f, 12f, 12f, 12f);

        // Sprite rects are in texture pixels measured from the bottom-left corner; the title body
        // is the 208x32 strip at row 96 normally and at row 64 on April 1.
        int targetRowOffset = DateTimeUtil.CheckAprilFool(true) ? 64 : 96;
        Sprite theTitleBodySprite = Sprite.Create(itsBaseTexture, new Rect(0, targetRowOffset, 208, 32), thePivot, thePixelsUnit, theExtrude, theMeshType);
        Sprite theTitleHeadSprite = Sprite.Create(itsBaseTexture, new Rect(0, 32, 64, 32), thePivot, thePixelsUnit, theExtrude, theMeshType);
        Sprite thePlusSprite = Sprite.Create(itsBaseTexture, new Rect(72, 40, 16, 16), thePivot, thePixelsUnit, theExtrude, theMeshType);
        Sprite theAutherSprite = Sprite.Create(itsBaseTexture, new Rect(0, 16, 208, 16), thePivot, thePixelsUnit, theExtrude, theMeshType);
        Sprite theIconSprite = Sprite.Create(itsBaseTexture, new Rect(224, 96, 32, 32), thePivot, thePixelsUnit, theExtrude, theMeshType);
        // Only the frame sprite gets a 12-pixel border on each side, so a sliced Image can stretch
        // it without scaling its corners.
        Sprite theFrameSprite = Sprite.Create(itsBaseTexture, new Rect(224, 0, 32, 32), thePivot, thePixelsUnit, theExtrude, theMeshType, theBorder);
        Sprite[] theGreetRowSprite = MsgSpriteProvider.GetGreeting();
        Sprite thePlaneSprite = PlaneSpriteProvider.GetPlaneSprite();

        Transform theTransform = transform;
        Transform theBannerTransform = theTransform.Find("BannerPanel");
        Transform theWelcomeTransform = theTransform.Find("WelcomePanel");
        itsFrameImage = theBannerTransform.GetComponent<Image>();
        itsHeadImage = theBannerTransform.Find("TitleHeadImage").GetComponent<Image>();
        itsBodyImage = theBannerTransform.Find("TitleBodyImage").GetComponent<Image>();
        itsPlusImage = theBannerTransform.Find("BannerPlusImage").GetComponent<Image>();
        itsAutherImage = theBannerTransform.Find("BannerAutherImage").GetComponent<Image>();
        itsIconImage = theBannerTransform.Find("BannerIconImage").GetComponent<Image>();
        itsVersionText = theBannerTransform.Find("VersionText").GetComponent<Text>();
        itsFrameImage.sprite = theFrameSprite;
        itsHeadImage.sprite = theTitleHeadSprite;
        itsBodyImage.sprite = theTitleBodySprite;
        itsPlusImage.sprite = thePlusSprite;
        itsAutherImage.sprite = theAutherSprite;
        itsIconImage.sprite = theIconSprite;
        itsVersionText.text = Application.version;

        theWelcomeTransform.GetComponent<Image>().sprite = thePlaneSprite;
        // Greeting index 1 is used during the first three days of the year and index 0 otherwise;
        // index 2 is the goodbye image.
        theWelcomeTransform.Find("WelcomeImage").GetComponent<Image>().sprite = theGreetRowSprite[DateTimeUtil.CheckNewYear(true) ? 1 : 0];

        itsByePanel.GetComponent<Image>().sprite = thePlaneSprite;
        itsByePanel.Find("ByeImage").GetComponent<Image>().sprite = theGreetRowSprite[2];
    }

    private IEnumerator OpeningSequence()
    {
        // Both alphas fall from 1 to 0: the frame at 4 per second (0.25 s), the parts and version
        // text at 10 per second (0.1 s). The loop runs until the slower frame fade ends.
        float theFrameAlpha = 1f;
        float thePartsAlpha = 1f;
        Color theFrameColor = new Color(1f, 1f, 1f, 1f);
        Color thePartsColor = new Color(1f, 1f, 1f, 1f);
        Color theTextColor = new Color(0f, 0f, 0f, 1f);
        yield return new WaitForSeconds(0.5f);

        GetComponent<AudioSource>().Play();
        itsPlusImage.gameObject.SetActive(true);

        yield return new WaitForSeconds(1.2f);

        while (0f < theFrameAlpha)
        {
            theFrameAlpha = Mathf.Max(theFrameAlpha - 4f * Time.deltaTime, 0f);
            theFrameColor.a = theFrameAlpha;
            itsFrameImage.color = theFrameColor;

            thePartsAlpha = Mathf.Max(thePartsAlpha - 10f * Time.deltaTime, 0f);
            thePartsColor.a = thePartsAlpha;
            itsHeadImage.color = thePartsColor;
            itsBodyImage.color = thePartsColor;
            itsPlusImage.color = thePartsColor;
            itsAutherImage.color = thePartsColor;
            itsIconImage.color = thePartsColor;

            theTextColor.a = thePartsAlpha;
            itsVersionText.color = theTextColor;

            yield return null;
        }

        yield return new WaitForSeconds(0.1f);
        itsCloseSignal();
        // The object is removed 0.3 s after the callback, not at once.
        Destroy(gameObject, 0.3f);
    }

    public void SetDelegate(Action theCloseSignal)
    {
        itsCloseSignal = theCloseSignal;
    }
}
