using JigsawGenerator;
using UnityEngine;

/// <summary>
/// One piece on the board. Picked up it rises toward the camera; dropped it goes back down,
/// kept within the board's current bounds.
/// </summary>
public class JigsawPieceGO : MonoBehaviour
{
	public static float CurrentLeftBound, CurrentRightBound, CurrentTopBound, CurrentBottomBound;

	public int id;
	public bool locked;
	public float liftHeight = 0.2f;
	public float maxTilt = 25f;

	JigsawPiece piece;
	bool is3d;
	Bounds bounds;
	/// <summary>True from PickUp to Drop or to a join.</summary>
	public bool held;
	Vector3 lastPosition;

	public JigsawPieceGO setId(int id) {
		this.id = id;
		return this;
	}

	/// <summary>Keeps the piece's shape; x and y, its centre on the board, are already its local position.</summary>
	public JigsawPieceGO setPiece(JigsawPiece piece, float x, float y) {
		this.piece = piece;
		return this;
	}

	public JigsawPieceGO set3d(bool is3d) {
		this.is3d = is3d;
		return this;
	}

	/// <summary>The piece's width, along its bottom side.</summary>
	public float width {
		get { return Vector2.Distance(piece.bottomLeft.toVector2(), piece.bottomRight.toVector2()); }
	}

	public void RecalculateBounds() {
		bounds = GetComponent<MeshFilter>().mesh.bounds;
	}

	public void PickUp() {
		held = true;
		lastPosition = transform.position;
		var position = transform.position;
		position.z = -liftHeight;
		transform.position = position;
	}

	/// <summary>Levels the piece and sets it down with its centre inside the current bounds.</summary>
	public void Drop() {
		held = false;
		transform.localRotation = Quaternion.identity;
		var position = transform.position;
		position.x = Mathf.Clamp(position.x, CurrentLeftBound - bounds.min.x, CurrentRightBound - bounds.max.x);
		position.y = Mathf.Clamp(position.y, CurrentBottomBound - bounds.min.y, CurrentTopBound - bounds.max.y);
		position.z = 0;
		transform.position = position;
	}

	/// <summary>While a 3D piece is held and tilting is on, it leans with its motion.</summary>
	void Update() {
		if (!held || !is3d || !GameSettings.enableTilt) {
			return;
		}
		var motion = (transform.position - lastPosition) / Time.deltaTime;
		lastPosition = transform.position;
		var tilt = Quaternion.Euler(Mathf.Clamp(motion.y * 5f, -maxTilt, maxTilt), Mathf.Clamp(-motion.x * 5f, -maxTilt, maxTilt), 0);
		transform.localRotation = Quaternion.Slerp(transform.localRotation, tilt, 0.2f);
	}
}
