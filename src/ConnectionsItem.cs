/*
 * Holds a list of puzzle pieces and a separate integer count of edge pieces, both hidden in the
 * Unity inspector.
 */
using UnityEngine;
using System.Collections.Generic;
public class ConnectionsItem
{
    #region --------------- public vars ---------------
    [HideInInspector()]
    public int NumberOfEdgePieces;
    [HideInInspector()]
    public List<PuzzlePiece> ListPieces = new List<PuzzlePiece>();
    #endregion
}
