/*
 * Runs a scrollable tray of pieces seen through guiCamera. Pieces are scaled to a common height,
 * kept in left-to-right order and laid out side by side, and the row slides by slideOffset with
 * fling inertia. A press that hits layer 10 starts a drag, which scrolls the tray and picks the
 * nearest piece. If the pointer leaves the tray over layer 8 in the main camera, that piece is
 * taken out, placed at the hit point and exposed through passDrag. pieces and pieceTargets are
 * parallel lists and must stay the same length.
 */
using UnityEngine;
using System.Collections.Generic;

public class PieceTray : MonoBehaviour {
	public Camera guiCamera;
	public float slideOffset;

	public GameObject addArrow;

	public bool allowHandleInput = true;

	bool arrowActive = false;
	/// <summary>
	/// Runs from 0 to about 1 and drives the add arrow's grow and shrink in LateUpdate.
	/// </summary>
	float arrowActiveness = 0;

	/// <summary>
	/// Total laid-out width; its negative is the far scroll limit.
	/// </summary>
	float totalWidth = 0;

	Transform draggingPiece;
	public Transform passDrag;
	/// <summary>
	/// Pointer hit x and slideOffset captured at press time; a drag sets slideOffset to the
	/// captured offset plus the hit's x movement since then.
	/// </summary>
	float draggingStartOffset;
	float draggingSlideOffset;
	/// <summary>
	/// Screen-pixel x change per frame; a lastX of 0 means there is no previous sample yet.
	/// </summary>
	float inertia = 0;
	float lastX = 0;

	public bool handlingInput = false;

	List<Transform> pieces;
	List<Vector3> pieceTargets;

	// Use this for initialization
	void Start () {
		addArrow.SetActive (false);
		pieces = new List<Transform>();
		pieceTargets = new List<Vector3>();
	}

	public void SetPieceAt(Transform piece, Vector3 arrowPos) {
		piece.gameObject.layer = 10; //PieceArrow.
		piece.transform.position = arrowPos;
		// Collider height divided by local Y scale gives the height per unit of scale, so the
		// piece ends up 0.5410708 tall. Example: height 2 at scale 1 gives a scale of about
		// 0.2705.
		float scale_factor = 0.5410708f / (piece.transform.collider.bounds.size.y / piece.transform.localScale.y);
		piece.transform.localScale = new Vector3(scale_factor, scale_factor, scale_factor);
		addArrow.SetActive(true);
		addArrow.transform.position = arrowPos;
		arrowActive = true;
	}

	public void AddPiece(Transform piece, bool atLastIndex = false, bool invokeLayout = true) {
		piece.gameObject.layer = 10;
		float scale_factor = 0.5410708f / (piece.transform.collider.bounds.size.y / piece.transform.localScale.y);
		piece.transform.localScale = new Vector3(scale_factor, scale_factor, scale_factor);

		if(atLastIndex) {
			pieces.Add(piece);
			pieceTargets.Add(new Vector3(0,0,0));
		} else {
			// The piece goes before the first piece lying further right, so ties are placed after
			// existing pieces.
			int i = 0;
			foreach(Transform t in pieces) {
				if(t.position.x > piece.position.x)
					break;
				i ++;
			}
			pieces.Insert(i, piece);
			pieceTargets.Insert(i, new Vector3(0,0,0));
		}
		// Passing false lets a caller add several pieces and lay them out once.
		if(invokeLayout)
			LayoutPieces();
	}

	public void LayoutPieces() {
		float offset = 0;
		int i = 0;
		foreach(Transform t in pieces) {
			// Half-widths are divided by 1.9 rather than 2, which leaves small gaps. Example: two
			// pieces 1.9 wide get centres 1 and 3 and a totalWidth of 4.
			offset += t.collider.bounds.size.x / (1.9f);
			// Targets are absolute world points taken from the tray's current position; Update
			// adds the slide on top.
			pieceTargets[i] = this.transform.position + new Vector3(offset, 0.02f, -0.22f);
			offset += t.collider.bounds.size.x / (1.9f);
			i ++;
		}
		totalWidth = offset;
	}

	// Update is called once per frame
	void Update () {
		if(GameSettings.paused)
			return;

		float x = -1;
		float y = -1;

		if(handlingInput) {
			// On release lastX is reset, so the next drag's first frame adds no inertia.
			if(Input.touches.Length == 0 && !Input.GetMouseButton(0)) {
				handlingInput = false;
				lastX = 0;
			} else {
				if(Input.touches.Length > 0) {
					x = Input.touches[0].position.x;
					y = Input.touches[0].position.y;
				} else if(Input.GetMouseButton(0)) {
					x = Input.mousePosition.x;
					y = Input.mousePosition.y;
				}

				if(lastX != 0)
					inertia = x - lastX;
				lastX = x;

				Ray camRay = guiCamera.ScreenPointToRay(new Vector2(x, y));
				RaycastHit camHit;
				// Mask 1024 is layer 10 only. While the pointer stays over it, the tray follows
				// the pointer's world x.
				if (Physics.Raycast (camRay, out camHit, 500.0f, 1024)) {
					float dragX = camHit.point.x - draggingStartOffset;
					slideOffset = draggingSlideOffset + dragX;
				} else if(draggingPiece != null) {
					camRay = Camera.main.ScreenPointToRay(new Vector2(x, y));
					// Mask 256 is layer 8. The piece goes back to layer 0 at unit scale, offset in
					// -z by its own depth from the hit point.
					if (Physics.Raycast (camRay, out camHit, 500.0f, 256)) {
						//canvas.
						inertia = 0;
						lastX = x;
						handlingInput = false;
                        draggingPiece.gameObject.layer = 0;
						draggingPiece.transform.localScale = Vector3.one;
						Vector3 startPos = camHit.point - new Vector3(0, 0, draggingPiece.transform.collider.bounds.size.z);
						draggingPiece.transform.position = startPos;

						// The target is removed by index before the piece itself, so the two lists
						// stay aligned.
						pieceTargets.RemoveAt(pieces.IndexOf(draggingPiece));
						pieces.Remove(draggingPiece);
						LayoutPieces();
						passDrag = draggingPiece;
						draggingPiece = null;
					}
				}
			}
		} else {
			// A new press is only accepted while the add arrow was not raised this frame and
			// allowHandleInput is set.
			if(!arrowActive && allowHandleInput) {
				if(Input.touches.Length > 0) {
					x = Input.touches[0].position.x;
					y = Input.touches[0].position.y;
				} else if(Input.GetMouseButton(0)) {
					x = Input.mousePosition.x;
					y = Input.mousePosition.y;
				} else {
					handlingInput = false;
				}
				if(x != -1) {
					Ray camRay = guiCamera.ScreenPointToRay(new Vector2(x, y));
					RaycastHit camHit;
					if (Physics.Raycast (camRay, out camHit, 500.0f, 1024)) {
						Debug.Log("START handling input");
						handlingInput = true;
						Transform closest = null;
						// Only pieces within one world unit of the hit can be picked. With none in
						// range, draggingPiece stays null and the drag just scrolls.
						float closestDist = 1;
						foreach(Transform t in pieces) {
							float dist = Vector3.Distance(t.position, camHit.point);
							if(dist < closestDist) {
								closestDist = dist;
								closest = t;
							}
						}
						draggingStartOffset = camHit.point.x;
						draggingSlideOffset = slideOffset;
						draggingPiece = closest;
					} else {
						handlingInput = false;
					}
				}
			}
		}
		if(!handlingInput) {
			// A fling keeps moving after release: 20 px of inertia adds 0.08 now and decays to 17
			// px next frame.
			slideOffset += inertia * 0.004f;
			inertia *= 0.85f;
		}

		// Soft limits: past either bound, slideOffset eases back 10% a frame toward -2 or toward
		// -totalWidth.
		if(slideOffset > -2f)
			slideOffset = Mathf.Lerp(slideOffset, -2f, 0.1f);
		if(slideOffset < -totalWidth)
			slideOffset = Mathf.Lerp(slideOffset, -totalWidth, 0.1f);
		Vector3 sliding = new Vector3(slideOffset, 0, 0);
		for(int i = 0; i < pieces.Count; i ++) {
			// Each piece moves 26% of the way to its target plus the slide every frame.
			pieces[i].position = Vector3.Lerp(pieces[i].position, pieceTargets[i] + sliding, 0.26f);
		}
	}

	void LateUpdate() {
		// The arrow grows at 6 per second, so it reaches full size in about 1/6 s. Once
		// arrowActive stays false, it shrinks and is then deactivated.
		if (arrowActive && arrowActiveness < 1) {
			arrowActiveness += Time.deltaTime * 6;
			addArrow.transform.localScale = new Vector3(arrowActiveness, arrowActiveness, arrowActiveness);
		} else if (!arrowActive && arrowActiveness > 0) {
			arrowActiveness -= Time.deltaTime * 6;
			if(arrowActiveness <= 0) {
				addArrow.SetActive(false);
			} else {
				addArrow.transform.localScale = new Vector3(arrowActiveness, arrowActiveness, arrowActiveness);
			}
		}

		// Cleared every frame, so SetPieceAt must be called each frame to keep the arrow up.
		arrowActive = false;
	}
}
