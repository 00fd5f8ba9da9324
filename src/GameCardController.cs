/*
 * Holds one card's suit, number and two sprites, and shows the face or the back to match its flip
 * state. It forwards mouse events to the holder it is registered with, tagged with its order
 * there. The position seen at Setup is kept as the home that ResetCard returns to.
 */
using UnityEngine;

/// <summary> カード制御 </summary>
/// <remarks>
/// <para> カードは数字とスートで特定される</para>
/// </remarks>
public class GameCardController : MonoBehaviour
{
  private Transform itsTransform;
  private SpriteRenderer itsRenderer;
  private int itsSuit;
  private int itsNumber;
  private int itsOrder = -1;
  private Sprite itsFaceSprite;
  private Sprite itsBackSprite;
  private bool itsFlipState = false;
  private CardHolderController itsHolder;
  private Vector3 itsBasePosition;

  ///<summary>初期化</summary>
  private void Awake()
  {
    // コンポーネント常備
    itsTransform = transform;
    itsRenderer = GetComponent<SpriteRenderer>();
  }

  ///<summary>スートと番号を設定</summary>
  public void Setup(int theSuit, int theNumber, Sprite theFaceSprite, Sprite theBackSprite)
  {
    itsSuit = theSuit; itsNumber = theNumber;
    itsFaceSprite = theFaceSprite; itsBackSprite = theBackSprite;
    itsRenderer.sprite = itsBackSprite;
    // Setup must come after the card is placed, since this position becomes the reset target.
    itsBasePosition = itsTransform.position;
  }

  ///<summary>スプライトテクスチャを変更</summary>
  public void SetSprite(Sprite theFaceSprite, Sprite theBackSprite)
  {
    itsFaceSprite = theFaceSprite;
    itsBackSprite = theBackSprite;
    itsRenderer.sprite = (itsFlipState) ? itsFaceSprite : itsBackSprite;
  }

  /// <summary>待機状態へ初期化</summary>
  public void ResetCard()
  {
    itsTransform.position = itsBasePosition;
    itsTransform.parent = null;
    itsHolder = null; itsOrder = -1;
  }

  /// <summary> 表裏を設定 </summary>
  /// <remarks> 表裏ともテクスチャを表示する </remarks>
  public void SetFlipState(bool theValue)
  {
    // Repaints only on a change, whereas SwitchFlipState always flips and repaints.
    if (theValue != itsFlipState) {
      itsFlipState = theValue;
      itsRenderer.sprite = (itsFlipState) ? itsFaceSprite : itsBackSprite;
    }
  }

  /// <summary> 表裏を反転 </summary>
  /// <remarks> 表裏ともテクスチャを表示する </remarks>
  public void SwitchFlipState()
  {
    itsFlipState = !itsFlipState;
    itsRenderer.sprite = (itsFlipState) ? itsFaceSprite : itsBackSprite;
  }

  ///<summary>受け入れ側を登録</summary>
  public void SetHolder(CardHolderController theHolder, int theOrder = -1)
  {
    itsHolder = theHolder;
    itsOrder = theOrder;
  }

  public void MouseClick(int theButton)
  {
    // Unity's object test is false when no holder is set or it was destroyed; itsOrder is -1
    // unless SetHolder gave one.
    if (itsHolder) { itsHolder.CardMouseClick(itsOrder, theButton); }
  }

  public void MouseEnter()
  {
    if (itsHolder) { itsHolder.CardMouseEnter(itsOrder); }
  }

  public void MouseExit()
  {
    if (itsHolder) { itsHolder.CardMouseExit(itsOrder); }
  }

  public (int Suite, int Number, bool Open) RefCardType()
  {
    return (itsSuit, itsNumber, itsFlipState);
  }

}
