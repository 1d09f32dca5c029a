/*
 * Holds one board row's tiles; pieces index it as tiles[column - 1].
 */
using UnityEngine;

public class ChessBoardRowView : MonoBehaviour {
	public ChessBoardTileView[] tiles;
}
