/*
 * A rook piece that raises the selection event when selected and highlights its straight-line
 * moves. Each of the four directions is walked outward one tile at a time through
 * CheckMoveOrAttack and stops when that returns false.
 */
using UnityEngine;

public class RookView : ChessPiece {

    protected override void OnSelected () {
        if (isSelected) {
            EventManager.TriggerEvent ("CHESS_PUZZLE_CHESS_PIECE_SELECTED", this);
        }
    }

    public override void HighlightPossibleMoves (ChessBoardRowView[] rows) {
        for (int direction = 0; direction < 4; direction++) {

            for (int steps = 0; steps < 8; steps++) {
                int row = 0;
                int column = 0;

                // Deltas per direction: 0 is (-1,0), 1 is (0,+1), 2 is (+1,0) and 3 is (0,-1); for
                // example, from (4,4) direction 0 checks (3,4), then (2,4).
                switch (direction) {

                    case 0:
                        column = currentTile.column;
                        row = currentTile.row - (steps + 1);
                        break;

                    case 1:
                        column = currentTile.column + (steps + 1);
                        row = currentTile.row;
                        break;

                    case 2:
                        column = currentTile.column;
                        row = currentTile.row + (steps + 1);
                        break;

                    case 3:
                        column = currentTile.column - (steps + 1);
                        row = currentTile.row;
                        break;
                }

                // A false result ends only the current direction.
                if (CheckMoveOrAttack (rows, row, column) == false)
                    break;
            }
        }
    }
}
