/*
 * Blinks a selection frame. SetRange resizes and recentres it vertically, StartBlink runs a
 * toggling coroutine, and StopBlink ends it and hides the frame.
 */
using System.Collections;
using UnityEngine;

///<summary>
///カーソル点滅
///</summary>
public class SelectionBlinker : MonoBehaviour
{
  private Transform itsTransform;
  private SpriteRenderer itsRenderer;
  private Vector2 itsSelectionSize = new Vector2(0.59f, 0.81f);
  private bool itsBusyFlag;

  ///<summary>初期化</summary>
  private void Awake()
  {
    itsTransform = transform;

    itsRenderer = GetComponent<SpriteRenderer>();
    itsRenderer.enabled = false; //非表示
  }

  public void SetRange(float theBorderU, float theBorderD)
  {
    Vector3 thePosition = itsTransform.localPosition;
    // E.g. U 0.2 and D -0.1 give y -0.05 and height 1.11.
    thePosition.y = -((theBorderU + theBorderD) / 2f);
    itsTransform.localPosition = thePosition;
    itsSelectionSize.y = 0.81f + (theBorderU - theBorderD);
    itsRenderer.size = itsSelectionSize;
  }

  ///<summary>点滅開始</summary>
  public void StartBlink()
  {
    if (!itsBusyFlag) {
      itsBusyFlag = true;
      // Started by name so StopCoroutine can end it by name; the busy flag stops a second copy.
      StartCoroutine("BlinkSequence");
    }
  }

  ///<summary>点滅終了</summary>
  public void StopBlink()
  {
    if (itsBusyFlag) {
      StopCoroutine("BlinkSequence");
      itsRenderer.enabled = false;
      itsBusyFlag = false;
    }
  }

  ///<summary>点滅シーケンス</summary>
  private IEnumerator BlinkSequence()
  {
    // After 0.1 s it shows and hides for 0.125 s each, four blinks a second.
    yield return new WaitForSeconds(0.1f);
    while (true) {
      itsRenderer.enabled = true;
      yield return new WaitForSeconds(0.125f);
      itsRenderer.enabled = false;
      yield return new WaitForSeconds(0.125f);
    }
  }

}
