/*
 * Animates every child transform in and out of view, one child per frame from highest local y to
 * lowest. Start records each child's local pose, sorts the children, and runs TransitionIn at
 * once. TransitionIn shrinks each child to zero, spins it to a random Z angle and moves it outward
 * and up, then deactivates it. TransitionOut brings the children back to their recorded poses. The
 * whole object is destroyed when GameFeatures turns transitions off. Slot 0 is skipped throughout,
 * since GetComponentsInChildren returns this object's own transform first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TransitionAnim : MonoBehaviour {
	public delegate void callback();
	/// <summary>
	/// Called once when a transition coroutine ends, then cleared.
	/// </summary>
	callback onComplete;

	Transform[] pieces;

	/// <summary>
	/// These arrays follow pieces' indexing, and slot 0 is never filled.
	/// </summary>
	Vector3[] originalPositions, targetPositions;
	Quaternion[] originalRotations, targetRotations;
	Vector3[] originalScales, targetScales;

	public class YPositionSortable {
		public int index;
		public float yPosition;
	};

	List<YPositionSortable> sort;
	
	void Start() {
		// With no GameFeatures instance, transitions still run.
		if(GameFeatures.instance != null && !GameFeatures.instance.ShowTransitions) {
			Destroy(this.gameObject);
			return;
		}

		sort = new List<YPositionSortable>();
		pieces = GetComponentsInChildren<Transform>();

		originalPositions = new Vector3[pieces.Length];
		originalRotations = new Quaternion[pieces.Length];
		originalScales = new Vector3[pieces.Length];

		targetPositions = new Vector3[pieces.Length];
		targetRotations = new Quaternion[pieces.Length];
		targetScales = new Vector3[pieces.Length];

		for(int i = 1; i < pieces.Length; i++) {
			// Seeds targetPositions with the originals; CalculateHideTargets overwrites them.
			targetPositions[i] = originalPositions[i] = pieces[i].transform.localPosition;
			originalRotations[i] = pieces[i].transform.localRotation;
			originalScales[i] = pieces[i].transform.localScale;

			YPositionSortable s = new YPositionSortable();
			s.index = i;
			s.yPosition = pieces[i].transform.localPosition.y;
			sort.Add(s);
		}

		sort.Sort(compare);
		TransitionIn();
	}

	void CalculateHideTargets() {
		for(int i = 1; i < pieces.Length; i++) {
			targetScales[i] = new Vector3(0,0,0);
			targetRotations[i] = Quaternion.Euler(new Vector3(0, 0, Random.Range(-360f, 360f)));
			// Example: original (1.5, 0.2, 0) targets (3, 1.2, 0), so x doubles away from the
			// centre and y rises by 1.
			targetPositions[i] = new Vector3(originalPositions[i].x * 2, originalPositions[i].y + 1, originalPositions[i].z);
		}
	}

	void ResetPositions() {
		for(int i = 1; i < pieces.Length; i++) {
			pieces[i].localPosition = originalPositions[i];
			// Scale is left as it is, zero after a hide, so the pieces grow back during
			// doTransitionOut.
			pieces[i].localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-360f, 360f)));
		}
	}

	public void TransitionIn(callback onComplete = null) {
		this.onComplete = onComplete;
		CalculateHideTargets();
		StartCoroutine(doTransitionIn());
	}

	public void TransitionOut(callback onComplete = null) {
		ResetPositions();

		this.onComplete = onComplete;
		StartCoroutine(doTransitionOut());
	}

	IEnumerator doTransitionIn() {
		List<int> tweening = new List<int>();
		// Each frame one more piece joins in sorted order, and every joined piece moves 14% toward
		// its target. The inner loop runs once and j % 3 is always 0, so there is exactly one
		// yield per piece.
		for(int i = 0; i < sort.Count; i++) {
			tweening.Add(sort[i].index);
			for(int j = 0; j < 1; j ++) {
				foreach(int idx in tweening) {
					pieces[idx].localScale = Vector3.Lerp(pieces[idx].localScale, targetScales[idx], 0.14f);
					pieces[idx].localRotation = Quaternion.Lerp(pieces[idx].localRotation, targetRotations[idx], 0.14f);
					pieces[idx].localPosition = Vector3.Lerp(pieces[idx].localPosition, targetPositions[idx], 0.14f);
				}
				if(j % 3 == 0)
					yield return new WaitForEndOfFrame();
			}
		}

		// 26 more frames leave about 0.86^26 ≈ 2% of each remaining distance, which the snap below
		// closes.
		for(int j = 0; j < 26; j ++) {
			foreach(int idx in tweening) {
				pieces[idx].localScale = Vector3.Lerp(pieces[idx].localScale, targetScales[idx], 0.14f);
				pieces[idx].localRotation = Quaternion.Lerp(pieces[idx].localRotation, targetRotations[idx], 0.14f);
				pieces[idx].localPosition = Vector3.Lerp(pieces[idx].localPosition, targetPositions[idx], 0.14f);
			}
			yield return new WaitForEndOfFrame();
		}

		foreach(int idx in tweening) {
			pieces[idx].localScale = targetScales[idx];
			pieces[idx].localRotation = targetRotations[idx];
			pieces[idx].localPosition = targetPositions[idx];
			pieces[idx].gameObject.SetActive(false);
		}

		if(onComplete != null)
			onComplete();
		onComplete = null;
	}

	IEnumerator doTransitionOut() {
		List<int> tweening = new List<int>();
		for(int i = 0; i < sort.Count; i++) {
			tweening.Add(sort[i].index);
			// Each piece is reactivated only when its turn comes, so lower pieces stay hidden
			// until then.
			pieces[sort[i].index].gameObject.SetActive(true);
			for(int j = 0; j < 1; j ++) {
				foreach(int idx in tweening) {
					pieces[idx].localScale = Vector3.Lerp(pieces[idx].localScale, originalScales[idx], 0.14f);
					pieces[idx].localRotation = Quaternion.Lerp(pieces[idx].localRotation, originalRotations[idx], 0.14f);
					pieces[idx].localPosition = Vector3.Lerp(pieces[idx].localPosition, originalPositions[idx], 0.14f);
				}
	            yield return new WaitForEndOfFrame();
			}
		}

		for(int j = 0; j < 26; j ++) {
			foreach(int idx in tweening) {
				pieces[idx].localScale = Vector3.Lerp(pieces[idx].localScale, originalScales[idx], 0.14f);
				pieces[idx].localRotation = Quaternion.Lerp(pieces[idx].localRotation, originalRotations[idx], 0.14f);
				pieces[idx].localPosition = Vector3.Lerp(pieces[idx].localPosition, originalPositions[idx], 0.14f);
			}
			yield return new WaitForEndOfFrame();
		}

		foreach(int idx in tweening) {
			pieces[idx].localScale = originalScales[idx];
			pieces[idx].localRotation = originalRotations[idx];
			pieces[idx].localPosition = originalPositions[idx];
		}

		if(onComplete != null)
			onComplete();
		onComplete = null;
	}

	/// <summary>
	/// Compares b to a, so the sort is by descending y.
	/// </summary>
	static int compare(YPositionSortable a, YPositionSortable b) {
		return b.yPosition.CompareTo(a.yPosition);
	}

	// Update is called once per frame
	void Update () {
	}
}
