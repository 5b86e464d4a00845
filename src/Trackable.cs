/*
 * Shows and hides a character model on a Vuforia image target and keeps a shared card count in
 * GameManager. Vuforia state events change the count and start a two-second delayed render. A
 * callback that runs on each trackables update hides the model when the card is neither detected
 * nor tracked, or when three or more cards are counted. The same callback renders a card later if
 * it was held back while the info panel was up. Rendering and hiding switch the child's renderers,
 * animator, tag and type controller, and update GameManager's per-type counts and flags.
 */
using UnityEngine;
using System.Collections;


/// <summary>
/// Picks which controller component on childObject is enabled, which tag it gets and which
/// GameManager counter it changes; Props has no counter.
/// </summary>
public enum Card
{
	Player,
	Enemy,
	Friend,
	Props
};
public class Trackable : MonoBehaviour, Vuforia.ITrackableEventHandler
{
	
	public Transform childObject;
	public Vector3 position;
	public Vector3 rotation;
	public Vector3 scale;
	/// <summary>
	/// Degrees added to the camera-facing yaw in OnTrackingFound, used only when lookAtCam is true.
	/// </summary>
	public float deltaAngle;
	public Card cardType;
	public bool lookAtCam=true;
	
	/// <summary>
	/// lost is true while the model is hidden, so UpdateAction hides it only once; once lets
	/// UpdateAction render at most once per sighting until OnTrackingLost resets it.
	/// </summary>
	private bool lost=true, once=true;
	private Vuforia.TrackableBehaviour mTrackableBehaviour;
	/// <summary>
	/// init marks this card as counted in noOfCharacters; check is set when DelayRender showed the
	/// info panel instead of rendering.
	/// </summary>
	private bool init,check;
	/// <summary>
	/// True while a DelayRender wait is running, so repeated found events do not start overlapping
	/// waits.
	/// </summary>
	private bool locks=false;

	void Start ()
		{
		mTrackableBehaviour = GetComponent<Vuforia.TrackableBehaviour> ();
		// UpdateAction then runs on every Vuforia trackables update, apart from the state-change
		// events below.
		Vuforia.VuforiaBehaviour.Instance.RegisterTrackablesUpdatedCallback (UpdateAction);
		if (mTrackableBehaviour) {
			mTrackableBehaviour.RegisterTrackableEventHandler (this);
		}
		}

	public void UpdateAction ()
		{
		// With three or more cards counted, the else branch hides this card if it is still
		// rendered, even while it is tracked.
		if ((mTrackableBehaviour.CurrentStatus == Vuforia.TrackableBehaviour.Status.TRACKED ||
			mTrackableBehaviour.CurrentStatus == Vuforia.TrackableBehaviour.Status.DETECTED) &&
			GameManager.Instance.noOfCharacters < 3) {

			// Renders a card that DelayRender held back behind the info panel, once the count is
			// below three and the panel is no longer showing.
			if (init && once && check && !GameManager.Instance.infoPanelShowed) {
				OnTrackingFound ();
				once = false;
				check = false;

				Debug.Log ("OnTrackingFound from UpdateAction Method");
				
			}
			
		} else {
			if (!lost)
				OnTrackingLost ();
		}
	}

	public void OnTrackableStateChanged (
			Vuforia.TrackableBehaviour.Status previousStatus,
			Vuforia.TrackableBehaviour.Status newStatus)
		{
		Debug.Log (mTrackableBehaviour.TrackableName + " p:" + previousStatus + " n:" + newStatus);
		if (newStatus == Vuforia.TrackableBehaviour.Status.DETECTED ||
			newStatus == Vuforia.TrackableBehaviour.Status.TRACKED) {
			// The count rises once a sighting (init marks the card counted until it is lost), but
			// the character only appears after DelayRender's wait.
			if (!init)
				GameManager.Instance.noOfCharacters++;
			if (GameManager.Instance.noOfCharacters > 0) {
				GameManager.Instance.AudioStop();
			}
			Debug.Log("No Of Characters: (Found): "+GameManager.Instance.noOfCharacters);
			init = true;
			StartCoroutine (DelayRender ());
		} 
		else {
			// init guards the decrement so a lost event that follows no found event does not push
			// the count down.
			if (init)
				GameManager.Instance.noOfCharacters--;
			init = false;
			// Camera particles stop and audio resumes only when the last counted card is gone.
			if (GameManager.Instance.noOfCharacters == 0)
			{
				GameManager.Instance.StopCameraParticle();
				GameManager.Instance.AudioResume();
			}
			
			Debug.Log("No Of Characters: (Lost): "+GameManager.Instance.noOfCharacters);
			OnTrackingLost ();
		}
		}

	public void OnTrackingFound ()
		{
		lost = false;
		GameManager.Instance.HideWinPanel ();
		
		childObject.localPosition = position;
		
		// This is the camera position in the target's local space; Atan2(x, z) is its yaw about
		// local Y. For example, local (1, 0, 1) gives 45 degrees.
		Vector3 relativePos = transform.InverseTransformPoint (Camera.main.transform.position);
		float angle = Mathf.Atan2 (relativePos.x, relativePos.z) * Mathf.Rad2Deg;

		if (lookAtCam)
			childObject.localRotation = Quaternion.Euler (new Vector3 (0, angle + deltaAngle, 0));


		childObject.localScale = scale;
		Debug.Log (scale + " " + childObject.localScale);

		
		// Passing true also reaches renderers on inactive children.
		foreach (Renderer r in GetComponentsInChildren<Renderer> (true)) {
			r.enabled = true;
		}

		childObject.GetComponent<Animator> ().enabled = true;
		// Marks that a second card has rendered; DelayRender shows the info panel only while
		// disableCheck is false.
		if (GameManager.Instance.noOfCharacters == 2) {
			GameManager.Instance.disableCheck = true;
		}
		// Each type's branch enables its controller before calling GoUpNow and Idle on it.
		if (cardType == Card.Player) {
			childObject.GetComponent<PlayerControl> ().enabled = true;
			GameManager.Instance.noOfPlayer++;
			childObject.GetComponent<PlayerControl> ().GoUpNow ();
			childObject.tag = "Player";
			childObject.GetComponent<PlayerControl> ().Idle ();
			GameManager.Instance.GetPlayerInstance ();
		} else if (cardType == Card.Enemy) {
			
			childObject.GetComponent<EnemyControl> ().enabled = true;
			GameManager.Instance.noOfEnemy++;
			childObject.GetComponent<EnemyControl> ().GoUpNow ();
			childObject.tag = "Enemy";
			childObject.GetComponent<EnemyControl> ().Idle ();
			GameManager.Instance.GetEnemyInstance ();
		} else if (cardType == Card.Friend) {
			childObject.GetComponent<FriendControl> ().enabled = true;
			GameManager.Instance.noOfFriend++;
			childObject.GetComponent<FriendControl> ().GoUpNow ();
			childObject.tag = "Friend";
			childObject.GetComponent<FriendControl> ().Idle ();
			GameManager.Instance.GetFriendInstance ();
			Debug.Log ("Friend Ready");
		} else if (cardType == Card.Props)
		{
			childObject.GetComponent<PropsControl>().enabled = true;
			childObject.GetComponent<PropsControl>().GoUpNow();
			childObject.tag = "Props";
		}
		
		Debug.Log ("Trackable " + mTrackableBehaviour.TrackableName + " found");	
		}

	public void OnTrackingLost ()
		{
		lost = true;
		foreach (Renderer r in GetComponentsInChildren<Renderer> (true)) {
			r.enabled = false;
		}
		
		childObject.localPosition = position;
		
			// disableCheck is cleared once fewer than two cards are counted, so a later third card
			// can raise the info panel again.
			if (GameManager.Instance.noOfCharacters <2) {
			GameManager.Instance.disableCheck=false;
			
		} 

		
		// A type counter is decremented only while GameManager's Created flag for that type is
		// set, and the flag is cleared when the counter reaches zero.
		if (cardType == Card.Player && GameManager.Instance.PlayerCreated) {
			GameManager.Instance.noOfPlayer--;
			if (GameManager.Instance.noOfPlayer == 0)
				GameManager.Instance.PlayerCreated = false;
			GameManager.Instance.PlayerFound = false;
			childObject.GetComponent<PlayerControl> ().StopAttacking ();
			childObject.GetComponent<PlayerControl> ().canPlaySound = false;
			GameManager.Instance.TellEnemyToStopSearchingPlayer();
			childObject.tag = "Untagged";
			childObject.GetComponent<PlayerControl> ().enabled = false;
			
		} else if (cardType == Card.Enemy && GameManager.Instance.EnemyCreated) {
			GameManager.Instance.noOfEnemy--;
			if (GameManager.Instance.noOfEnemy == 0)
				GameManager.Instance.EnemyCreated = false;
			GameManager.Instance.EnemyFound = false;
			GameManager.Instance.TellPlayerToStopSearchingEnemy ();
			GameManager.Instance.TellFriendToStopSearchingEnemy ();
			childObject.GetComponent<EnemyControl> ().StopAttacking ();
			childObject.GetComponent<EnemyControl> ().canPlaySound = false;
			childObject.tag = "Untagged";
			childObject.GetComponent<EnemyControl> ().enabled = false;
			
		} else if (cardType == Card.Friend && GameManager.Instance.FriendCreated) {
			GameManager.Instance.noOfFriend--;
			if (GameManager.Instance.noOfFriend == 0)
				GameManager.Instance.FriendCreated = false;
			GameManager.Instance.FriendFound = false;
			GameManager.Instance.TellEnemyToStopSearchingFriend ();
			childObject.GetComponent<FriendControl> ().StopAttacking ();
			childObject.GetComponent<FriendControl> ().canPlaySound = false;
			childObject.tag = "Untagged";
			childObject.GetComponent<FriendControl> ().enabled = false;
			
		} else if (cardType == Card.Props)
		{
			childObject.GetComponent<PropsControl>().StopAnim();
			childObject.GetComponent<PropsControl>().enabled = false;
		}
		Debug.Log ("Trackable " + mTrackableBehaviour.TrackableName + " lost");	

		// A pending delayed render is dropped; resetting once and locks lets the next found event
		// render again.
		StopAllCoroutines ();
		once = true;
		locks = false;
		}

	IEnumerator CheckCardsAgain ()
		{
		yield return new WaitForSeconds(15);
		if (childObject != null) {
			OnTrackingLost ();
		}
		}

	IEnumerator DelayRender ()
		{
		Debug.Log (gameObject.name + " Delay Render Lock: " + locks);
		if (!locks) {
			// Set before the two-second wait, so a call made during the wait only logs and
			// returns.
			locks = true;
			yield return new WaitForSeconds (2);
			Debug.Log ("inside Delay Render Lock: " + locks);
			// State is checked again after the wait: the card must still be counted, be TRACKED
			// rather than only DETECTED, and at most two cards may be counted. For example, with
			// three counted and disableCheck false, the info panel appears and check hands
			// rendering to UpdateAction.
			if (init &&
				mTrackableBehaviour.CurrentStatus == Vuforia.TrackableBehaviour.Status.TRACKED
				&& GameManager.Instance.noOfCharacters <= 2) {
				OnTrackingFound ();
				Debug.Log ("OnTrackingFoundCalled");
			} else if (!GameManager.Instance.disableCheck && GameManager.Instance.noOfCharacters > 2) {
				GameManager.Instance.ShowInfoPanel();
				check = true;
			}
			locks = false;
			Debug.Log (gameObject.name + " Locks: " + locks);
			
		}		
		}
}
