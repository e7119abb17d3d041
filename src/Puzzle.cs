using UnityEngine;
using System.Collections.Generic;
using KxTween;

/// <summary>
/// The game board: cuts the picture into pieces, scatters them, and runs dragging, joining,
/// rotating, the menu tools and finishing. Declared for the build; the puzzle issue fills it.
/// </summary>
public class Puzzle : MonoBehaviour
{
    public enum PUZZLE_STATE
    {
        NONE,
        PLAYING
    }

    public PUZZLE_STATE PuzzleState = PUZZLE_STATE.NONE;
    public bool isGenerating = false;
    public int puzzleWidth = 0;
    public int puzzleHeight = 0;
    public PuzzlePiece[,] ArrayPieces;
    public Transform TransformPieces;
    public Texture2D TexturePuzzle;
    public float MaxZoomOut;
    public List<RotationItem> ListRotation = new List<RotationItem>();
    public bool rotationEnabled = false;
    public bool firstTimeRotation = false;
    public bool scatteringPieces = false;
    public bool createdShadow = false;
    public Tween TweenFinishedFade;
    public GuiAnchor AnchorSmallPreview;
    public Transform TransformSmallPreview;
    public PackDataGroup CurrentPackDataGroup;
    public PackDataItem CurrentPackDataItem;

    public void Show(bool flag)
    {
        throw new System.NotImplementedException();
    }

    public void Hide()
    {
        throw new System.NotImplementedException();
    }

    public void OnTap(TapGesture gesture)
    {
        throw new System.NotImplementedException();
    }

    public void OnDrag(DragGesture gesture)
    {
        throw new System.NotImplementedException();
    }

    public void ClampPositionWithinScreen(ref Vector3 position, Vector2 offsetMin, Vector2 offsetMax)
    {
        throw new System.NotImplementedException();
    }

    public ConnectionsItem FindConnectionsItem(PuzzlePiece piece)
    {
        throw new System.NotImplementedException();
    }

    public void MovePiecesIntoPlace(PuzzlePiece piece, List<PuzzlePiece> pieceGroup)
    {
        throw new System.NotImplementedException();
    }

    public void CreatePieceShadow()
    {
        throw new System.NotImplementedException();
    }

    public void SetPieceShadowState(bool state)
    {
        throw new System.NotImplementedException();
    }

    public void SetPuzzlePreviewState(bool state)
    {
        throw new System.NotImplementedException();
    }

    public void ActivateEdgePieces()
    {
        throw new System.NotImplementedException();
    }

    public void ActivateFullPreview()
    {
        throw new System.NotImplementedException();
    }

    public void ActivatePreviewWindow()
    {
        throw new System.NotImplementedException();
    }

    public void ActivatePause()
    {
        throw new System.NotImplementedException();
    }

    public void ActivateLock()
    {
        throw new System.NotImplementedException();
    }

    public void ScatterPieces()
    {
        throw new System.NotImplementedException();
    }

    public void StopTweenPuzzleMenuButton()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Finds the pixel rectangle that a sprite's uvs cover in a texture of the given size.
    /// </summary>
    public static void CalculateUvsPosition(ref Vector2[] uvs, ref int minX, ref int maxX, ref int minY, ref int maxY, int textureWidth, int textureHeight)
    {
        throw new System.NotImplementedException();
    }
}
