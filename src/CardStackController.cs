/*
 * Piles cards at the holder's position, each later card 0.01 nearer the camera.
 */
using UnityEngine;

public class CardStackController : CardGroupController {

   protected override void PlaceCard (float theSpecOffset) {
      itsCards[itsCardCount - 1].transform.localPosition = new Vector3 (0, 0, -0.01f * itsCardCount);
   }
}
