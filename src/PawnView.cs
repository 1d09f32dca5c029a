/*
 * A pawn that moves forward along its column, two tiles before its first move and one after, and
 * attacks one tile diagonally forward. Black moves toward higher row numbers and white toward
 * lower ones. Unlike the other pieces, it also sends the selection event with null when
 * deselected. ResetPiece clears hasMoved after the base reset.
 */
using UnityEngine;

public class PawnView : ChessPiece {

    /// <summary>
    /// This class only clears the flag; while it is false, the pawn is offered two steps.
    /// </summary>
    public bool hasMoved = false;

    protected override void OnSelected () {
        if (isSelected) {
            EventManager.TriggerEvent ("CHESS_PUZZLE_CHESS_PIECE_SELECTED", this);
        } else {
            EventManager.TriggerEvent ("CHESS_PUZZLE_CHESS_PIECE_SELECTED", null);
        }
    }

    public int GetAmountOfSteps () {
        if (hasMoved == false) {
            return 2;
        } else {
            return 1;
        }
    }

    public override void ResetPiece () {
        base.ResetPiece ();
        hasMoved = false;
    }

    public override void HighlightPossibleMoves (ChessBoardRowView[] rows) {

        // For example, an unmoved black pawn on row 2 checks rows 3 and 4 in that order.
        for (int i = 1; i < GetAmountOfSteps () + 1; i++) {
            int row;
            if (side == ChessPiece.Side.BLACK) {
                row = currentTile.row + i;
            } else {
                row = currentTile.row - i;
            }
            try {

                // Rows and columns are 1-based, hence the -1 for array indexes; the first occupied
                // tile ends the loop, so the pawn cannot pass over a piece.
                if (rows[row - 1].tiles[currentTile.column - 1].TileHasPiece () == false) {
                    rows[row - 1].tiles[currentTile.column - 1].Highlight ();
                    continue;
                }
                break;
            } catch (System.IndexOutOfRangeException e) {
                e.ToString ();
                break;
            }

        }
        HighlightPossibleAttacks (rows);
    }

    private void HighlightPossibleAttacks (ChessBoardRowView[] rows) {

        int row;
        if (side == ChessPiece.Side.BLACK) {
            row = currentTile.row + 1;
        } else {
            row = currentTile.row - 1;
        }

        try {
            // column - 2 is the 0-based index of the column to the left; for example, column 3
            // gives index 1, which is column 2.
            ChessBoardTileView leftSideTile = rows[row - 1].tiles[currentTile.column - 2];
            // Only an opposing piece is marked; an empty diagonal tile is not highlighted.
            if (leftSideTile.TileHasPiece () == true && leftSideTile.currentPiece.side != side) {
                leftSideTile.SetAttackColor ();
            }
        } catch (System.IndexOutOfRangeException e) {
            e.ToString ();
        }

        try {
            // column used directly is the 0-based index of the column to the right.
            ChessBoardTileView rightSideTile = rows[row - 1].tiles[currentTile.column];
            if (rightSideTile.TileHasPiece () == true && rightSideTile.currentPiece.side != side) {
                rightSideTile.SetAttackColor ();
            }

        } catch (System.IndexOutOfRangeException e) {
            e.ToString ();
        }

    }
}
