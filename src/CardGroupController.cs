/*
 * Base for holders that keep many cards in an array used as a stack: PushCard appends and parents
 * a card, then lets the subclass position it through PlaceCard; PopCard takes the top card off and
 * calls the CardRemoved hook.
 */
using UnityEngine;

public abstract class CardGroupController : CardHolderController {
   protected GameObject[] itsCards = new GameObject[52];

   protected override void InitializeHolder() {
      itsCardLimit = 52;   // 52:all cards
      InitializeGroup();
   }

   public override GameObject RefCard(int theIndex) {
      GameObject theCard = null;
      if (0 < itsCardCount) {
         // A negative index counts from the top: with 5 cards, -1 reads index 4. Returns null when
         // empty.
         theCard = itsCards[(theIndex < 0) ? theIndex + itsCardCount : theIndex];
      }
      return theCard;
   }

   protected abstract void PlaceCard(float theSpecOffset);

   protected override void PushCard(GameObject theCard, float theSpecOffset) {
      itsCards[itsCardCount] = theCard;
      ++itsCardCount;
      theCard.transform.parent = itsTransform;
      PlaceCard (theSpecOffset);
   }

   protected override GameObject PopCard() {
      --itsCardCount;
      GameObject theCard = itsCards[itsCardCount];
      itsCards[itsCardCount] = null;
      theCard.transform.parent = null;
      CardRemoved ();
      return theCard;
   }

   protected override void CleanUpHolder() {
      if (0 < itsCardCount) {
         for (int i = itsCardCount - 1; 0 <= i; i--) {
            // Resets each card from the top down and clears its slot.
            itsCards[i].GetComponent < GameCardController> ().ResetCard ();
            itsCards[i] = null;
         }
         itsCardCount = 0;
      }
   }

   protected virtual void InitializeGroup() {}
   protected virtual void CardRemoved() {}
}
