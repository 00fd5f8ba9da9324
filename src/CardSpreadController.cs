/*
 * Lays cards in a column running downward, normally 0.25 apart, and tightens the spacing so the
 * column fits a span limit. When tightened, hovering a card widens the gap below it: each frame
 * CardAnimation eases every card's offset toward its target, repositions it and moves the
 * selection blinker to match. PlaceCard and CardRemoved rebuild the default spacing whenever the
 * count changes.
 */
using UnityEngine;

public class CardSpreadController : CardGroupController {
   private float[] itsSpreadTable = new float[52];
   private float[] itsTargetTable = new float[52];
   private float[] itsDefaultTable = new float[52];
   private const float itsBaseOffset = 0.25f;
   private float itsShrinkSize;
   /// <summary>
   /// Total span allowed for the column: the holder's y plus 2.27, set in InitializeGroup.
   /// </summary>
   private float itsSpreadLimit = 12.75f;
   /// <summary>
   /// -2 never equals a mouse position, so the first frame always recomputes targets.
   /// </summary>
   private int itsLastMousePosition = -2;
   private bool itsAnimationFlag;

   protected override void InitializeGroup() {
      itsSpreadLimit = itsTransform.position.y + 2.27f;
   }

   protected override void CardAnimation() {
      if (itsMousePosition != itsLastMousePosition) {
         if (0.0f < itsShrinkSize) {
            if (itsMousePosition < 0 || itsMousePosition == itsCardCount - 1 || itsCardCount < 3) {
               for (int i = 1; i < itsCardCount - 1; i++) {
                  itsTargetTable[i] = itsDefaultTable[i];
               }
            }
            else {
               // The first and last cards stay put; cards up to the hovered one shift up and later
               // ones shift down. E.g. 5 cards at 0.2 with shrink 0.3 (rate 0.1), hovering card 1:
               // targets 0, 0.1, 0.6, 0.7, 0.8, so the gap under card 1 grows from 0.2 to 0.5.
               float theShrinkRate = itsShrinkSize / (itsCardCount - 2);
               for (int i = 1; i < itsCardCount - 1; i++) {
                  float theShrinkOffset;
                  if (itsMousePosition < i) {
                     theShrinkOffset = theShrinkRate * (itsCardCount - 1 - i);
                  }
                  else {
                     theShrinkOffset = -(theShrinkRate * i);
                  }
                  itsTargetTable[i] = itsDefaultTable[i] + theShrinkOffset;
               }
            }
            itsAnimationFlag = true;
         }
         itsLastMousePosition = itsMousePosition;
      }
      if (itsAnimationFlag) {
         itsAnimationFlag = false;
         for (int i = 0; i < itsCardCount; i++) {
            float theDifference = itsTargetTable[i] - itsSpreadTable[i];
            if (theDifference != 0) {
               // Speed is 0.05 units per second plus three times the remaining distance, so motion
               // eases out; a step that would overshoot snaps to the target.
               float theOffset = (0.05f + Mathf.Abs (theDifference) * 3.0f) * Time.deltaTime;
               if (0.0f < theDifference) {
                  if (theOffset < theDifference) {
                     itsSpreadTable [i] += theOffset;
                  } else {
                     itsSpreadTable [i] = itsTargetTable [i];
                  }
               } else {
                  if (theOffset < -theDifference) {
                     itsSpreadTable [i] -= theOffset;
                  } else {
                     itsSpreadTable [i] = itsTargetTable [i];
                  }
               }
               itsCards[i].transform.localPosition = new Vector3 (0, -itsSpreadTable[i], -0.01f * (i + 1));
               // A card still moving keeps the animation running next frame.
               itsAnimationFlag = true;
            }
         }
         AdjustBlink();
      }
   }

   protected override void SelectionChange() {
      AdjustBlink ();
   }

   private void AdjustBlink ()
    {
      if (itsSelectIndex < itsCardCount) {
         // The blinker spans from the top card's offset to the lowest selected card's offset.
         itsBlinker.SetRange (itsSpreadTable[itsCardCount - 1], itsSpreadTable[itsSelectIndex]);
      }
   }

   protected override void PlaceCard (float theSpecOffset) {
      // A positive spec offset, such as a gap carried from a floated group, overrides the 0.25
      // default.
      float theOffset = (0 < theSpecOffset) ? theSpecOffset : itsBaseOffset;
      Vector3 theOffsetVector;
      if (itsCardCount == 1) {
         itsSpreadTable[0] = 0.0f;
         theOffsetVector = new Vector3 (0, 0, -0.01f);
      } else {
         itsSpreadTable [itsCardCount - 1] = itsSpreadTable [itsCardCount - 2] + theOffset;
         theOffsetVector = new Vector3 (0, -itsSpreadTable[itsCardCount - 1], -0.01f * itsCardCount);
      }
      itsCards[itsCardCount - 1].transform.localPosition = theOffsetVector;
      MakeDefaultTable ();
   }

   public override Vector3 GetTopPosition() {
      return (0 < itsCardCount) ?
         itsTransform.position - new Vector3 (0, itsSpreadTable[itsCardCount - 1] + itsBaseOffset, 0) :
         itsTransform.position;
   }

   public override void FixHolder() {
      if (0.0f < itsShrinkSize) {
         // Snaps cards to the default spacing at once and marks the mouse as off the cards.
         for (int i = 1; i < itsCardCount; i++) {
            itsTargetTable[i] = itsDefaultTable[i];
            itsSpreadTable[i] = itsTargetTable[i];
            itsCards[i].transform.localPosition = new Vector3 (0.0f, -itsSpreadTable[i], -0.01f * (i + 1));
         }
         itsLastMousePosition = -1;
         itsAnimationFlag = true;
      }
   }
   protected override void CardRemoved() {
      MakeDefaultTable ();
   }

   private void MakeDefaultTable()
   {
      // Spacing is 0.25 unless the span forbids it: span 6 with 31 cards gives 6/30 = 0.2, leaving
      // a shrink size of 0.05 that hovering adds to the gap under the hovered card.
      float theOffset = Mathf.Min (itsBaseOffset, itsSpreadLimit / (itsCardCount - 1));
      for (int i = 0; i < 52; i++) {
         itsDefaultTable [i] = theOffset * i;
         itsTargetTable[i] = itsDefaultTable[i];
      }
      itsShrinkSize = itsBaseOffset - theOffset;
      itsAnimationFlag = true;
   }
}
