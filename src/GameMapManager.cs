/*
 * Dialog that shows clear statistics and a map of game numbers for the current game type.
 * DialogInit builds the statistics text and two textures from GameScoreManager data: a 100x320
 * overview and a 401x1281 detail map of 5x5 markers. DialogClean starts any game number picked
 * through MapPointerTracker and destroys the textures. Holding M and S for five seconds enables
 * Forget and Restore, which change the scores and rebuild both views.
 */
using UnityEngine;
using UnityEngine.UI;

/*
 * ゲーム番号付きマップを取り扱うスクリプト
 */

public class GameMapManager : DialogManager
{
    // 得点を管理するスクリプト
    public GameScoreManager itsScoreManager;

    // ポインタの追跡を行うスクリプト
    public MapPointerTracker itsMapPointerTracker;

    // 全マップ表示用のイメージ
    public RawImage itsGameMapImage;

    // 部分マップ用のイメージ
    public RawImage itsDetailMapImage;

    // 部分マップ用のスクロールビュー
    public ScrollRect itsDetailScroll;

    // ゲームの種類の表示
    public Text itsGameTypeText;
    // 番号情報
    public Text itsNumberTotalText;
    public Text itsNumberClearText;
    public Text itsNumberRateText;
    public Text itsNumberCoverText;

    // ゲーム情報
    public Text itsGameTotalText;
    public Text itsGameClearText;
    public Text itsGameRateText;

    public UiButtonSwitcher itsForgetButton;
    public UiButtonSwitcher itsRestoreButton;

    private Text itsForgetText;
    private Text itsRestoreText;

    // 手動バックアップ用のテスト
    private float itsMntTestTime;
    /// <summary>
    /// Set while the maintenance buttons are enabled. Update stops checking keys while it is true.
    /// </summary>
    private bool itsMntActiveFlag;

    private readonly Color itsBtnColorE = new Color(0f, 0f, 0f, 1f);
    private readonly Color itsBtnColorD = new Color(0f, 0f, 0f, 0.4f);

    /// <summary>
    /// Indexed by the game type from RefGameInfo.
    /// </summary>
    private readonly string[] itsGameTypeString = {
        "フリーセル",
        "エイトオフ",
        "クロンダイク",
        "ユーコン",
        "ピラミッド",
        "エーススクエア",
        "ゴルフ",
        "カルキュレーション",
    };

    // 手動バックアップのテスト
    void Update()
    {
        if (!itsMntActiveFlag)
        {
            if (Input.GetKey("m") && Input.GetKey("s"))
            {
                // A time of 0 means no hold is being timed. The first frame with both keys held
                // sets a deadline five seconds ahead.
                if (itsMntTestTime == 0f)
                {
                    itsMntTestTime = Time.time + 5f;
                }
                else if (itsMntTestTime < Time.time)
                {
                    MntBtnEnable();
                    itsMntTestTime = 0f;
                }
            }
            else if (0 < itsMntTestTime)
            {
                // Releasing either key before the deadline resets the timer.
                itsMntTestTime = 0f;
            }
        }
    }

    // スコアの管理の操作ボタンの活性化
    private void MntBtnEnable()
    {
        itsForgetButton.SetInteractable(true);
        itsRestoreButton.SetInteractable(true);
        itsForgetText.color = itsBtnColorE;
        itsRestoreText.color = itsBtnColorE;
        itsMntActiveFlag = true;
        // The score backup is duplicated each time maintenance is enabled.
        itsScoreManager.DupBackupFile();
    }

    // スコアの管理の操作ボタンの不活性化
    private void MntBtnDisable()
    {
        itsForgetButton.SetInteractable(false);
        itsRestoreButton.SetInteractable(false);
        itsForgetText.color = itsBtnColorD;
        itsRestoreText.color = itsBtnColorD;
        itsMntActiveFlag = false;
    }

    // ダイアログの初期化
    protected override void DialogInit()
    {
        // The button texts are found on first use and cached for later openings.
        if (!itsForgetText)
        {
            itsForgetText = itsForgetButton.transform.Find("Text").GetComponent<Text>();
        }

        if (!itsRestoreText)
        {
            itsRestoreText = itsRestoreButton.transform.Find("Text").GetComponent<Text>();
        }

        var (theGameType, _) = itsScoreManager.RefGameInfo();
        itsGameTypeText.text = "《" + itsGameTypeString[theGameType] + "》";
        MakeGameInfo();
        MakeGameMap();

        // スクロールバーの手前端を固定する
        // MEMO 表示されたときに常に上からスタートするようにする
        itsDetailScroll.verticalNormalizedPosition = 1f;
    }

    // ゲームの情報を作る処理
    private void MakeGameInfo()
    {
        var (theNumberClear, theNumberTotal, theGameClear, theGameTotal) = itsScoreManager.GetGameScores();

        // パーセント表示を求める
        itsNumberTotalText.text = theNumberTotal.ToString();
        itsNumberClearText.text = theNumberClear.ToString();

        // A zero clear count skips the divisions and shows 0%.
        if (0 < theNumberClear)
        {
            if (theNumberClear == theNumberTotal)
            {
                itsNumberRateText.text = "100%";
            }
            else
            {
                // For example, 123 cleared of 456 gives 26.97, formatted as "27.0%".
                itsNumberRateText.text = ((100f * theNumberClear / theNumberTotal).ToString("N1")) + "%";
            }

            // There are 32000 numbers, so clear/320 is the percentage covered; 16000 shows
            // "50.0%". The equality branch prints "100%" rather than "100.0%".
            if (theNumberClear == 32000)
            {
                itsNumberCoverText.text = "100%";
            }
            else
            {
                itsNumberCoverText.text = ((theNumberClear / 320f).ToString("N1")) + "%";
            }
        }
        else
        {
            itsNumberRateText.text = "0%";
            itsNumberCoverText.text = "0%";
        }

        itsGameTotalText.text = theGameTotal.ToString();
        itsGameClearText.text = theGameClear.ToString();

        if (0 < theGameClear)
        {
            if (theGameClear == theGameTotal)
            {
                itsGameRateText.text = "100%";
            }
            else
            {
                itsGameRateText.text = ((100f * theGameClear / theGameTotal).ToString("N1")) + "%";
            }
        }
        else
        {
            itsGameRateText.text = "0%";
        }
    }

    // 通過情報のマップを作る処理
    private void MakeGameMap()
    {
        // ゲームの最終番号から100x320の二次元配列に変換した通過情報を取得する
        int[] theMapTable = itsScoreManager.GetMapTable();

        // 表示用のテクスチャを初期化する
        Texture2D theMapTexture = new Texture2D(100, 320, TextureFormat.ARGB32, false);
        // Each detail cell is 4 pixels apart but its marker is 5 pixels wide, so neighbouring
        // borders overlap. That makes the size 100*4+1 by 320*4+1.
        Texture2D theDetailTexture = new Texture2D(401, 1281, TextureFormat.ARGB32, false);

        // ピクセルを作る
        Color32[] theMapPixels = new Color32[32000];

        // 全マップ用のピクセル
        Color32[] theMapColors = {
            new Color32(0, 0, 0, 255),
            new Color32(170, 153, 0, 255),
            new Color32(255, 255, 0, 255),
        };

        // 部分マップ用のピクセル
        Color32[][] theDetailPixels =
        {
            new Color32[25],
            new Color32[25],
            new Color32[25],
        };

        // 数字マークの色
        Color32 theDetailYellow = new Color32(255, 255, 0, 255);
        Color32 theDetailBlue = new Color32(0, 0, 204, 255);
        Color32 theDetailBlack = new Color32(0, 0, 0, 255);

        // 数字のマークを作る
        for (int theCountV = 0; theCountV < 5; theCountV ++)
        {
            for (int theCountH = 0; theCountH < 5; theCountH ++)
            {
                int theIndex = theCountV * 5 + theCountH;
                
                // The outer ring is black. The inner 3x3 is blue for state 0 and yellow for state
                // 2. State 1 is checkered: even index 6 is yellow and odd index 7 is blue.
                if ((theCountH == 0) || (theCountH == 4) || ((theCountV == 0) || (theCountV == 4)))
                {
                    theDetailPixels[0][theIndex] = theDetailBlack;
                    theDetailPixels[1][theIndex] = theDetailBlack;
                    theDetailPixels[2][theIndex] = theDetailBlack;
                }
                else
                {
                    theDetailPixels[0][theIndex] = theDetailBlue;
                    theDetailPixels[2][theIndex] = theDetailYellow;

                    if ((theIndex % 2) == 0)
                    {
                        theDetailPixels[1][theIndex] = theDetailYellow;
                    }
                    else
                    {
                        theDetailPixels[1][theIndex] = theDetailBlue;
                    }
                }
            }
        }

        // Rows are flipped because texture rows start at the bottom, so map row 0 appears at the
        // top. Each map value must be 0, 1 or 2, since it indexes the color tables.
        for (int theCountV = 0; theCountV < 320; theCountV ++)
        {
            int theTargetV = 319 - theCountV;

            for (int theCountH = 0; theCountH < 100; theCountH ++)
            {
                int theSource = theCountV * 100 + theCountH;
                int theTarget = theTargetV * 100 + theCountH;
                int theColor = theMapTable[theSource];

                theMapPixels[theTarget] = theMapColors[theColor];
                // Each cell's 5x5 marker is written straight into the detail texture at its
                // 4-pixel position.
                theDetailTexture.SetPixels32(theCountH * 4, theTargetV * 4, 5, 5, theDetailPixels[theColor]);
            }
        }

        // ピクセルをテクスチャに適用する
        theMapTexture.SetPixels32(theMapPixels);
        theMapTexture.Apply();

        theDetailTexture.Apply();

        // テクスチャをイメージにセットする
        itsGameMapImage.texture = theMapTexture;
        itsDetailMapImage.texture = theDetailTexture;
    }

    // ダイアログを閉じた後の処理
    protected override void DialogClean()
    {
        // This is read before cleanup so a number touched on the map can start that game.
        int theGameNumber = itsMapPointerTracker.GetMoveNumber();

        if (itsMntActiveFlag)
        {
            // Maintenance mode does not outlast the dialog.
            MntBtnDisable();
        }

        // ゲーム結果マップの数字がタッチされたらそのゲーム番号のゲームを開始する
        if (0 < theGameNumber)
        {
            itsGameController.GameNumberInput(theGameNumber);
        }

        // 手動で生成したテクスチャは破棄する
        Destroy(itsGameMapImage.texture);
        // Both textures are created for each opening, so they are destroyed here and the image
        // references cleared.
        Destroy(itsDetailMapImage.texture);
        itsGameMapImage.texture = null;
        itsDetailMapImage.texture = null;
    }

    // データのリセット
    public void ForgetScore()
    {
        MntBtnDisable();
        itsScoreManager.CommandForget();
        // The old textures are destroyed before MakeGameMap creates new ones.
        Destroy(itsGameMapImage.texture);
        Destroy(itsDetailMapImage.texture);
        MakeGameInfo();
        MakeGameMap();
    }

    // データの復旧
    public void RestoreScore()
    {
        MntBtnDisable();
        itsScoreManager.CommandRestore();
        // Rebuilds the statistics and maps from the restored scores, after destroying the old
        // textures in the same way as ForgetScore.
        Destroy(itsGameMapImage.texture);
        Destroy(itsDetailMapImage.texture);
        MakeGameInfo();
        MakeGameMap();
    }
}
