//-----------------------------------------------------------------
//  Class:          GameMasterController
//  Description:    ゲーム制御クラス
//  Ver.No:         Unity2021.1.16f1
//-----------------------------------------------------------------

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the session: loads a rule prefab for each game type, starts numbered deals, stores a
/// snapshot after each move for undo and redo, opens dialogs and quits. Commands act only in
/// STANDBY. Each one enters BUSY through BusyIn, and its coroutine returns to STANDBY through
/// BusyOut.
/// </summary>
public class GameMasterController : MonoBehaviour
{
    /// <summary>
    /// Indexed by game type. The type also indexes itsPrefsKeyNumber, which has 8 entries, so each
    /// type must have a matching key suffix.
    /// </summary>
    public GameObject[] itsGamePrefabs;
    public GameObject itsFieldGuard;            // ゲーム盤面ガード
    public GameObject itsBye;                   // EXIT表示プレート
    public BannerAction itsBanner;              // どや顔バナー
    public ConsoleManager itsConsole;
    public NumberInputManager itsNumberInput;
    public ResultAction itsResult;
    public BackColorManager itsBackColor;

    public GameObject itsMapDialog;             // マップダイアログプレファブ
    public GameObject itsPrefsDialog;           // コンフィグダイアログプレファブ
    public GameObject itsRuleDialog;            // ルールダイアログプレファブ
    public GameObject itsHelpDialog;            // ヘルプダイアログプレファブ

    private GameScoreManager itsScoreManager;
    private MouseClickDispatcher itsMouseDispatcher;
    private MouseCursorManager itsCursorManager;
    private CardSetManager itsCardSetManager;
    private AudioClipPlayer itsAudioPlayer;
    private CardFloatController itsCardFloat;
    private CardTurnerController itsCardTurner;
    private GameRule itsGameRule;

    private int itsCurrentGameType;
    private int itsCurrentGameNumber;
    private bool itsChallengeMode;
    private bool itsAutoMode = true;
    private bool itsAutoTest;

    /// <summary>
    /// This starts with 1000 snapshots; each move takes one more slot, and the table doubles when a
    /// game fills it.
    /// </summary>
    private int[][] itsHistoryTable = new int[1000][];
    /// <summary>
    /// Snapshot currently shown. It stays -1 until GameStartSequence stores snapshot 0.
    /// </summary>
    private int itsHistoryPoint = -1;           // 手順記憶
    /// <summary>
    /// Highest snapshot that redo can reach. A new move sets it to the current point, so later
    /// entries become unreachable.
    /// </summary>
    private int itsHistoryEnd = -1;             // 最終手

    private int itsCardMoveCount;               // 手数カウンタ
    private bool itsMoveCountFlag;              // 手数カウントフラグ
    /// <summary>
    /// Set to -9 before a dialog opens. Only a value from -1 to 32000 written back through
    /// GameNumberInput starts a game.
    /// </summary>
    private int itsInputNumber = -1;            // キーボード入力番号

    private enum enumMainPhase { INIT, START, OPENING, STANDBY, BUSY, ENDING, QUIT };
    /// <summary>
    /// The phase moves to START in Start and to OPENING when the banner calls Opening. After that
    /// it alternates between BUSY and STANDBY until ENDING and finally QUIT.
    /// </summary>
    private enumMainPhase itsMainPhase = enumMainPhase.INIT;

    private readonly string[] itsPrefsKeyNumber = new string[] { "00", "01", "02", "03", "04", "05", "06", "07" };
    private const string itsPrefsKeyGameType = "UserPrefs_GameType";
    private const string itsPrefsKeyGameNumber = "UserPrefs_GameNumber";
    private const string itsPrefsKeyChallengeMode = "UserPrefs_ChallengeMode";
    private const string itsPrefsKeyAutoMode = "UserPrefs_AutoMode";

    //-------------------------------------------

    private void Awake()
    {
        itsScoreManager = GetComponent<GameScoreManager>();
        itsMouseDispatcher = GetComponent<MouseClickDispatcher>();
        itsCursorManager = GetComponent<MouseCursorManager>();
        itsCardSetManager = GetComponent<CardSetManager>();
        itsAudioPlayer = GetComponent<AudioClipPlayer>();

        // Opening runs when the banner calls it, so mouse input and the first load wait for the
        // banner.
        itsBanner.SetDelegate(Opening);     // 呼び出し先を指定
    }

    private void Start()
    {
        itsMainPhase = enumMainPhase.START;
        itsChallengeMode = (PlayerPrefs.GetInt(itsPrefsKeyChallengeMode, 0) == 1);
        // When no preference exists, auto mode defaults to on and challenge mode defaults to off.
        itsAutoMode = (PlayerPrefs.GetInt(itsPrefsKeyAutoMode, 1) == 1);

        itsCardFloat = transform.Find("CardFloat").GetComponent<CardFloatController>();
        itsCardTurner = transform.Find("CardTurner").GetComponent<CardTurnerController>();

        itsCursorManager.SetCursor(4);      // 砂時計
    }

    //--------------------------------------------
    // Bannerに呼び出されるデリゲート処理
    private void Opening()
    {
        itsMainPhase = enumMainPhase.OPENING;
        itsCursorManager.SetCursor(2);

        itsMouseDispatcher.SetTypeChangeDelegate(TargetTypeChanged);
        itsMouseDispatcher.SetActive(true);
        StartCoroutine(OpeningSequence());
    }

    private IEnumerator OpeningSequence()
    {
        yield return new WaitForSeconds(0.25f);
        // Restores the last played type, defaulting to 0.
        itsCurrentGameType = PlayerPrefs.GetInt(itsPrefsKeyGameType, 0);
        GameLoad();
    }

    private void Update()
    {
        // A forward wheel step redoes one move and a backward step undoes one. Both are also gated
        // on STANDBY inside the commands.
        if (itsMainPhase == enumMainPhase.STANDBY)    // マウスホイール
        {
            float theWheel = Input.mouseScrollDelta.y;

            if (theWheel != 0)
            {
                if (0 < theWheel)        // forward
                {
                    CommandNext();
                }
                else
                {
                    CommandPrev();
                }
            }
        }

        // Cursor targets reported by the dispatcher are applied only while the cursor is free.
        // During a busy period the target is still recorded, and BusyOut later takes it up.
        if ((itsCursorFreeFlag) && (itsCursorType != itsCursorTarget))  // マウスポインタの形状
        {
            itsCursorType = itsCursorTarget;
            itsCursorManager.SetCursor(itsCursorType);
        }
    }

    //-------------------------------------------
    // コマンド入力
    public void CommandLoad(int theGameType)
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;
        // Choosing the type that is already loaded does nothing.
        if (theGameType == itsCurrentGameType) return;

        BusyIn();
        // The old rule is cleaned up and destroyed, and the console is cleared, before the new
        // type is stored, so GameLoad starts from an empty field.
        itsScoreManager.CleanUp();

        if (itsGameRule)
        {
            itsGameRule.CleanUp();
            Destroy(itsGameRule.gameObject);
        }
        itsConsole.SetGameType(-1);
        itsConsole.SetGameNumber(-1);
        itsCardSetManager.ResetCards();

        itsCurrentGameType = theGameType;       // 状態更新
        PlayerPrefs.SetInt(itsPrefsKeyGameType, itsCurrentGameType);
        StartCoroutine(NewLoadSequence());
    }

    private IEnumerator NewLoadSequence()
    {
        yield return new WaitForSeconds(0.3f);
        GameLoad();
    }

    private void GameLoad()
    {
        GameObject theRuleObject = Instantiate(itsGamePrefabs[itsCurrentGameType]);
        theRuleObject.transform.parent = transform; 
        itsGameRule = theRuleObject.GetComponent<GameRule>();
        // Setup hands the rule this controller and the shared managers, and must come before any
        // other call on the rule.
        itsGameRule.Setup(this, itsCardSetManager, itsCardFloat, itsCardTurner, itsAudioPlayer);
        itsGameRule.SetAutoMode(itsAutoMode);

        // Each type keeps its own last game number under a key with its two-digit suffix. For
        // example, type 3 reads "UserPrefs_GameNumber03", defaulting to 1.
        itsCurrentGameNumber = PlayerPrefs.GetInt(itsPrefsKeyGameNumber + itsPrefsKeyNumber[itsCurrentGameType], 1);

        itsScoreManager.SetGameType(itsCurrentGameType);
        itsConsole.SetGameType(itsCurrentGameType);

        StartCoroutine(GameStartSequence());
    }

    public void CommandStartRnd()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        BusyIn();

        // A current number of 0 or below is kept as it is, so that game is dealt again.
        if (0 < itsCurrentGameNumber)
        {
            // The int overload of Random.Range excludes the upper bound, so the result is 1 to
            // 31999.
            itsCurrentGameNumber = Random.Range(1, 32000);

            if (itsChallengeMode) // チャレンジモード時
            {
                // In challenge mode the score manager may replace the drawn number.
                itsCurrentGameNumber = itsScoreManager.GetChallengeNumber(itsCurrentGameNumber);
            }
        }

        StartCoroutine(GameStartSequence());
    }

    public void CommandStartNxt()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        BusyIn();

        if (0 < itsCurrentGameNumber)   // 現在のゲーム番号をインクリメント
        {
            // Wraps at the top: 31999 becomes 32000, and 32000 becomes 1.
            itsCurrentGameNumber = (itsCurrentGameNumber % 32000) + 1;

            if (itsChallengeMode) // チャレンジモード時
            {
                itsCurrentGameNumber = itsScoreManager.GetChallengeNumber(itsCurrentGameNumber);
            }
        }

        StartCoroutine(GameStartSequence());
    }

    public void CommandStartNum()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        // Passing false keeps the cursor free while the dialog is open.
        BusyIn(false);
        StartCoroutine(NumberInputSequence());
    }

    private IEnumerator NumberInputSequence()
    {
        itsInputNumber = -9;
        itsNumberInput.OpenDialog(this, itsCurrentGameNumber);
        yield return new WaitForSeconds(0.5f);
        yield return new WaitWhile(() => itsNumberInput.RefBusy());

        // Any other value, including the -9 left when no number was written back, returns to
        // standby without a new deal.
        if ((-1 <= itsInputNumber) && (itsInputNumber <= 32000))
        {
            BusyIn();
            itsCurrentGameNumber = itsInputNumber;
            StartCoroutine(GameStartSequence());
        }
        else
        {
            BusyOut();
        }
    }

    public void GameNumberInput(int theNumber)
    {
        itsInputNumber = theNumber;
    }

    public void CommandStartHst(int theGameNumber)
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;
        // Unlike the dialogs, which also accept -1 and 0, this path accepts only 1 to 32000.
        if ((theGameNumber < 1) || (32000 < theGameNumber)) return;

        BusyIn();
        itsCurrentGameNumber = theGameNumber;
        StartCoroutine(GameStartSequence());
    }

    public void CommandMap()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        BusyIn(false);
        StartCoroutine(MapDialogSequence());
    }

    private IEnumerator MapDialogSequence()
    {
        yield return new WaitForSeconds(0.1f);
        itsInputNumber = -9;
        itsMapDialog.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        // The dialog is watched until it deactivates. A number written into itsInputNumber before
        // then starts that game.
        yield return new WaitWhile(() => itsMapDialog.activeSelf);

        if ((-1 <= itsInputNumber) && (itsInputNumber <= 32000))
        {
            BusyIn();
            itsCurrentGameNumber = itsInputNumber;
            StartCoroutine(GameStartSequence());
        }
        else
        {
            BusyOut();
        }
    }

    private IEnumerator GameStartSequence()
    {
        // The number is saved before dealing, so the next GameLoad of this type resumes with it.
        PlayerPrefs.SetInt(itsPrefsKeyGameNumber + itsPrefsKeyNumber[itsCurrentGameType], itsCurrentGameNumber);

        // Scoring for the previous deal is closed before the field and cards are reset.
        itsScoreManager.GameEnd();
        yield return null;
        itsGameRule.CleanUp();
        itsCardSetManager.ResetCards();
        itsScoreManager.GameStart(itsCurrentGameNumber);

        // Counting restarts at zero. CardMoved adds to the count until a clear turns the flag off.
        itsMoveCountFlag = true;            // カードの手数カウント開始
        itsCardMoveCount = 0;

        itsConsole.SetGameNumber(itsCurrentGameNumber);
        itsConsole.SetMoveCount(itsCardMoveCount);

        itsCardSetManager.ShuffleCard(itsCurrentGameNumber);
        yield return null;
        itsGameRule.GameStart();
        yield return new WaitForSeconds(0.1f);
        // The first snapshot is taken only after the rule finishes dealing, so snapshot 0 holds
        // the dealt layout.
        yield return new WaitWhile(() => itsGameRule.RefBusy());
        yield return null;

        // Resetting both marks puts the previous game's snapshots out of reach. The table keeps
        // its current size.
        itsHistoryPoint = 0;
        itsHistoryEnd = 0;
        itsHistoryTable[0] = itsGameRule.MakeSnapshot();
        itsConsole.SetNavState(0);

        BusyOut();
    }

    public void CommandPrefs()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        BusyIn(false);
        StartCoroutine(PrefsDialogSequence());
    }

    private IEnumerator PrefsDialogSequence()
    {
        yield return new WaitForSeconds(0.1f);
        itsAutoTest = false;
        itsPrefsDialog.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        yield return new WaitWhile(() => itsPrefsDialog.activeSelf);

        BusyOut();

        // TestAutoMode runs only if auto mode was changed while the dialog was open and the new
        // value is on, and it runs after BusyOut.
        if (itsAutoTest)
        {
            if (itsAutoMode)
            {
                itsGameRule?.TestAutoMode();
            }
        }
    }

    public void CommandRule()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        BusyIn(false);
        StartCoroutine(RuleDialogSequence());
    }

    private IEnumerator RuleDialogSequence()
    {
        yield return new WaitForSeconds(0.1f);
        itsRuleDialog.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        yield return new WaitWhile(() => itsRuleDialog.activeSelf);

        BusyOut();
    }

    public void CommandHelp()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        BusyIn(false);
        StartCoroutine(HelpDialogSequence());
    }

    private IEnumerator HelpDialogSequence()
    {
        yield return new WaitForSeconds(0.1f);
        itsHelpDialog.SetActive(true);
        yield return new WaitForSeconds(1.0f);
        yield return new WaitWhile(() => itsHelpDialog.activeSelf);

        BusyOut();
    }

    public void CommandQuit()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        itsGameRule?.FieldEscape(false);
        itsMouseDispatcher.SetActive(false);
        BusyIn();
        StartCoroutine(GameQuitSequence());
    }

    private IEnumerator GameQuitSequence()
    {
        itsMainPhase = enumMainPhase.ENDING;
        yield return new WaitForSeconds(0.2f);
        itsScoreManager.CleanUp();

        if (itsGameRule)
        {
            itsGameRule.CleanUp();
            Destroy(itsGameRule.gameObject);
        }
        itsCardSetManager.ResetCards();

        itsBye.SetActive(true);
        yield return new WaitForSeconds(0.15f);
        itsBackColor.BlackOut();
        yield return new WaitForSeconds(0.15f);
        itsCursorManager.SetCursor(4);
        yield return new WaitForSeconds(0.5f);

        itsMainPhase = enumMainPhase.QUIT;
        if (Application.isEditor) print("QUIT");
        Application.Quit();
    }

    public void CardMoving()
    {
        // Unlike the commands, this does not check the phase before going busy.
        BusyIn();
        StartCoroutine(CardMovingSequence());
    }

    private IEnumerator CardMovingSequence()
    {
        // Waits for the rule and then the result display to finish, so the snapshot holds the
        // settled layout.
        yield return new WaitWhile(() => itsGameRule.RefBusy());
        yield return null;
        yield return new WaitWhile(() => itsResult.RefBusy());
        yield return null;
        // Advancing and then setting the end drops redo steps: at point 3 with end 7, a move
        // stores snapshot 4 and end becomes 4.
        itsHistoryPoint++;
        itsHistoryEnd = itsHistoryPoint;
        // The check runs before the write. Reaching index 1000 in a 1000-slot table grows it to
        // 2000, so slot 1000 exists.
        if (itsHistoryPoint == itsHistoryTable.Length) System.Array.Resize(ref itsHistoryTable, itsHistoryPoint * 2);
        itsHistoryTable[itsHistoryPoint] = itsGameRule.MakeSnapshot();

        itsConsole.SetNavState(2);

        BusyOut();      // ゲーム手続きをすべて終了したあと終了すること
    }

    public void CardMoved(int theMoveCount, int theGoalCount, bool theGoalFlag,bool theHandFlag)
    {
        if (itsMoveCountFlag)
        {
            // Moves are counted only while the flag is on, so moves after a clear are not added.
            itsCardMoveCount += theMoveCount;
            itsConsole.SetMoveCount(itsCardMoveCount);
        }

        if (theGoalFlag)
        {
            // The clear is scored with the running move total. Only the first value from
            // GetGameScores is shown in the result.
            itsScoreManager.GameClear(itsCardMoveCount,theGoalCount);
            var (theNumberClear, _, _, _) = itsScoreManager.GetGameScores();
            itsResult.ShowResult(theNumberClear);
            itsMoveCountFlag = false;
        }
        else if (theHandFlag)
        {
            // Without a clear, the score manager is told of progress only when theHandFlag is set.
            itsScoreManager.GameMove(theGoalCount);
        }
    }

    public void CommandTop()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        // Undo leaves itsHistoryEnd unchanged, so CommandNext and CommandLast can replay the
        // moves. At point 0 only the stop sound plays.
        if (0 < itsHistoryPoint)
        {
            itsHistoryPoint = 0;
            itsGameRule.RestoreSnapshot(itsHistoryTable[itsHistoryPoint]);
            itsConsole.SetNavState(1);
            itsAudioPlayer.PlayNavUndo();
        }
        else
        {
            itsAudioPlayer.PlayNavStop();
        }
    }

    public void CommandPrev()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        if (0 < itsHistoryPoint)
        {
            itsHistoryPoint--;
            itsGameRule.RestoreSnapshot(itsHistoryTable[itsHistoryPoint]);
            // Nav state 1 is sent at the first snapshot and 3 at any point in between. CommandNext
            // and CommandLast send 2 at the end.
            itsConsole.SetNavState((itsHistoryPoint == 0) ? 1 : 3);
            itsAudioPlayer.PlayNavUndo();
        }
        else
        {
            itsAudioPlayer.PlayNavStop();
        }
    }

    public void CommandNext()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        if (itsHistoryPoint < itsHistoryEnd)
        {
            itsHistoryPoint++;
            itsGameRule.RestoreSnapshot(itsHistoryTable[itsHistoryPoint]);
            itsConsole.SetNavState((itsHistoryPoint == itsHistoryEnd) ? 2 : 3);
            itsAudioPlayer.PlayNavRedo();
        }
        else
        {
            itsAudioPlayer.PlayNavStop();
        }
    }

    public void CommandLast()
    {
        if (itsMainPhase != enumMainPhase.STANDBY) return;

        if (itsHistoryPoint < itsHistoryEnd)
        {
            itsHistoryPoint = itsHistoryEnd;
            itsGameRule.RestoreSnapshot(itsHistoryTable[itsHistoryPoint]);
            itsConsole.SetNavState(2);
            itsAudioPlayer.PlayNavRedo();
        }
        else
        {
            itsAudioPlayer.PlayNavStop();
        }
    }

    private void BusyIn(bool theCursorFlag = true)
    {
        // A repeated BusyIn, as in NumberInputSequence after its dialog, leaves the guard and
        // console as they are.
        if (itsMainPhase != enumMainPhase.BUSY)
        {
            itsMainPhase = enumMainPhase.BUSY;
            itsFieldGuard.SetActive(true);
            itsConsole.SetActive(false);
        }

        // With false the cursor stays free, so Update keeps applying cursor changes while a dialog
        // is open.
        if (theCursorFlag)
        {
            itsCursorManager.SetCursor(2);
            itsCursorFreeFlag = false;
        }
    }

    private void BusyOut()
    {
        itsFieldGuard.SetActive(false);
        itsConsole.SetActive(true);

        // The cursor is restored from the dispatcher's current target only if a BusyIn took
        // control of it.
        if (!itsCursorFreeFlag)
        {
            itsCursorManager.SetCursor(itsMouseDispatcher.RefTargetType());
            itsCursorFreeFlag = true;
        }
        // The phase is set last, so the wheel and the commands resume only after the guard and
        // console are restored.
        itsMainPhase = enumMainPhase.STANDBY;
    }

    // マウスポインタの形状更新
    private void TargetTypeChanged(int theType)
    {
        // Only recorded here. Update applies it whenever the cursor is free.
        itsCursorTarget = theType;
    }

    private int itsCursorTarget;
    private int itsCursorType;
    private bool itsCursorFreeFlag;
    //===========================================================
    // 外部リクエストに対する処理

    public void MouseClick(int theButton)
    {
        // Any button makes the loaded rule run FieldEscape(true). The button number is not used.
        if (itsGameRule)
        {
            itsGameRule.FieldEscape(true);
        }
    }

    public int RefCurrentGameType()
    {
        return itsCurrentGameType;
    }

    // ChallengeMode状態変数更新
    public void SetChallengeMode(bool theValue)
    {
        itsChallengeMode = theValue;
        PlayerPrefs.SetInt(itsPrefsKeyChallengeMode, itsChallengeMode ? 1 : 0);
    }

    // AutoMode状態変数更新
    public void SetAutoMode(bool theValue)
    {
        itsAutoMode = theValue;
        itsGameRule?.SetAutoMode(itsAutoMode);
        PlayerPrefs.SetInt(itsPrefsKeyAutoMode, itsAutoMode ? 1 : 0);
        // Flags the change for PrefsDialogSequence, which tests auto mode once the dialog closes.
        itsAutoTest = true;
    }

    // ConfigDialog参照用
    public bool RefChallengeMode()
    {
        return itsChallengeMode;
    }

    public bool RefAutoMode()
    {
        return itsAutoMode;
    }
}
