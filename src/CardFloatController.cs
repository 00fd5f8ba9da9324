/*
 * Animates the selected cards of one holder lifting off and gliding to another, then hands them to
 * the destination holder. MoveCard pulls cards until the source yields none and starts
 * MoveCardSequence, which parents them under this object, glides it with a shadow sized to the
 * group, detaches them and passes them to the destination's SetCard. Speed comes from a five-step
 * table whose index is saved in PlayerPrefs, and index 0 skips the glide. RefFloating and
 * RefMoving report the two phases.
 */
using System.Collections;
using UnityEngine;

public class CardFloatController : MonoBehaviour {
   // move time list
   //  0:none  1:fast  2:nomal  3:slow  4:very slow
   private readonly float[] itsMoveTimeTable = {0.0f, 0.05f, 0.10f, 0.20f, 0.40f };

   private Transform itsTransform;

   private GameObject[] itsCards = new GameObject[52];

   private Transform itsShadowTransform;
   private SpriteRenderer itsShadowRenderer;
   private Color itsShadowColor = new Color (1.0f, 1.0f, 1.0f, 0.2f);
   private readonly Vector2 itsShadowSize = new Vector2 (0.75f, 0.97f);
   private SpriteRenderer itsBackRenderer;

   private CardSpriteProvider itsSpriteProvider;

   private int itsCardCount;

   private readonly Vector3 itsSourceOffset = new Vector3 (0.0f, -0.01f, -1.0f);
   private readonly Vector3 itsDestOffset = new Vector3 (0.0f, -0.015f, -1.0f);
   private readonly Vector3 itsFloatOffset = new Vector3 (0.0f, 0.0f, -0.01f);
   private Vector3 itsBasePosition;

   private int itsMoveTimeIndex = 2;      //0-4
   private float itsBaseMoveTime = 0.1f;
   private readonly float itsMoveWait = 0.075f;

   private bool itsFloatingFlag;
   private bool itsMovingFlag;

   private const string itsPrefsKey = "UserPrefs_FloatAnimation";

   private void Awake () {
      itsTransform = transform;
      itsBasePosition = itsTransform.position;
      // An out-of-range saved value falls back to 2 so the table lookup below stays in bounds.
      itsMoveTimeIndex = PlayerPrefs.GetInt (itsPrefsKey, 2);   //default:nomal
      if (itsMoveTimeIndex < 0 || 4 < itsMoveTimeIndex) {
         itsMoveTimeIndex = 2;
      }
      itsBaseMoveTime = itsMoveTimeTable[itsMoveTimeIndex];
   }

   private void Start () {
      itsSpriteProvider = itsTransform.parent.GetComponent<CardSpriteProvider> ();
      itsShadowTransform = itsTransform.Find ("FloatShadow");
      itsShadowRenderer = itsShadowTransform.GetComponent<SpriteRenderer> ();
      itsBackRenderer = GameObject.Find ("BackdropPlane").GetComponent<SpriteRenderer>();
      SetShadowSprite ();
   }

   private void SetShadowSprite () {
      itsShadowRenderer.sprite = itsSpriteProvider.GetShadow();
      itsShadowRenderer.size = itsShadowSize;
   }

   public int MoveCard (CardHolderController theSourceHolder, CardHolderController theDestHolder) {
      // Starts at the array size so 52 picks without a null keep 52; otherwise the first null from
      // PickSelectedCard sets the count to the number picked.
      itsCardCount = 52;   // 52:all cards
      for (int i = 0; i < 52; i++) {
         itsCards[i] = theSourceHolder.PickSelectedCard ();
         if (!itsCards[i]) {
            itsCardCount = i;
            break;
         }
      }
      if (0 < itsCardCount) {
         itsFloatingFlag = true;
         itsMovingFlag = true;
         // The string form of StartCoroutine takes one argument, so both holders travel as a
         // tuple.
         StartCoroutine ("MoveCardSequence", (theSourceHolder, theDestHolder));
      }
      return itsCardCount;
   }

   private IEnumerator MoveCardSequence ((CardHolderController, CardHolderController) theHolders) {
      var (_, theDestHolder) = theHolders;
      yield return null;
      int i, j;
      if (0 < itsMoveTimeIndex) {
         // Card 0 is the source's former top card and itsCards[itsCardCount - 1] the deepest
         // selected one, which anchors the group; the spread is its height above card 0.
         Vector3 theStartPosition = itsCards[itsCardCount - 1].transform.position + itsSourceOffset;
         Vector3 theDestPosition = theDestHolder.GetTopPosition() + itsDestOffset;
         float theSpreadSize = itsCards[itsCardCount - 1].transform.position.y - itsCards[0].transform.position.y;
         // Travel time grows with the square root of distance: at normal speed (0.10) a 4-unit
         // move takes 2 × 0.10 = 0.2 s and a 16-unit move 0.4 s.
         float theMoveTime = Mathf.Sqrt ((theDestPosition - itsCards[itsCardCount-1].transform.position).magnitude) * itsBaseMoveTime;
         // Setting the parent keeps world positions, so with this object on the anchor card the
         // group moves as it lay; each card is then nudged along its own z to sit in front.
         itsTransform.position = itsCards[itsCardCount - 1].transform.position;
         for (i = 0; i < itsCardCount; i++) {
            Transform childTransform = itsCards[i].transform;
            childTransform.parent = itsTransform;
            childTransform.Translate (itsFloatOffset);
         }
         itsTransform.position = theStartPosition;
         yield return new WaitForSeconds (itsMoveWait);
         // The shadow is centred half the spread below the anchor and stretched by the spread
         // height, covering the whole group.
         itsShadowTransform.localPosition = new Vector3 (0.0f, theSpreadSize * (-0.5f), 0.0f);
         itsShadowRenderer.size = new Vector2 (itsShadowSize.x, itsShadowSize.y + theSpreadSize);
         // Alpha runs from 0.5 on a black backdrop (grayscale 0) to 0.1 on a white one (grayscale
         // 1).
         itsShadowColor.a = 0.5f - itsBackRenderer.color.grayscale * 0.4f;
         itsShadowRenderer.color = itsShadowColor;
         itsShadowRenderer.enabled = true;
         float theStartTime = Time.time;
         float theEndTime = theStartTime + theMoveTime;
         float theCurrentTime;
         while (true) {
            theCurrentTime = Time.time;
            if (theCurrentTime < theEndTime) {
               float theRate = (theCurrentTime - theStartTime) / theMoveTime;
               itsTransform.position = Vector3.Lerp (theStartPosition, theDestPosition, theRate);
            }
            else {
               itsTransform.position = theDestPosition;
               break;
            }
            yield return null;
         }
         yield return null;
         itsShadowRenderer.enabled = false;
         for (j = 0; j < itsCardCount; j++) {
            itsCards[j].transform.parent = null;
         }
         itsTransform.position = itsBasePosition;
      }
      itsFloatingFlag = false;
      yield return new WaitForSeconds (itsMoveWait);
      // Cards go to the destination deepest first so their order is kept; each spec offset is the
      // card's y gap to the one placed before it, so a spread reproduces the original spacing. The
      // first gap is 0, which lets the holder use its default.
      float theDestY = itsCards[itsCardCount - 1].transform.position.y;
      for (i = itsCardCount - 1; 0 <= i; i--) {
         float theSrcY = itsCards[i].transform.position.y;
         theDestHolder.SetCard (itsCards[i], theDestY - theSrcY);
         theDestY = theSrcY;
         itsCards[i] = null;
      }
      itsMovingFlag = false;
   }

   /// <summary>
   /// theIndex indexes the table directly, so it must be 0 to 4; the value is saved for the next
   /// Awake.
   /// </summary>
   public void SetMoveTime (int theIndex) {
      itsMoveTimeIndex = theIndex;
      itsBaseMoveTime = itsMoveTimeTable[itsMoveTimeIndex];
      PlayerPrefs.SetInt (itsPrefsKey, itsMoveTimeIndex);
   }

   public int RefMoveTime () {
      return itsMoveTimeIndex;
   }

   public bool RefFloating() {
      return itsFloatingFlag;
   }

   public bool RefMoving() {
      return itsMovingFlag;
   }
}
