/*
 * Holds at most one card, placed just in front of the holder.
 */
using UnityEngine;

public class CardSingleController : CardHolderController {
   private GameObject itsCard;
   private readonly Vector3 itsBaseOffset = new Vector3 (0.0f, 0.0f, -0.01f);

   public override GameObject RefCard (int theIndex) {
      // Any index returns the card when one is held.
      return (itsCardCount == 1) ?  itsCard : null;
   }

   /// <summary>
   /// The inherited itsCardLimit of 1 means SetCard calls this only while the holder is empty.
   /// </summary>
   protected override void PushCard (GameObject theCard, float theSpecOffset) {
      itsCard = theCard;
      itsCardCount = 1;
      itsCard.transform.parent = itsTransform;
      itsCard.transform.localPosition = itsBaseOffset;
   }

   protected override GameObject PopCard () {
      GameObject theCard = itsCard;
      itsCard.transform.parent = null;
      itsCard = null;
      itsCardCount = 0;
      return theCard;
   }

   protected override void CleanUpHolder() {
      if (itsCardCount == 1) {
         itsCard.GetComponent<GameCardController> ().ResetCard ();
         itsCard = null;
         itsCardCount = 0;
      }
   }
}
