using UnityEngine;

/// <summary>
/// A connector on a piece's side, paired with its neighbour's. Two plugs that meet join their
/// pieces' groups into one.
/// </summary>
public class JigsawPlugLogic : MonoBehaviour
{
	public int id;
	public Vector3 direction;
	public JigsawPlugLogic matchingPlug;
	public bool doNotCull;
	/// <summary>How close the two plugs must come, as a share of the piece's width.</summary>
	public float snapShare = 0.25f;

	JigsawPieceGO piece;

	public JigsawPlugLogic setId(int id) {
		this.id = id;
		return this;
	}

	void Awake() {
		piece = transform.parent.GetComponent<JigsawPieceGO>();
	}

	/// <summary>The piece that holds the whole group: the plug's piece, or that piece's parent.</summary>
	static JigsawPieceGO Root(JigsawPlugLogic plug) {
		var root = plug.transform.parent.GetComponent<JigsawPieceGO>();
		var parent = root.transform.parent == null ? null : root.transform.parent.GetComponent<JigsawPieceGO>();
		return parent != null ? parent : root;
	}

	/// <summary>
	/// Moves this plug's group onto the matching plug and merges the two groups flat under the
	/// other group's root, tagged "compound". Both plugs are used up, also when they meet inside
	/// one group, which is no join.
	/// </summary>
	public bool AttemptJoin() {
		if (matchingPlug == null) {
			return false;
		}
		var root = Root(this);
		var otherRoot = Root(matchingPlug);
		if (root == otherRoot) {
			Destroy(matchingPlug.gameObject);
			Destroy(gameObject);
			return false;
		}
		Vector2 gap = matchingPlug.transform.position - transform.position;
		var snap = snapShare * piece.width;
		if (gap.sqrMagnitude > snap * snap) {
			return false;
		}

		root.held = false;
		root.transform.localRotation = Quaternion.identity;
		root.transform.position += matchingPlug.transform.position - transform.position;

		var moved = new Transform[root.transform.childCount];
		for (var i = 0; i < moved.Length; i++) {
			moved[i] = root.transform.GetChild(i);
		}
		foreach (var child in moved) {
			child.parent = otherRoot.transform;
			child.gameObject.layer = otherRoot.gameObject.layer;
		}
		root.transform.parent = otherRoot.transform;
		root.gameObject.layer = otherRoot.gameObject.layer;
		otherRoot.tag = "compound";

		Destroy(matchingPlug.gameObject);
		Destroy(gameObject);
		return true;
	}
}
