/*
 * A bishop piece that raises the selection event when it is selected and highlights its diagonal
 * moves. Each of four diagonals is walked outward one tile at a time through CheckMoveOrAttack,
 * and a walk stops as soon as that returns false.
 */
using UnityEngine;

public class BishopView : ChessPiece {

    protected override void OnSelected () {
        if (isSelected) {
            EventManager.TriggerEvent ("CHESS_PUZZLE_CHESS_PIECE_SELECTED", this);
        }
    }

    public override void HighlightPossibleMoves (ChessBoardRowView[] rows) {
        for (int direction = 0; direction < 4; direction++) {

            // The offset is steps + 1, so the first tile checked is adjacent; for example, from
            // row 4, column 4, direction 0 checks (3,5), then (2,6), and so on.
            for (int steps = 0; steps < 8; steps++) {
                int row = 0;
                int column = 0;

                switch (direction) {

                    case 0:
                        column = currentTile.column + (steps + 1);
                        row = currentTile.row - (steps + 1);
                        break;

                    case 1:
                        column = currentTile.column + (steps + 1);
                        row = currentTile.row + (steps + 1);
                        break;

                    case 2:
                        column = currentTile.column - (1 + steps);
                        row = currentTile.row + (steps + 1);
                        break;

                    case 3:
                        column = currentTile.column - (steps + 1);
                        row = currentTile.row - (1 + steps);
                        break;
                }
                // A false result ends only this diagonal, so tiles behind it are never checked.
                if (CheckMoveOrAttack (rows, row, column) == false)
                    break;
            }
        }
    }
}
