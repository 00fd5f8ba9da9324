/*
 * Plays one-shot sound effects through the AudioSource on the same GameObject, each public method
 * pairing one clip set in the inspector with its own volume. Awake must run before any Play call,
 * since every method uses the cached source.
 */
using UnityEngine;

public class AudioClipPlayer : MonoBehaviour {
   public AudioClip itsClearClip;
   public float itsClearVolume;
   public AudioClip itsCardOnClip;
   public float itsCardOnVolume;
   public AudioClip itsCardOffClip;
   public float itsCardOffVolume;
   public AudioClip itsCardStepClip;
   public float itsCardStepVolume;
   public AudioClip itsCardMoveClip;
   public float itsCardMoveVolume;
   public AudioClip itsBooClip;
   public float itsBooVolume;
   public AudioClip itsNavUndoClip;
   public float itsNavUndoVolume;
   public AudioClip itsNavRedoClip;
   public float itsNavRedoVolume;
   public AudioClip itsNavStopClip;
   public float itsNavStopVolume;

   /// <summary>
   /// Cached in Awake; PlayOneShot lets effects overlap on this one source without cutting each
   /// other off.
   /// </summary>
   private AudioSource itsAudio = null;

   private void Awake () {
      itsAudio = GetComponent<AudioSource> ();
   }

   public void PlayClear() {
      itsAudio.PlayOneShot (itsClearClip, itsClearVolume);
   }

   public void PlayCardOn() {
      itsAudio.PlayOneShot (itsCardOnClip, itsCardOnVolume);
   }

   public void PlayCardOff() {
      itsAudio.PlayOneShot (itsCardOffClip, itsCardOffVolume);
   }

   /// <summary>
   /// theVolumeRate scales the configured step volume, e.g. volume 0.8 with rate 0.5 plays at 0.4;
   /// the default 1.0 leaves it unchanged.
   /// </summary>
   public void PlayCardStep(float theVolumeRate = 1.0f) {
      itsAudio.PlayOneShot (itsCardStepClip, itsCardStepVolume * theVolumeRate);
   }

   public void PlayCardMove() {
      itsAudio.PlayOneShot (itsCardMoveClip, itsCardMoveVolume);
   }

   public void PlayBoo() {
      itsAudio.PlayOneShot (itsBooClip, itsBooVolume);
   }

   public void PlayNavUndo () {
      itsAudio.PlayOneShot (itsNavUndoClip, itsNavUndoVolume);
   }

   public void PlayNavRedo () {
      itsAudio.PlayOneShot (itsNavRedoClip, itsNavRedoVolume);
   }

   public void PlayNavStop () {
      itsAudio.PlayOneShot (itsNavStopClip, itsNavStopVolume);
   }
}
