/*
 * Shared base for places where cards rest: it keeps a card count, a selection index and a blinking
 * overlay, and forwards clicks to the GameRule host with this holder's id. SetCard and PickTopCard
 * wrap the subclass PushCard and PopCard and tell each card which holder and slot it is in. A
 * selection is the run of cards from itsSelectIndex up to the top. Base, mark and highlight
 * sprites come from a shared provider and depend on how light the backdrop is.
 */
using UnityEngine;

public abstract class CardHolderController : MonoBehaviour {
   public int itsMarkType = -1;  // -1:none 0:spadeN 1:heartN 2:diaN 3:clubN 4:spadeR 5:heartR 6:diaR 7:clubR 8:D
   public bool isOpaque = true;
   private SpriteRenderer itsBaseRenderer;
   private SpriteRenderer itsMarkRenderer;

   protected int itsHolderId = -1;
   public abstract GameObject RefCard (int theIndex);

   protected Transform itsTransform;
   protected SelectionBlinker itsBlinker;

   protected int itsCardCount;
   protected int itsCardLimit = 1;
   /// <summary>
   /// Order of the card under the mouse, or -1 when none; subclasses read it to animate.
   /// </summary>
   protected int itsMousePosition = -1;
   public virtual Vector3 GetTopPosition() { return itsTransform.position; }
   /// <summary>
   /// Index of the lowest selected card; any value at or above itsCardCount, such as 999, means
   /// nothing is selected.
   /// </summary>
   protected int itsSelectIndex = 999;  //999:off0-51:on

   protected GameRule itsHost;
   /// <summary>
   /// Static: the first holder to start looks these up and the rest reuse them.
   /// </summary>
   private static CardSpriteProvider itsSpriteProvider;
   private static SpriteRenderer itsBackRenderer;
   protected abstract void PushCard (GameObject theCard, float theSpecOffset);
   protected abstract GameObject PopCard ();
   protected abstract void CleanUpHolder ();
   public virtual void FixHolder() {}

   private void Awake () {
      itsTransform = transform;
      InitializeHolder ();
   }

   private void Start () {
      if (!itsSpriteProvider) {
         itsSpriteProvider = GameObject.FindWithTag ("GameController").GetComponent<CardSpriteProvider> ();
      }
      if (!itsBackRenderer) {
         itsBackRenderer = GameObject.Find("BackdropPlane").GetComponent<SpriteRenderer>();
      }
      itsBaseRenderer = GetComponent<SpriteRenderer> ();
      if (!isOpaque) {
         itsBaseRenderer.enabled = false;
         GetComponent<BoxCollider2D> ().enabled = false;
      }
      if (0 <= itsMarkType) {
         itsMarkRenderer = itsTransform.Find ("HolderMark").GetComponent<SpriteRenderer> ();
      }
      else {
         transform.Find ("HolderMark").gameObject.SetActive (false);
      }
      SetHolderSprite ();
      itsBlinker = itsTransform.Find ("SelectionOverlay").GetComponent<SelectionBlinker> ();
      itsBlinker.GetComponent<SpriteRenderer> ().sprite = itsSpriteProvider.GetHighlight ();
   }

   private void Update() {
      CardAnimation ();
   }

   public void Setup (GameRule theHost, int theHolderId) {
      itsHost = theHost;
      itsHolderId = theHolderId;
   }

   public void SetCard (GameObject theCard, float theSpecOffset = 0.0f)
   {
      // A card past itsCardLimit is ignored, e.g. a second card on a single holder; a card that is
      // added gets the count before the push as its slot.
      if (itsCardCount < itsCardLimit) {
         theCard.GetComponent<GameCardController> ().SetHolder (this, itsCardCount);
         PushCard (theCard, theSpecOffset);
      }
   }

   public GameObject PickTopCard ()
   {
      GameObject theCard = null;
      if (0 < itsCardCount) {
         theCard = PopCard ();
         theCard.GetComponent<GameCardController>().SetHolder (null);
      }
      return theCard;
   }

   public GameObject PickSelectedCard()
   {
      GameObject theCard = null;
      // Each pick lowers the count, so repeated calls pop from the top until the count reaches
      // itsSelectIndex: with 5 cards and index 2, three cards come off, then null.
      if (itsSelectIndex < itsCardCount) {
         theCard = PickTopCard ();
      }
      return theCard;
   }

   protected virtual void SelectionChange() {}

   public void SelectCard (int theIndex)
   {
      itsSelectIndex = theIndex;
      SelectionChange ();
      if (itsSelectIndex < itsCardCount) {
         itsBlinker.StartBlink ();
      }
      else {
         itsBlinker.StopBlink ();
      }
   }

   public int RefCardCount () { return itsCardCount; }
   public int RefSelectIndex () { return itsSelectIndex; }
   /// <summary>
   /// Number of selected cards; 0 when nothing is selected because 999 exceeds the count.
   /// </summary>
   public int RefSelectCount() { return Mathf.Max (itsCardCount - itsSelectIndex, 0); }

   public void CleanUp ()
   {
      CleanUpHolder ();
   }

   public void MouseClick (int theButton) {
      itsHost.HolderClick (itsHolderId, theButton);
   }

   public void CardMouseClick (int theOrder, int theButton)
   {
      itsHost.CardClick (itsHolderId, theOrder, theButton);
   }

   public void CardMouseEnter (int theOrder)
   {
      itsMousePosition = theOrder;
   }

   public void CardMouseExit (int theOrder)
   {
      itsMousePosition = -1;
   }

   public void CardTextureChanged()
   {
      SetHolderSprite ();
      itsBlinker.GetComponent<SpriteRenderer>().sprite = itsSpriteProvider.GetHighlight();
   }

   public void BackColorChanged()
   {
      SetHolderSprite ();
   }

   private void SetHolderSprite()
   {
      // A backdrop grayscale below 0.5 picks the N sprites, otherwise the R ones.
      if (itsBackRenderer.color.grayscale < 0.5f) {
         if (isOpaque) {
            itsBaseRenderer.sprite = itsSpriteProvider.GetHolderN ();
         }
         if (0 <= itsMarkType) {
            itsMarkRenderer.sprite = itsSpriteProvider.GetMarkN (itsMarkType);
         }
      }
      else {
         if (isOpaque) {
            itsBaseRenderer.sprite = itsSpriteProvider.GetHolderR ();
         }
         if (0 <= itsMarkType) {
            itsMarkRenderer.sprite = itsSpriteProvider.GetMarkR (itsMarkType);
         }
      }
   }

   protected virtual void InitializeHolder() {}
   protected virtual void CardAnimation() {}
}
