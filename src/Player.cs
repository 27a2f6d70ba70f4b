/*
 * Drives the player's straw, drinking and movement, and plays the matching sounds and animator
 * flags. CreateStraw must run before the expand methods, because they use both straws without null
 * checks. Expanding swaps the carried straw for the full one. DrinkOil then publishes each sip as
 * a PlayerDrinkOilEvt. Movement never moves this transform. It reports each frame's distance
 * through the static onPlayerMovedDelegate, with a null player.
 */
using System.Collections;
using UnityEngine;
using Cydalor.Core;
using DarkTonic.MasterAudio;

public class Player : CoreBehaviour {

	public delegate void OnSpawnedDelegate(Player player);
	public delegate void OnMovedDelegate(Player player, float moveDistance);
	
	public SpawnPoint strawSpawn;
	public SpawnPoint strawSpawnCarrying;

	public float speed = 7.0f;
	public float strawSwapDelay = 0.24f;
	public EaseType movementEasing = EaseType.Linear;

	public bool playSpechialMusic = false;

	public static OnSpawnedDelegate onSpawnedDelegate = delegate {};
	public static OnMovedDelegate onPlayerMovedDelegate = delegate {};

	public string openMouthSound = "OpemMouth";
	public string oilComingSound = "Oil_Coming";
	public string oilToMouthSound = "Oil_To_Mouth";

	public string footstepSound = "FootStep";
	public float footStepsSoundSpeed = 0.1f;

	private Animator anim;
	private bool isRunning = false;
	
	private Straw mStraw;
	private Straw mStrawCarry;

	protected override void Awake () {
		base.Awake();

		speed = AppConfig.Get<float>("Gameplay.PlayerSpeed", speed);

		anim = GetComponentInChildren<Animator>();
	}

	public void StartExpandingStraw() {
		mStraw.transform.parent = transform;
		mStraw.Show();
		// After Destroy, Unity's overloaded == treats mStrawCarry as null, so a later CreateStraw
		// spawns a fresh carried straw.
		Destroy(mStrawCarry.gameObject);

		anim.SetBool("StretchStraw", true);
		mStraw.StartExpanding();
	}
	
	public void StopExpandingStraw() {
		anim.SetBool("StretchStraw", false);
		mStraw.StopExpanding();
	}

	public IEnumerator ExpandToWin() {
		// If the ray hits nothing or no OilCave, distance stays 0.
		RaycastHit2D rayHit = Physics2D.Raycast(transform.position, Vector3.down);
		float distance = 0.0f;
		if (rayHit.collider != null) {
			OilCave cave = rayHit.collider.GetComponentInChildren<OilCave>();
			if (cave != null) {
				float height = cave.OilHeight();
				float size = cave.OilHeight() - cave.OilBase();
				// Aims at the middle of the oil body. With y 10, top 4 and base 2, size is 2 and
				// distance is 10-4+1 = 7, which reaches y 3.
				distance = transform.position.y - height + size/2.0f;
			}
		}

		mStraw.transform.parent = transform;
		mStraw.Show();
		Destroy(mStrawCarry.gameObject);
		

		anim.SetBool("StretchStraw", true);
		// The stretch flag stays on until the straw finishes expanding.
		yield return StartCoroutine(mStraw.ExpandToHeight(distance));
		anim.SetBool("StretchStraw", false);
	}
	
	public IEnumerator InsertStrawIntoGround() {
		yield return StartCoroutine(mStraw.InsertIntoGround(transform.position.y));
	}

	public IEnumerator DrinkOil() {
		anim.SetBool("Drinking", true);

		MasterAudio.PlaySound(openMouthSound);
		MasterAudio.PlaySound(oilComingSound);
		// In MasterAudio's PlaySound the fourth argument is a delay, so this sound starts 1.3 s
		// later.
		MasterAudio.PlaySound(oilToMouthSound, 1f, null, 1.3f);

		float totalOilDepleted = 0f;
		// The callback sums the deltas, so each event carries both this sip and the running total
		// for this drink only.
		yield return StartCoroutine(mStraw.DrinkOil((float oilDepleteDelta) => {
			totalOilDepleted += oilDepleteDelta;
			GetContext().GetEventDispatcher().DispatchEvent( new PlayerDrinkOilEvt(){ OilConsumedDelta = oilDepleteDelta, TotalOilConsumed = totalOilDepleted});
		}));

		MasterAudio.StopAllOfSound(oilComingSound);
		// The coming sound stops at once, while the to-mouth sound fades out over 0.3 s.
		MasterAudio.FadeOutAllOfSound(oilToMouthSound, 0.3f); 

		anim.SetBool("Drinking", false);
	}

	public void EnterGameOverState() {
		anim.SetBool("GameOver", true);
	}
	
	public void ExitGameOverState() {
		anim.SetBool("GameOver", false);
	}

	public void CreateStraw() {
		// Spawns only missing straws, so repeated calls reuse existing ones. The main straw is
		// hidden every time.
		if (mStraw == null) {
			mStraw = strawSpawn.Spawn<Straw>();
		}
		if (mStrawCarry == null) {
			mStrawCarry = strawSpawnCarrying.Spawn<Straw>();
		}
		mStraw.Hide();
	}

	public Straw GetStraw() {
		return mStraw;
	}

	public void DetachStraw() {
		if(mStraw != null) {
			// Unparents the straw and drops the reference, leaving it in the scene; the next
			// CreateStraw spawns a new one.
			mStraw.transform.parent = null;
		}
		mStraw = null;
	}

	public IEnumerator MoveAbsoluteDistance(float distance, float duration) {
		return MoveAbsoluteDistance(distance, duration, movementEasing);
	}

	public IEnumerator MoveAbsoluteDistance(float distance, float duration, EaseType easeType) {

		if (duration > 0) {

			anim.SetFloat("Speed", 1f);

			float remainingDistance = Mathf.Abs(distance);
			float t = 0.0f;
			float previousEase = 0.0f;
			isRunning = true;
			// Started by name so that StopCoroutine(string) below can stop it. Clearing isRunning
			// also ends its loop.
			StartCoroutine("FootSteps");
			while (remainingDistance > 0) {
				yield return null;
				t += Time.deltaTime;
				// Clamping makes the ease saturate at 1 once duration has elapsed.
				t = Mathf.Clamp(t, 0, duration);
				float currentEase = Easing.Ease(0.0f, 1.0f, duration, t, easeType);
				// Eased progress gained this frame, which is scaled by the signed distance below.
				float easeThisFrame = currentEase-previousEase;
				previousEase = currentEase;
				
				float distanceThisFrame = distance*easeThisFrame;
				float distanceThisFrameAbs = Mathf.Abs(distanceThisFrame);
				// Snaps to the remainder on overshoot, or when the ease stops advancing, so float
				// error cannot stall the loop. Example: distance -5, duration 1, linear, 0.3 s
				// frames. The moves are -1.5 three times, then t clamps to 1 and the last 0.1 ease
				// gives -0.5.
				if (distanceThisFrameAbs > remainingDistance || easeThisFrame == 0) {
					distanceThisFrameAbs = remainingDistance;
					distanceThisFrame = distance < 0.0f ? -remainingDistance : remainingDistance;
				}
				remainingDistance -= distanceThisFrameAbs;
				
				onPlayerMovedDelegate(null, distanceThisFrame);
			}
			
			anim.SetFloat("Speed", 0f);

			isRunning = false;
			StopCoroutine("FootSteps");
		} 
		else {
			// A zero or negative duration reports the whole distance at once, without animation.
			onPlayerMovedDelegate(null, distance);
			yield break;
		}
	}

	public IEnumerator FootSteps(){
		 // The loop plays two steps per pass, so isRunning is only rechecked every second step.
		 while (isRunning) {
  			MasterAudio.PlaySound(footstepSound);
			yield return new WaitForSeconds(footStepsSoundSpeed);
  			MasterAudio.PlaySound(footstepSound);
			yield return new WaitForSeconds(footStepsSoundSpeed);
		}
	}
}
