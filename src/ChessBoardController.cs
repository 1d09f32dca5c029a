/*
 * Tracks the selected chess piece and the side to move, and turns tile clicks into moves. A
 * piece-selected event stores the piece and shows its moves. A following tile-selected event moves
 * the piece, clears highlights and flips the side by raising SET_CHESS_TURN_SIDE, which this class
 * and other listeners receive. A check-solution event tests every tile against the rounds left and
 * reports whether the board is right or wrong.
 */
using TeamUtility.IO;
using UnityEngine;

public class ChessBoardController : MonoBehaviour
{
    public ChessBoardRowView[] rows;
    private ChessPiece selectedPiece;
    private ChessPiece.Side playingSide;
    void Start()
    {
        EventManager.StartListening(ChessPuzzleEventTypes.CHESS_PIECE_SELECTED, OnPieceSelected);
        EventManager.StartListening(ChessPuzzleEventTypes.CHESS_TILE_SELECTED, OnTileSelected);
        EventManager.StartListening(ChessPuzzleEventTypes.SET_CHESS_TURN_SIDE, OnTurnSideChanged);
        EventManager.StartListening(ChessPuzzleEventTypes.CHESS_CHECK_SOLUTION, OnCheckSolution);
    }

    void OnDestroy()
    {
        EventManager.StopListening(ChessPuzzleEventTypes.CHESS_PIECE_SELECTED, OnPieceSelected);
        EventManager.StopListening(ChessPuzzleEventTypes.CHESS_TILE_SELECTED, OnTileSelected);
        EventManager.StopListening(ChessPuzzleEventTypes.SET_CHESS_TURN_SIDE, OnTurnSideChanged);
        EventManager.StopListening(ChessPuzzleEventTypes.CHESS_CHECK_SOLUTION, OnCheckSolution);
    }

    private void OnTileSelected(object[] t)
    {
        ChessBoardTileView targetTile = (ChessBoardTileView)t[0];
        
        // Needs a piece to be selected first. The old tile drops its reference before the move, so
        // the piece is never held by two tiles.
        selectedPiece.GetCurrentTile().currentPiece = null;
        targetTile.MovePieceToTile(selectedPiece);

        if(selectedPiece is PawnView)
        {
            ((PawnView)selectedPiece).hasMoved = true;
        }

        selectedPiece = null;
        EventManager.TriggerEvent(ChessPuzzleEventTypes.CANCEL_CHESS_TILE_HIGHLIGHTS);

        // Flips from the stored side; the same event comes back into OnTurnSideChanged to update
        // playingSide.
        ChessPiece.Side newTurnSide = playingSide == ChessPiece.Side.WHITE ? ChessPiece.Side.BLACK : ChessPiece.Side.WHITE;
        EventManager.TriggerEvent(ChessPuzzleEventTypes.SET_CHESS_TURN_SIDE, new object[]{ newTurnSide });
    }

    private void OnTurnSideChanged(object[] s)
    {
        playingSide = (ChessPiece.Side)s[0];
    }

    private void OnPieceSelected(object[] p)
    {
        EventManager.TriggerEvent(ChessPuzzleEventTypes.CANCEL_CHESS_TILE_HIGHLIGHTS);
        // Highlights are cleared before the null check, so a null payload both deselects and
        // removes the old highlights.
        if (p == null) { selectedPiece = null; return; }
        selectedPiece = (ChessPiece)p[0];
        selectedPiece.HighlightPossibleMoves(rows);
    }

    private void OnCheckSolution(object[] t)
    {
        int chessRoundsLeft = (int)t[0];
        bool solutionCorrect = true;
        for (int i = 0; i < rows.Length; i++)
        {
            // Bounded by rows.Length, so each row must have at least as many tiles as there are
            // rows.
            for (int j = 0; j < rows.Length; j++)
            {
                if (!rows[i].tiles[j].SolutionCorrect(chessRoundsLeft))
                {
                    solutionCorrect = false;
                }
            }
        }

        // A correct board with rounds still left raises nothing, so play continues; only a correct
        // board at zero rounds wins.
        if (solutionCorrect && chessRoundsLeft == 0)
        {
            EventManager.TriggerEvent(ChessPuzzleEventTypes.CHESS_SOLUTION_CORRECT);
        }
        else if(!solutionCorrect)
        {
            EventManager.TriggerEvent(ChessPuzzleEventTypes.CHESS_SOLUTION_WRONG);
        }
    }
}
