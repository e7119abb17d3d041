/*
 * Cuts a picture into a square grid of jigsaw pieces and runs one game on it, from building to the
 * finished panel. CreatePuzzle either resumes the game stored under "s.s.(id)." in the local save
 * or builds new matching sides, then CutPieces builds one sprite definition per piece, plus one
 * for the whole picture, into CollectionPieces. Pieces move and turn only as ConnectionsItem
 * groups kept in listConnections. Drags are kept per finger in listDrags, and taps queue
 * RotationItems that Update turns a little each frame. A drop or a finished turn tries
 * JoinNeighbours, locks groups that reach their place, and runs CheckFinished. SaveProgress writes
 * the board after drops and tool changes; after scatters and turns, Update saves later, once
 * nothing is turning or flying.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using KxTween;

/// <summary>
/// The game board: cuts the picture into pieces, scatters them, and runs dragging, joining,
/// rotating, the menu tools, saving progress and finishing.
/// TransformPieces' local space is the picture's pixels, centred on the origin and scaled by
/// MaxZoomOut to the screen. A piece's position is the top-left corner of its sprite: its cell plus
/// room for the arms (PIECE_MARGIN of a cell on each side, cut at the picture's border).
/// </summary>
public class Puzzle : MonoBehaviour
{
    /// <summary>
    /// NONE before a board exists and after ClearPuzzle, PLAYING while input, tools, the clock and
    /// saving are allowed, FINISHED once CheckFinished succeeds; SaveProgress returns unless
    /// PLAYING, so the "state" it writes is always PLAYING's value.
    /// </summary>
    public enum PUZZLE_STATE
    {
        NONE,
        PLAYING,
        FINISHED
    }

    /// <summary>
    /// Fraction of a cell added on every side of a piece's sprite for its arms: a 100-pixel cell
    /// gives a 150-pixel sprite (100 × 1.5). CutPieces uses 0 for piece set 2, but GetGridPlaces
    /// and ClampPositionWithinScreen always use this value.
    /// </summary>
    public const float PIECE_MARGIN = 0.25f;
    /// <summary>
    /// Fraction of the smaller cell side: with 80×100-pixel cells a piece snaps within 16 pixels
    /// (see SnapDistance).
    /// </summary>
    public const float SNAP_DISTANCE = 0.2f;
    /// <summary>
    /// Share of the shorter screen side that the picture's longer side fills; the large-area
    /// option's 0.6 leaves more room around the board for loose pieces.
    /// </summary>
    public const float BOARD_SIZE = 0.8f;
    public const float BOARD_SIZE_LARGE_AREA = 0.6f;

    public PUZZLE_STATE PuzzleState = PUZZLE_STATE.NONE;
    /// <summary>
    /// True only while CreatePuzzle runs; Show ignores calls while it is set.
    /// </summary>
    public bool isGenerating = false;
    public int puzzleWidth = 0;
    public int puzzleHeight = 0;
    /// <summary>
    /// Indexed [column, row]; saves and sprite definitions use the flat index h + v × puzzleWidth,
    /// so in a 4-wide board piece [1, 2] is index 9.
    /// </summary>
    public PuzzlePiece[,] ArrayPieces;
    public Transform TransformPieces;
    public Texture2D TexturePuzzle;
    /// <summary>
    /// The picture the board was cut from; TexturePuzzle takes each picture downloaded for a puzzle's options.
    /// </summary>
    public Texture2D TextureBoard;
    /// <summary>
    /// Scale from picture pixels to world units on TransformPieces; world size = pixel size ×
    /// MaxZoomOut, and world offsets are divided by it to get back to pixels.
    /// </summary>
    public float MaxZoomOut = 1f;
    /// <summary>
    /// Turns in progress, queued by OnTap and advanced and removed by UpdateRotation; while it has
    /// entries CheckFinished waits.
    /// </summary>
    public List<RotationItem> ListRotation = new List<RotationItem>();
    public bool rotationEnabled = false;
    public bool firstTimeRotation = false;
    /// <summary>
    /// While true, taps, new drags, another ScatterPieces and the deferred save in Update all wait.
    /// </summary>
    public bool scatteringPieces = false;
    /// <summary>
    /// Set once the shadows exist; SetPieceShadowState does nothing before that.
    /// </summary>
    public bool createdShadow = false;
    public Tween TweenFinishedFade;
    public GuiAnchor AnchorSmallPreview;
    public Transform TransformSmallPreview;
    public tk2dSprite SpritePreview;
    public tk2dSprite SpriteFullPreview;
    public tk2dSprite SpriteSmallPreview;
    public tk2dTextMesh LabelPaused;
    public tk2dSpriteCollectionData CollectionPieces;
    public tk2dSpriteCollectionData CollectionPieceSet;
    public PackDataGroup CurrentPackDataGroup;
    public PackDataItem CurrentPackDataItem;

    /// <summary>
    /// Every piece is in at most one group; groups of one are made on demand by
    /// FindConnectionsItem, and Merge moves one group's pieces into another and removes the emptied
    /// group.
    /// </summary>
    private List<ConnectionsItem> listConnections = new List<ConnectionsItem>();
    /// <summary>
    /// At most one drag per finger ID; OnDrag finds a finger's drag here, and DropPieces removes
    /// it.
    /// </summary>
    private List<PieceDrag> listDrags = new List<PieceDrag>();
    private float puzzleTime = 0f;
    /// <summary>
    /// Whole seconds last written to the time labels; -1 makes Update rewrite them on the next
    /// frame.
    /// </summary>
    private int shownTime = -1;
    /// <summary>
    /// Index of the piece shapes' set; set 2 has no arm margin and only plain sides (see
    /// GetRandomSide and CutPieces).
    /// </summary>
    private int pieceSet = 0;
    private bool largeArea = false;
    private bool isTutorial = false;
    private bool scatterOnShow = false;
    /// <summary>
    /// Asks Update to save once no piece is turning or flying, so positions are saved where pieces
    /// end up.
    /// </summary>
    private bool savePending = false;
    private bool showEdges = false;
    private bool showFullPreview = false;
    private bool showPreviewWindow = false;
    private bool isPaused = false;
    private bool isLockedBoard = false;
    /// <summary>
    /// Goes up by one at each drag start; the group's z becomes -topOrder × 0.01, so the latest
    /// dragged group lies in front and FindPieceAt, which prefers the lowest z, picks it first;
    /// locked pieces sit back at z 1.
    /// </summary>
    private int topOrder = 0;
    /// <summary>
    /// Pixel size of one grid cell, set by CutPieces; the drop distance, the picking of pieces and
    /// the scatter grid are all measured in it.
    /// </summary>
    private float cellWidth = 1f;
    private float cellHeight = 1f;
    private Tween tweenPuzzleMenuButton;
    /// <summary>
    /// The item the board was built for; SaveProgress keys on it rather than CurrentPackDataItem,
    /// so the board keeps saving to its own item if another item is chosen later.
    /// </summary>
    private PackDataItem boardItem;

    private void Awake()
    {
        // The preview sprites lie with the pieces, in picture pixels; the small one in its window.
        SpritePreview.transform.SetParent(TransformPieces, false);
        SpriteFullPreview.transform.SetParent(TransformPieces, false);
        SpriteSmallPreview.transform.SetParent(TransformSmallPreview, false);
        // The two picture sprites, the small window and the "Paused" label start hidden; the tools
        // and FinishPuzzle turn them on.
        SpritePreview.gameObject.SetActive(false);
        SpriteFullPreview.gameObject.SetActive(false);
        TransformSmallPreview.gameObject.SetActive(false);
        LabelPaused.gameObject.SetActive(false);
    }

    #region --------------- building ---------------

    /// <summary>
    /// Builds the board from TexturePuzzle: the saved game through the progress group, else a new one.
    /// </summary>
    public void CreatePuzzle()
    {
        // Set first so that Show ignores the board while it is only half built.
        isGenerating = true;
        // Removes the previous board's pieces and tweens and resets every tool toggle before the
        // new pieces are made.
        ClearPuzzle();
        boardItem = CurrentPackDataItem;
        TextureBoard = TexturePuzzle;

        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        // With no item the id is "", which IsInProgress never matches, so such a board is never
        // resumed or saved.
        string id = (CurrentPackDataItem != null) ? CurrentPackDataItem.ID : "";
        string key = "s.s." + id + ".";
        isTutorial = (CurrentPackDataItem == packs.TutorialPackDataItem) || (id == PacksBehaviour.ID_TUTORIAL);
        if (isTutorial)
        {
            // The tutorial's group is no pack: "next" and "back to puzzles" go to the puzzles.
            CurrentPackDataGroup = null;
        }
        string saved = NorvitiaSave.GetString(key + "pieces", "");
        // Resuming needs all of these: not the tutorial, a group of the progress type, the id
        // listed in InProgress, and saved pieces; otherwise a new game starts and the keys under
        // "s.s.(id)." are cleared.
        bool resume = !isTutorial && (CurrentPackDataGroup != null) && (CurrentPackDataGroup.GroupType == PackDataGroup.GROUP_TYPE.PROGRESS) && IsInProgress(id) && saved != "";
        if (resume)
        {
            // Each missing key falls back to the current options, as a new game would use them.
            puzzleWidth = NorvitiaSave.GetInt(key + "size", Globals.options.LastUsedPuzzleSize);
            rotationEnabled = NorvitiaSave.GetInt(key + "rotation", 0) == 1;
            pieceSet = NorvitiaSave.GetInt(key + "pieceset", Globals.options.PieceSet);
            largeArea = NorvitiaSave.GetInt(key + "largearea", 0) == 1;
            // Time is stored in whole seconds, so a resumed clock restarts from the last whole
            // second saved.
            puzzleTime = NorvitiaSave.GetInt(key + "time", 0);
        }
        else
        {
            // The old progress keys are cleared first so that a new game does not mix with a stale
            // saved one.
            if (!isTutorial) packs.ClearPackDataItemSaveProgress(id);
            // The tutorial always has its fixed size and never rotation; other new games take the
            // last-used size and rotation setting.
            puzzleWidth = isTutorial ? StartupBehaviour.TUTORIAL_PUZZLE_SIZE : Globals.options.LastUsedPuzzleSize;
            rotationEnabled = !isTutorial && Globals.options.LastUsedRotation;
            pieceSet = Globals.options.PieceSet;
            largeArea = Globals.options.LargePuzzleArea;
            puzzleTime = 0f;
            // Only a new game counts as played for the goals; resuming does not.
            if (Globals.goalManager != null) Globals.goalManager.SetPlayedPuzzle();
        }
        // At least 2 pieces a side: this keeps at least 4 pieces on the board and keeps the
        // progress sum in SaveProgress, which divides by pieces − 1, from dividing by zero.
        puzzleWidth = Mathf.Max(2, puzzleWidth);
        // The board is always square in pieces, even when the picture is not, so cells may be
        // wider than tall.
        puzzleHeight = puzzleWidth;

        // The shapes: saved, or border walls and matching arms and holes between neighbours.
        string[] savedPieces = saved.Split(';');
        ArrayPieces = new PuzzlePiece[puzzleWidth, puzzleHeight];
        for (int v = 0; v < puzzleHeight; v++)
        {
            for (int h = 0; h < puzzleWidth; h++)
            {
                GameObject go = new GameObject("Piece-" + h + "-" + v);
                go.transform.SetParent(TransformPieces, false);
                PuzzlePiece piece = go.AddComponent<PuzzlePiece>();
                piece.SpritePiece = go.AddComponent<tk2dSprite>();
                piece.TheCollider = go.AddComponent<BoxCollider>();
                piece.ArrayX = h;
                piece.ArrayY = v;
                // Saved shapes are used only when the entry exists; other pieces get new sides.
                if (resume && savedPieces.Length > h + v * puzzleWidth)
                {
                    // GetPieceTypeString's letters, in the order of the SIDE_TYPE values
                    string type = savedPieces[h + v * puzzleWidth] + "wwww";
                    // The padding means an entry with fewer than four letters reads the missing
                    // sides as "nwah"'s index 1.
                    piece.SideLeft = (PuzzlePiece.SIDE_TYPE)"nwah".IndexOf(type[0]);
                    piece.SideTop = (PuzzlePiece.SIDE_TYPE)"nwah".IndexOf(type[1]);
                    piece.SideRight = (PuzzlePiece.SIDE_TYPE)"nwah".IndexOf(type[2]);
                    piece.SideBottom = (PuzzlePiece.SIDE_TYPE)"nwah".IndexOf(type[3]);
                }
                else
                {
                    // Rows are built top to bottom and left to right, so the left and top
                    // neighbours already exist; each of those sides takes the opposite of the
                    // neighbour's side. For example, if piece (0,0) has an ARM on its right, piece
                    // (1,0) gets a HOLE on its left. Border sides are walls, and right and bottom
                    // sides are chosen at random.
                    piece.SideLeft = (h == 0) ? PuzzlePiece.SIDE_TYPE.WALL : GetOppositeSide(ArrayPieces[h - 1, v].SideRight);
                    piece.SideTop = (v == 0) ? PuzzlePiece.SIDE_TYPE.WALL : GetOppositeSide(ArrayPieces[h, v - 1].SideBottom);
                    piece.SideRight = (h == puzzleWidth - 1) ? PuzzlePiece.SIDE_TYPE.WALL : GetRandomSide();
                    piece.SideBottom = (v == puzzleHeight - 1) ? PuzzlePiece.SIDE_TYPE.WALL : GetRandomSide();
                }
                // On a 2-wide board every piece is an edge piece.
                piece.IsEdgePiece = (h == 0) || (v == 0) || (h == puzzleWidth - 1) || (v == puzzleHeight - 1);
                ArrayPieces[h, v] = piece;
            }
        }
        // CutPieces needs every piece's sides, since it looks up sprite shapes by type string, and
        // it sets OriginalPosition, cellWidth and cellHeight.
        CutPieces();

        // Each piece starts in a group of its own at its place; a new game scatters when shown.
        foreach (PuzzlePiece piece in ArrayPieces)
        {
            // listConnections was emptied by ClearPuzzle, so this makes exactly one group of one
            // per piece before LoadProgress merges the saved groups.
            FindConnectionsItem(piece);
            piece.trans.localPosition = piece.OriginalPosition;
        }
        // Runs after the groups exist, since LoadProgress rebuilds joins by merging them.
        if (resume) LoadProgress(key, savedPieces);

        // The board takes part of the screen, smaller until the pieces' cells fit around it.
        Rect screen = ScreenExtents();
        // For example, on a 10×6-unit screen with BOARD_SIZE 0.8 and a 1024×768 picture, the scale
        // is 6 × 0.8 / 1024 = 0.0046875, so the picture's longer side is 4.8 units.
        MaxZoomOut = Mathf.Min(screen.width, screen.height) * (largeArea ? BOARD_SIZE_LARGE_AREA : BOARD_SIZE) / Mathf.Max(TexturePuzzle.width, TexturePuzzle.height);
        TransformPieces.localPosition = Vector3.zero;
        TransformPieces.localScale = new Vector3(MaxZoomOut, MaxZoomOut, 1f);
        // Shrinks by 10% up to ten times, to at most about 0.35 of the first scale (0.9^10), until
        // the grid outside the board has a place for each piece; the scale is set on each try
        // because GetGridPlaces reads it through MaxZoomOut and GetBoardRect.
        for (int tries = 0; tries < 10 && GetGridPlaces().Count < puzzleWidth * puzzleHeight; tries++)
        {
            MaxZoomOut *= 0.9f;
            TransformPieces.localScale = new Vector3(MaxZoomOut, MaxZoomOut, 1f);
        }
        TransformPieces.gameObject.SetActive(true);
        // LockGroup locks every piece of a group, so the first piece's flag stands for the whole
        // group.
        foreach (ConnectionsItem ci in listConnections)
        {
            // A saved game on another screen size: the free groups come back onto the screen.
            if (!ci.ListPieces[0].IsLocked) KeepOnScreen(new PieceDrag(-1, ci.ListPieces[0], ci.ListPieces));
        }

        // The previous shadows were destroyed with their pieces in ClearPuzzle, so they are made
        // again for the new pieces.
        createdShadow = false;
        if (Globals.options.PieceShadow) CreatePieceShadow();

        if (!isTutorial && CurrentPackDataItem != null)
        {
            // Listed in InProgress before the first SaveProgress, which writes nothing for ids
            // that are not listed.
            if (!IsInProgress(id)) Globals.options.InProgress += id + "|";
            Globals.options.PreviousProgress = id;
        }
        // Writes the options, goals and packs to the local save and flushes it to disk.
        Globals.saveManager.Save(false, true);

        // A new board waits in place for its first Show(true) to scatter it; a resumed one keeps
        // its saved layout.
        scatterOnShow = !resume;
        firstTimeRotation = resume;
        PuzzleState = PUZZLE_STATE.PLAYING;
        isGenerating = false;
        // Called after PuzzleState is PLAYING, since SaveProgress returns in any other state.
        SaveProgress();
    }

    /// <summary>
    /// Each piece's sprite is cut from TexturePuzzle (its cell plus the arm margin, in pixels through
    /// PieceSprite); its type's shape in the piece set is CollectionPieceSet's (blank: art missing).
    /// </summary>
    private void CutPieces()
    {
        int width = TexturePuzzle.width;
        int height = TexturePuzzle.height;
        // Kept as floats: a 1000-pixel picture cut into 3 gives 333.33-pixel cells.
        cellWidth = (float)width / puzzleWidth;
        cellHeight = (float)height / puzzleHeight;
        float margin = (pieceSet == 2) ? 0f : PIECE_MARGIN;
        string setName = SceneMain.Instance.GetPieceSetString(pieceSet);
        CollectionPieceSet.name = setName;
        // One material over TexturePuzzle for every piece and for the whole picture;
        // CollectionPieces takes only this material.
        Material material = new Material(Shader.Find("tk2d/BlendVertexColor"));
        material.mainTexture = TexturePuzzle;
        // One definition per piece at its flat index, plus the whole picture at the last index.
        tk2dSpriteDefinition[] definitions = new tk2dSpriteDefinition[puzzleWidth * puzzleHeight + 1];
        // Collects the union of all pieces' pixel rectangles, which sizes the whole-picture
        // sprite.
        PieceSprite total = new PieceSprite(null, width, height);

        foreach (PuzzlePiece piece in ArrayPieces)
        {
            string type = piece.GetPieceTypeString();
            if (CollectionPieceSet.GetSpriteIdByName(type, -1) == -1)
            {
                CollectionPieceSet.AddPlaceholder(type, new Vector3(cellWidth * (1f + margin * 2f), cellHeight * (1f + margin * 2f), 0f));
            }
            // Pixel rows run from the top, uvs from the bottom.
            float left = (piece.ArrayX - margin) * cellWidth / width;
            float right = (piece.ArrayX + 1 + margin) * cellWidth / width;
            // For piece (0,0) of a 3×3 board with a 0.25 margin: left = -0.25/3 ≈ -0.083, right =
            // 1.25/3 ≈ 0.417, top ≈ 1.083 and bottom ≈ 0.583. Values past 0 or 1 are clamped by
            // CalculateUvsPosition, which cuts the margin at the picture's border.
            float top = 1f - (piece.ArrayY - margin) * cellHeight / height;
            float bottom = 1f - (piece.ArrayY + 1 + margin) * cellHeight / height;
            tk2dSpriteDefinition sd = new tk2dSpriteDefinition();
            sd.name = setName + "-" + type;
            sd.material = material;
            sd.uvs = new Vector2[] { new Vector2(left, bottom), new Vector2(right, bottom), new Vector2(left, top), new Vector2(right, top) };
            PieceSprite pieceSprite = new PieceSprite(sd, width, height);
            pieceSprite.CalculatePosition();
            total.UpdateTotalSize(pieceSprite.minX, pieceSprite.maxX, pieceSprite.minY, pieceSprite.maxY);
            // The height is minY − maxY, so minY must be the bottom row, the larger row number
            // from the top.
            SetSpriteGeometry(sd, pieceSprite.maxX - pieceSprite.minX, pieceSprite.minY - pieceSprite.maxY);
            // The sprite id in CollectionPieces equals the piece's flat index.
            int index = piece.ArrayX + piece.ArrayY * puzzleWidth;
            definitions[index] = sd;
            // Converts the rectangle's top-left corner from pixel rows down from the top to the
            // centred, y-up space of TransformPieces. For example, in a 1000×1000 picture a
            // rectangle starting at column 250 and row 250 sits at (-250, 250).
            piece.OriginalPosition = new Vector3(pieceSprite.minX - width / 2f, height / 2f - pieceSprite.maxY, 0f);
            piece.SpritePiece.SetSprite(CollectionPieces, index);
            // The collider matches the quad from SetSpriteGeometry, which reaches right and down
            // from the piece's origin.
            piece.TheCollider.size = sd.boundsData[1];
            piece.TheCollider.center = sd.boundsData[0];
        }

        // The whole picture, for the previews and the finished puzzle.
        tk2dSpriteDefinition whole = new tk2dSpriteDefinition();
        whole.name = "puzzle-preview";
        whole.material = material;
        whole.uvs = new Vector2[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
        // Sized to the union of all pieces' rectangles held in total.
        SetSpriteGeometry(whole, total.totalMaxX - total.totalMinX, total.totalMinY - total.totalMaxY);
        int last = definitions.Length - 1;
        definitions[last] = whole;
        CollectionPieces.spriteDefinitions = definitions;
        CollectionPieces.materials = new Material[] { material };
        SpritePreview.SetSprite(CollectionPieces, last);
        // At z 1 the faint preview lies behind free pieces (z 0 or less); the full preview at z
        // -1000 lies in front of everything.
        SpritePreview.transform.localPosition = new Vector3(-width / 2f, height / 2f, 1f);
        SpriteFullPreview.SetSprite(CollectionPieces, last);
        SpriteFullPreview.transform.localPosition = new Vector3(-width / 2f, height / 2f, -1000f);
        SpriteSmallPreview.SetSprite(CollectionPieces, last);
        // Fits the picture's longer side to 200 units, e.g. 200/1024 ≈ 0.195 for a 1024-pixel
        // side; the top-left corner at (-100, 100) centres a square picture in the window.
        SpriteSmallPreview.scale = Vector3.one * (200f / Mathf.Max(width, height));
        SpriteSmallPreview.transform.localPosition = new Vector3(-100f, 100f, 0f);
    }

    /// <summary>
    /// A quad with its top-left corner at the origin, width to the right and height down.
    /// </summary>
    private static void SetSpriteGeometry(tk2dSpriteDefinition sd, float width, float height)
    {
        // Vertices go bottom-left, bottom-right, top-left, top-right, the same order as the uvs
        // set in CutPieces; the indices make the two triangles of the quad.
        sd.positions = new Vector3[] { new Vector3(0f, -height, 0f), new Vector3(width, -height, 0f), Vector3.zero, new Vector3(width, 0f, 0f) };
        sd.indices = new int[] { 0, 3, 1, 2, 3, 0 };
        // The centre and size of the quad; CutPieces copies them into each piece's collider, and
        // FindPieceAt tests touches against the size.
        sd.boundsData[0] = sd.untrimmedBoundsData[0] = new Vector3(width / 2f, -height / 2f, 0f);
        sd.boundsData[1] = sd.untrimmedBoundsData[1] = new Vector3(width, height, 0f);
    }

    private void ClearPuzzle()
    {
        HideBars();
        if (TweenFinishedFade != null) TweenFinishedFade.Stop();
        TweenFinishedFade = null;
        // The true argument also finds pieces hidden by edge mode; each one is unparented at once,
        // because Destroy runs only at the end of the frame and the new board is built under
        // TransformPieces during that frame.
        foreach (PuzzlePiece piece in TransformPieces.GetComponentsInChildren<PuzzlePiece>(true))
        {
            if (piece.TweenFly != null) piece.TweenFly.Stop();
            if (piece.TweenFade != null) piece.TweenFade.Stop();
            piece.trans.SetParent(null, false);
            Destroy(piece.gameObject);
        }
        ArrayPieces = null;
        listConnections.Clear();
        listDrags.Clear();
        ListRotation.Clear();
        PuzzleState = PUZZLE_STATE.NONE;
        // Every tool starts off on a new board, and the loop below turns their buttons back to the
        // inactive colour.
        scatteringPieces = savePending = showEdges = showFullPreview = showPreviewWindow = isPaused = isLockedBoard = false;
        PuzzleMenuBehaviour menu = SceneMain.Instance.ThePuzzleMenuBehaviour;
        foreach (tk2dBaseSprite sprite in new tk2dBaseSprite[] { menu.SpriteButtonShowEdges, menu.SpriteButtonFullPreview, menu.SpriteButtonWindowPreview, menu.SpriteButtonPause, menu.SpriteButtonLock })
        {
            SetMenuButtonColor(sprite, false);
        }
        // Draw order starts again from the front of the new pieces.
        topOrder = 0;
        SpritePreview.gameObject.SetActive(false);
        SpriteFullPreview.gameObject.SetActive(false);
        TransformSmallPreview.gameObject.SetActive(false);
        LabelPaused.gameObject.SetActive(false);
        UpdateMenuButtons();
    }

    /// <summary>
    /// Arm or hole; the rectangle set (2) has plain sides.
    /// </summary>
    private PuzzlePiece.SIDE_TYPE GetRandomSide()
    {
        // Random.Range with ints leaves out the upper bound, so each side is ARM or HOLE at even
        // odds.
        return (pieceSet == 2) ? PuzzlePiece.SIDE_TYPE.NONE : (Random.Range(0, 2) == 0) ? PuzzlePiece.SIDE_TYPE.ARM : PuzzlePiece.SIDE_TYPE.HOLE;
    }

    private PuzzlePiece.SIDE_TYPE GetOppositeSide(PuzzlePiece.SIDE_TYPE side)
    {
        // WALL and NONE stay as they are, so in the plain-sided set both neighbours get NONE.
        return (side == PuzzlePiece.SIDE_TYPE.ARM) ? PuzzlePiece.SIDE_TYPE.HOLE : (side == PuzzlePiece.SIDE_TYPE.HOLE) ? PuzzlePiece.SIDE_TYPE.ARM : side;
    }

    #endregion

    #region --------------- showing ---------------

    /// <summary>
    /// The board again when the panel over it goes; justCreated: the board was just built (a new board scatters).
    /// </summary>
    public void Show(bool justCreated)
    {
        // Does nothing when no board exists or while CreatePuzzle is still building one.
        if (PuzzleState == PUZZLE_STATE.NONE || isGenerating) return;
        gameObject.SetActive(true);
        // A finished board coming back from a panel reopens its finished bar; Activate serves as a
        // toggle here, as it does in HideBars.
        if (PuzzleState == PUZZLE_STATE.FINISHED && !justCreated && SceneMain.Instance.TheFinishedMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
        {
            SceneMain.Instance.TheFinishedMenuBehaviour.Activate();
        }
        if (justCreated && isTutorial)
        {
            // The tutorial board shows its play message; UpdateMenuButtons hides the buttons while
            // that message is up.
            SceneMain.Instance.TheTutorial.TutorialPlayMessage = true;
            SceneMain.Instance.TheTutorial.StartTutorialPlayMessage();
        }
        else if (justCreated)
        {
            // A tutorial left before its end is closed by the next board.
            SceneMain.Instance.TheTutorial.CloseTutorial();
        }
        UpdateMenuButtons();
        // Puts the faint preview and the shadows back to their options' settings after a panel may
        // have changed those options.
        SetPuzzlePreviewState(false);
        SetPieceShadowState(false);
        if (justCreated && scatterOnShow)
        {
            scatterOnShow = false;
            // Only on the first Show(true) of a new board; the flag is cleared so later shows do
            // not scatter again.
            Scatter(0.5f);
        }
        // Until the player has clicked the puzzle menu once, its button pulses to draw attention.
        if (justCreated && !isTutorial && !Globals.options.TutorialPuzzleMenuClicked)
        {
            StopTweenPuzzleMenuButton();
            PulsePuzzleMenuButton();
        }
    }

    /// <summary>
    /// Hides the board, with its bars, under a panel; the clock stops with it.
    /// </summary>
    public void Hide()
    {
        // Saves before the object goes inactive, because Update, which runs the clock and the
        // deferred save, stops with it.
        SaveProgress();
        // Drags are dropped without DropPieces, so a finger still down when the board hides
        // neither snaps nor joins.
        listDrags.Clear();
        gameObject.SetActive(false);
        UpdateMenuButtons();
        HideBars();
    }

    private void HideBars()
    {
        foreach (NorvitiaPanel bar in new NorvitiaPanel[] { SceneMain.Instance.ThePuzzleMenuBehaviour, SceneMain.Instance.TheFinishedMenuBehaviour })
        {
            // Only bars that are showing are toggled, so bars that are already hiding stay hidden.
            if (bar.PanelState == NorvitiaPanel.PANEL_STATE.SHOWING) bar.Activate();
        }
    }

    private void UpdateMenuButtons()
    {
        // Nothing shows without a board, while the board is hidden, or while the tutorial message
        // is up; the puzzle menu button and its hint appear only while PLAYING.
        bool visible = PuzzleState != PUZZLE_STATE.NONE && gameObject.activeSelf && !SceneMain.Instance.TheTutorial.TutorialPlayMessage;
        bool playing = visible && PuzzleState == PUZZLE_STATE.PLAYING;
        SceneMain.Instance.GoButtonMenu.SetActive(visible);
        SceneMain.Instance.GoButtonPuzzleMenu.SetActive(playing);
        SceneMain.Instance.GoTutorialPuzzleMenu.SetActive(playing && !isTutorial && !Globals.options.TutorialPuzzleMenuClicked);
        SceneMain.Instance.TextTime.gameObject.SetActive(visible && Globals.options.ShowTime);
        SceneMain.Instance.TextTimeShadow.gameObject.SetActive(visible && Globals.options.ShowTime);
        // Makes Update rewrite the time labels when they show again.
        shownTime = -1;
    }

    private void PulsePuzzleMenuButton()
    {
        // Picks its next target from the current size: at 1 it grows to 1.2, and past 1.1 it
        // shrinks back to 1. Then calls this method again, so the pulse loops every 0.5 s until
        // StopTweenPuzzleMenuButton stops it.
        Vector3 scale = (SceneMain.Instance.GoButtonPuzzleMenu.transform.localScale.x > 1.1f) ? Vector3.one : new Vector3(1.2f, 1.2f, 1f);
        tweenPuzzleMenuButton = TweenSXYZ.Add(SceneMain.Instance.GoButtonPuzzleMenu, 0.5f, scale).EaseOutSine().Then(PulsePuzzleMenuButton);
    }

    public void StopTweenPuzzleMenuButton()
    {
        if (tweenPuzzleMenuButton != null) tweenPuzzleMenuButton.Stop();
        tweenPuzzleMenuButton = null;
        // Puts back the size a stopped pulse may have left behind.
        SceneMain.Instance.GoButtonPuzzleMenu.transform.localScale = Vector3.one;
    }

    #endregion

    #region --------------- scattering ---------------

    /// <summary>
    /// The menu tool: the free groups fly to new places; their rotations stay.
    /// </summary>
    public void ScatterPieces()
    {
        if (PuzzleState != PUZZLE_STATE.PLAYING || scatteringPieces) return;
        // Rotation values are left as they are; only positions change.
        firstTimeRotation = true;
        Scatter(0f);
    }

    /// <summary>
    /// Free shown groups fly around the puzzle's place: organized onto a grid, edges first, or at
    /// random; a group's middle stays in GetExtentsArea, a single piece inside the screen.
    /// </summary>
    private void Scatter(float delay)
    {
        List<ConnectionsItem> groups = new List<ConnectionsItem>();
        foreach (ConnectionsItem ci in listConnections)
        {
            // Inserting at a random index shuffles the groups; locked groups and groups hidden by
            // edge mode do not move.
            if (!ci.ListPieces[0].IsLocked && ci.ListPieces[0].gameObject.activeSelf) groups.Insert(Random.Range(0, groups.Count + 1), ci);
        }
        if (groups.Count == 0) return;
        bool organized = Globals.options.OrganizedScatter;
        // Groups with the most edge pieces come first, so they get the first grid places, which
        // lie along the top rows.
        if (organized) groups.Sort((a, b) => b.NumberOfEdgePieces.CompareTo(a.NumberOfEdgePieces));
        List<Vector3> places = organized ? GetGridPlaces() : new List<Vector3>();
        Rect screen = ScreenExtents();
        Rect board = GetBoardRect();
        // When there are too few grid places, or scattering is random, each remaining group gets a
        // random screen point. The loop makes up to 20 tries to find one outside the board; after
        // 20 tries the last point is used even if it lies on the board.
        while (places.Count < groups.Count)
        {
            Vector3 place = Vector3.zero;
            for (int tries = 0; tries < 20 && (tries == 0 || board.Contains(place)); tries++)
            {
                place = new Vector3(Random.Range(screen.xMin, screen.xMax), Random.Range(screen.yMin, screen.yMax), 0f);
            }
            places.Add(place);
        }
        scatteringPieces = true;
        for (int i = 0; i < groups.Count; i++)
        {
            List<PuzzlePiece> pieces = groups[i].ListPieces;
            PieceDrag theDrag = new PieceDrag(-1, pieces[0], pieces);
            // PieceSize is in world units measured from TransformPieces, which is why the move
            // below is divided by MaxZoomOut.
            theDrag.CalculateSize(Vector3.zero, pieces[0].Rotation, MaxZoomOut);
            Rect area = theDrag.GetExtentsArea();
            // The target is clamped into the area where the group's middle keeps the group on
            // screen.
            Vector3 center = new Vector3(Mathf.Clamp(places[i].x, area.xMin, area.xMax), Mathf.Clamp(places[i].y, area.yMin, area.yMax), 0f);
            // World offset turned into picture pixels: a middle moved 2 units at scale 0.005 moves
            // each piece 400 pixels.
            Vector3 move = (center - theDrag.PieceSize.center) * (1f / MaxZoomOut);
            move.z = 0f;
            foreach (PuzzlePiece piece in pieces)
            {
                Vector3 target = piece.trans.localPosition + move;
                // A single unturned piece is also clamped so its whole sprite stays inside the
                // screen.
                if (pieces.Count == 1 && piece.Rotation == 0) ClampPositionWithinScreen(ref target, Vector2.zero, Vector2.zero);
                if (piece.TweenFly != null) piece.TweenFly.Stop();
                // Groups leave one after another over 0.3 s: with 10 groups, the group at i = 9
                // waits 0.27 s more than the first.
                piece.TweenFly = TweenXYZ.Add(piece.gameObject, 0.5f, target).Delay(delay + 0.3f * i / groups.Count).EaseOutSine().Then(piece.TweenCompletedFly);
            }
        }
        // Positions are saved once every flight has ended; SaveProgress would otherwise store each
        // piece's landing point taken from its tween.
        savePending = true;
    }

    /// <summary>
    /// The middles of a grid of cells over the screen, off the puzzle's place, rows from the top.
    /// </summary>
    private List<Vector3> GetGridPlaces()
    {
        Rect screen = ScreenExtents();
        Rect board = GetBoardRect();
        float stepX = cellWidth * MaxZoomOut;
        float stepY = cellHeight * MaxZoomOut;
        List<Vector3> places = new List<Vector3>();
        // Steps one cell, in world units, starting half a cell plus the arm margin in from the
        // screen's top and left, so a piece placed on a point keeps its arms on screen. For
        // example, with 0.5-unit cells and yMax 3, the first row is at y = 3 − 0.5 × 0.75 = 2.625.
        for (float y = screen.yMax - stepY * (PIECE_MARGIN + 0.5f); y >= screen.yMin + stepY * (PIECE_MARGIN + 0.5f); y -= stepY)
        {
            for (float x = screen.xMin + stepX * (PIECE_MARGIN + 0.5f); x <= screen.xMax - stepX * (PIECE_MARGIN + 0.5f); x += stepX)
            {
                // Keeps a point only if its whole cell lies off the board's rectangle; a cell that
                // just touches the board's edge still counts.
                if (x + stepX / 2f <= board.xMin || x - stepX / 2f >= board.xMax || y + stepY / 2f <= board.yMin || y - stepY / 2f >= board.yMax)
                {
                    places.Add(new Vector3(x, y, 0f));
                }
            }
        }
        return places;
    }

    /// <summary>
    /// The puzzle's place on the screen, in world units.
    /// </summary>
    private Rect GetBoardRect()
    {
        // Measured on TextureBoard's size through TransformPieces, so it follows the current scale
        // set by CreatePuzzle.
        Vector3 min = TransformPieces.TransformPoint(new Vector3(-TextureBoard.width / 2f, -TextureBoard.height / 2f, 0f));
        Vector3 max = TransformPieces.TransformPoint(new Vector3(TextureBoard.width / 2f, TextureBoard.height / 2f, 0f));
        return new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
    }

    private Rect ScreenExtents()
    {
        return SceneMain.Instance.tk2dCameraGame.ScreenExtents;
    }

    /// <summary>
    /// Keeps a piece's position (its unturned top-left corner) so the piece lies inside the screen,
    /// offsetMin/offsetMax (world units) in from the left-bottom/right-top edges.
    /// </summary>
    public void ClampPositionWithinScreen(ref Vector3 position, Vector2 offsetMin, Vector2 offsetMax)
    {
        Rect screen = ScreenExtents();
        // Turns the screen corners into the pieces' local pixels, where the clamp takes place.
        Vector3 min = TransformPieces.InverseTransformPoint(new Vector3(screen.xMin + offsetMin.x, screen.yMin + offsetMin.y, 0f));
        Vector3 max = TransformPieces.InverseTransformPoint(new Vector3(screen.xMax - offsetMax.x, screen.yMax - offsetMax.y, 0f));
        // Leaves a full sprite width, cell plus two margins, to the right: with 100-pixel cells
        // and max.x 500, x stays at most 350. When the screen is narrower than a sprite, Max pins
        // x at min.x; likewise Min pins y at max.y.
        position.x = Mathf.Clamp(position.x, min.x, Mathf.Max(min.x, max.x - cellWidth * (1f + PIECE_MARGIN * 2f)));
        position.y = Mathf.Clamp(position.y, Mathf.Min(max.y, min.y + cellHeight * (1f + PIECE_MARGIN * 2f)), max.y);
    }

    #endregion

    #region --------------- input ---------------

    private bool CanPlay()
    {
        // Input needs a playing, shown board that is not paused or locked, with no main panel and
        // no message box open.
        return PuzzleState == PUZZLE_STATE.PLAYING && gameObject.activeInHierarchy && !isPaused && !isLockedBoard
            && SceneMain.Instance.CurrentMainPanel == null && !SceneMain.Instance.TheMessageBoxBehaviour.IsActive;
    }

    /// <summary>
    /// With rotation on, a tap turns the piece under it, with its group, a quarter clockwise.
    /// </summary>
    public void OnTap(TapGesture gesture)
    {
        if (!CanPlay() || !rotationEnabled || scatteringPieces) return;
        PuzzlePiece piece = FindPieceAt(gesture.Position);
        if (piece == null) return;
        ConnectionsItem ci = FindConnectionsItem(piece);
        // A group with any piece still turning or flying ignores the tap, so turns never overlap.
        if (ci.ListPieces.Exists(p => p.IsRotating || p.TweenFly != null)) return;
        PieceDrag theDrag = new PieceDrag(-1, piece, ci.ListPieces);
        theDrag.CalculateSize(Vector3.zero, piece.Rotation, MaxZoomOut);
        // The group turns around its own middle, converted from the pieces' pixels to the world
        // point that UpdateRotation turns around.
        Vector3 aroundPoint = TransformPieces.TransformPoint(theDrag.PieceSize.center * (1f / MaxZoomOut));
        foreach (PuzzlePiece p in ci.ListPieces)
        {
            // Counts quarters clockwise, wrapping from 3 back to 0.
            p.Rotation = (p.Rotation + 1) % 4;
            ListRotation.Add(new RotationItem(p.trans, aroundPoint, 0.25f, p.GetRotationValue().z, p, ci));
            // IsRotating keeps drags, taps and joins off the piece until UpdateRotation finishes
            // its turn.
            p.IsRotating = true;
        }
    }

    /// <summary>
    /// A drag moves the piece under the finger with its group; dropped next to a matching neighbour
    /// at the same rotation they join, and at their place, unturned, they lock.
    /// </summary>
    public void OnDrag(DragGesture gesture)
    {
        // The drag belongs to its first finger; with no finger listed it counts as finger 0.
        int fingerID = (gesture.Fingers.Count > 0) ? gesture.Fingers[0].Index : 0;
        PieceDrag theDrag = listDrags.Find(d => d.FingerID == fingerID);
        if (!CanPlay())
        {
            // When play is not allowed, every drag ends without DropPieces, so nothing snaps,
            // joins or saves.
            listDrags.Clear();
            return;
        }
        if (gesture.Phase == ContinuousGesturePhase.Started)
        {
            // A new start on a finger that still has a drag drops the old drag properly first.
            if (theDrag != null) DropPieces(theDrag);
            PuzzlePiece piece = scatteringPieces ? null : FindPieceAt(gesture.StartPosition);
            if (piece == null) return;
            List<PuzzlePiece> group = FindConnectionsItem(piece).ListPieces;
            if (group.Exists(p => p.IsRotating || p.TweenFly != null)) return;
            // The grabbed group is raised above all others and each piece's start is kept;
            // MovePieces adds the finger's movement to these starts.
            topOrder++;
            foreach (PuzzlePiece p in group)
            {
                p.DragStartPosition = new Vector3(p.trans.localPosition.x, p.trans.localPosition.y, -topOrder * 0.01f);
                p.trans.localPosition = p.DragStartPosition;
            }
            listDrags.Add(new PieceDrag(fingerID, piece, group));
        }
        else if (theDrag != null)
        {
            MovePieces(theDrag, gesture);
            if (gesture.Phase == ContinuousGesturePhase.Ended) DropPieces(theDrag);
        }
    }

    private Vector3 ScreenToLocal(Vector2 screen)
    {
        return TransformPieces.InverseTransformPoint(SceneMain.Instance.CameraGame.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f)));
    }

    private void MovePieces(PieceDrag theDrag, DragGesture gesture)
    {
        // The whole movement since the drag started, in picture pixels, is applied to the start
        // positions, so small errors do not build up from frame to frame.
        Vector3 move = ScreenToLocal(gesture.Position) - ScreenToLocal(gesture.StartPosition);
        move.z = 0f;
        foreach (PuzzlePiece p in theDrag.ListMovePieces) p.trans.localPosition = p.DragStartPosition + move;
        // Runs after the move, so the group's middle can never be dragged out of its allowed area.
        KeepOnScreen(theDrag);
    }

    /// <summary>
    /// Moves the group's pieces so that its middle lies in GetExtentsArea.
    /// </summary>
    private void KeepOnScreen(PieceDrag theDrag)
    {
        theDrag.CalculateSize(Vector3.zero, theDrag.ThePuzzlePiece.Rotation, MaxZoomOut);
        Rect area = theDrag.GetExtentsArea();
        Vector3 center = theDrag.PieceSize.center;
        // Only the overshoot is moved, in pixels: a middle already inside the area gives a zero
        // vector.
        Vector3 clamp = new Vector3(Mathf.Clamp(center.x, area.xMin, area.xMax) - center.x, Mathf.Clamp(center.y, area.yMin, area.yMax) - center.y, 0f) * (1f / MaxZoomOut);
        foreach (PuzzlePiece p in theDrag.ListMovePieces) p.trans.localPosition += clamp;
    }

    private void DropPieces(PieceDrag theDrag)
    {
        listDrags.Remove(theDrag);
        PuzzlePiece piece = theDrag.ThePuzzlePiece;
        ConnectionsItem ci = FindConnectionsItem(piece);
        // The group snaps home when the dragged piece is unturned and within the snap distance of
        // its own place: with 100-pixel cells, a piece 15 pixels off snaps (limit 20).
        bool placed = piece.Rotation == 0 && Distance2D(piece.trans.localPosition, piece.OriginalPosition) < SnapDistance();
        if (placed)
        {
            foreach (PuzzlePiece p in ci.ListPieces) p.trans.localPosition = p.OriginalPosition;
            LockGroup(ci);
        }
        // JoinNeighbours comes first in the condition so that it runs even when the group was just
        // placed; a placed group can join its neighbours too.
        if (JoinNeighbours(ci) || placed)
        {
            SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundPlacedPiece);
        }
        // A drop can complete the board, and it is saved either way.
        CheckFinished();
        SaveProgress();
    }

    /// <summary>
    /// The frontmost free piece under a screen point, one whose cell holds it first.
    /// </summary>
    private PuzzlePiece FindPieceAt(Vector2 screen)
    {
        if (ArrayPieces == null) return null;
        Vector3 world = SceneMain.Instance.CameraGame.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
        PuzzlePiece found = null;
        bool foundInCell = false;
        foreach (PuzzlePiece piece in ArrayPieces)
        {
            // Locked and hidden pieces cannot be picked.
            if (piece.IsLocked || !piece.gameObject.activeSelf) continue;
            // In the piece's own space its sprite runs right and down from the origin, as
            // SetSpriteGeometry builds it.
            Vector3 local = piece.trans.InverseTransformPoint(world);
            Vector3 size = piece.SpritePiece.CurrentSprite.boundsData[1];
            if (local.x < 0f || local.x > size.x || local.y > 0f || local.y < -size.y) continue;
            // The corner of the piece's own cell within its sprite. A touch there is on the
            // piece's body rather than on an arm sticking out.
            Vector3 cell = new Vector3(piece.ArrayX * cellWidth - TextureBoard.width / 2f, TextureBoard.height / 2f - piece.ArrayY * cellHeight, 0f) - piece.OriginalPosition;
            bool inCell = local.x >= cell.x && local.x <= cell.x + cellWidth && local.y <= cell.y && local.y >= cell.y - cellHeight;
            // A touch on a piece's body wins over a touch on another piece's arm; among touches of
            // the same kind, the piece nearest the front (lowest z) wins. So tapping B's body
            // under A's arm picks B.
            if (found == null || (inCell && !foundInCell) || (inCell == foundInCell && piece.trans.localPosition.z < found.trans.localPosition.z))
            {
                found = piece;
                foundInCell = inCell;
            }
        }
        return found;
    }

    #endregion

    #region --------------- groups ---------------

    /// <summary>
    /// The piece's group; a piece on its own is a group of one.
    /// </summary>
    public ConnectionsItem FindConnectionsItem(PuzzlePiece piece)
    {
        // A linear search through the groups; a piece not in any group gets a new group of one,
        // which is added to listConnections.
        ConnectionsItem found = listConnections.Find(ci => ci.ListPieces.Contains(piece));
        if (found == null)
        {
            found = new ConnectionsItem();
            found.ListPieces.Add(piece);
            found.NumberOfEdgePieces = piece.IsEdgePiece ? 1 : 0;
            listConnections.Add(found);
        }
        return found;
    }

    /// <summary>
    /// Puts every piece of the group where it belongs next to piece, turned as piece is.
    /// </summary>
    public void MovePiecesIntoPlace(PuzzlePiece piece, List<PuzzlePiece> pieceGroup)
    {
        foreach (PuzzlePiece p in pieceGroup)
        {
            if (p == piece) continue;
            // Each piece goes to piece's position plus its offset from piece in the picture,
            // passed through GetConnectionVector3; z is kept, so the draw order stays the same.
            Vector3 position = piece.trans.localPosition + piece.GetConnectionVector3(p.OriginalPosition - piece.OriginalPosition);
            p.trans.localPosition = new Vector3(position.x, position.y, p.trans.localPosition.z);
        }
    }

    /// <summary>
    /// Joins each shown neighbour lying where it belongs at the same rotation; the group moves onto
    /// it unless the group is locked.
    /// </summary>
    private bool JoinNeighbours(ConnectionsItem ci)
    {
        bool joined = false;
        for (int i = 0; i < ci.ListPieces.Count; i++)
        {
            PuzzlePiece p = ci.ListPieces[i];
            foreach (PuzzlePiece q in new PuzzlePiece[] { GetPiece(p.ArrayX - 1, p.ArrayY), GetPiece(p.ArrayX + 1, p.ArrayY), GetPiece(p.ArrayX, p.ArrayY - 1), GetPiece(p.ArrayX, p.ArrayY + 1) })
            {
                // Skips missing, already joined, hidden, turning or flying neighbours, and
                // neighbours turned differently from p.
                if (q == null || ci.ListPieces.Contains(q) || !q.gameObject.activeSelf || q.IsRotating || q.TweenFly != null || q.Rotation != p.Rotation) continue;
                // Where q would lie if joined to p; a join needs q within the snap distance of
                // this point.
                Vector3 expected = p.trans.localPosition + p.GetConnectionVector3(q.OriginalPosition - p.OriginalPosition);
                if (Distance2D(expected, q.trans.localPosition) >= SnapDistance()) continue;
                ConnectionsItem other = FindConnectionsItem(q);
                // A locked group never moves: the other group moves onto it; otherwise the dragged
                // group ci moves onto q.
                if (p.IsLocked) MovePiecesIntoPlace(p, other.ListPieces);
                else MovePiecesIntoPlace(q, ci.ListPieces);
                // Read before Merge, while both sides are still known; joining a locked group
                // locks the whole merged group.
                bool locked = p.IsLocked || q.IsLocked;
                Merge(ci, other);
                if (locked) LockGroup(ci);
                foreach (PuzzlePiece r in ci.ListPieces)
                {
                    // The merged group goes to the back when locked, or to the front with the
                    // current draw order.
                    r.trans.localPosition = new Vector3(r.trans.localPosition.x, r.trans.localPosition.y, locked ? 1f : -topOrder * 0.01f);
                }
                joined = true;
                // The group grew, so the scan starts again from its first piece (i becomes 0 after
                // the loop's increment). It ends because each join removes one group.
                i = -1;
                break;
            }
        }
        return joined;
    }

    private void Merge(ConnectionsItem ci, ConnectionsItem other)
    {
        ci.ListPieces.AddRange(other.ListPieces);
        ci.NumberOfEdgePieces += other.NumberOfEdgePieces;
        // The emptied group is dropped; the caller keeps ci.
        listConnections.Remove(other);
    }

    private PuzzlePiece GetPiece(int h, int v)
    {
        // Off-board coordinates give null, so the pieces along the border have fewer neighbours.
        return (h >= 0 && v >= 0 && h < puzzleWidth && v < puzzleHeight) ? ArrayPieces[h, v] : null;
    }

    private void LockGroup(ConnectionsItem ci)
    {
        foreach (PuzzlePiece p in ci.ListPieces)
        {
            p.IsLocked = true;
            // Locked pieces sit at z 1, behind free pieces, which use z 0 or less.
            p.trans.localPosition = new Vector3(p.trans.localPosition.x, p.trans.localPosition.y, 1f);
        }
    }

    private float SnapDistance()
    {
        // Uses the smaller cell side; with 80×100 cells the snap distance is 16 pixels.
        return Mathf.Min(cellWidth, cellHeight) * SNAP_DISTANCE;
    }

    private static float Distance2D(Vector3 a, Vector3 b)
    {
        // Only x and y count, since z holds the draw order.
        return new Vector2(a.x - b.x, a.y - b.y).magnitude;
    }

    #endregion

    #region --------------- frames ---------------

    private void Update()
    {
        UpdateRotation();
        // The deferred save waits until no turn is queued, no scatter is running and no fly tween
        // is left.
        if (savePending && ListRotation.Count == 0 && !scatteringPieces && !IsAnyPieceFlying())
        {
            savePending = false;
            SaveProgress();
        }
        // The clock runs only while playing, not paused and with no main panel; an inactive board
        // gets no Update, so time stops then too.
        if (PuzzleState == PUZZLE_STATE.PLAYING && !isPaused && SceneMain.Instance.CurrentMainPanel == null)
        {
            puzzleTime += Time.deltaTime;
            if (Globals.options.ShowTime && (int)puzzleTime != shownTime)
            {
                shownTime = (int)puzzleTime;
                foreach (tk2dTextMesh label in new tk2dTextMesh[] { SceneMain.Instance.TextTime, SceneMain.Instance.TextTimeShadow })
                {
                    // Minutes are not capped at 59: 3725 s shows "62:05".
                    label.text = string.Format("{0:00}:{1:00}", shownTime / 60, shownTime % 60);
                    label.maxChars = label.text.Length;
                    label.Commit();
                }
            }
        }
    }

    /// <summary>
    /// Turns the queued pieces clockwise around their points; a group done turning may join.
    /// </summary>
    private void UpdateRotation()
    {
        List<ConnectionsItem> finished = new List<ConnectionsItem>();
        // Goes backwards so that RemoveAt does not skip entries.
        for (int i = ListRotation.Count - 1; i >= 0; i--)
        {
            RotationItem item = ListRotation[i];
            // Each frame turns the share of the remaining angle that this frame takes of the
            // remaining time; the frame that uses up the time turns all that is left. For example,
            // 90° over 0.25 s with a 0.05 s frame turns 18°, leaving 72° for 0.2 s.
            float angle = (Time.deltaTime >= item.TimeLeft) ? item.AngleAmount : item.AngleAmount * Time.deltaTime / item.TimeLeft;
            item.TimeLeft -= Time.deltaTime;
            item.AngleAmount -= angle;
            // A negative angle about the forward axis turns clockwise, matching OnTap's quarter
            // steps.
            Quaternion turn = Quaternion.AngleAxis(-angle, Vector3.forward);
            // Position and rotation turn together around the group's pivot, so the group turns as
            // one piece.
            item.TheTransform.position = item.AroundPoint + turn * (item.TheTransform.position - item.AroundPoint);
            item.TheTransform.rotation = turn * item.TheTransform.rotation;
            if (item.TimeLeft <= 0f)
            {
                ListRotation.RemoveAt(i);
                // The final angle is set exactly, so small frame errors do not add up across
                // turns.
                item.TheTransform.localEulerAngles = new Vector3(0f, 0f, item.TargetAngle);
                item.Piece.IsRotating = false;
                ConnectionsItem ci = item.ConnectionsItem ?? FindConnectionsItem(item.Piece);
                if (!finished.Contains(ci)) finished.Add(ci);
            }
        }
        foreach (ConnectionsItem ci in finished)
        {
            // A group may have been merged into another, and so dropped from listConnections, or
            // may still have pieces turning; either way it waits.
            if (!listConnections.Contains(ci) || ci.ListPieces.Exists(p => p.IsRotating)) continue;
            // The group is lined up again on its first piece to remove drift from the turn before
            // it tries to join.
            MovePiecesIntoPlace(ci.ListPieces[0], ci.ListPieces);
            if (JoinNeighbours(ci)) SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundPlacedPiece);
            CheckFinished();
            savePending = true;
        }
    }

    private bool IsAnyPieceFlying()
    {
        // A piece counts as flying while its TweenFly is set.
        return ArrayPieces != null && ArrayPieces.Cast<PuzzlePiece>().Any(p => p.TweenFly != null);
    }

    private void OnApplicationQuit()
    {
        SaveProgress();
    }

    #endregion

    #region --------------- finishing ---------------

    /// <summary>
    /// All pieces in one unturned group: it goes to its place and the puzzle is done.
    /// </summary>
    private void CheckFinished()
    {
        // Needs a single group and no turns pending.
        if (PuzzleState != PUZZLE_STATE.PLAYING || listConnections.Count != 1 || ListRotation.Count > 0) return;
        ConnectionsItem ci = listConnections[0];
        // The single group must hold every piece, all unturned, or the board stays in play.
        if (ci.ListPieces.Count != puzzleWidth * puzzleHeight || ci.ListPieces.Exists(p => p.Rotation != 0)) return;
        // The finished group is placed exactly and locked before the board counts as finished.
        foreach (PuzzlePiece p in ci.ListPieces) p.trans.localPosition = p.OriginalPosition;
        LockGroup(ci);
        FinishPuzzle();
    }

    /// <summary>
    /// New stars into the item and the count, goals, progress cleared, fade, the finished bar.
    /// </summary>
    private void FinishPuzzle()
    {
        PuzzleState = PUZZLE_STATE.FINISHED;
        listDrags.Clear();
        // Time is cut to whole seconds for the goals and the finished panel.
        int time = (int)puzzleTime;
        PacksBehaviour packs = SceneMain.Instance.ThePacksBehaviour;
        bool[] newStars = new bool[3];
        if (CurrentPackDataItem != null)
        {
            bool[] stars = { packs.Get1stStar(puzzleWidth), packs.Get2ndStar(puzzleWidth), packs.Get3rdStar(puzzleWidth, rotationEnabled) };
            for (int i = 0; i < 3; i++)
            {
                // Only stars earned now and not held before count. For example, with star 1
                // already held and stars 1 and 2 earned, only star 2 is new and StarsCount goes up
                // by 1.
                newStars[i] = stars[i] && !CurrentPackDataItem.CompletedStars[i];
                if (newStars[i])
                {
                    CurrentPackDataItem.CompletedStars[i] = true;
                    Globals.options.StarsCount += 1;
                }
            }
            CurrentPackDataItem.Completed = true;
            CurrentPackDataItem.Save();
            // The finished game's saved board is cleared; the tutorial keeps no saved board.
            if (!isTutorial) packs.ClearPackDataItemSaveProgress(CurrentPackDataItem.ID);
            if (Globals.options.PreviousProgress == CurrentPackDataItem.ID) Globals.options.PreviousProgress = "";
        }
        // Called even without an item, so the goal manager receives a null item in that case.
        if (Globals.goalManager != null) Globals.goalManager.SetCompletedPuzzle(CurrentPackDataItem, time);
        // Writes the stars, completion and goals to the local save and flushes it to disk.
        Globals.saveManager.Save(false, true);

        showFullPreview = false;
        SpriteFullPreview.gameObject.SetActive(false);
        SpritePreview.gameObject.SetActive(Globals.options.FadeOutPiecesWhenCompleted);
        // The picture fades in from clear while every piece, including pieces hidden by edge mode,
        // fades out over one second.
        if (Globals.options.FadeOutPiecesWhenCompleted)
        {
            SpritePreview.color = new Color(1f, 1f, 1f, 0f);
            TweenFinishedFade = TweenTKSpriteCA.Add(SpritePreview.gameObject, 1f, Color.white).Then(TweenCompletedFinishedFade);
            foreach (PuzzlePiece p in ArrayPieces)
            {
                p.gameObject.SetActive(true);
                p.TweenFade = TweenTKSpriteCA.Add(p.gameObject, 1f, new Color(1f, 1f, 1f, 0f)).Then(p.TweenCompletedFade);
            }
        }
        if (isTutorial) SceneMain.Instance.TheTutorial.FinishedTutorialPuzzle();
        UpdateMenuButtons();
        SceneMain.Instance.ShowPanelFinished(newStars, isTutorial, time);
    }

    public void TweenCompletedFinishedFade()
    {
        TweenFinishedFade = null;
    }

    #endregion

    #region --------------- tools and options ---------------

    /// <summary>
    /// Shows only the groups holding an edge piece (and the placed ones), or all again.
    /// </summary>
    public void ActivateEdgePieces()
    {
        if (PuzzleState != PUZZLE_STATE.PLAYING) return;
        showEdges = !showEdges;
        foreach (ConnectionsItem ci in listConnections)
        {
            // A group with at least one edge piece shows whole, and so does any locked piece.
            foreach (PuzzlePiece p in ci.ListPieces) p.gameObject.SetActive(!showEdges || ci.NumberOfEdgePieces > 0 || p.IsLocked);
        }
        SetMenuButtonColor(SceneMain.Instance.ThePuzzleMenuBehaviour.SpriteButtonShowEdges, showEdges);
    }

    /// <summary>
    /// The whole picture over the pieces, or off.
    /// </summary>
    public void ActivateFullPreview()
    {
        if (PuzzleState != PUZZLE_STATE.PLAYING) return;
        showFullPreview = !showFullPreview;
        SpriteFullPreview.gameObject.SetActive(showFullPreview);
        SetMenuButtonColor(SceneMain.Instance.ThePuzzleMenuBehaviour.SpriteButtonFullPreview, showFullPreview);
    }

    /// <summary>
    /// The small preview window (placed by AnchorSmallPreview), or off.
    /// </summary>
    public void ActivatePreviewWindow()
    {
        // Unlike the other tools, the preview window also works on a finished board.
        if (PuzzleState == PUZZLE_STATE.NONE) return;
        showPreviewWindow = !showPreviewWindow;
        TransformSmallPreview.gameObject.SetActive(showPreviewWindow);
        SetMenuButtonColor(SceneMain.Instance.ThePuzzleMenuBehaviour.SpriteButtonWindowPreview, showPreviewWindow);
    }

    /// <summary>
    /// Pausing hides the pieces, shows "Paused" and stops the clock.
    /// </summary>
    public void ActivatePause()
    {
        if (PuzzleState != PUZZLE_STATE.PLAYING) return;
        isPaused = !isPaused;
        // The pieces are hidden while paused; Update stops the clock and CanPlay blocks input
        // until the next toggle.
        TransformPieces.gameObject.SetActive(!isPaused);
        // The label text is fetched again at each toggle, so it follows the current language.
        LabelPaused.text = Globals.textManager.GetText("PAUSED");
        LabelPaused.maxChars = LabelPaused.text.Length;
        LabelPaused.Commit();
        LabelPaused.gameObject.SetActive(isPaused);
        SetMenuButtonColor(SceneMain.Instance.ThePuzzleMenuBehaviour.SpriteButtonPause, isPaused);
        SaveProgress();
    }

    /// <summary>
    /// Locking keeps touches from moving or turning the pieces.
    /// </summary>
    public void ActivateLock()
    {
        if (PuzzleState != PUZZLE_STATE.PLAYING) return;
        isLockedBoard = !isLockedBoard;
        // Drags end without a drop, so pieces held at that moment stay where they are.
        listDrags.Clear();
        SetMenuButtonColor(SceneMain.Instance.ThePuzzleMenuBehaviour.SpriteButtonLock, isLockedBoard);
    }

    private void SetMenuButtonColor(tk2dBaseSprite sprite, bool active)
    {
        sprite.color = active ? PuzzleMenuBehaviour.COLOR_ACTIVE : PuzzleMenuBehaviour.COLOR_NOTACTIVE;
    }

    /// <summary>
    /// Gives each piece a shadow: the piece set's shape of its type, dark, a little down-right.
    /// </summary>
    public void CreatePieceShadow()
    {
        if (ArrayPieces == null) return;
        foreach (PuzzlePiece piece in ArrayPieces)
        {
            // Pieces that already have a shadow keep it, so calling this again adds none.
            if (piece.TransformPieceShadow != null) continue;
            GameObject go = new GameObject("Shadow");
            go.transform.SetParent(piece.trans, false);
            // Eight pixels right and down, and a little behind its piece.
            go.transform.localPosition = new Vector3(8f, -8f, 0.005f);
            piece.SpritePieceShadow = go.AddComponent<tk2dSprite>();
            // The shape is looked up by the piece's type name; a type missing from the set falls
            // back to sprite id 0.
            piece.SpritePieceShadow.SetSprite(CollectionPieceSet, CollectionPieceSet.GetSpriteIdByName(piece.GetPieceTypeString(), 0));
            piece.SpritePieceShadow.color = new Color(0f, 0f, 0f, 0.35f);
            piece.TransformPieceShadow = go.transform;
        }
        createdShadow = true;
        SetPieceShadowState(false);
    }

    /// <summary>
    /// The shadows show with the piece shadow option, or when state asks for them.
    /// </summary>
    public void SetPieceShadowState(bool state)
    {
        if (!createdShadow || ArrayPieces == null) return;
        foreach (PuzzlePiece piece in ArrayPieces)
        {
            // The piece shadow option keeps the shadows on whatever state is asked.
            if (piece.TransformPieceShadow != null) piece.TransformPieceShadow.gameObject.SetActive(state || Globals.options.PieceShadow);
        }
    }

    /// <summary>
    /// The faint picture on the puzzle's place, with the preview option or when state asks.
    /// </summary>
    public void SetPuzzlePreviewState(bool state)
    {
        if (PuzzleState != PUZZLE_STATE.PLAYING) return;
        // Alpha is set each time because FinishPuzzle fades this sprite from clear to white.
        SpritePreview.color = new Color(1f, 1f, 1f, 0.3f);
        SpritePreview.gameObject.SetActive(state || Globals.options.PuzzlePreview);
    }

    #endregion

    #region --------------- progress ---------------

    private bool IsInProgress(string id)
    {
        // Pipes around both sides make only whole entries match: "12" is not found in "112|".
        return id != "" && ("|" + Globals.options.InProgress).Contains("|" + id + "|");
    }

    /// <summary>
    /// The board's game under "s.s.(id).": progress is the percent of joins made, pieces
    /// "type,x,y,rotation,locked;" by rows, connections "index.index.;" per group.
    /// </summary>
    private void SaveProgress()
    {
        // Nothing is saved off PLAYING, for the tutorial, with no board item, or once the item has
        // left the in-progress list.
        if (PuzzleState != PUZZLE_STATE.PLAYING || isTutorial || boardItem == null || !IsInProgress(boardItem.ID)) return;
        string key = "s.s." + boardItem.ID + ".";
        StringBuilder pieces = new StringBuilder();
        for (int i = 0; i < puzzleWidth * puzzleHeight; i++)
        {
            // Pieces are written row by row in flat-index order, the order LoadProgress reads them
            // back in.
            PuzzlePiece p = ArrayPieces[i % puzzleWidth, i / puzzleWidth];
            // A piece in flight is saved where it lands.
            Vector3 position = (p.TweenFly is TweenXYZ) ? (p.TweenFly as TweenXYZ).To : p.trans.localPosition;
            // "R" with the invariant culture writes floats with a dot and in full, so LoadProgress
            // reads back the same value on any locale.
            pieces.Append(p.GetPieceTypeString()).Append(',').Append(position.x.ToString("R", CultureInfo.InvariantCulture)).Append(',')
                .Append(position.y.ToString("R", CultureInfo.InvariantCulture)).Append(',').Append(p.Rotation).Append(',').Append(p.IsLocked ? 1 : 0).Append(';');
        }
        StringBuilder connections = new StringBuilder();
        foreach (ConnectionsItem ci in listConnections)
        {
            // Groups of one are not written; FindConnectionsItem makes them again on load.
            if (ci.ListPieces.Count < 2) continue;
            foreach (PuzzlePiece p in ci.ListPieces) connections.Append(p.ArrayX + p.ArrayY * puzzleWidth).Append('.');
            connections.Append(';');
        }
        int total = puzzleWidth * puzzleHeight;
        NorvitiaSave.SetInt(key + "state", (int)PuzzleState);
        NorvitiaSave.SetInt(key + "time", (int)puzzleTime);
        NorvitiaSave.SetInt(key + "size", puzzleWidth);
        NorvitiaSave.SetInt(key + "rotation", rotationEnabled ? 1 : 0);
        // The share of joins done: 9 pieces in 4 groups give (9 − 4) × 100 / 8 = 62, one group
        // gives 100, nine groups give 0.
        NorvitiaSave.SetInt(key + "progress", (total - listConnections.Count) * 100 / (total - 1));
        NorvitiaSave.SetString(key + "pieces", pieces.ToString());
        NorvitiaSave.SetString(key + "connections", connections.ToString());
        NorvitiaSave.SetInt(key + "pieceset", pieceSet);
        NorvitiaSave.SetInt(key + "largearea", largeArea ? 1 : 0);
    }

    private void LoadProgress(string key, string[] savedPieces)
    {
        for (int i = 0; i < savedPieces.Length && i < puzzleWidth * puzzleHeight; i++)
        {
            string[] values = savedPieces[i].Split(',');
            // Entries with fewer than five fields, such as the empty part after the last ';', are
            // skipped.
            if (values.Length < 5) continue;
            PuzzlePiece p = ArrayPieces[i % puzzleWidth, i / puzzleWidth];
            float x, y;
            // A field that does not parse leaves the coordinate at 0.
            float.TryParse(values[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
            float.TryParse(values[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
            p.IsLocked = values[4] == "1";
            // Locked pieces go behind at z 1, the others at z 0.
            p.trans.localPosition = new Vector3(x, y, p.IsLocked ? 1f : 0f);
            // The rotation is kept to 0..3; the piece's angle is set from it.
            p.Rotation = Globals.TryParseInt(values[3], 0) % 4;
            p.trans.localEulerAngles = p.GetRotationValue();
        }
        // Within each saved group, the first index's group takes in every later one, rebuilding
        // the joins.
        foreach (string group in NorvitiaSave.GetString(key + "connections", "").Split(';'))
        {
            ConnectionsItem joined = null;
            foreach (string index in group.Split('.'))
            {
                int i = Globals.TryParseInt(index, -1);
                // Indexes outside the board, the -1 default among them, are skipped.
                if (i < 0 || i >= puzzleWidth * puzzleHeight) continue;
                ConnectionsItem ci = FindConnectionsItem(ArrayPieces[i % puzzleWidth, i / puzzleWidth]);
                if (joined == null) joined = ci;
                else if (ci != joined) Merge(joined, ci);
            }
        }
    }

    #endregion

    /// <summary>
    /// The pixel rectangle a sprite's uvs (kept inside the texture) cover; y is a row from the top,
    /// so minY (from the lowest v) is the larger row.
    /// </summary>
    public static void CalculateUvsPosition(ref Vector2[] uvs, ref int minX, ref int maxX, ref int minY, ref int maxY, int textureWidth, int textureHeight)
    {
        if (uvs == null || uvs.Length == 0) return;
        float minU = 1f, maxU = 0f, minV = 1f, maxV = 0f;
        for (int i = 0; i < uvs.Length; i++)
        {
            // Clamps each uv into 0..1 in the passed array, so the caller's uvs change too.
            uvs[i] = new Vector2(Mathf.Clamp01(uvs[i].x), Mathf.Clamp01(uvs[i].y));
            minU = Mathf.Min(minU, uvs[i].x);
            maxU = Mathf.Max(maxU, uvs[i].x);
            minV = Mathf.Min(minV, uvs[i].y);
            maxV = Mathf.Max(maxV, uvs[i].y);
        }
        // For example, u from -0.083 (clamped to 0) to 0.417 on a 999-pixel width gives minX 0 and
        // maxX 416; v from 0.583 to 1 on 999 rows gives minY 416 and maxY 0.
        minX = Mathf.RoundToInt(minU * textureWidth);
        maxX = Mathf.RoundToInt(maxU * textureWidth);
        minY = Mathf.RoundToInt((1f - minV) * textureHeight);
        maxY = Mathf.RoundToInt((1f - maxV) * textureHeight);
    }
}
