using UnityEngine;

/// <summary>
/// Holds an object's animation back and starts it after a delay, so items animate one after another.
/// </summary>
public class AnimationStarter : MonoBehaviour {

	public void StartAnimationAfter(float delay) {
		GetComponent<Animator>().enabled = false;
		Invoke("EnableAnimator", delay);
	}

	void EnableAnimator() {
		GetComponent<Animator>().enabled = true;
	}
}
