/*
 * Fades a help image in and out while the mouse rests on a console button, with an on/off setting
 * kept in PlayerPrefs. A ConsoleHelpProbe reports hover changes through MouseEnter and MouseExit.
 * MouseEnter starts a coroutine that waits 0.3 s, then raises the image's alpha. MouseExit sends
 * the phase toward fading out, or cancels the coroutine while it is still waiting. The coroutine
 * and the hover methods share state only through itsPhase, and the coroutine ends when that phase
 * returns to OFF.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

/*
 * ヘルプオン・オフ切り換えボタンを扱うスクリプト
 */
public class ConsoleHelpAction : MonoBehaviour
{
    /// ヘルプ表示用の背景テクスチャ
    [SerializeField] private Texture2D itsBaseTexture;
    /// ヘルプ表示ボタンの探針用のスクリプト付きオブジェクトの参照
    [SerializeField] private ConsoleHelpProbe itsProbe;
    /// マウス・カーソルが上に乗った時にヘルプが立ち上がらないようにする
    [SerializeField] private GameObject itsDropdownGuard;

    // スプライト
    private Sprite itsSprite;
    // イメージ
    private Image itsImage;
    // 色に関わる作業用の変数
    private Color itsColor;
    /// <summary>
    /// The alpha is tracked here as a float so it can go past 0 or 1 before being clamped and
    /// copied into itsColor.a.
    /// </summary>
    private float itsAlpha;
    // ヘルプのオン・オフ
    private bool itsActiveFlag = true;
    // フェードの速度。
    private readonly float itsFadeSpeed = 12.5f;
    // 背景が透明な時の色。
    private readonly Color itsBlankColor = new Color(1f, 1f, 1f, 0f);
    // ヘルプ表示のコルーチン
    private Coroutine itsSequence;

    // ヘルプ表示の状態
    private enumConsoleHelpPhase itsPhase;

    /// <summary>
    /// OFF means idle, WAIT is the delay before showing, UP is fading in, ON is fully shown and
    /// DOWN is fading out.
    /// </summary>
    private enum enumConsoleHelpPhase
    {
        INIT,
        OFF,
        WAIT,
        UP,
        ON,
        DOWN,
    }

    // ユーザー設定のキー
    private const string itsPrefsKey = "UserPrefs_ConsoleHelp";

    // スクリプトの開始時にゲームオブジェクトやスクリプトの参照を取得する
    private void Start()
    {
        itsProbe.SetHost(this);
        itsImage = GetComponent<Image>();
        // With no saved key the default of 1 is used, so help starts enabled.
        itsActiveFlag = (PlayerPrefs.GetInt(itsPrefsKey, 1) == 1);
        itsPhase = enumConsoleHelpPhase.OFF;
    }

    // モード開始時の処理
    public void StartOperation()
    {
        itsProbe.SetActive(itsActiveFlag);
    }

    // モード停止時の処理
    public void StopOperation()
    {
        itsProbe.SetActive(false);
    }

    // マウス・カーソルが上に乗った時
    public void MouseEnter()
    {
        if (itsActiveFlag)
        {
            switch (itsPhase)
            {
                case enumConsoleHelpPhase.OFF:
                    itsPhase = enumConsoleHelpPhase.WAIT;
                    // Only the OFF phase starts a coroutine, so at most one display sequence runs
                    // at a time. Entering again during DOWN just reverses the running fade.
                    itsSequence = StartCoroutine(HelpDisplaySequence());
                    break;
                case enumConsoleHelpPhase.DOWN:
                    itsPhase = enumConsoleHelpPhase.UP;
                    break;
            }
        }
    }

    // ヘルプを画面に表示する処理
    IEnumerator HelpDisplaySequence()
    {
        if (itsSprite == null)
        {
            // The sprite is cut once, from the 800x170 region at the texture's lower-left, and is
            // reused on later displays.
            Rect theSpriteRect = new Rect(0, 0, 800, 170);
            Vector2 thePivot = new Vector2(0.5f, 0.5f);
            float thePixelsPerUnit = 100f;
            uint theExtrude = 0;
            SpriteMeshType theMeshType = SpriteMeshType.FullRect;
            itsSprite = Sprite.Create(itsBaseTexture, theSpriteRect, thePivot, thePixelsPerUnit, theExtrude, theMeshType);
            itsImage.sprite = itsSprite;
        }

        // If MouseExit arrives during this wait, the coroutine is stopped here and the image is
        // never enabled.
        yield return new WaitForSeconds(0.3f);

        itsPhase = enumConsoleHelpPhase.UP;
        itsColor = itsBlankColor;
        itsAlpha = itsColor.a;
        itsImage.color = itsColor;
        itsImage.enabled = true;

        // Runs once per frame until the DOWN branch drives the phase to OFF.
        while (itsPhase != enumConsoleHelpPhase.OFF)
        {
            bool theGuardFlag = itsDropdownGuard.activeSelf;

            switch (itsPhase)
            {
                case enumConsoleHelpPhase.UP:
                    // At 12.5 alpha per second a full fade takes 0.08 s. At 60 fps each frame adds
                    // about 0.208, so alpha reaches 1 on the fifth frame.
                    itsAlpha += (itsFadeSpeed * Time.deltaTime);
                    if (1f <= itsAlpha)
                    {
                        itsAlpha = 1f;
                        itsPhase = enumConsoleHelpPhase.ON;
                    }
                    itsColor.a = itsAlpha;
                    break;
                case enumConsoleHelpPhase.DOWN:
                    itsAlpha -= (itsFadeSpeed * Time.deltaTime);
                    if (itsAlpha <= 0f)
                    {
                        itsAlpha = 0f;
                        itsPhase = enumConsoleHelpPhase.OFF;
                    }
                    itsColor.a = itsAlpha;
                    break;
            }

            // While the dropdown guard object is active the image is drawn fully transparent, but
            // the fade keeps advancing underneath.
            itsImage.color = (theGuardFlag ? itsBlankColor : itsColor);
            yield return null;
        }

        itsImage.enabled = false;
    }

    // マウス・カーソルが外に出た時
    public void MouseExit()
    {
        // Both ON and UP fade out from the current alpha. WAIT cancels before anything is shown.
        // OFF and DOWN need no change.
        switch (itsPhase)
        {
            case enumConsoleHelpPhase.ON:
                itsPhase = enumConsoleHelpPhase.DOWN;
                break;
            case enumConsoleHelpPhase.UP:
                itsPhase = enumConsoleHelpPhase.DOWN;
                break;
            case enumConsoleHelpPhase.WAIT:
                if (itsSequence != null)
                {
                    StopCoroutine(itsSequence);
                    itsSequence = null;
                }
                itsPhase = enumConsoleHelpPhase.OFF;
                break;
        }
    }

    // ヘルプの表示の状態
    public void SetActive(bool theValue)
    {
        // PlayerPrefs is written only on a real change. Turning the probe off while hovered makes
        // it call MouseExit, so a visible help fades out.
        if (theValue != itsActiveFlag)
        {
            itsActiveFlag = theValue;
            itsProbe.SetActive(itsActiveFlag);
            PlayerPrefs.SetInt(itsPrefsKey, (itsActiveFlag ? 1 : 0));
        }
    }

    /// ヘルプの表示の状態を得る
    public bool RefActive()
    {
        return itsActiveFlag;
    }
}
