/*
 * A king piece that raises the selection event when selected and highlights the eight neighbouring
 * tiles, each checked once with CheckMoveOrAttack.
 */
using UnityEngine;

public class KingView : ChessPiece {

    protected override void OnSelected () {
        if (isSelected) {
            EventManager.TriggerEvent ("CHESS_PUZZLE_CHESS_PIECE_SELECTED", this);
        }
    }

    public override void HighlightPossibleMoves (ChessBoardRowView[] rows) {

        // Return values are ignored, because a single step has no further tile to block.
        CheckMoveOrAttack (rows, currentTile.row - 1, currentTile.column - 1);
        CheckMoveOrAttack (rows, currentTile.row - 1, currentTile.column);
        CheckMoveOrAttack (rows, currentTile.row - 1, currentTile.column + 1);
        CheckMoveOrAttack (rows, currentTile.row + 1, currentTile.column - 1);
        CheckMoveOrAttack (rows, currentTile.row + 1, currentTile.column);
        CheckMoveOrAttack (rows, currentTile.row + 1, currentTile.column + 1);
        CheckMoveOrAttack (rows, currentTile.row, currentTile.column - 1);
        CheckMoveOrAttack (rows, currentTile.row, currentTile.column + 1);

    }

}
