/*
 * Built from a pack path string and holds no state.
 */
using UnityEngine;

public class PackExplorer {

	public PackExplorer(string packPath) {
	}
}
