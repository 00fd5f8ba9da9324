/*
 * Takes up to a given number of cards off the top of one holder, glides them to another and flips
 * each before placing it. TurnCard collects the cards and starts TurnCardSequence, which parents
 * them under this object, moves it with a shadow from source to destination holder, then detaches
 * them. Speed follows the move-time index read from the CardFloatController, and index 0 skips the
 * glide. RefTurning and RefMoving report whether the glide and the hand-over are running.
 */
using System.Collections;
using UnityEngine;

public class CardTurnerController : MonoBehaviour {
   public CardFloatController itsCardFloat;
   
   // move time list
   //  0:none  1:fast  2:nomal  3:slow  4:very slow
   private readonly float[] itsMoveTimeTable = { 0.0f, 0.05f, 0.10f, 0.15f, 0.30f };

   private Transform itsTransform;
   private SpriteRenderer itsRenderer;

   private GameObject[] itsCards = new GameObject[52];

   private Color itsShadowColor = new Color (1.0f, 1.0f, 1.0f, 0.2f);
   private readonly Vector2 itsShadowSize = new Vector2 (0.75f, 0.97f);
   private SpriteRenderer itsBackRenderer;

   private CardSpriteProvider itsSpriteProvider;

   private int itsCardCount;

   private readonly Vector3 itsSourceOffset = new Vector3 (0.0f, -0.01f, -1.0f);
   private readonly Vector3 itsDestOffset = new Vector3 (0.0f, -0.015f, -1.0f);
   /// <summary>
   /// Ten times the float controller's nudge, lifting turned cards further toward the camera.
   /// </summary>
   private readonly Vector3 itsFloatOffset = new Vector3 (0.0f, 0.0f, -0.10f);
   private Vector3 itsBasePosition;

   private bool itsTurningFlag;
   private bool itsMovingFlag;

   private void Awake () {
      itsTransform = transform;
      // This object's own renderer draws the shadow.
      itsRenderer = GetComponent<SpriteRenderer> ();
      itsBasePosition = itsTransform.position;
   }

   private void Start () {
      itsSpriteProvider = itsTransform.parent.GetComponent<CardSpriteProvider> ();
      itsBackRenderer = GameObject.Find ("BackdropPlane").GetComponent<SpriteRenderer>();
      SetShadowSprite ();
   }

   private void SetShadowSprite () {
      itsRenderer.sprite = itsSpriteProvider.GetShadow();
      itsRenderer.size = itsShadowSize;
   }

   public void TurnCard (CardHolderController theSourceHolder, CardHolderController theDestHolder, int theTurnCount) {
      // A short source stops at the first null, e.g. asking for 3 from a 2-card holder moves 2.
      itsCardCount = theTurnCount;
      for (int i = 0; i < theTurnCount; i++) {
         itsCards[i] = theSourceHolder.PickTopCard();
         if (!itsCards[i]) {
            itsCardCount = i;
            break;
         }
      }
      if (0 < itsCardCount) {
         itsTurningFlag = true;
         itsMovingFlag = true;
         StartCoroutine ("TurnCardSequence", (theSourceHolder, theDestHolder));
      }
   }

   private IEnumerator TurnCardSequence ((CardHolderController, CardHolderController) theHolders) {
      var (theSourceHolder, theDestHolder) = theHolders;
      // Read once at the start, so a speed change during the move does not affect this run.
      int theMoveTimeIndex = itsCardFloat.RefMoveTime ();
      yield return null;
      int i;
      if (0 < theMoveTimeIndex) {
         Vector3 theStartPosition = theSourceHolder.transform.position + itsSourceOffset;
         Vector3 theDestPosition = theDestHolder.transform.position + itsDestOffset;
         // Fixed duration: at index 2 it is 0.10 × 1.5 = 0.15 s wherever the holders are.
         float theMoveTime = itsMoveTimeTable[theMoveTimeIndex] * 1.5f;
         itsTransform.position = theSourceHolder.transform.position;
         for (i = 0; i < itsCardCount; i++) {
            Transform childTransform = itsCards[i].transform;
            childTransform.parent = itsTransform;
            childTransform.Translate (itsFloatOffset);
         }
         itsTransform.position = theStartPosition;
         yield return new WaitForSeconds (0.10f);
         // Alpha runs from 0.5 on a black backdrop to 0.1 on a white one.
         itsShadowColor.a = 0.5f - itsBackRenderer.color.grayscale * 0.4f;
         itsRenderer.color = itsShadowColor;
         itsRenderer.enabled = true;
         float theStartTime = Time.time;
         float theEndTime = theStartTime + theMoveTime;
         while (true) {
            float theCurrentTime = Time.time;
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
         itsRenderer.enabled = false;
         for (i = 0; i < itsCardCount; i++) {
            itsCards[i].transform.parent = null;
         }
         itsTransform.position = itsBasePosition;
      }
      itsTurningFlag = false;
      yield return new WaitForSeconds (0.10f);
      // Cards are flipped and set in pick order, so the former top card lands first and ends at
      // the bottom of the destination, reversing the group.
      for (i = 0; i < itsCardCount; i++) {
         itsCards[i].GetComponent<GameCardController>().SwitchFlipState();
         theDestHolder.SetCard (itsCards[i]);
         itsCards[i] = null;
      }
      itsMovingFlag = false;
   }

   public bool RefTurning() {
      return itsTurningFlag;
   }

   public bool RefMoving() {
      return itsMovingFlag;
   }
}
