/*
 * Keeps up to nine recently played game numbers, newest first, and shows them in a dropdown whose
 * first option is a title. AddHistory moves a number to the front and rebuilds the options.
 * ChangeDropdown maps a chosen option back to a stored number and asks the GameMasterController to
 * start that game. ClearHistory only resets the count, which disables the dropdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/*
 * 遊んだゲーム番号の履歴をドロップダウンで扱うスクリプト
 */

public class GameHistoryManager : MonoBehaviour
{
    // ゲーム全般の制御を行うスクリプト
    [SerializeField] private GameMasterController itsGameController;

    // 履歴を表示するドロップダウン
    private Dropdown itsDropdown;
    // 履歴の件数
    private int itsHistoryCount;
    // 履歴のゲーム番号（先頭が最新）
    private int[] itsHistoryTable = new int[9];

    // スクリプトの開始時にドロップダウンの参照を取得する
    private void Awake()
    {
        itsDropdown = GetComponent<Dropdown>();
    }

    // 履歴の先頭にゲーム番号を加える
    public void AddHistory(int theGameNumber)
    {
        // The new number is carried into slot 0 and each old entry shifts one slot down until a
        // copy of the new number is overwritten. With [5,3,8], adding 3 gives [3,5,8] and the
        // count stays 3. Adding 7 instead gives [7,3,5] with 8 carried out.
        int theCarry = theGameNumber;

        for (int theIndex = 0; theIndex < itsHistoryCount; theIndex ++)
        {
            // 同じ番号が見つかったらそこまでを一つずつずらして終わる
            if (theGameNumber == itsHistoryTable[theIndex])
            {
                itsHistoryTable[theIndex] = theCarry;
                theCarry = -1;
                break;
            }

            int theTemp = itsHistoryTable[theIndex];
            itsHistoryTable[theIndex] = theCarry;
            theCarry = theTemp;
        }

        // 押し出された番号は空きがあれば末尾に加える
        if ((0 <= theCarry) && (itsHistoryCount < 9))
        {
            itsHistoryTable[itsHistoryCount] = theCarry;
            itsHistoryCount ++;
        }

        MakeDropdown();
    }

    // 履歴を消去する
    public void ClearHistory()
    {
        itsHistoryCount = 0;
        MakeDropdown();
    }

    // ドロップダウンの選択肢を作る
    private void MakeDropdown()
    {
        // A dropdown needs at least two entries, because slot 0, the current game, is never
        // listed.
        if (1 < itsHistoryCount)
        {
            List<string> theOptions = new List<string>(itsHistoryCount);
            theOptions.Add("《履歴》");

            // Options after the title run from oldest to newest, so option 1 is the oldest entry.
            for (int theIndex = itsHistoryCount - 1; 0 < theIndex; theIndex --)
            {
                theOptions.Add("#" + itsHistoryTable[theIndex].ToString("D5"));
            }

            itsDropdown.ClearOptions();
            itsDropdown.AddOptions(theOptions);
            itsDropdown.SetValueWithoutNotify(0);
            // Option 0 is the title, so the dropdown starts on it.
            itsDropdown.interactable = true;
        }
        else
        {
            itsDropdown.interactable = false;
        }
    }

    // ドロップダウンで選ばれたゲームを開始する
    public void ChangeDropdown(int theValue)
    {
        // Option v maps to slot count - v. With four entries, option 1 reads slot 3, the oldest,
        // and option 3 reads slot 1.
        itsGameController.CommandStartHst(itsHistoryTable[itsHistoryCount - theValue]);
    }
}
