/*
 * A queen piece that raises the selection event when selected and highlights its moves by scanning
 * four diagonals and then four straight lines from its tile. Each line advances one tile at a time
 * through CheckMoveOrAttack and ends when that returns false. The diagonal scan matches the
 * bishop's and the straight scan matches the rook's.
 */
using UnityEngine;

public class QueenView : ChessPiece {

    protected override void OnSelected () {
        if (isSelected) {
            EventManager.TriggerEvent ("CHESS_PUZZLE_CHESS_PIECE_SELECTED", this);
        }
    }

    public override void HighlightPossibleMoves (ChessBoardRowView[] rows) {
        CheckDiagonalLines (rows);
        CheckSraightLines (rows);
    }

    private void CheckDiagonalLines (ChessBoardRowView[] rows) {
        for (int direction = 0; direction < 4; direction++) {

            // Up to eight tiles outward; steps + 1 makes the first checked tile adjacent.
            for (int steps = 0; steps < 8; steps++) {
                int row = 0;
                int column = 0;

                // Row and column deltas per direction: 0 is (-1,+1), 1 is (+1,+1), 2 is (+1,-1)
                // and 3 is (-1,-1).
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
                // A false result ends only this diagonal, and the next direction still runs.
                if (CheckMoveOrAttack (rows, row, column) == false)
                    break;
            }
        }
    }

    private void CheckSraightLines (ChessBoardRowView[] rows) {
        for (int direction = 0; direction < 4; direction++) {

            for (int steps = 0; steps < 8; steps++) {
                int row = 0;
                int column = 0;

                // Deltas per direction: 0 is (-1,0), 1 is (0,+1), 2 is (+1,0) and 3 is (0,-1); for
                // example, from (4,4) direction 1 checks (4,5), then (4,6), and so on.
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

                // Stopping here keeps tiles behind the first blocking result from being
                // highlighted.
                if (CheckMoveOrAttack (rows, row, column) == false)
                    break;
            }
        }
    }
}
