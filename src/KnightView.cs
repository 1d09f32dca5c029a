using UnityEngine;

/// <summary>
/// A knight piece that raises the selection event when selected and highlights its eight L-shaped
/// targets: two rows and one column away, or one row and two columns away.
/// </summary>
public class KnightView : ChessPiece {

    protected override void OnSelected () {
        if (isSelected) {
            EventManager.TriggerEvent ("CHESS_PUZZLE_CHESS_PIECE_SELECTED", this);
        }
    }

    public override void HighlightPossibleMoves (ChessBoardRowView[] rows) {

        // Each target is checked once, with no walk, so pieces in between never block; for
        // example, from (4,4) the targets are (2,3), (2,5), (3,6), (5,6), (6,3), (6,5), (3,2) and
        // (5,2).
        CheckMoveOrAttack (rows, currentTile.row - 2, currentTile.column - 1);
        CheckMoveOrAttack (rows, currentTile.row - 2, currentTile.column + 1);
        CheckMoveOrAttack (rows, currentTile.row - 1, currentTile.column + 2);
        CheckMoveOrAttack (rows, currentTile.row + 1, currentTile.column + 2);
        CheckMoveOrAttack (rows, currentTile.row + 2, currentTile.column - 1);
        CheckMoveOrAttack (rows, currentTile.row + 2, currentTile.column + 1);
        CheckMoveOrAttack (rows, currentTile.row - 1, currentTile.column - 2);
        CheckMoveOrAttack (rows, currentTile.row + 1, currentTile.column - 2);
    }

}
