/*
 * Each tile holds at most one piece and slides it every frame toward a point above the tile. It
 * plays the piece's moving sound while the piece is more than 0.1 units away. Highlight and
 * SetAttackColor make the tile interactable, and interacting then broadcasts
 * CHESS_PUZZLE_CHESS_TILE_SELECTED carrying the tile. The cancel-highlights event restores the
 * colour, the collider size and non-interactability. The reset-board event restores the piece the
 * tile held at Start. SolutionCorrect compares the current piece with the expected piece for a
 * given turn.
 */
using UnityEngine;

public class ChessBoardTileView : MonoBehaviour, IInteractable {
	public ChessPiece currentPiece;
	public string useIndicator;
	public bool isInteractable;
	public Color highlightedColor;
	public Color attackColor;
	/// <summary>
	/// Swapped in while the tile is an attack target; RevertColliderToNormalSize restores the size
	/// read in Start.
	/// </summary>
	public Vector3 attackColliderSize = new Vector3(1f, 20, 1f);
	public int row, column;
	public ChessPiece[] solutionPiece;
	
	Color originalColor;
	Material material;
	ChessPiece resetChessPiece;
	Vector3 currentPieceTargetLocation;
	Vector3 originalColliderSize;

	void Start() {
		if(currentPiece != null) {
			SetTileOnPiece(currentPiece);
			// Remembered so OnResetTile can put the starting piece back.
			resetChessPiece = currentPiece;
			// Snaps the starting piece into place so it does not visibly slide in on the first
			// frames.
			currentPiece.transform.position = currentPieceTargetLocation;
		}
		material = GetComponent<Renderer>().material;
		originalColor = GetComponent<Renderer>().material.color;
		originalColliderSize = gameObject.GetComponent<BoxCollider>().size;

		EventManager.StartListening("CHESS_PUZZLE_CANCEL_CHESS_TILE_HIGHLIGHTS", OnHighlightCancel);
		EventManager.StartListening("CHESS_PUZZLE_CHESS_RESET_BOARD", OnResetTile);
	}

	void OnDestroy()
    {
        EventManager.StopListening("CHESS_PUZZLE_CANCEL_CHESS_TILE_HIGHLIGHTS", OnHighlightCancel);
        EventManager.StopListening("CHESS_PUZZLE_CHESS_RESET_BOARD", OnResetTile);
    }

	void Update() {
		if(currentPiece != null) {
			// Moves at 3 units per second, independent of frame rate.
			currentPiece.transform.position = Vector3.MoveTowards(currentPiece.transform.position, currentPieceTargetLocation, 3 * Time.deltaTime);

			if(Vector3.Distance(currentPiece.transform.position, currentPieceTargetLocation) > 0.1f)
			{
				if (!currentPiece.MovingSoundIsOn())
				{
					currentPiece.ToggleMovingSound(true);
				}
			}
			else
			{
				if (currentPiece.MovingSoundIsOn())
				{
					currentPiece.ToggleMovingSound(false);
				}
			}
		}
	}

	public void SetTileOnPiece(ChessPiece piece) {
		currentPiece = piece;
		currentPiece.SetCurrentTile(this);
		// Half the tile's world height above its position, so a centred tile pivot puts the piece
		// on the top face.
		currentPieceTargetLocation = new Vector3(transform.position.x, transform.position.y + transform.lossyScale.y / 2,
			transform.position.z);
	}

	public void MovePieceToTile(ChessPiece piece) {
		if(currentPiece != null) {
			currentPiece.Kill();
		}

		SetTileOnPiece(piece);
	}

	public bool TileHasPiece() {
		return currentPiece != null;
	}

	public void Highlight() {
		material.color = highlightedColor;
		SetSelectable(true);
	}

	public void SetAttackColor() {
		material.color = attackColor;
		SetSelectable(true);
	}

	public void MakeAttackTileColliderBigger() {
		gameObject.GetComponent<BoxCollider>().size = attackColliderSize;
	}

	public void RevertColliderToNormalSize() {
		gameObject.GetComponent<BoxCollider>().size = originalColliderSize;
	}

	void OnHighlightCancel(object[] obj) {
		material.color = originalColor;
		SetSelectable(false);
		RevertColliderToNormalSize();
	}

	public bool SolutionCorrect(int turnsleft) {
		// Reads the list by turn, from the front: with 3 entries, turnsleft 2 checks index 0 and
		// turnsleft 0 checks index 2; turnsleft must stay between 0 and Length - 1.
		return currentPiece == solutionPiece[solutionPiece.Length - turnsleft - 1];
	}

	void SetSelectable(bool isSelectable) {
		isInteractable = isSelectable;
	}

	public void OnInteraction(int playerPhotonId)
	{
		if(isInteractable) {
			EventManager.TriggerEvent("CHESS_PUZZLE_CHESS_TILE_SELECTED", new object[]{this});
		}
	}
	
	public string GetUseIndicator() {
		return useIndicator;
	}

	void OnResetTile(object[] obj) {
		// Assigned even when null, so tiles that started empty are emptied again.
		currentPiece = resetChessPiece;
		if(resetChessPiece != null) {
			currentPiece.ResetPiece();
			currentPiece.gameObject.SetActive(true);
			SetTileOnPiece(currentPiece);
		}

		// The handler ignores its argument, so null is passed.
		OnHighlightCancel(null);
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
        return isInteractable;
    }
}
