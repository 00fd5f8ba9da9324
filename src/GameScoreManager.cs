/*
 * Keeps per-game-type records for challenge games 1 to 32000, saved as 32002 text lines: one per
 * game, then the game count and the clear count. A slot is -1 for unplayed, 0 for played but not
 * cleared, or the best move count, and its line is "n" or moves*100+goals. The phase goes from
 * STANDBY to START on GameStart, MOVE on the first GameMove and CLEAR on GameClear; GameEnd from
 * MOVE counts an abandoned game. itsDirtyFlag tells SaveScoreTable to write both the save and
 * backup files.
 */
using System;
using System.IO;
using UnityEngine;

///<summary>
///ハイスコア保存
///</summary>
public class GameScoreManager : MonoBehaviour
{
  ///<summary>ゲーム番号の最大値</summary>
  private const int MAX_GAMENUMBER = 32000;

  public ConsoleManager itsConsole;

  ///<summary>ゲーム再開数</summary>
  private int itsGameCount;
  ///<summary>クリア数</summary>
  private int itsClearCount;

  ///<summary>ゲームタイプ</summary>
  private int itsGameType = -1;
  ///<summary>ゲーム番号 0:フリー, 1-32000:チャレンジ</summary>
  private int itsGameNumber = -1;

  ///<summary>スコアテーブル<para>-1:未解決，0～:解決手数</para></summary>
  private int[] itsScoreTable = new int[MAX_GAMENUMBER];
  ///<summary>ゴールテーブル<para>解決時最低ゴール枚数</para></summary>
  private int[] itsGoalTable = new int[MAX_GAMENUMBER];
  ///<summary>テーブルインデックス</summary>
  private int itsTableIndex = -2;

  ///<summary>保存用テーブル</summary>
  private string[] itsStringTable;
  ///<summary>テーブル読み込み済みフラグ</summary>
  private bool itsTableFlag;

  ///<summary>保存ファイルパス</summary>
  private string itsSavePath = "";
  ///<summary>保存ファイル</summary>
  private string itsSaveFile = "";
  ///<summary>保存可能フラグ</summary>
  private bool itsSaveAvailFlag;
  ///<summary>バックアップフォルダパス</summary>
  private string itsBackupPath = "";
  ///<summary>バックアップファイル</summary>
  private string itsBackupFile = "";
  ///<summary>バックアップ可能フラグ</summary>
  private bool itsBackupAvailFlag;
  ///<summary>変更済みフラグ</summary>
  private bool itsDirtyFlag;

  ///<summary>スコアフェーズ</summary>
  private enum enumScorePhase { INIT, STANDBY, START, MOVE, CLEAR }
  ///<summary>スコアフェーズ</summary>
  private enumScorePhase itsScorePhase;

  ///<summary>ゲームタイプ選択時</summary>
  public void SetGameType(int theType)
  {
    // Also runs on the first call, since itsGameType starts at -1; the old type's changes are
    // saved before the new type's file is read.
    if (theType != itsGameType) { //初回または変更あり
      GameEnd();
      SaveScoreTable(); //前タイプのデータをセーブ
      itsGameType = theType;
      itsConsole.SetRecord(-1, 0);
      LoadScoreTable(); //自タイプのデータをロード
      itsScorePhase = enumScorePhase.STANDBY;
    }
  }

  ///<summary>プログラム終了準備</summary>
  public void CleanUp()
  {
    GameEnd();
    SaveScoreTable();
  }

  ///<summary>
  ///ゲーム開始時
  ///</summary>
  ///<remarks>１～チャレンジ</remarks>
  public void GameStart(int theGameNumber)
  {
    GameEnd(); //終了処理
    itsGameNumber = theGameNumber;
    // Free play (number 0) gives index -1, so the table reads for the current game all sit behind
    // 0 < itsGameNumber.
    itsTableIndex = theGameNumber - 1; //テーブルインデックス
    itsScorePhase = enumScorePhase.START;
    if (0 < itsGameNumber) {
      itsConsole.SetRecord(itsScoreTable[itsTableIndex], itsGoalTable[itsTableIndex]);
    } else {
      itsConsole.SetRecord(-1, 0);
    }
  }

  ///<summary>
  ///移動成功時（フェーズ判定付き）
  ///</summary>
  ///<remarks>ゴール枚数を記録</remarks>
  public void GameMove(int theGoalCount)
  {
    // A game reaches MOVE only after one successful move, so starting and leaving without moving
    // is not counted.
    if (itsScorePhase == enumScorePhase.START) { itsScorePhase = enumScorePhase.MOVE; } //移動開始
    if ((0 < itsGameNumber) && (itsScorePhase == enumScorePhase.MOVE)) {
      // Keeps the highest goal count. If the slot has no clear, the line holds only the goal
      // count, e.g. 7, which LoadScoreTable reads back as score 0 with 7 goals.
      if (itsGoalTable[itsTableIndex] < theGoalCount) { //ゴール枚数記録
        itsGoalTable[itsTableIndex] = theGoalCount;
        if (0 < itsScoreTable[itsTableIndex]) {
          itsStringTable[itsTableIndex] = (itsScoreTable[itsTableIndex] * 100 + theGoalCount).ToString();
        } else {
          itsStringTable[itsTableIndex] = theGoalCount.ToString();
        }
        itsDirtyFlag = true;
      }
    }
  }

  ///<summary>
  ///ゲームクリア時
  ///</summary>
  ///<remarks>
  ///<para>ゲームクリアを記録</para>
  ///</remarks>
  public void GameClear(int theMoveCount, int theGoalCount)
  {
    // Records only from MOVE or CLEAR; from START or STANDBY nothing is stored.
    if (itsScorePhase == enumScorePhase.MOVE) { itsScorePhase = enumScorePhase.CLEAR; } //クリア
    if ((0 < itsGameNumber) && (itsScorePhase == enumScorePhase.CLEAR)) {
      bool theUpdateFlag = false;
      // A score above 0 means cleared before: only a lower move count replaces it, and the stored
      // goal count stays. From -1 or 0, this first clear sets both.
      if (0 < itsScoreTable[itsTableIndex]) {
        if (theMoveCount < itsScoreTable[itsTableIndex]) {
          itsScoreTable[itsTableIndex] = theMoveCount;
          itsConsole.SetRecord(itsScoreTable[itsTableIndex], itsGoalTable[itsTableIndex]);
          theUpdateFlag = true;
        }
      } else { //unplayed | 未解決
        itsGoalTable[itsTableIndex] = theGoalCount;
        itsScoreTable[itsTableIndex] = theMoveCount;
        itsConsole.SetRecord(itsScoreTable[itsTableIndex], itsGoalTable[itsTableIndex]);
        theUpdateFlag = true;
      }
      if (theUpdateFlag) { //文字列テーブルデータ更新
        itsStringTable[itsTableIndex] = (itsScoreTable[itsTableIndex] * 100 + itsGoalTable[itsTableIndex]).ToString();
      }
      // A clear counts as a finished game and as a clear; both totals live in the table's last two
      // lines.
      itsGameCount++;
      itsStringTable[MAX_GAMENUMBER] = itsGameCount.ToString();
      itsClearCount++;
      itsStringTable[MAX_GAMENUMBER + 1] = itsClearCount.ToString();
      itsDirtyFlag = true;
    }
  }

  ///<summary>
  ///ゲーム終了時
  ///</summary>
  public void GameEnd()
  {
    // Leaving a game that has moves but no clear records it as an abort; from CLEAR the phase just
    // returns to STANDBY.
    if (itsScorePhase == enumScorePhase.MOVE) { GameAbort(); }
    itsScorePhase = enumScorePhase.STANDBY;
  }

  ///<summary>
  ///ゲーム中断時
  ///</summary>
  ///<remarks>ゲーム再開を記録</remarks>
  private void GameAbort()
  {
    if (0 < itsGameNumber) {
      // Marks the slot as played, so GetChallengeNumber and GetMapTable treat it as attempted; its
      // line then holds only the goal count.
      if (itsScoreTable[itsTableIndex] < 0) {
        itsScoreTable[itsTableIndex] = 0; //「未解決」の場合は「解決済み」に変更
        itsStringTable[itsTableIndex] = itsGoalTable[itsTableIndex].ToString(); //文字列テーブルデータ更新
        itsConsole.SetRecord(itsScoreTable[itsTableIndex], itsGoalTable[itsTableIndex]);
      }
      itsGameCount++;
      itsStringTable[MAX_GAMENUMBER] = itsGameCount.ToString();
      itsDirtyFlag = true;
    }
  }

  ///<summary>ゲームコンソールのクローズ時のイベント</summary>
  private void OnQuit()
  {
    CleanUp(); //スコアセーブ
  }

  ///<summary>ウィンドウを閉じたときにスコアをセーブ</summary>
  private void OnApplicationQuit() { OnQuit(); }

  ///<summary>指定番号の次に未解決の番号を取得</summary>
  ///<remarks>
  ///<para>[1,MAX_GAMENUMBER]</para>
  ///</remarks>
  public int GetChallengeNumber(int theGameNumber)
  {
    int theStartIndex = theGameNumber - 1; //0インデックスに変換
    int theResultIndex = theStartIndex;
    int theFallbackIndex = -1;
    // Searches only when the given game is played or cleared; an unplayed number is returned as
    // is.
    if (0 <= itsScoreTable[theStartIndex]) { //0以上なら
      if (itsScoreTable[theStartIndex] == 0) { theFallbackIndex = theStartIndex; } //すり抜けた場合用の設定
      for (int i = 1; i < MAX_GAMENUMBER; i++) {
        // Wraps after the last slot, so from 32000 the search goes on at game 1 and never revisits
        // the start slot.
        int theIndex = (theStartIndex + i) % MAX_GAMENUMBER;
        if (itsScoreTable[theIndex] < 0) { //未解決のみ選ぶ
          theResultIndex = theIndex;
          break;
        } else if ((theFallbackIndex < 0) && (itsScoreTable[theIndex] == 0)) { theFallbackIndex = theIndex; } //すり抜け記録
      }
      // If no unplayed game is found, falls back to the first played-only slot, with the start
      // slot checked first; failing that, the given number returns. E.g. start 5 cleared and 6
      // unplayed gives 6.
      if ((theResultIndex == theStartIndex) && (0 <= theFallbackIndex)) { theResultIndex = theFallbackIndex; } //前処理なし時にすり抜け記録があれば
    }
    return theResultIndex + 1; //1インデックスに戻す
  }

  ///<summary>ゲーム情報を返送</summary>
  public (int, int) RefGameInfo()
  {
    return (itsGameType, itsGameNumber);
  }

  ///<summary>クリア数、解決数、クリア数、ゲーム数を返送</summary>
  public (int, int, int, int) GetGameScores()
  {
    int theNumberClear = 0;
    int theNumberTotal = 0;
    foreach (int theScore in itsScoreTable) {
      // The played count includes cleared games; the last two values are running totals, not taken
      // from the table.
      if (0 <= theScore) {
        theNumberTotal++;
        if (0 < theScore) { theNumberClear++; }
      }
    }
    return (theNumberClear, theNumberTotal, itsClearCount, itsGameCount);
  }

  ///<summary>指定番号のスコアを返送</summary>
  public int RefScoreByNumber(int theNumber)
  {
    // Expects a number from 1 to 32000.
    return itsScoreTable[theNumber - 1];
  }

  ///<summary>マップテーブルを返送</summary>
  public int[] GetMapTable()
  {
    int[] theMapTable = new int[MAX_GAMENUMBER];
    for (int i = 0; i < MAX_GAMENUMBER; i++) {
      int theScore = itsScoreTable[i];
      // Map codes are 0 for unplayed, 1 for played but not cleared, and 2 for cleared.
      if (theScore < 0) {
        theMapTable[i] = 0;
      } else if (0 < theScore) {
        theMapTable[i] = 2;
      } else {
        theMapTable[i] = 1;
      }
    }
    return theMapTable;
  }

  ///<summary>ロード処理</summary>
  private void LoadScoreTable()
  {
    // Runs before MakeSaveFile, so pending changes still go to the previous type's files.
    SaveScoreTable();
    MakeSaveFile();
    itsDirtyFlag = false;
    try {
      itsStringTable = File.ReadAllLines(itsSaveFile);
      // Anything other than exactly 32002 lines counts as missing and is replaced by a fresh
      // table.
      if (itsStringTable.Length != MAX_GAMENUMBER + 2) { itsStringTable = null; } //データ形式異常
    } catch (Exception) {
      itsStringTable = null; //ファイル読込み失敗
    }
    if (itsStringTable == null) {
      itsStringTable = new string[MAX_GAMENUMBER + 2];
      for (int i = 0; i < MAX_GAMENUMBER; i++) {
        itsStringTable[i] = "n"; //未解決文字列（「未解決」は解決済みと紛らわしいので適当に）
        itsScoreTable[i] = -1; //未解決値
        itsGoalTable[i] = 0; //ゴール初期値
      }
      itsStringTable[MAX_GAMENUMBER] = "0";
      itsGameCount = 0; //ゲーム再開数 初期値
      itsStringTable[MAX_GAMENUMBER + 1] = "0";
      itsClearCount = 0; //クリア数 初期値
      itsDirtyFlag = true;
    } else {
      for (int i = 0; i < MAX_GAMENUMBER; i++) {
        if (itsStringTable[i] == "n") { //未解決処理
          itsScoreTable[i] = -1;
          itsGoalTable[i] = 0;
        } else { //0以上
          try {
            // Splits moves*100+goals: 8512 gives score 85 and 12 goals.
            int theValue = int.Parse(itsStringTable[i]);
            itsScoreTable[i] = theValue / 100;
            itsGoalTable[i] = theValue % 100;
          } catch (Exception) { //文字列変換失敗
            itsStringTable[i] = "n";
            itsScoreTable[i] = -1;
            itsGoalTable[i] = 0;
          }
        }
      }
      try {
        itsGameCount = int.Parse(itsStringTable[MAX_GAMENUMBER]);
      } catch (Exception) { //文字列変換失敗
        itsStringTable[MAX_GAMENUMBER] = "0";
        itsGameCount = 0; //ゲーム再開数 初期値
      }
      try {
        itsClearCount = int.Parse(itsStringTable[MAX_GAMENUMBER + 1]);
      } catch (Exception) { //文字列変換失敗
        itsStringTable[MAX_GAMENUMBER + 1] = "0";
        itsClearCount = 0; //クリア数 初期値
      }
    }
    // Saves, forget and restore act only once a table has been loaded.
    itsTableFlag = true;
  }

  ///<summary>テーブル消去要求</summary>
  public void CommandForget()
  {
    if (itsTableFlag) { ForgetScoreTable(); }
  }

  ///<summary>テーブル消去</summary>
  ///<remarks>クリア直後のゲームは残す</remarks>
  private void ForgetScoreTable()
  {
    for (int i = 0; i < MAX_GAMENUMBER; i++) { //パターン数[1,32000]
      // Right after a clear, the current game's record survives and the totals restart at 1
      // instead of 0.
      if (i == itsTableIndex) {
        if (itsScorePhase != enumScorePhase.CLEAR) {
          itsStringTable[i] = "n"; //未解決文字列（「未解決」は解決済みと紛らわしいので適当に）
          itsScoreTable[i] = -1; //未解決値
          itsGoalTable[i] = 0; //ゴール初期値
        }
      } else {
        itsStringTable[i] = "n"; //未解決文字列（「未解決」は解決済みと紛らわしいので適当に）
        itsScoreTable[i] = -1; //未解決値
        itsGoalTable[i] = 0; //ゴール初期値
      }
    }
    if (itsScorePhase == enumScorePhase.CLEAR) {
      itsStringTable[MAX_GAMENUMBER] = "1";
      itsGameCount = 1; //ゲーム再開数 初期値
      itsStringTable[MAX_GAMENUMBER + 1] = "1";
      itsClearCount = 1; //クリア数 初期値
    } else {
      itsStringTable[MAX_GAMENUMBER] = "0";
      itsGameCount = 0; //ゲーム再開数 初期値
      itsStringTable[MAX_GAMENUMBER + 1] = "0";
      itsClearCount = 0; //クリア数 初期値
    }
    itsDirtyFlag = true;
    if (0 < itsGameNumber) {
      itsConsole.SetRecord(itsScoreTable[itsTableIndex], itsGoalTable[itsTableIndex]);
    } else {
      itsConsole.SetRecord(-1, 0);
    }
  }

  ///<summary>テーブル復元要求</summary>
  public void CommandRestore()
  {
    if (itsBackupAvailFlag && itsTableFlag) { RestoreScoreTable(); }
  }

  ///<summary>テーブル復元</summary>
  private void RestoreScoreTable()
  {
    string[] theBackupLines;
    try {
      // The backup holds the lines from the last SaveScoreTable, which rewrites it, so records
      // that were forgotten and then saved can no longer come back.
      theBackupLines = File.ReadAllLines(itsBackupFile);
      if (theBackupLines.Length != MAX_GAMENUMBER + 2) { theBackupLines = null; } //データ形式異常
    } catch (Exception) {
      theBackupLines = null; //ファイル読込み失敗
    }
    if (theBackupLines != null) {
      for (int i = 0; i < MAX_GAMENUMBER; i++) {
        if (theBackupLines[i] != "n") { //解決手数を取得
          int theValue;
          try {
            theValue = int.Parse(theBackupLines[i]);
          } catch (Exception) { //文字列変換失敗
            theValue = -1;
          }
          if (0 <= theValue) {
            int theMoves = theValue / 100;
            int theGoals = theValue % 100;
            // Merges slot by slot. An unplayed slot takes the backup value, and a played-only slot
            // takes a backup clear. Two clears keep the lower move count, and goals keep the
            // higher count. E.g. current 90 moves and backup 8512 give 85 moves and max(goals,
            // 12).
            if (itsScoreTable[i] < 0) {
              itsScoreTable[i] = theMoves;
            } else if (0 < theMoves) {
              if (itsScoreTable[i] == 0) {
                itsScoreTable[i] = theMoves;
              } else {
                itsScoreTable[i] = Mathf.Min(itsScoreTable[i], theMoves);
              }
            }
            itsGoalTable[i] = Mathf.Max(itsGoalTable[i], theGoals);
          }
        }
        if (itsScoreTable[i] < 0) { //未解決処理
          itsStringTable[i] = "n";
        } else {
          itsStringTable[i] = (itsScoreTable[i] * 100 + itsGoalTable[i]).ToString();
        }
      }
      int theCount;
      try { //ゲーム再開数
        theCount = int.Parse(theBackupLines[MAX_GAMENUMBER]);
      } catch (Exception) { //文字列変換失敗
        theCount = 0;
      }
      // Totals are added, not replaced, so each restore adds the backup's counts again.
      itsGameCount += theCount;
      itsStringTable[MAX_GAMENUMBER] = itsGameCount.ToString();
      try { //クリア数
        theCount = int.Parse(theBackupLines[MAX_GAMENUMBER + 1]);
      } catch (Exception) { //文字列変換失敗
        theCount = 0;
      }
      itsClearCount += theCount;
      itsStringTable[MAX_GAMENUMBER + 1] = itsClearCount.ToString();
    }
    // Set even if the backup was unreadable, so the next save rewrites both files.
    itsDirtyFlag = true;
    if (0 < itsGameNumber) {
      itsConsole.SetRecord(itsScoreTable[itsTableIndex], itsGoalTable[itsTableIndex]);
    } else {
      itsConsole.SetRecord(-1, 0);
    }
  }

  ///<summary>セーブ処理</summary>
  private void SaveScoreTable()
  {
    // Write failures are ignored and the dirty flag clears anyway, so nothing is retried until
    // another change.
    if (itsTableFlag && itsDirtyFlag) {
      if (itsSaveAvailFlag) {
        try {
          File.WriteAllLines(itsSaveFile, itsStringTable);
        } catch (Exception) { /* 何もしない */ }
      }
      if (itsBackupAvailFlag) {
        try {
          File.WriteAllLines(itsBackupFile, itsStringTable);
        } catch (Exception) { /* 何もしない */ }
      }
      itsDirtyFlag = false;
    }
  }

  ///<summary>保存ファイルパスを作成</summary>
  private void MakeSaveFile()
  {
    if (itsSavePath == "") { itsSavePath = Application.persistentDataPath; }
    if (Directory.Exists(itsSavePath)) {
      // E.g. game type 3 gives a file named Score03.
      itsSaveFile = Path.Combine(itsSavePath, String.Format("Score{0}", itsGameType.ToString("D2")));
      itsSaveAvailFlag = true;
    } else {
      itsSaveFile = "";
      itsSaveAvailFlag = false;
    }
    if (itsBackupPath == "") {
      // The backup folder is chosen once; if creating it fails, the path goes back to empty and
      // the next call tries again.
      string thePersonalPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.DoNotVerify);
      if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.OSXEditor) {
        string theDocumentsPath = Path.Combine(thePersonalPath, "Documents");
        if (Directory.Exists(theDocumentsPath)) { thePersonalPath = theDocumentsPath; } //Documents フォルダを利用
      }
      itsBackupPath = Path.Combine(Path.Combine(thePersonalPath, "fenrilix"), "MsFREECELL");
      if (!Directory.Exists(itsBackupPath)) {
        try {
          Directory.CreateDirectory(itsBackupPath);
        } catch (Exception) {
          itsBackupPath = ""; //アクセス不能
        }
      }
    }
    if (itsBackupPath != "") { //2次利用試行
      itsBackupFile = Path.Combine(itsBackupPath, String.Format("Backup{0}", itsGameType.ToString("D2")));
      itsBackupAvailFlag = true;
    } else {
      itsBackupFile = "";
      itsBackupAvailFlag = false;
    }
  }

  ///<summary>バックアップファイルを複製</summary>
  public void DupBackupFile()
  {
    if (itsBackupAvailFlag) {
      try {
        // Copies the backup to its own name plus "at" and a timestamp from DateTimeUtil; failures
        // are ignored.
        File.Copy(itsBackupFile, String.Format("{0}at{1}", itsBackupFile, DateTimeUtil.GetTimeStamp(false)));
      } catch (Exception) { /* 何もしない */ }
    }
  }

}
