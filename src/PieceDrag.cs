/*
 * Tracks one drag: the finger id, the grabbed piece, the pieces that move with it, and a Bounds
 * box PieceSize around them. CalculateSize builds that box from each moved piece's local position
 * and sprite size, using RotatePoints to lay each sprite out for the given rotation step.
 * ClampPosition and GetExtentsArea both read PieceSize, so CalculateSize must run first; until
 * then the box is zero-sized at the origin.
 */
using System.Collections.Generic;
using UnityEngine;
public class PieceDrag
{
    #region --------------- unity lifecycle ---------------
    public PuzzlePiece ThePuzzlePiece;
    public int FingerID = -1;
    public List<PuzzlePiece> ListMovePieces = new List<PuzzlePiece>();
    public Bounds PieceSize = new Bounds(Vector3.zero, Vector3.zero);
    public PieceDrag(int theFingerID, PuzzlePiece thePiece, List<PuzzlePiece> theListMovePieces)
    {
        FingerID = theFingerID;
        ThePuzzlePiece = thePiece;
        ListMovePieces = theListMovePieces;
    }
    public Rect GetExtentsArea()
    {
        // halfSize is half of the extents, so a quarter of the box's full size; e.g. extents
        // (100,50) give (50,25).
        Vector2 halfSize = new Vector2(PieceSize.extents.x / 2f, PieceSize.extents.y / 2f);
        // Builds a rectangle centred on the origin and inset by halfSize on each side; with screen
        // 1024x768 and halfSize (50,25) it runs x -462..462 and y -359..359 (width 924, height
        // 718).
        return new Rect(-(SceneMain.Instance.tk2dCameraGame.ScreenExtents.width / 2f - halfSize.x), -(SceneMain.Instance.tk2dCameraGame.ScreenExtents.height / 2f - halfSize.y), SceneMain.Instance.tk2dCameraGame.ScreenExtents.width - halfSize.x * 2, SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - halfSize.y * 2);
    }
    /// <summary>
    /// Trims each edge of PieceSize that lies past the camera's screen extents; because setting
    /// Bounds.min or max keeps the opposite corner, the box shrinks rather than shifts.
    /// </summary>
    public void ClampPosition()
    {
        Rect theRect = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
        if ((PieceSize.min.x < theRect.xMin))
        {
            PieceSize.min = new Vector3(theRect.xMin, PieceSize.min.y, PieceSize.min.z);
        }
        if ((PieceSize.max.x > theRect.xMax))
        {
            PieceSize.max = new Vector3(theRect.xMax, PieceSize.max.y, PieceSize.max.z);
        }
        if ((PieceSize.min.y < theRect.yMin))
        {
            PieceSize.min = new Vector3(PieceSize.min.x, theRect.yMin, PieceSize.min.z);
        }
        if ((PieceSize.max.y > theRect.yMax))
        {
            PieceSize.max = new Vector3(PieceSize.max.x, theRect.yMax, PieceSize.max.z);
        }
    }
    public void CalculateSize(Vector3 startPos, int currentRotation, float theScale)
    {
        float minX = 0;
        float maxX = 0;
        float minY = 0;
        float maxY = 0;
        // Every piece uses the same currentRotation, not its own Rotation; null entries are
        // skipped, and an empty list leaves a zero box at the origin.
        for (int i = 0; (i < ListMovePieces.Count); i++)
        {
            PuzzlePiece piece = ListMovePieces[i];
            if ((piece != null))
            {
                // The scaled local position is the sprite's top-left corner before rotation; max
                // starts equal to it and RotatePoints widens the pair.
                Vector3 min = new Vector3((piece.trans.localPosition.x * theScale), (piece.trans.localPosition.y * theScale), 0);
                Vector3 max = min;
                RotatePoints(currentRotation, ref min, ref max, piece.SpritePiece.CurrentSprite.boundsData[1].x * theScale, piece.SpritePiece.CurrentSprite.boundsData[1].y * theScale);
                // Index 0 seeds all four limits so they do not start from the zero baseline.
                if (((i == 0) 
                            || (min.x < minX)))
                {
                    minX = min.x;
                }
                if (((i == 0) 
                            || (min.y < minY)))
                {
                    minY = min.y;
                }
                if (((i == 0) 
                            || (max.x > maxX)))
                {
                    maxX = max.x;
                }
                if (((i == 0) 
                            || (max.y > maxY)))
                {
                    maxY = max.y;
                }
            }
        }
        PieceSize.min = new Vector3(minX, minY, 0);
        PieceSize.max = new Vector3(maxX, maxY, 0);
    }
    /// <summary>
    /// Turns one corner point into a box of width addX and height addY for rotation steps 0 to 3.
    /// For example, corner (10,20) with addX 4 and addY 2 gives x 10..14, y 18..20 at step 0; x
    /// 8..10, y 16..20 at step 1; x 6..10, y 20..22 at step 2; x 10..12, y 20..24 at step 3. Any
    /// other step leaves min and max unchanged.
    /// </summary>
    public void RotatePoints(int rotation, ref Vector3 min, ref Vector3 max, float addX, float addY)
    {
        Vector3 orgPos = min;
        if ((rotation == 0))
        {
            min.x = orgPos.x;
            max.x = (orgPos.x + addX);
            min.y = (orgPos.y - addY);
            max.y = orgPos.y;
        }
        else if ((rotation == 1))
        {
            min.y = (orgPos.y - addX);
            max.y = orgPos.y;
            min.x = (orgPos.x - addY);
            max.x = orgPos.x;
        }
        else if ((rotation == 2))
        {
            min.x = (orgPos.x - addX);
            max.x = orgPos.x;
            min.y = orgPos.y;
            max.y = (orgPos.y + addY);
        }
        else if ((rotation == 3))
        {
            min.y = orgPos.y;
            max.y = (orgPos.y + addX);
            min.x = orgPos.x;
            max.x = (orgPos.x + addY);
        }
    }
    #endregion
}
