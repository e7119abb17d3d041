/*
 * Holds one queued rotation: the transform, the world point it turns around, time left, target z
 * angle, the piece and an optional ConnectionsItem, with the start position taken when it is
 * built.
 */
using UnityEngine;
public class RotationItem
{
    #region --------------- unity lifecycle ---------------
    public Transform TheTransform;
    public ConnectionsItem ConnectionsItem;
    public Vector3 StartPoint = Vector3.zero;
    public Vector3 AroundPoint = Vector3.zero;
    public float TargetAngle;
    public float TimeLeft;
    public PuzzlePiece Piece;
    public float AngleAmount;
    public RotationItem(Transform theTransform, Vector3 thePoint, float theTimeLeft, float theTargetAngle, PuzzlePiece thePiece, ConnectionsItem theConnectionsItem)
    {
        TheTransform = theTransform;
        ConnectionsItem = theConnectionsItem;
        AroundPoint = thePoint;
        TimeLeft = theTimeLeft;
        TargetAngle = theTargetAngle;
        Piece = thePiece;
        StartPoint = theTransform.position;
        // AngleAmount is current z minus the target, so z 180 to target 90 gives 90; a z of
        // exactly 0 is read as 360, so target 90 gives 270.
        AngleAmount = ((TheTransform.localEulerAngles.z == 0F) ? (360F - TargetAngle) : (TheTransform.localEulerAngles.z - TargetAngle));
    }
    #endregion
}
