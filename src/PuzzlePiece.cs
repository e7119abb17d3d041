/*
 * Component for one jigsaw piece: its sprite and collider, grid cell, rotation step 0 to 3, edge
 * and lock flags, running tweens, and the type of each of its four sides. The rotation helpers
 * turn the step into a z angle and turn 2D offsets to match. The tween-completion callbacks clear
 * the matching tween fields. When the fly tween ends with rotation enabled, the piece picks a
 * random step and queues a RotationItem on the puzzle, using a one-piece PieceDrag to find the
 * point to turn around.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using KxTween;
public class PuzzlePiece : NorvitiaMonoBehaviour
{
    #region --------------- unity lifecycle ---------------
    public tk2dSprite SpritePiece;
    public BoxCollider TheCollider;
    public bool IsLocked = false;
    [HideInInspector()]
    public int ArrayX = -1;
    [HideInInspector()]
    public int ArrayY = -1;
    [HideInInspector()]
    public tk2dSprite SpritePieceShadow;
    [HideInInspector()]
    public Transform TransformPieceShadow;
    [HideInInspector()]
    public Vector3 OriginalPosition;
    [HideInInspector()]
    public Vector3 DragStartPosition;
    [HideInInspector()]
    public int Rotation = 0;
    [HideInInspector()]
    public bool IsEdgePiece = false;
    [HideInInspector()]
    public bool IsRotating = false;
    [HideInInspector()]
    public Tween TweenFly;
    [HideInInspector()]
    public Tween TweenFade;
    [HideInInspector()]
    public KxTweenSequence TweenMatch;
    public SIDE_TYPE SideLeft = SIDE_TYPE.NONE;
    public SIDE_TYPE SideTop = SIDE_TYPE.NONE;
    public SIDE_TYPE SideRight = SIDE_TYPE.NONE;
    public SIDE_TYPE SideBottom = SIDE_TYPE.NONE;
    public enum SIDE_TYPE
    {
        NONE,
        WALL,
        ARM,
        HOLE,
    }
    /// <summary>
    /// Clears grid, rotation, flags, tween references and sides only; sprite, collider, shadow and
    /// stored positions are kept, and tweens are dropped without being stopped.
    /// </summary>
    public void Reset()
    {
        ArrayX = -1;
        ArrayY = -1;
        Rotation = 0;
        IsEdgePiece = false;
        IsLocked = false;
        IsRotating = false;
        TweenFly = null;
        TweenFade = null;
        TweenMatch = null;
        SideLeft = SIDE_TYPE.NONE;
        SideTop = SIDE_TYPE.NONE;
        SideRight = SIDE_TYPE.NONE;
        SideBottom = SIDE_TYPE.NONE;
    }
    /// <summary>
    /// Steps 1, 2 and 3 give 270, 180 and 90 degrees about z, so each step is a further 90 degrees
    /// clockwise under Unity's counter-clockwise positive z; step 0 and any other value give zero.
    /// </summary>
    public Vector3 GetRotationValue()
    {
        if ((Rotation == 3))
        {
            return new Vector3(0F, 0F, 90F);
        }
        else if ((Rotation == 2))
        {
            return new Vector3(0F, 0F, 180F);
        }
        else if ((Rotation == 1))
        {
            return new Vector3(0F, 0F, 270F);
        }
        return Vector3.zero;
    }
    /// <summary>
    /// Turns an offset by the same clockwise steps: (1,0) becomes (0,-1) at step 1, (-1,0) at step
    /// 2 and (0,1) at step 3; z is unchanged and step 0 returns the input.
    /// </summary>
    public Vector3 GetConnectionVector3(Vector3 org)
    {
        Vector3 theReturn = org;
        if ((Rotation == 1))
        {
            theReturn.x = org.y;
            theReturn.y = -org.x;
        }
        else if ((Rotation == 2))
        {
            theReturn.x = -org.x;
            theReturn.y = -org.y;
        }
        else if ((Rotation == 3))
        {
            theReturn.x = -org.y;
            theReturn.y = org.x;
        }
        return theReturn;
    }
    /// <summary>
    /// Unlike GetConnectionVector3, step 0 changes the input too: (2,3) maps to (2,-3) at step 0,
    /// (-3,-2) at step 1, (-2,3) at step 2 and (3,2) at step 3. Any other value returns it
    /// unchanged.
    /// </summary>
    public Vector3 GetRotationVector3(Vector3 org)
    {
        Vector3 theReturn = org;
        if ((Rotation == 0))
        {
            theReturn.x = org.x;
            theReturn.y = -org.y;
        }
        else if ((Rotation == 1))
        {
            theReturn.x = -org.y;
            theReturn.y = -org.x;
        }
        else if ((Rotation == 2))
        {
            theReturn.x = -org.x;
            theReturn.y = org.y;
        }
        else if ((Rotation == 3))
        {
            theReturn.x = org.y;
            theReturn.y = org.x;
        }
        return theReturn;
    }
    public void TweenCompletedFly()
    {
        TweenFly = null;
        // Each piece whose fly ends sets the puzzle's scatteringPieces flag to false.
        SceneMain.Instance.ThePuzzle.scatteringPieces = false;
        if ((SceneMain.Instance.ThePuzzle.rotationEnabled && !SceneMain.Instance.ThePuzzle.firstTimeRotation))
        {
            // Random.Range with int bounds excludes the upper bound, so the step is 0 to 3.
            Rotation = UnityEngine.Random.Range(0, 4);
            List<PuzzlePiece> pieceRotation = new List<PuzzlePiece>();
            pieceRotation.Add(this);
            PieceDrag theDrag = new PieceDrag(-1, this, pieceRotation);
            // Sizing one piece at step 0 and MaxZoomOut scale gives its unrotated box; multiplying
            // the centre by 1/MaxZoomOut returns it to TransformPieces local units (scale 0.5
            // turns centre (40,-30) into (80,-60)) before it is turned into a world point.
            theDrag.CalculateSize(Vector3.zero, 0, SceneMain.Instance.ThePuzzle.MaxZoomOut);
            Vector3 centerPointAroundPoint = SceneMain.Instance.ThePuzzle.TransformPieces.TransformPoint((theDrag.PieceSize.center * (1f/SceneMain.Instance.ThePuzzle.MaxZoomOut)));
            // The turn lasts 0.25 seconds toward the z angle of the new step and carries no
            // ConnectionsItem; IsRotating marks the piece as turning.
            SceneMain.Instance.ThePuzzle.ListRotation.Add(new RotationItem(trans, centerPointAroundPoint, 0.25F, GetRotationValue().z, this, null));
            IsRotating = true;
        }
    }
    public void TweenCompletedFade()
    {
        TweenFade = null;
        // The tint goes back to white after the piece object is hidden, so the piece shows at full
        // colour when it is next activated.
        trans.gameObject.SetActive(false);
        SpritePiece.color = Color.white;
    }
    public void TweenCompletedMatch()
    {
        TweenMatch = null;
    }
    public string GetPieceTypeString()
    {
        // Four letters in the order left, top, right, bottom; for example WALL, ARM, HOLE, NONE
        // gives "wahn".
        return (GetSideTypeString(SideLeft) + (GetSideTypeString(SideTop) + (GetSideTypeString(SideRight) + GetSideTypeString(SideBottom))));
    }
    public string GetSideTypeString(SIDE_TYPE type)
    {
        switch (type)
        {
            case SIDE_TYPE.NONE:
                return "n";
            case SIDE_TYPE.WALL:
                return "w";
            case SIDE_TYPE.ARM:
                return "a";
            case SIDE_TYPE.HOLE:
                return "h";
        }
        // Reached only for values outside the four enum members.
        return "#";
    }
    #endregion
}
