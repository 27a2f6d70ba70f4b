using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Grows while held, is driven into the ground, and drinks from the cave its tip lands in.
/// </summary>
public class Straw : MonoBehaviour {

	public float growSpeed = 4f;
	public float insertSeconds = 0.2f;
	public float drinkSpeed = 15f;
	public float perfectRange = 0.15f;

	public float length;

	private bool expanding;
	private float tipY;
	private OilCave cave;

	public void Show() {
		gameObject.SetActive(true);
	}

	public void Hide() {
		gameObject.SetActive(false);
	}

	public void StartExpanding() {
		expanding = true;
	}

	public void StopExpanding() {
		expanding = false;
	}

	private void Update() {
		if (expanding) {
			length += growSpeed * Time.deltaTime;
		}
	}

	public IEnumerator ExpandToHeight(float height) {
		while (length < height) {
			length = Mathf.Min(height, length + growSpeed * Time.deltaTime);
			yield return null;
		}
	}

	/// <summary>
	/// The tip goes to groundY - length, into the cave under the straw.
	/// </summary>
	public IEnumerator InsertIntoGround(float groundY) {
		tipY = groundY - length;
		RaycastHit2D hit = Physics2D.Raycast(transform.position, Vector3.down);
		cave = hit.collider != null ? hit.collider.GetComponentInChildren<OilCave>() : null;
		yield return new WaitForSeconds(insertSeconds);
	}

	public bool IsInOil() {
		return cave != null && tipY <= cave.OilHeight() && tipY >= cave.OilBase();
	}

	public bool IsPerfect() {
		return IsInOil() && Mathf.Abs(tipY - (cave.OilHeight() + cave.OilBase()) / 2f) <= perfectRange;
	}

	/// <summary>
	/// Drains the cave a frame at a time, handing each amount to onDrink, until it is empty.
	/// </summary>
	public IEnumerator DrinkOil(Action<float> onDrink) {
		while (cave.GetOilLevel() > 0) {
			onDrink(cave.Drain(drinkSpeed * Time.deltaTime));
			yield return null;
		}
	}
}
