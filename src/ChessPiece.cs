/*
 * Abstract base for puzzle pieces, driven by broadcast events. A piece is interactable only while
 * its side matches the announced turn side and the generator is on. Interacting toggles isSelected
 * and hands off to the subclass's OnSelected. Subclasses call CheckMoveOrAttack to mark reachable
 * tiles. Kill only sets a flag, after which Update sinks the piece each frame. Tiles link
 * themselves to the piece through SetCurrentTile.
 */
using System;
using UnityEngine;

public abstract class ChessPiece : MonoBehaviour, IInteractable {
	public bool isInteractable;
	public bool isSelected;
	public Side side;
	public string useIndicator;
	protected ChessBoardTileView currentTile;
	protected bool killed;
    private float yPositionOnDeath;
    private bool generatorIsOn;

    private AudioSource audioSource;

	void Start() {
		EventManager.StartListening("CHESS_PUZZLE_SET_CHESS_TURN_SIDE", OnTurnChanged);
		EventManager.StartListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", OnPlayerSolvedPuzzle);
		EventManager.StartListening("CHESS_PUZZLE_GENERATOR_TURNED_OFF", OnGeneratorTurnedOff);
		EventManager.StartListening("CHESS_PUZZLE_GENERATOR_TURNED_ON", OnGeneratorTurnedOn);

        // Four half-heights below the starting height: a piece at y 1 with extents.y 0.5 sinks to
        // y -1.
        yPositionOnDeath = transform.position.y - GetComponent<Renderer>().bounds.extents.y * 4;

        audioSource = GetComponent<AudioSource>();
	}

	void OnDestroy()
    {
        EventManager.StopListening("CHESS_PUZZLE_SET_CHESS_TURN_SIDE", OnTurnChanged);
        EventManager.StopListening("PUZZLE_EVENT_PLAYER_SOLVED_PUZZLE", OnPlayerSolvedPuzzle);
        EventManager.StopListening("CHESS_PUZZLE_GENERATOR_TURNED_OFF", OnGeneratorTurnedOff);
        EventManager.StopListening("CHESS_PUZZLE_GENERATOR_TURNED_ON", OnGeneratorTurnedOn);
    }

	void Update() {
        if(killed)
        {
            // Sinks at 3 units per second and keeps its x and z.
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(transform.position.x, yPositionOnDeath, transform.position.z), 3 * Time.deltaTime);
        }
	}

	protected void OnTurnChanged(object[] s) {
		// When the turn event carries BLACK, only BLACK pieces become interactable, and every
		// selection is cleared.
		isInteractable = (Side)s[0] == side;
		isSelected = false;
    }

	public void OnInteraction(int playerPhotonId) {
		if(isInteractable) {
			// A second interaction deselects; OnSelected runs in both cases, so subclasses must
			// read isSelected.
			isSelected = !isSelected;
			OnSelected();
		}
	}

	public void Kill() {
		killed = true;
	}
	
	public string GetUseIndicator() {
		return useIndicator;
	}

	void OnPlayerSolvedPuzzle(object[] puzzleType) {
		// Events for other puzzles are ignored.
		if((PuzzleTypes) puzzleType[0] != PuzzleTypes.CHESS) return;
		isInteractable = false;
		isSelected = false;
	}
	
	public void SetCurrentTile(ChessBoardTileView ct) {
		currentTile = ct;
	}

	public ChessBoardTileView GetCurrentTile() {
		return currentTile;
	}

	protected abstract void OnSelected();
	public abstract void HighlightPossibleMoves(ChessBoardRowView[] rows); 
	public enum Side
	{
		WHITE,
		BLACK
	}

	public virtual void ResetPiece() {
		isSelected = false;
		killed = false;
	}

	/// <summary>
	/// Row and column are 1-based. Returns true only for an empty tile, so a sliding piece keeps
	/// scanning along a line. An occupied tile, hostile or friendly, returns false, and so does an
	/// off-board square: row 0 reads rows[-1], which throws and is caught.
	/// </summary>
	protected bool CheckMoveOrAttack(ChessBoardRowView[] rows, int row, int column) {
		bool canContinue = true;
		try {
			ChessBoardTileView tile = rows[row - 1].tiles[column - 1];
			if(!tile.TileHasPiece()) { // Tile local is free and movable
				tile.Highlight();
				// An empty tile may have been enlarged as an attack target earlier, so its
				// collider is reset.
				tile.RevertColliderToNormalSize();
			}
			else { // Tile local contains another chess piece
				if(tile.currentPiece.side != side) { // The piece is hostile, it can be attacked
					tile.SetAttackColor();
					tile.MakeAttackTileColliderBigger();
				}
				canContinue = false;
			}
		}
		catch(IndexOutOfRangeException e) { // Thrown if the tile within the front projection is outside of the board
			e.ToString();
			canContinue = false;
		}

        return canContinue;
	}

    private void OnGeneratorTurnedOff(object[] obj)
    {
        this.generatorIsOn = false;
    }

    private void OnGeneratorTurnedOn(object[] obj)
    {
        this.generatorIsOn = true;
    }

    public float GetInteractDistance()
    {
        return 6f;
    }

    public void OnPointedAt()
    {
    }

    public void OnPointedAtLeave()
    {
    }

    public bool IsInteractable()
    {
        // Both the generator and the turn must allow interaction.
        return generatorIsOn && isInteractable;
    }

    public bool MovingSoundIsOn()
    {
        return audioSource.isPlaying;
    }

    public void ToggleMovingSound(bool on)
    {
        if(on)
        {
            // The volume is read at each start, so option changes apply the next time the sound
            // starts.
            OptionsModel optionsModel = ModelManager.instance.GetModel("OptionsModel") as OptionsModel;
            audioSource.volume = optionsModel.GetSoundFXVolume();
            audioSource.loop = true;
            audioSource.Play();
        }
        else
        {
            audioSource.Stop();
        }

    }
}
