/*
 * Lays cards out left to right, 0.11 apart, each later card 0.01 nearer the camera; GetTopPosition
 * gives the next free slot.
 */
using UnityEngine;

public class CardRowController : CardGroupController {

   protected override void PlaceCard (float theSpecOffset) {
      Vector3 theOffset = new Vector3 (0.11f * (itsCardCount - 1), 0.0f, -0.01f * itsCardCount);
      itsCards[itsCardCount - 1].transform.localPosition = theOffset;
   }
   public override Vector3 GetTopPosition() { return itsTransform.position + new Vector3 (itsCardCount * 0.11f, 0, 0); }
}
