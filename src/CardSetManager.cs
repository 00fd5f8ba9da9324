/*
 * Builds one GameObject per card of a 52-card deck and deals them in the order held in a shuffle
 * table. Awake fills the table in identity order. Start instantiates every card, with index
 * suit*13+number shared by itsCardSet and itsCardControllers. ShuffleCard rewrites the table and
 * rewinds the deal point, and GetNextCard then walks the table one card per call.
 */
using System;
using UnityEngine;

///<summary>
///カード制御
///</summary>
public class CardSetManager : MonoBehaviour
{
  ///<summary>カードオブジェクト</summary>
  public GameObject itsCardPrefab;
  private CardSpriteProvider itsSpriteProvider;

  private GameObject[] itsCardSet = new GameObject[52];
  private GameCardController[] itsCardControllers = new GameCardController[52];
  /// <summary>
  /// Deal order: entry n holds the card index dealt n-th.
  /// </summary>
  private int[] itsShuffleTable = new int[52];
  private bool[] itsShuffleMap = new bool[52];
  readonly private int[] itsMarkMap = new int[] { 1, 3, 0, 2 }; //配置の列
  /// <summary>
  /// Next table position to deal; 52 means the deck is used up.
  /// </summary>
  private int itsShufflePoint = 0;

  ///<summary>カード初期化</summary>
  private void Awake()
  {
    itsSpriteProvider = GetComponent<CardSpriteProvider>();
    //並び初期値設定
    ShuffleLinear();
  }

  ///<summary>基本部分生成</summary>
  ///<remarks>Awake処理後に実施される</remarks>
  private void Start()
  {
    Sprite sf1;
    Sprite sb1 = itsSpriteProvider.GetCardBack();
    for (int i = 0; i < 4; i++) {
      for (int j = 0; j < 13; j++) {
        GameObject go1 = Instantiate(itsCardPrefab);
        // Grid of 13 columns 0.6 apart, one row per suit; e.g. i=0, j=12 sits at (3.605, 7.495).
        go1.transform.position = new Vector3(j * 0.6f - 3.595f, 7.495f - i, 0f);
        go1.name = String.Format("GameCard_{0}_{1}", i.ToString("D1"), j.ToString("D2"));
        GameCardController gc1 = go1.GetComponent<GameCardController>();
        sf1 = itsSpriteProvider.GetCardFace(i, j);
        gc1.Setup(i, j, sf1, sb1);
        int k = i * 13 + j;
        itsCardSet[k] = go1;
        itsCardControllers[k] = gc1;
      }
    }
  }

  ///<summary>カードテクスチャ変更時</summary>
  public void CardTextureChanged()
  {
    Sprite sf1;
    Sprite sb1 = itsSpriteProvider.GetCardBack();
    for (int i = 0; i < 4; i++) {
      for (int j = 0; j < 13; j++) {
        GameCardController gc1 = itsCardControllers[i * 13 + j];
        sf1 = itsSpriteProvider.GetCardFace(i, j);
        gc1.SetSprite(sf1, sb1);
      }
    }
  }

  // シャッフル処理
  public void ShuffleCard(int theNumber)
  {
    switch (theNumber) {
      case -1:
        ShuffleLinear();
        break;
      case 0:
        ShuffleRandom();
        break;
      default:
        ShuffleSpec(theNumber);
        break;
    }
    itsShufflePoint = 0;
  }

  /// <summary>新規シャッフル（左から右に </summary>
  private void ShuffleLinear()
  {
    for (int i = 0; i < 52; i++) { itsShuffleTable[i] = i; }
  }

  ///<summary>新規シャッフル（ランダム）</summary>
  private void ShuffleRandom()
  {
    for (int i = 0; i < 52; i++) { itsShuffleTable[i] = i; } //準備
    for (int i = 0; i < 52; i++) {
      // Integer Range excludes 51, so j is 0..50; bumping it when i<=j makes j any index 0..51
      // except i, so each pass swaps slot i with a different slot.
      int j = UnityEngine.Random.Range(0, 51);
      if (i <= j) { j++; }
      (itsShuffleTable[j], itsShuffleTable[i]) = (itsShuffleTable[i], itsShuffleTable[j]);
    }
  }

  ///<summary>新規シャッフル（番号配置方式）</summary>
  ///<remarks>
  ///<para>番号から同じ配置を再現する</para>
  ///</remarks>
  private void ShuffleSpec(int theNumber)
  {
    int rn = theNumber;
    for (int j = 0; j < 52; j++) { itsShuffleMap[j] = false; } //準備
    for (int ct = 0; ct < 52; ct++) {
      do { //なるべく分布を疎らにする
        // The same seed gives the same sequence, so a game number reproduces its deal. Traced for
        // theNumber 1: rn becomes 352979, and 352979%4=3 picks row itsMarkMap[3]=2 (cy=26). The
        // next rn is 1392681, and 1392681%13=4, so the first card dealt is index 30.
        rn = (rn * 1229 + 351750) % 1664501;
        int cy = 13 * itsMarkMap[rn % 4]; //紛らわしいので使用シンボルを番地に反映
        rn = (rn * 1229 + 351750) % 1664501;
        cy += (rn % 13);
        // A used index is rejected and a new pair drawn; the loop leaves only after placing an
        // unused card.
        if (!itsShuffleMap[cy]) {
          itsShuffleMap[cy] = true;
          itsShuffleTable[ct] = cy;
          break;
        }
      } while (true);
    }
  }

  /// <summary> シャッフル後のリセット </summary>
  /// <remarks> カードをスートとカードNoで整列する </remarks>
  public void ResetCards()
  {
    foreach (GameCardController gc1 in itsCardControllers) { gc1.ResetCard(); }
  }

  ///<summary>古い情報を削除</summary>
  public void StartCard()
  {
    itsShufflePoint = 0;
  }

  ///<summary>次のカードを初期配置用に取得</summary>
  public GameObject GetNextCard(bool theFlipState)
  {
    GameObject go1;
    // Past the end, null is returned and the point stays at 52.
    if (itsShufflePoint < 52) {
      int i = itsShuffleTable[itsShufflePoint];
      itsCardControllers[i].SetFlipState(theFlipState);
      go1 = itsCardSet[i];
      itsShufflePoint++;
    } else {
      go1 = null;
    }
    return go1;
  }

  ///<summary>補充カードの残り枚数を返送（52-カード数）</summary>
  ///<remarks>面倒なのでリアルタイムでカウントしてない</remarks>
  public int GetCardRemain()
  {
    return (52 - itsShufflePoint);
  }

  ///<summary>指定情報のカードオブジェクトを返送</summary>
  /* カードの種類には番号（スート＋ナンバー）を用いる */
  public GameObject RefGameCard(int theCardIndex, bool theFlipState)
  {
    itsCardControllers[theCardIndex].SetFlipState(theFlipState);
    return itsCardSet[theCardIndex];
  }

}
