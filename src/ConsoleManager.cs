/*
 * Sets up and drives the game console UI. Awake assigns sprites taken from the sprite providers to
 * the panels, the 12 buttons, the titles and the game-type dropdown. The game flow then pushes the
 * game type, game number, record and move count into their displays. SetActive enables or disables
 * the buttons as a group. Buttons 6 to 9 follow a navigation state stored by SetNavState, so a
 * state set while inactive takes effect on the next activation. Each new game number is also added
 * to GameHistoryManager's history, and setting the game type clears that history.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/*
 * コンソールを取り扱うスクリプト
 */

public class ConsoleManager : MonoBehaviour
{
    // ゲームの種類を示すドロップダウン
    [SerializeField] private Dropdown itsGameTypeDropdown;

    // ゲーム番号を表示するゲームオブジェクト（有効・無効で切り換える）
    [SerializeField] private NumberDisplay itsGameNumberDisplay;
    // 記録を表示するゲームオブジェクト（有効・無効で切り換える）
    [SerializeField] private NumberDisplay itsGameRecordDisplay;
    // カードの移動回数を表示するゲームオブジェクト
    [SerializeField] private NumberDisplay itsCardMoveDisplay;
    
    // ゲーム履歴を制御するスクリプト
    [SerializeField] private GameHistoryManager itsGameHistory;

    // ゲーム番号を表示するゲームオブジェクト
    [SerializeField] private GameObject itsGameNumberObject;
    // 記録を表示するゲームオブジェクト
    [SerializeField] private GameObject itsGameRecordObject;

    // 記録
    [SerializeField] private Image itsGameRecordTitle;
    // 目標手数
    [SerializeField] private Image itsGoalCountTitle;
    // カードの移動回数
    [SerializeField] private Image itsMoveTitle;

    /// <summary>
    /// Buttons 6 and 7 step back and 8 and 9 step forward. The other indices are enabled together
    /// by SetActive.
    /// </summary>
    [SerializeField] private UiButtonSwitcher[] itsButtonSwitcher = new UiButtonSwitcher[12];
    [SerializeField] private ConsoleHelpAction itsConsoleHelp;

    // ナビゲーションの有効・無効[戻れる][進める]
    private int itsNavState;
    // 左右の矢印ボタンの有効・無効
    private bool itsActiveFlag;

    /// <summary>
    /// Reads the providers' static sprite arrays, so their Awake must already have filled them.
    /// </summary>
    void Awake()
    {
        Transform theTransform = this.transform;
        Sprite[] theConsole = ConsoleSpriteProvider.GetConsole();
        Sprite[] theButtons = ConsoleSpriteProvider.GetButtons();
        Sprite[] theText = MsgSpriteProvider.GetText();

        // The left and right panels share the bar sprite, and the center panel uses the window
        // sprite.
        theTransform.Find("ConsolePanelL").GetComponent<Image>().sprite = theConsole[0];
        theTransform.Find("ConsolePanelR").GetComponent<Image>().sprite = theConsole[0];
        theTransform.Find("ConsolePanelC").GetComponent<Image>().sprite = theConsole[1];

        for (int theIndex = 0; theIndex < 12; theIndex ++)
        {
            // Each button takes four consecutive sprites starting at index*4; for example, button
            // 3 uses sprites 12 to 15.
            UiSpriteUtil.SetupButtonSprites(itsButtonSwitcher[theIndex].transform, theButtons, theIndex * 4);
        }

        itsGameRecordTitle.sprite = theText[0];
        // Text sprite 2 belongs to the goal title and text sprite 1 to the move title, so the
        // indices are not in field order.
        itsGoalCountTitle.sprite = theText[2];
        itsMoveTitle.sprite = theText[1];
        itsGameNumberObject.transform.Find("NumberMark").GetComponent<Image>().sprite = theText[3];

        itsGameTypeDropdown.ClearOptions();
        itsGameTypeDropdown.AddOptions(new List<Sprite>(MsgSpriteProvider.GetGameType()));
        // Selecting without notification keeps the dropdown's change handler from firing during
        // setup.
        itsGameTypeDropdown.SetValueWithoutNotify(0);
    }

    // コンソールの操作の活性化
    public void SetActive(bool theValue)
    {
        itsActiveFlag = theValue;

        if (itsActiveFlag)
        {
            itsButtonSwitcher[0].SetInteractable(true);
            itsButtonSwitcher[1].SetInteractable(true);
            itsButtonSwitcher[2].SetInteractable(true);
            itsButtonSwitcher[3].SetInteractable(true);
            itsButtonSwitcher[4].SetInteractable(true);
            itsButtonSwitcher[5].SetInteractable(true);
            
            // The navigation buttons are set from itsNavState rather than simply enabled.
            SetNavButton();
            
            itsButtonSwitcher[10].SetInteractable(true);
            itsButtonSwitcher[11].SetInteractable(true);

            itsConsoleHelp.StartOperation();
        }
        else
        {
            // Disabling covers all 12 buttons, the navigation ones included.
            foreach (UiButtonSwitcher theButton in itsButtonSwitcher)
            {
                theButton.SetInteractable(false);
            }

            itsConsoleHelp.StopOperation();
        }
    }

    // ゲームの種類を指定する
    public void SetGameType(int theValue)
    {
        // A negative type hides the dropdown. In every case the game-number history is cleared.
        if (0 <= theValue)
        {
            itsGameTypeDropdown.gameObject.SetActive(true);
            itsGameTypeDropdown.SetValueWithoutNotify(theValue);
        }
        else
        {
            itsGameTypeDropdown.gameObject.SetActive(false);
        }

        itsGameHistory.ClearHistory();
    }

    // ゲームの番号を指定する
    public void SetGameNumber(int theValue)
    {
        // Only positive numbers are shown and added to the history. Zero or a negative number
        // hides the display and resets it to 0.
        if (0 < theValue)
        {
            itsGameNumberObject.SetActive(true);
            itsGameNumberDisplay.SetValue(theValue);

            itsGameHistory.AddHistory(theValue);
        }
        else
        {
            itsGameNumberObject.SetActive(false);
            itsGameNumberDisplay.SetValue(0);
        }
    }

    // 記録を指定する
    public void SetRecord(int theRecord, int theGoal)
    {
        // A positive record shows under the record title, a record of 0 shows the goal count under
        // the goal title, and a negative record hides the whole block.
        if (0 <= theRecord)
        {
            itsGameRecordObject.SetActive(true);

            if (0 < theRecord)
            {
                itsGoalCountTitle.enabled = false;
                itsGameRecordTitle.enabled = true;
                itsGameRecordDisplay.SetValue(theRecord);
            }
            else
            {
                itsGoalCountTitle.enabled = true;
                itsGameRecordTitle.enabled = false;
                itsGameRecordDisplay.SetValue(theGoal);
            }
        }
        else
        {
            itsGameRecordObject.SetActive(false);
            itsGoalCountTitle.enabled = false;
            itsGameRecordTitle.enabled = false;
            itsGameRecordDisplay.SetValue(0);
        }
    }

    // カードの移動回数を指定する
    public void SetMoveCount(int theValue)
    {
        itsCardMoveDisplay.SetValue(theValue);
    }

    // ナビゲーションの状態の指定
    public void SetNavState(int theValue)
    {
        // The state is stored even while inactive, so the next SetActive(true) applies it.
        itsNavState = theValue;

        if (itsActiveFlag)
        {
            SetNavButton();
        }
    }

    // ナビゲーションの状態の適用
    private void SetNavButton()
    {
        // The value works as two bits: 2 allows back and 1 allows forward. For example, 3 enables
        // both, 2 enables only back and 0 enables neither. Values of 4 or more give 4/2 ≥ 2, so
        // back is off.
        bool theBackFlag = (itsNavState / 2 == 1);
        bool theForwardFlag = (itsNavState % 2 == 1);

        // 戻るターンのボタン
        itsButtonSwitcher[6].SetInteractable(theBackFlag);
        itsButtonSwitcher[7].SetInteractable(theBackFlag);
        // 進むターンのボタン
        itsButtonSwitcher[8].SetInteractable(theForwardFlag);
        itsButtonSwitcher[9].SetInteractable(theForwardFlag);
    }
}
