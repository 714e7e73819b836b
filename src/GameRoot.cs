/*
 * Runs one level of a tile-matching board as a Unity component, with its static Instance set in
 * Awake and cleared in OnDestroy. Start reads the level's cell grid, builds chips, gem blocks and
 * portals, and reshuffles until the board has no ready line and at least one possible move. Update
 * turns the first touch into selections and swaps, then calls MainLoop every frame. MainLoop marks
 * lines of three or more on every fourth frame or right after a swap, spawns and updates chips
 * every frame, and every sixth frame checks for a settled board, a win or loss, hints and a
 * reshuffle. chipsMatrixForShow is the shared board that matching, shuffling and bomb placement
 * all rewrite. isMoveDone gates touch input and pauseMainLoop gates MainLoop; pauseMainLoop starts
 * true, so nothing in MainLoop runs until StartGame or the PauseMainLoop setter clears it.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;


public class GameRoot : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake and reset to null in OnDestroy, so it refers to the live board only while
    /// this component exists; PutStartGameBomb and PutDaoju also read ChipsMatrixForShow through
    /// it.
    /// </summary>
    public static GameRoot Instance;
    /// <summary>
    /// CreateChip indexes this list with a fixed slot per chip type, from 0 for Haigui up to 17 for
    /// Haizao, so the inspector order must match that switch exactly.
    /// </summary>
    public Chip[] ChipPrefabList;
    public GameObject SelectedFramePrefab;
    public GemBlock GemBlockPrefab;
    public GameObject IcePrefab;
    public GameObject LockPrefab;
    /// <summary>
    /// Passed to AddBox on chips that start inside boxes; the number of layers comes from the
    /// cell's nestedBoxes value.
    /// </summary>
    public ChipRestricBox boxPrefab;
    
    public GameObject PortalPrefab;

    /// <summary>
    /// CatchAllShuimu instantiates this over each basic chip that carries a JellyfishCell.
    /// </summary>
    public GameObject WangPrefab;
    
    /// <summary>
    /// Static layout of the level, taken from DataCenter's current level in Start. It is indexed
    /// [i, j], with i across and j rising upward, because a swipe with positive screen y raises j
    /// in MouseMove. A null entry, or one with existence false, is a hole that no chip may occupy.
    /// </summary>
    private Cell[,] cellMatrix;
    /// <summary>
    /// These hold the board index of the chip picked by the first tap and of the cell it is being
    /// swapped with. Both are set to the DATANULL marker in Start and cleared with SetNULL after
    /// every swap or tap detonation.
    /// </summary>
    private Vector2Int selectedIndex;
    private Vector2Int nextIndex;
    private Chip selectedChip;
    private Chip nextChip;
    /// <summary>
    /// While true, MouseDown and MouseMove ignore touches. DoSwap, the end-of-game checks,
    /// FindPotentialOrReorder and PauseGame set it. ReorderChipsCallback, StartGame and EnableTouch
    /// clear it, and other classes can change it through IsMoveDone.
    /// </summary>
    private bool isMoveDone = false;
    /// <summary>
    /// This is the drag length in screen pixels that MouseMove needs before it swaps; Start
    /// computes it once from the screen width.
    /// </summary>
    private float minMoveDistance;
    /// <summary>
    /// The JustSwapOver setter turns this on so that the matching pass runs on the next MainLoop,
    /// without waiting for a frame count divisible by 4. The pass turns it off as soon as it
    /// starts.
    /// </summary>
    private bool justSwapOver = false;
    private GameObject selectedFrame;
    /// <summary>
    /// MainLoop sets this to true whenever it calls Match on a chip, and nothing in this class sets
    /// it back to false. Other code reads it through MatchStart.
    /// </summary>
    private bool matchStart;

    /// <summary>
    /// FlashChips uses these offset tables. Each row is an (i, j) pair, and FlashChips slides the
    /// whole shape along i, giving each shifted copy a delay 0.1 seconds longer than the one
    /// before. This table runs from (0,0) to (8,8) and the anti-diagonal runs from (0,8) to (8,0).
    /// </summary>
    private int[,] flashDiagonal={
        {0,0},
        {1,1},
        {2,2},
        {3,3},
        {4,4},
        {5,5},
        {6,6},
        {7,7},
        {8,8}
    };
    private int[,] flashAntiDiagonal={
        {0,8},
        {1,7},
        {2,6},
        {3,5},
        {4,4},
        {5,3},
        {6,2},
        {7,1},
        {8,0}
    };

    /// <summary>
    /// This is a V shape of 16 cells whose j values mirror around 4 while i grows toward its point
    /// at (5,4). flashChevronLeft is the same shape mirrored toward lower i, with its point at
    /// (6,4).
    /// </summary>
    private int[,] flashChevronRight={
        {1,0},{1,1},{1,7},{1,8},
        {2,1},{2,2},{2,6},{2,7},
        {3,2},{3,3},{3,5},{3,6},
        {4,3},{4,4},{4,5},
        {5,4}
    };
    private int[,] flashChevronLeft={
        {10,0},{10,1},{10,7},{10,8},
        {9,1},{9,2},{9,6},{9,7},
        {8,2},{8,3},{8,5},{8,6},
        {7,3},{7,4},{7,5},
        {6,4}
    };

    /// <summary>
    /// This is the live board of chip objects, and a null entry means an empty cell. It has one row
    /// more than the level, at index MapHeight, so that a chip spawned above a born point in the
    /// top row has a cell to sit in. Chips also keep their own CoordinateInShowMatrix, and the
    /// shuffles leave that stale until positions are applied.
    /// </summary>
    private Chip[,] chipsMatrixForShow = new Chip[Utility.MapWidth,Utility.MapHeight + 1];
    /// <summary>
    /// For each cell, this records where a falling chip should come from. NotExist marks holes, and
    /// Stable marks cells holding something fixed. None means no source was found. Any other value
    /// is the link FillEmptyRuntime chose: Vertical, PortalExit, GapExit, DiagonalRight or
    /// DiagonalLeft.
    /// </summary>
    private ChipFallenFlag[,] chipFallenFlagMatrix = new ChipFallenFlag[Utility.MapWidth,Utility.MapHeight];
    private GemBlock[,] gemBlockMatrix = new GemBlock[Utility.MapWidth,Utility.MapHeight];
    /// <summary>
    /// Portal pairs are keyed by the negative of the pair number. A cell with portal index -n
    /// records the entry and a cell with +n records the exit, both under key -n.
    /// </summary>
    private Dictionary<int, PortalPair> portalDictionary = new Dictionary<int, PortalPair>();
    /// <summary>
    /// FindConnection fills this with lines of three or more, and MainLoop empties it at the end of
    /// each matching pass.
    /// </summary>
    private List<ConnectionArea> connectionAreaList = new List<ConnectionArea>();
    /// <summary>
    /// This holds at most one possible move, because FindPotential returns as soon as it adds an
    /// entry; PlayMatchTips shows entry 0.
    /// </summary>
    private List<PotentialArea> potentialAreaList = new List<PotentialArea>();
    private Vector2 lastTouchLocation = Vector2.zero;
    /// <summary>
    /// MainLoop returns at once while this is true. It is set again on a loss, a whirlpool
    /// rotation, a board with no possible move, or PauseGame.
    /// </summary>
    private bool pauseMainLoop = true;
    /// <summary>
    /// The settled check recomputes this every sixth frame; it is true only when no chip is moving,
    /// out of place or in a non-Normal status.
    /// </summary>
    private bool allChipSteady = true;
    /// <summary>
    /// MouseDown sets this for each new touch, and a touch that starts outside the playable range
    /// disables swiping for that touch.
    /// </summary>
    private bool canMouseMove;

    /// <summary>
    /// These are the inclusive index bounds of the playable area, copied from the level; MouseDown
    /// ignores touches outside them.
    /// </summary>
    private int maxWidth;
    private int minWidth;
    private int maxHeight;
    private int minHeight;

    /// <summary>
    /// levelComplete makes ShowLevelComplete fire only once. startClearBomb is set by the first
    /// ClearAllBomb call, and from then on each settled check of a finished level fires the
    /// remaining bombs again.
    /// </summary>
    private bool levelComplete;
    private bool startClearBomb;

    /// <summary>
    /// This counts consecutive matching passes that found a line and is used to pick a rising match
    /// tone. It resets whenever the board settles.
    /// </summary>
    private int continueMatchCounter;
    private bool hasMatchFlag;

    /// <summary>
    /// DoShuffle uses these as scratch storage sized for every cell; shuffleMaxSize is how many
    /// entries the last DoShuffle filled.
    /// </summary>
    private int shuffleMaxSize;
    private Vector2Int[] shufflePointArray = new Vector2Int[Utility.MapWidth * Utility.MapHeight];
    private Chip[] shuffleChipArray = new Chip[Utility.MapWidth * Utility.MapHeight];

    #region public property
    /// <summary>
    /// The property returns the array object itself, so callers that write into it change the same
    /// board MainLoop reads.
    /// </summary>
    public Chip[,] ChipsMatrixForShow
    {
        get { return chipsMatrixForShow; }
    }
    public ChipFallenFlag[,] ChipFallenFlagMatrix
    {
        get { return chipFallenFlagMatrix; }
    }
    public GemBlock[,] GemBlockMatrix
    {
        get { return gemBlockMatrix; }
    }

    public Dictionary<int, PortalPair> PortalDictionary
    {
        get { return portalDictionary; }
    }

    /// <summary>
    /// This clears the selection and hides the frame without calling DeSelected on the chip.
    /// selectedFrame is created in Start, so this can only be used after Start has run.
    /// </summary>
    public void ResetSelectIndex()
    {
        selectedIndex.Reset();
        selectedChip = null;

        selectedFrame.SetActive(false);
    }
    public bool IsMoveDone
    {
        set { isMoveDone = value; }
        get { return isMoveDone; }
    }

    public bool PauseMainLoop
    {
        set { pauseMainLoop = value; }
        get { return pauseMainLoop; }
    }

    public bool AllChipSteady
    {
        get { return allChipSteady; }
    }

    public bool JustSwapOver
    {
        set { justSwapOver = value; }
        get { return justSwapOver; }
    }

    public bool MatchStart
    {
        get{return matchStart;}
    }
    #endregion

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        Instance = null;
    }


    /// <summary>
    /// Only the first touch is read. Began goes to MouseDown, Moved to MouseMove and Ended to
    /// MouseUp, and other phases are ignored. MainLoop runs after input on every frame, whether or
    /// not a touch exists.
    /// </summary>
    private void Update()
    {
        if (Input.touchCount > 0)
        {
            switch (Input.GetTouch(0).phase)
            {
                case TouchPhase.Began:
                    MouseDown();
                    break;
                case TouchPhase.Moved:
                    MouseMove();
                    break;
                case TouchPhase.Ended:
                    MouseUp();
                    break;
            }
        }

        MainLoop();
    }

    /// <summary>
    /// The order here matters. InitChipMatrix needs cellMatrix and the bounds first.
    /// ResetChipFallenFlagMatrix then recomputes the fall links from the chips InitChipMatrix
    /// placed, which can differ from the cell-data links used inside InitChipMatrix.
    /// </summary>
    private void Start()
    {
        Level level = DataCenter.Instance.CurrentLevel;
        cellMatrix = level.cellMatrix;
        minWidth = level.minWidth;
        maxWidth = level.maxWidth;
        minHeight = level.minHeight;
        maxHeight = level.maxHeight;

        // The board root is scaled and placed from DataCenter. Chips are positioned in this
        // object's local space through ChipPositionMatrix, so they inherit this scale.
        float mapScale = DataCenter.Instance.ScaleFactor;
        this.gameObject.transform.localScale = new Vector3(mapScale, mapScale, 0);
        this.gameObject.transform.localPosition = DataCenter.Instance.MapCenterPoint;
        selectedFrame = Instantiate(SelectedFramePrefab);
        selectedFrame.transform.SetParent(transform);
        selectedFrame.transform.localScale = Vector3.one;
        selectedFrame.SetActive(false);


        InitChipMatrix();
        ResetChipFallenFlagMatrix();

        selectedIndex.Set(Utility.DATANULL, Utility.DATANULL);
        nextIndex.Set(Utility.DATANULL, Utility.DATANULL);

        // This takes a fifth of ChipWhidthInWorldSpace and scales it by Screen.width / StageWidth.
        // For example, with a screen 1000 pixels wide, a StageWidth of 10 and a chip width of 1, a
        // drag must reach 20 pixels.
        minMoveDistance = Screen.width / DataCenter.Instance.StageWidth * Utility.ChipWidthInWorldSpace * 0.2f;
    }

    /// <summary>
    /// This handles the start of a touch as a tap. A tap on a neighbour of the selected cell swaps
    /// the two. A second tap on the selected cell fires it if it is explosible and not Lighting.
    /// Any other tap selects a swappable chip, or pokes whatever is in the cell.
    /// </summary>
    private void MouseDown()
    {
        // Each of these global modes blocks the tap: an active HaizaoRoot, a whirlpool countdown
        // at 0, Shuimu swimming, the bomb touch lock and the firework button. MouseMove repeats
        // the same guards, so a drag cannot get past them either.
        if (HaizaoRoot.Instance.Active)
            return;
        if (ChipWhirlpool.LeftMovesToRotation == 0)
            return;
        if (ChipShuimu.ShuimuSwimTouchSwitch)
            return;
        if(ChipBomb.TouchDisableSwitch)
            return;
        if(MainGameUIManager.Instance.FireworkButtonClicked)
            return;
        Vector2 position = Input.GetTouch(0).position;

        // A touch outside the playable range sets canMouseMove false, which stops MouseMove for
        // the rest of that touch. A touch inside sets it true even if the tap is ignored below.
        Vector2Int index = DataCenter.Instance.AxisToIndexij(new Vector3(position.x, position.y, 0));
        if(index.x >= minWidth && index.x <= maxWidth && index.y >= minHeight && index.y <= maxHeight){
            canMouseMove = true;
        }else{
            canMouseMove = false;
            return;
        }
        if (!isMoveDone && cellMatrix[index.x, index.y] != null && cellMatrix[index.x, index.y].existence)
        {
            // MouseMove measures swipe direction and distance from this point. It is only updated
            // here, on the Began phase, so a drag is measured from where the touch started.
            lastTouchLocation = position;
            Chip pChip = chipsMatrixForShow[index.x, index.y];
            // While a FishNoticeUIManager exists, a tap on a cell it does not accept is dropped
            // before the selection changes.
            if(FishNoticeUIManager.Instance != null && !FishNoticeUIManager.Instance.IsSelectedChipRight(index)){
                return;
            }
            // In this case the tapped cell is a neighbour of the current selection. pChip may be
            // null here, and DoSwap then hands the selected chip a null partner. Both selections
            // are cleared afterwards whether or not DoSwap went ahead.
            if (index.IsNeighbor(ref selectedIndex))
            {
                if (selectedChip != null)
                {
                    selectedChip.DeSelected();
                }
                selectedFrame.SetActive(false);

                nextIndex = index;
                nextChip = pChip;
                DoSwap();
                selectedIndex.SetNULL();
                selectedChip = null;

                nextIndex.SetNULL();
                nextChip = null;
            
            }
            else if(index.Equals(ref selectedIndex))
            {
                // A second tap on the selected cell detonates an explosible chip other than
                // Lighting, if the UI allows a move. It clears an accepted fish notice and counts
                // the move through CountUserMove. Any other chip is simply selected again, which
                // re-shows the frame at its position.
                if (pChip != null)
                {
                    if(pChip.Explosible() && pChip.type!= ChipType.Lighting &&MainGameUIManager.Instance.CanUserMove()){
                        pChip.MarkExplode();
                        if(FishNoticeUIManager.Instance != null && FishNoticeUIManager.Instance.IsSelectedChipRight(index)){
                            FishNoticeUIManager.Instance.Clear();
                        }
                        selectedFrame.SetActive(false);
                        CountUserMove();
                        
                        selectedIndex.SetNULL();
                        selectedChip = null;

                        nextIndex.SetNULL();
                        nextChip = null;

                        return;
                    }
                    selectedIndex = index;
                    selectedChip = pChip;
                    selectedChip.Selected();
                    selectedFrame.SetActive(true);

                    selectedFrame.transform.localPosition = selectedChip.transform.localPosition;
                }
            }
            else//Not selected and not neighbor, select this chip
            {
                // A chip that cannot be swapped gets Touched instead of being selected, and the
                // old selection stays. An empty cell passes the touch to its gem block, if there
                // is one.
                if (pChip != null)
                {
                    if (pChip.Swapable())
                    {
                        if (selectedChip != null)
                        {
                            selectedChip.DeSelected();
                        }

                        selectedIndex = index;
                        selectedChip = pChip;
                        selectedChip.Selected();
                        selectedFrame.SetActive(true);

                        selectedFrame.transform.localPosition = selectedChip.transform.localPosition;
                    }
                    else
                    {
                        pChip.Touched();
                    }
                }else if (gemBlockMatrix[index.x, index.y] != null){
                    gemBlockMatrix[index.x, index.y].Touched();
                }
            }
        }
    }

    /// <summary>
    /// This turns a drag into a swap of the selected chip with its neighbour in the dominant
    /// direction. The target is selectedIndex plus one step along the axis that moved more. For
    /// example, a drag of (+30, -10) pixels picks i + 1. A tie such as (+10, -10) takes the
    /// vertical branch and gives j - 1.
    /// </summary>
    private void MouseMove()
    {
        if (HaizaoRoot.Instance.Active)
            return;
        if (ChipWhirlpool.LeftMovesToRotation == 0)
            return;
        if (ChipShuimu.ShuimuSwimTouchSwitch)
            return;
        if(ChipBomb.TouchDisableSwitch)
            return;
        if(MainGameUIManager.Instance.FireworkButtonClicked)
            return;
        Vector2 position = Input.GetTouch(0).position;
        // Distance is measured from where the touch began, not from the previous frame, so a slow
        // drag still triggers once its total length reaches minMoveDistance.
        if (!canMouseMove || isMoveDone || Vector2.Distance(lastTouchLocation,position) < minMoveDistance)
            return;
        int indexi = selectedIndex.x;
        int indexj = selectedIndex.y;
        if (Math.Abs(position.x - lastTouchLocation.x) > Math.Abs(position.y - lastTouchLocation.y))
        {
            if (position.x - lastTouchLocation.x > 0)
            {
                indexi++;
            }
            else
            {
                indexi--;
            }
        }
        else
        {
            if (position.y - lastTouchLocation.y > 0)
            {
                indexj++;
            }
            else
            {
                indexj--;
            }
        }

        // The target must be inside the map and an existing cell. It may hold no chip, in which
        // case nextChip is null and DoSwap passes a null partner.
        if(indexi >= 0 && indexi < Utility.MapWidth && indexj >= 0 && indexj < Utility.MapHeight 
            && cellMatrix[indexi,indexj] != null && cellMatrix[indexi,indexj].existence)
        {
            nextIndex.Set(indexi, indexj);

            // While a fish notice is active, a swipe toward a cell it does not accept is dropped,
            // and an accepted swipe clears the notice before swapping.
            if(FishNoticeUIManager.Instance != null){
                if(!FishNoticeUIManager.Instance.IsNextChipRight(nextIndex)){
                    return;
                }else{
                    FishNoticeUIManager.Instance.Clear();
                }
            }
            nextChip = chipsMatrixForShow[indexi, indexj];

            // Both chips are deselected and the frame is hidden before DoSwap, so no highlight
            // survives the swap.
            selectedFrame.SetActive(false);
            if (selectedChip != null)
            {
                selectedChip.DeSelected();
            }

            if (nextChip != null)
            {
                nextChip.DeSelected();
            }
            DoSwap();
            selectedIndex.SetNULL();
            selectedChip = null;

            nextIndex.SetNULL();
            nextChip = null;
        }
    }

    private void MouseUp()
    {
        
    }

    /// <summary>
    /// This starts a swap between selectedChip and nextChip. Either may be null for an empty cell,
    /// but not both. If a chip that is present refuses Swapable, nothing happens, and the callers
    /// clear the selection themselves. Otherwise isMoveDone is set, which blocks touches until
    /// something clears it. When MainGameUIManager allows a move, the swap is handed to the
    /// non-null chip, with the selected chip taking priority.
    /// </summary>
    private void DoSwap()
    {
        if (selectedChip != null && !selectedChip.Swapable()){
            return;
        }

        if (nextChip != null && !nextChip.Swapable()){
            return;
        }
        if (selectedChip == null && nextChip == null){
            return;
        }

        isMoveDone = true;
        if (selectedChip != null)
        {  
            if(MainGameUIManager.Instance.CanUserMove()){
                selectedChip.DoSwap(nextIndex, nextChip);
            }
        }else if(nextChip != null){
            if(MainGameUIManager.Instance.CanUserMove()){
                nextChip.DoSwap(selectedIndex, selectedChip);
                nextChip.DeSelected();
            }
        }
        selectedIndex.SetNULL();
        selectedChip = null;

        nextIndex.SetNULL();
        nextChip = null;
    }

    private void MainLoop()
    {
        if (pauseMainLoop)
            return;
        // Matching runs on frames divisible by 4, or at once after a swap, so a swap result is
        // checked on the very next frame. Otherwise only one frame in four does a FindConnection
        // scan.
        if (Time.frameCount % 4 == 0 || justSwapOver)
        {
            justSwapOver = false;
            //Finding match
            hasMatchFlag = false;
            FindConnection();
            for (int j = 0; j < connectionAreaList.Count; j++)
            {
                // Areas marked unavailable, because a chip is still moving or mid-swap, are
                // skipped here. They are found again on a later pass once the board has settled.
                ConnectionArea pConnectionArea = connectionAreaList[j];
                if (!pConnectionArea.available)
                    continue;
                hasMatchFlag = true;
                int newMatch = 0;
                // A cross counts only once. The area that holds crossBrother adds the brother's
                // length minus the shared cell, and the brother, whose crossBrother is null, adds
                // 0. For example, a vertical line of 3 crossing a horizontal line of 3 gives 3 + 3
                // - 1 = 5.
                if (!pConnectionArea.isInCross)
                {
                    newMatch = pConnectionArea.count;
                }
                else
                {
                    if (pConnectionArea.crossBrother != null)
                        newMatch = pConnectionArea.count + pConnectionArea.crossBrother.count - 1;
                }

                // Four or more in one area asks the chip at centerPoint to become a bomb, and that
                // area clears hasMatchFlag. Because each available area first sets the flag, the
                // last available area decides whether the continue-match tone plays.
                if (newMatch >= 4)
                {
                    chipsMatrixForShow[pConnectionArea.centerPoint.x, pConnectionArea.centerPoint.y].GenerateBomb(newMatch);
                    hasMatchFlag = false;
                }
                // Only chips in the line that are standing still are marked. Cells that are empty
                // or hold a moving chip are left for a later pass.
                if (pConnectionArea.direction == MoveDirection.Up)
                {
                    for (int i = pConnectionArea.startPoint.y; i < pConnectionArea.startPoint.y + pConnectionArea.count; i++)
                    {
                        if (chipsMatrixForShow[pConnectionArea.startPoint.x, i] != null && chipsMatrixForShow[pConnectionArea.startPoint.x, i].IsStandStill()) {
                        chipsMatrixForShow[pConnectionArea.startPoint.x, i].MarkMatch();
                        }
                    }
                }
                else
                {
                    for (int i = pConnectionArea.startPoint.x; i < pConnectionArea.startPoint.x + pConnectionArea.count; i++)
                    {
                        if (chipsMatrixForShow[i, pConnectionArea.startPoint.y] != null && chipsMatrixForShow[i, pConnectionArea.startPoint.y].IsStandStill()) {
                        chipsMatrixForShow[i, pConnectionArea.startPoint.y].MarkMatch();
                        }
                    }
                }
            }

            if(hasMatchFlag){
                PlayContinueMatchSound();
                continueMatchCounter++;
            }

            // Match is called on every chip whose Status is Match, not only on the chips in the
            // lines found in this pass.
            for (int i = 0; i < Utility.MapWidth; i++)
            {
                for (int j = 0; j < Utility.MapHeight; j++)
                {
                    Chip c = chipsMatrixForShow[i, j];
                    if (c != null && c.Status == Chip.ChipStatus.Match)
                    {
                        c.Match();
                        matchStart = true;
                    }
                }
            }

            // The list is emptied here so that the settled check below sees no leftover lines and
            // the next pass starts fresh.
            connectionAreaList.Clear();
        }
        //Fill empty

            #region fill

            if(pauseMainLoop){
                return;
            }
        // This stage is reached only if pauseMainLoop is still false after the matching pass,
        // which calls into chips that could set it through PauseMainLoop. Rows are walked from the
        // top index, MapHeight, down to 0. An empty born-point cell with an empty cell above it
        // gets a random chip, with trash allowed, created one row up at j + 1 with AtFinalPosition
        // false. Every chip in row j then gets ManualUpdate.
        for (int j = Utility.MapHeight; j >= 0; j--)
        {
            for (int i = 0; i < Utility.MapWidth; i++)
            {
                if (cellMatrix[i, j] != null && cellMatrix[i, j].isBornPoint && ChipsMatrixForShow[i, j] == null && chipsMatrixForShow[i, j + 1] == null)
                {
                    ChipType type = DataCenter.Instance.CurrentLevel.GetRandomChipTypeWithTrash();
                    Chip chip = CreateChip(type, i, j + 1, transform);
                    
                    // PingZi chips spawned during play take the level's trashChipsLevel. Those
                    // placed at start take the cell's nestedTrash instead.
                    if(type == ChipType.PingZi){
                        ((ChipTrash)chip).Init(DataCenter.Instance.CurrentLevel.trashChipsLevel);
                    }
                    chip.StandStill();
                    chip.AtFinalPosition = false;
                    chip.CoordinateInShowMatrix.Set(i, j + 1);
                    
                    chipsMatrixForShow[i, j + 1] = chip;
                }
                if (chipsMatrixForShow[i, j] != null)
                {
                    chipsMatrixForShow[i, j].ManualUpdate();
                }
            }
        }
        #endregion

        // The settled check runs on frames divisible by 6. A frame such as 12 runs the matching
        // pass and then this check, in that order.
        if (Time.frameCount % 6 == 0)
        {
            #region check

            // The board is steady only when every chip, including the spawn row, is at its final
            // position, standing still and in Normal status. A single chip in motion keeps it
            // false until a later check.
            allChipSteady = true;
            for (int j = 0; j < Utility.MapHeight+1; j++)
            {
                for (int i = 0; i < Utility.MapWidth; i++)
                {
                    Chip c = chipsMatrixForShow[i, j];
                    if (c != null)
                    {
                        if (!c.AtFinalPosition || c.CurrentActionFlow != Chip.ChipActionFlow.StandStill ||
                            c.Status != Chip.ChipStatus.Normal)
                        {
                            allChipSteady = false;
                        }
                    }
                }
            }


            // A completed mission blocks touches at once, even while chips are still moving.
            if(LevelInfoWrapper.Instance.MissionComplete){
                isMoveDone = true;
            }
            // While anything moves, the frame rate is raised to 60 and the hint timers stop. Once
            // the board is steady the rate drops to 30 and the cascade counter resets, so the next
            // match starts again with the first tone.
            if (!allChipSteady)
            {
                Application.targetFrameRate = 60;
                if(IsInvoking("PlayMatchTips")){
                    StopPlayMatchTips();
                }
            }
            else
             {
                continueMatchCounter = 0;
                 Application.targetFrameRate = 30;

                // On a completed mission, the first steady check shows the completion screen.
                // Later steady checks do nothing until ClearAllBomb has been called once, since
                // only that call sets startClearBomb. From then on, each check fires the remaining
                // bombs, and a check that finds nothing left calls MainGameHideSuccess.
                if (LevelInfoWrapper.Instance.MissionComplete)
                {
                    isMoveDone = true;
                    if (!levelComplete)
                    {
                        MainGameUIManager.Instance.ShowLevelComplete();
                        levelComplete = true;

                    }
                    else
                    {
                        if(startClearBomb){
                                if(!ClearAllBomb()){
                                    MainGameUIManager.Instance.MainGameHideSuccess();
                                    return;
                                }
                            }
                    }
                    return;
                }
                // Running out of time or moves ends the game only when LevelInfoWrapper reports no
                // charge flying. Otherwise the same test is repeated at the next steady check.
                if (MainGameUIManager.Instance.UseTimeLimit)
                {
                    if (DataCenter.Instance.CurrentLevel.currentTimeLimit <= 0 && !LevelInfoWrapper.Instance.HasChargeFlying())
                    {
                        isMoveDone = true;
                        pauseMainLoop = true;
                        GameSceneUIManager.Instance.ShowEndGameFailUI(EndGameFailUIManager.EndGameFailType.NoTime);
                        return;
                    }
                }
                else
                {
                    if (DataCenter.Instance.CurrentLevel.currentMovesLimit <= 0 && !LevelInfoWrapper.Instance.HasChargeFlying())
                    {
                        isMoveDone = true;
                        pauseMainLoop = true;
                        GameSceneUIManager.Instance.ShowEndGameFailUI(EndGameFailUIManager.EndGameFailType.NoMove);
                        return;
                    }
                }

                // With no pending lines, a settled board gets its idle work. HaizaoRoot expands
                // once its ExpandCounter reaches 2, and while HaizaoRoot is active nothing else
                // below runs.
                if (connectionAreaList.Count == 0)
                {
                    //Find potential match or reorder
                    if (HaizaoRoot.Instance.Active)
                    {
                        if (HaizaoRoot.ExpandCounter >= 2)
                        {
                            HaizaoRoot.Instance.Expand();
                        }
                    }
                    if (HaizaoRoot.Instance.Active)
                        return;
                    // Whirlpools rotate when their countdown reaches 0 and no lightning is flying.
                    // The loop then pauses, so Shuimu swimming and the hint search wait until it
                    // is resumed.
                    if (ChipWhirlpool.LeftMovesToRotation == 0 && !LightningManager.Instance.IsLightningFlying)
                    {
                        ChipWhirlpool.RotateAllWhirlpool();
                        pauseMainLoop = true;
                    }

                    if (!pauseMainLoop && ChipShuimu.ShuimuSwimSwitch)
                    {
                        ChipShuimu.SwimAllShuimu();
                    }
                    // The search runs only when no hint timer is scheduled, so a move that was
                    // already found is not searched for again every sixth frame.
                    // StopPlayMatchTips, which runs while the board moves, allows a new search
                    // after the next settle.
                    if (!pauseMainLoop && !IsInvoking("PlayMatchTips"))
                    {
                        FindPotentialOrReorder();
                    }
                }
            }
            #endregion
        }
    }

    /// <summary>
    /// This fires the bombs left on a finished board and reports whether anything is still going
    /// off. Every explosible chip except Lighting is marked to explode and has AtFinalPosition set
    /// to false, so settled checks fail while that stays false. A Lighting chip fires only if no
    /// other bomb was found earlier in the scan and no Lighting has fired yet in this call. It is
    /// then paired with a swappable neighbour that is at its final position.
    /// </summary>
    public bool ClearAllBomb()
    {
        startClearBomb = true;
        bool hasBomb = false;
        bool lightingFlag = false;
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                Chip c = chipsMatrixForShow[i, j];
                if (c != null && c.Explosible())
                {
                    if(c.type != ChipType.Lighting){
                        c.AtFinalPosition = false;
                        c.MarkExplode();
                        hasBomb = true;
                    }else if(!hasBomb && !lightingFlag){
                        
                        // The offset is -1 or +1. The four checks then try the left and right
                        // neighbours and the lower and upper neighbours in a random order.
                        int offset = UnityEngine.Random.Range(0,2);
                        offset = offset == 0? -1 : 1;
                        if(i - offset >= 0 && i- offset < Utility.MapWidth){
                            Chip pChip = chipsMatrixForShow[i-offset,j];
                            if(pChip != null && pChip.Swapable() && pChip.AtFinalPosition)
                            {
                                c.MarkExplode(pChip);
                                lightingFlag = true;
                                // This continue goes on to the next j, so each Lighting chip is
                                // paired at most once, and lightingFlag stops any further Lighting
                                // in this call.
                                continue;
                            }
                        }
                        if(i + offset >= 0 && i + offset < Utility.MapWidth){
                            Chip pChip = chipsMatrixForShow[i + offset,j];
                            if(pChip != null && pChip.Swapable() && pChip.AtFinalPosition)
                            {
                                c.MarkExplode(pChip);
                                lightingFlag = true;
                                continue;
                            }
                        }
                        if(j - offset >= 0 && j - offset < Utility.MapHeight){
                            Chip pChip = chipsMatrixForShow[i, j-offset];
                            if(pChip != null && pChip.Swapable() && pChip.AtFinalPosition)
                            {
                                c.MarkExplode(pChip);
                                lightingFlag = true;
                                continue;
                            }
                        }
                        if(j + offset >= 0 && j + offset < Utility.MapHeight){
                            Chip pChip = chipsMatrixForShow[i, j+offset];
                            if(pChip != null && pChip.Swapable() && pChip.AtFinalPosition)
                            {
                                c.MarkExplode(pChip);
                                lightingFlag = true;
                                continue;
                            }
                        }
                    }
                }
            }
        }
        // The result is true while bombs were marked or lightning is still flying. MainLoop calls
        // MainGameHideSuccess once a call returns false.
        return hasBomb || lightingFlag || LightningManager.Instance.IsLightningFlying;
    }

    /// <summary>
    /// This builds the starting board from cellMatrix. Static state on the special chip classes is
    /// reset first. Each existing cell then gets one of the following, in order of precedence: a
    /// ground chip, a chip chosen by its box type, a fixed-colour chip, or a random chip. Cells
    /// that qualify for none of these start empty. The board is then reshuffled in two rounds, and
    /// chip transforms are aligned to their cells.
    /// </summary>
    private void InitChipMatrix()
    {
        ChipGround.Reset();
        ChipTrash.Reset();

        ChipShuimu.Reset();
        ChipWhirlpool.Reset();
        HaizaoRoot.Reset();
        // Fall flags must exist before the chip loop, because a random chip is placed only where a
        // cell's flag is neither NotExist nor None, or where the cell has ice or locks.
        InitFallenFlagMatrixAndBornPortalQueue();

        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (cellMatrix[i, j] == null || !cellMatrix[i, j].existence)
                    continue;

                // A gem block is added for any painted cell, independently of the chip chosen
                // below.
                if (cellMatrix[i, j].paints != Paints.None)
                {
                    GemBlock block = Instantiate(GemBlockPrefab);
                    block.transform.SetParent(transform);
                    block.transform.localPosition = DataCenter.Instance.ChipPositionMatrix[i, j];
                    block.transform.localScale = Vector3.one;

                    block.Init(cellMatrix[i, j].paints,i,j);
                    gemBlockMatrix[i, j] = block;
                }
                if (cellMatrix[i, j].ground != GroundType.GROUND_ABSENCE)
                {
                    Chip ground = GroundRoot.Instance.GenerateGround(cellMatrix[i, j].ground, i, j, gameObject);
                    ground.CoordinateInShowMatrix.Set(i, j);
                    chipsMatrixForShow[i, j] = ground;
                    ground.StandStill();
                }
                else if (cellMatrix[i, j].box != BoxType.BOX_ABSENCE)
                {
                    ChipType type = ChipType.Random;
                    // For box cells, the box kind chooses the chip inside. An empty box becomes
                    // Haizao when the cell has coral, a Whirlpool when it has a whirlpool
                    // direction, and ChipEmpty otherwise. A box holding a chip uses the cell's
                    // colour, or a random non-trash type when the colour is Random.
                    switch (cellMatrix[i, j].box)
                    {
                        case BoxType.BOX_EMPTY:
                            if (cellMatrix[i, j].coral != CoralType.None)
                                type = ChipType.Haizao;
                            else if (cellMatrix[i, j].whirlPoolDirection != WhirlPoolDirection.None)
                                type = ChipType.Whirlpool;
                            else
                                type = ChipType.ChipEmpty;
                            break;
                        case BoxType.BOX_WITH_BOMB:
                            type = ChipType.Bomb;
                            break;
                        case BoxType.BOX_WITH_DYNAMITE:
                            type = ChipType.Dynamite;
                            break;
                        case BoxType.BOX_WITH_FIRECRACKER:
                            type = ChipType.FireCracker;
                            break;
                        case BoxType.BOX_WITH_NUKE:
                            type = ChipType.Nuke;
                            break;
                        case BoxType.BOX_WITH_LIGHTNING:
                            type = ChipType.Lighting;
                            break;
                        case BoxType.BOX_WITH_CHIP:
                            if (cellMatrix[i, j].color != ChipType.Random)
                                type = cellMatrix[i, j].color;
                            else
                                type = DataCenter.Instance.CurrentLevel.GetRandomChipTypeWithoutTrash();
                            break;
                        case BoxType.BOX_WITH_PERL:
                            type = ChipType.Haixing;
                            break;
                        default:
                            type = DataCenter.Instance.CurrentLevel.GetRandomChipTypeWithoutTrash();
                            break;
                    }
                    Chip box = CreateChip(type,i,j,transform);
                    // Bombs placed at start skip their generate animation.
                    if(box.Category == ChipCategory.ChipBomb){
                        ((ChipBomb)box).PlayGenerateAnimation = false;
                    }
                    box.CoordinateInShowMatrix.Set(i,j);
                    chipsMatrixForShow[i,j] = box;
                    box.StandStill();
                    // Whirlpool, Haixing and Haizao initialise from their own cell data. Every
                    // other box chip gets nestedBoxes layers of box, with the DATANULL marker read
                    // as 0.
                    if (type == ChipType.Whirlpool)
                    {
                        ((ChipWhirlpool)box).Init(cellMatrix[i, j].whirlPoolDirection);
                    }else if(type != ChipType.Haixing && type!= ChipType.Haizao){
                        
                        int nestedBoxes = cellMatrix[i, j].nestedBoxes;
                        box.AddBox(boxPrefab,nestedBoxes == Utility.DATANULL ? 0 : nestedBoxes);
                    }

                    if (type == ChipType.Haixing)
                    {
                        ((ChipHaixing)box).Init(cellMatrix[i, j].nestedBoxes);
                    }
                    if (type == ChipType.Haizao)
                    {
                        ((ChipHaizao)box).Init(cellMatrix[i, j].coral);
                    }

                }else if(cellMatrix[i,j].color != ChipType.Random){
                    Chip chip = CreateChip(cellMatrix[i,j].color,i,j,transform);
                    chip.StandStill();
                    chipsMatrixForShow[i, j] = chip;
                    chip.CoordinateInShowMatrix.Set(i, j);
                    chip.Reshufflable = cellMatrix[i, j].reshufflable;
                    if(cellMatrix[i,j].color == ChipType.PingZi){
                        // PingZi chips read their level from nestedTrash, with the DATANULL marker
                        // read as 0.
                        int pingziLevel = (cellMatrix[i,j].nestedTrash == Utility.DATANULL ? 0 : cellMatrix[i,j].nestedTrash);
                        ((ChipTrash)chip).Init(pingziLevel);
                    }
                    if(cellMatrix[i,j].box != BoxType.BOX_ABSENCE)
                    {
                        chip.AddBox(boxPrefab,cellMatrix[i,j].nestedBoxes == Utility.DATANULL ? 0 : cellMatrix[i,j].nestedBoxes);
                    }
                    if(chip.Category == ChipCategory.ChipBomb){
                        ((ChipBomb)chip).PlayGenerateAnimation = false;
                    }
                    // This overrides the value copied above. Fixed-colour chips end up not
                    // Reshufflable, so DoShuffle and the adjust passes leave them where the level
                    // put them.
                    chip.Reshufflable = false;
                }else if((chipFallenFlagMatrix[i, j] != ChipFallenFlag.NotExist && chipFallenFlagMatrix[i, j] != ChipFallenFlag.None)|| cellMatrix[i,j].ice > 0 || cellMatrix[i,j].locks >0){
                    ChipType type = DataCenter.Instance.CurrentLevel.GetRandomChipTypeWithoutTrash();
                    Chip chip = CreateChip(type,i,j,transform);                               
                    chip.CoordinateInShowMatrix.Set(i, j);
                    chipsMatrixForShow[i, j] = chip;

                    chip.StandStill();
                    chip.Reshufflable = cellMatrix[i, j].reshufflable;
                }
            }
        }

        // ShufflePredeal first converts chips so that one type has at least three swappable basic
        // chips. The loop then repeats until there is no ready line and at least one possible
        // move. Each round reshuffles, tries to break lines if any are left, or tries to build a
        // move if none is possible, and then searches again.
        ShufflePredeal();
        FindConnection();
        FindPotential();
        while (connectionAreaList.Count  > 0 || potentialAreaList.Count == 0)
        {
            DoShuffle();
            FindConnection();
            FindPotential();
            if (connectionAreaList.Count > 0)
            {
                ShuffleAdjustConnection(); 
            }
            else if (potentialAreaList.Count == 0)
            {
                ShuffleAdjustPotential(); 
            }else{
                break;
            }
            FindPotential();
            FindConnection();
        }

        // Shuffling only rearranges the matrix. This pass moves each chip's transform and stored
        // coordinate to its new cell and puts every status back to Normal.
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                Chip pChip = chipsMatrixForShow[i,j];
                if(pChip != null)
                {
                    pChip.gameObject.transform.localPosition = DataCenter.Instance.ChipPositionMatrix[i, j];
                    pChip.CoordinateInShowMatrix.Set(i,j);
                    pChip.Status = Chip.ChipStatus.Normal;
                
                    if(cellMatrix[i,j] == null || !cellMatrix[i,j].existence){
                        continue;
                    }
                    // Ice and locks are attached only here, after the first shuffle, so they land
                    // on whichever chip that shuffle placed in the cell.
                    if(cellMatrix[i,j].ice > 0){
                        chipsMatrixForShow[i,j].AddIce(IcePrefab,cellMatrix[i,j].ice);
                    }
                    if(cellMatrix[i,j].locks > 0){
                        chipsMatrixForShow[i,j].AddLock(LockPrefab,cellMatrix[i,j].locks);
                    }
                    
                }            
            }
        }

        // This is a second round of the same loop, run with ice and locks attached, so whatever
        // they change in Swapable or in the searches is taken into account.
        FindConnection();
        FindPotential();
        while (connectionAreaList.Count  > 0 || potentialAreaList.Count == 0)
        {
            DoShuffle();
            FindConnection();
            FindPotential();
            if (connectionAreaList.Count > 0)
            {
                ShuffleAdjustConnection(); 
            }
            else if (potentialAreaList.Count == 0)
            {
                ShuffleAdjustPotential(); 
            }else{
                break;
            }
            FindPotential(); 
            FindConnection();
        }
        // As in the first alignment pass, transforms and CoordinateInShowMatrix are brought in
        // line with the final matrix.
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                Chip pChip = chipsMatrixForShow[i,j];
                if(pChip != null)
                {
                    pChip.gameObject.transform.localPosition = DataCenter.Instance.ChipPositionMatrix[i, j];
                    pChip.CoordinateInShowMatrix.Set(i,j);
                }
                
            }
        }
        // Ground frames, the whirlpool countdown and the jellyfish are set up only after shuffling
        // is finished, so they use the final board.
        GroundRoot.Instance.GenerateGroundFrame(chipsMatrixForShow);
        ChipWhirlpool.LeftMovesToRotation = DataCenter.Instance.CurrentLevel.whirlpoolMovesToRotation;
        ChipShuimu.AddJellyfish();
    }

    /// <summary>
    /// This returns a pooled chip when ChipPoolManager has one of the type, and otherwise a new
    /// instance of the matching prefab. Either way the chip is parented, placed at the cell's local
    /// position and given unit scale. A type with no case here, such as Random, gives null when the
    /// pool has none. The caller still has to set CoordinateInShowMatrix, store the chip in
    /// chipsMatrixForShow and call StandStill.
    /// </summary>
    public Chip CreateChip(ChipType pChipType, int pIndexi, int pIndexj, Transform pParent)
    {
        Chip chip = ChipPoolManager.Instance.GetChip(pChipType);
        if (chip != null)
        {
            chip.gameObject.SetActive(true);
            chip.transform.SetParent(pParent);
            chip.transform.localPosition = DataCenter.Instance.ChipPositionMatrix[pIndexi, pIndexj];
            chip.transform.localScale = Vector3.one;
            return chip;
        }
        else
        {
            Chip prefab = null;
            switch (pChipType)
            {
                case ChipType.Haigui:
                    prefab = ChipPrefabList[0];
                    break;
                case ChipType.HaiLuo:
                    prefab = ChipPrefabList[1];
                    break;
                case ChipType.YaoYu:
                    prefab = ChipPrefabList[2];
                    break;
                case ChipType.PangXie:
                    prefab = ChipPrefabList[3];
                    break;
                case ChipType.Hetun:
                    prefab = ChipPrefabList[4];
                    break;
                case ChipType.ZhenZhu:
                    prefab = ChipPrefabList[5];
                    break;
                case ChipType.PingZi:
                    prefab = ChipPrefabList[6];
                    break;
                case ChipType.FireCracker:
                    prefab = ChipPrefabList[7];
                    break;
                case ChipType.Bomb:
                    prefab = ChipPrefabList[8];
                    break;
                case ChipType.Dynamite:
                    prefab = ChipPrefabList[9];
                    break;
                case ChipType.Nuke:
                    prefab = ChipPrefabList[10];
                    break;
                case ChipType.Lighting:
                    prefab = ChipPrefabList[11];
                    break;
                case ChipType.Haixing:
                    prefab = ChipPrefabList[12];
                    break;
                case ChipType.ChipEmpty:
                    prefab = ChipPrefabList[13];
                    break;
                case ChipType.Whirlpool:
                    prefab = ChipPrefabList[14];
                    break;
                case ChipType.Shuimu:
                    prefab = ChipPrefabList[15];
                    break;
                case ChipType.Ground:
                    prefab = ChipPrefabList[16];
                    break;
                case ChipType.Haizao:
                    prefab = ChipPrefabList[17];
                    break;

            }
            if (prefab != null)
            {
                Chip go = Instantiate(prefab);
                go.transform.SetParent(pParent);
                go.transform.localPosition = DataCenter.Instance.ChipPositionMatrix[pIndexi, pIndexj];
                go.transform.localScale = Vector3.one;
                return go;
            }
        }
        return null;
    }

    /// <summary>
    /// This rebuilds connectionAreaList with every straight line of three or more equal basic
    /// chips. It scans columns first, then rows, then links crossing pairs. A line that includes a
    /// chip not standing still, or one in Swap status, is recorded with available false.
    /// centerPoint is the crossing cell for a cross. Otherwise it is a chip with IsSwapChip in the
    /// line, and failing that the line's start cell.
    /// </summary>
    private void FindConnection()
    {
        connectionAreaList.Clear();
        Vector2Int crossPoint = new Vector2Int(-1,-1);
        //Search vertical connection
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                // Only the first chip of a run is tested for Matchable and ChipBasic. The chips
                // after it join when they equal it, are in Normal or Swap status and have Box
                // below 0.
                if (chipsMatrixForShow[i, j] == null || !chipsMatrixForShow[i,j].Matchable() || chipsMatrixForShow[i,j].Category != ChipCategory.ChipBasic)
                    continue;

                crossPoint.Reset();
                Chip pChip = chipsMatrixForShow[i, j];
                
                bool available = true;
                int counter = 0;
                do
                {
                    // Any chip that is not standing still, or is in Swap status, makes the whole
                    // line unavailable. Among the still chips, one with IsSwapChip set becomes the
                    // centre candidate; if there are several, the last one wins.
                    if (!chipsMatrixForShow[i, j].IsStandStill() || chipsMatrixForShow[i, j].Status == Chip.ChipStatus.Swap)
                        available = false;
                    else{
                        if(chipsMatrixForShow[i, j].IsSwapChip){
                            crossPoint.Set(i,j);
                        }
                    }
                    j++;
                    counter++;

                } while (j < Utility.MapHeight && chipsMatrixForShow[i, j] != null && pChip.Equals(chipsMatrixForShow[i, j]) &&
                         (chipsMatrixForShow[i, j].Status == Chip.ChipStatus.Normal ||
                          chipsMatrixForShow[i, j].Status == Chip.ChipStatus.Swap)  && chipsMatrixForShow[i,j].Box <0);

                if (counter >= 3)
                {
                    ConnectionArea pConnectionArea = new ConnectionArea(i, j - counter, MoveDirection.Up, counter);
                    pConnectionArea.available = available;
                    pConnectionArea.centerPoint.Copy(ref crossPoint);                    
                    pConnectionArea.chipType = chipsMatrixForShow[i, j - counter].type;
                    connectionAreaList.Add(pConnectionArea);
                }

                // This is a walk-back trick. j stops on the first cell that broke the run, and
                // stepping it back lets the loop's j++ restart there. For example, A A A B from j
                // = 0 gives counter 3 and a line starting at 0, and the next scan begins at B in j
                // = 3. At the top edge the column is finished.
                if (j + 1 >= Utility.MapHeight)
                    break;
                else
                    j--;
            }
        }
        //Search horizontal connection
        for (int j = 0; j < Utility.MapHeight; j++)
        {
            for (int i = 0; i < Utility.MapWidth; i++)
            {
                if (chipsMatrixForShow[i, j] == null || !chipsMatrixForShow[i,j].Matchable() || chipsMatrixForShow[i,j].Category != ChipCategory.ChipBasic)
                    continue;
                Chip pChip = chipsMatrixForShow[i, j];
                crossPoint.Reset();
                bool available = true;
                int counter = 0;
                do
                {
                    if (!chipsMatrixForShow[i, j].IsStandStill() || chipsMatrixForShow[i, j].Status == Chip.ChipStatus.Swap)
                        available = false;
                    else{
                        if(chipsMatrixForShow[i, j].IsSwapChip){
                            crossPoint.Set(i,j);
                        }
                    }
                    i++;
                    counter++;

                } while (i < Utility.MapWidth && chipsMatrixForShow[i, j] != null && pChip.Equals(chipsMatrixForShow[i, j]) &&
                         (chipsMatrixForShow[i, j].Status == Chip.ChipStatus.Normal ||
                          chipsMatrixForShow[i, j].Status == Chip.ChipStatus.Swap) && chipsMatrixForShow[i,j].Box <0);

                if (counter >= 3)
                {
                    ConnectionArea pConnectionArea = new ConnectionArea(i - counter, j, MoveDirection.Right, counter);
                    pConnectionArea.available = available;
                    pConnectionArea.centerPoint.Copy(ref crossPoint);
                    pConnectionArea.chipType = chipsMatrixForShow[i - counter, j].type;
                    connectionAreaList.Add(pConnectionArea);
                }

                if (i + 1 >= Utility.MapWidth)
                    break;
                else
                    i--;
            }
        }

        // Each area not yet in a cross is paired with the first later area of the same chipType
        // that IsCross reports as crossing. Only the earlier area keeps crossBrother, so MainLoop
        // counts the pair once. If either half is unavailable, both are marked unavailable, so a
        // cross is never matched one half at a time.
        for (int i = 0; i < connectionAreaList.Count; i++)
        {
            ConnectionArea pConnectionArea = connectionAreaList[i];
            if (pConnectionArea.isInCross == false)
            {
                ChipType pChipType = pConnectionArea.chipType;
                crossPoint.Reset();
                for (int j = i + 1; j < connectionAreaList.Count; j++)
                {
                    ConnectionArea pConnectionArea2 = connectionAreaList[j];
                    if (pChipType == pConnectionArea2.chipType &&
                       pConnectionArea.IsCross(ref pConnectionArea2, ref crossPoint))
                    {
                        pConnectionArea.isInCross = true;
                        pConnectionArea2.isInCross = true;
                        pConnectionArea.crossBrother = pConnectionArea2;
                        pConnectionArea.centerPoint.Copy(ref crossPoint);
                        pConnectionArea2.crossBrother = null;
                        if(!pConnectionArea.available || !pConnectionArea2.available){
                            pConnectionArea.available = false;
                            pConnectionArea2.available = false;
                        }
                        break;
                    }
                }
                // Lines that are neither crossed nor hold a swap chip fall back to their start
                // cell as centre.
                if(!pConnectionArea.isInCross && !pConnectionArea.centerPoint.Valid())
                    pConnectionArea.centerPoint.Copy(ref pConnectionArea.startPoint);
            }
        }
    }
    /// <summary>
    /// This returns the chips of every line of three or more of the centre chip's kind that starts
    /// within two cells of (pi, pj) along its row or column. Only still chips in Normal or Swap
    /// status count. The shuffle adjusters use it as a yes/no test. A chip that lies in both a row
    /// line and a column line appears twice, and an empty or non-basic centre gives an empty list.
    /// </summary>
    public List<Chip> FindConnectionAroundPoint(int pi, int pj)
    {
        Chip pChipCentre = chipsMatrixForShow[pi, pj];
        int counter = 0;
        List<Chip> sameChipList = new List<Chip>();
        if (pChipCentre == null || pChipCentre.Category != ChipCategory.ChipBasic)
            return sameChipList;

        for (int i = pi - 2; i <= pi + 2; i++)
        {
            if (i < 0 || i >= Utility.MapWidth)
                continue;
            Chip pChip = chipsMatrixForShow[i, pj];
            counter = 0;
            // The while loop advances the for variable itself, so after a run the scan resumes
            // past it. For example, with A A A at pi - 2 to pi, i stops at pi + 1 and those three
            // chips are added.
            while (i < Utility.MapWidth && pChip != null && pChipCentre.Equals(pChip) && pChip.IsStandStill() &&
                   (chipsMatrixForShow[i, pj].Status == Chip.ChipStatus.Normal
                    || chipsMatrixForShow[i, pj].Status == Chip.ChipStatus.Swap))
            {
                i++;
                counter++;

                if (i < Utility.MapWidth)
                    pChip = chipsMatrixForShow[i, pj];
            }

            if (counter >= 3)
            {
                int toi = i - counter;
                int toj = pj;
                for (; toi < i; toi++)
                {
                    sameChipList.Add(chipsMatrixForShow[toi, toj]);
                }
            }
        }

        for (int j = pj - 2; j <= pj + 2; j++)
        {
            if (j < 0 || j >= Utility.MapHeight)
                continue;
            Chip pChip = chipsMatrixForShow[pi, j];
            counter = 0;
            while (j < Utility.MapHeight && pChip != null && pChipCentre.Equals(pChip) && pChip.IsStandStill() &&
                   (chipsMatrixForShow[pi, j].Status == Chip.ChipStatus.Normal ||
                    chipsMatrixForShow[pi, j].Status == Chip.ChipStatus.Swap))
            {
                j++;
                counter++;
                if (j < Utility.MapHeight)
                    pChip = chipsMatrixForShow[pi, j];
            }

            if (counter >= 3)
            {
                int toi = j - counter;
                int toj = pi;
                for (; toi < j; toi++)
                {
                    sameChipList.Add(chipsMatrixForShow[toj, toi]);
                }
            }
        }

        return sameChipList;
    }

    /// <summary>
    /// This looks for one move that would make a line and stores it in potentialAreaList, returning
    /// at the first hit. A coin flip chooses whether to scan forward from the first cell or
    /// backward from the last. For each matchable chip it tries, in order: an explosible chip next
    /// to a swappable chip; a chip that could step sideways between two equal diagonal neighbours;
    /// then column pairs and row pairs that a third chip could join.
    /// </summary>
    private void FindPotential()
    {
        potentialAreaList.Clear();
        //j - 1  j1  C   C      c1  j2
        //           C   C       -
        //c2  j1'      C  C    c3  j2'
        //Swap from j to c1 or c2 will arrive a connection
        if(UnityEngine.Random.Range(0,2) == 0)
        {
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                    if(chipsMatrixForShow[i,j] == null || !chipsMatrixForShow[i,j].Matchable())
                    {
                        continue;
                    }
                    Chip jChip = chipsMatrixForShow[i,j];
                    if(jChip.Swapable()){
                        Chip jChip1 = null;
                        Chip jChip1H = null;
                        Chip jChip2 = null;
                        Chip jChip2H = null;
                        // An explosible chip gives an explode entry as soon as one of its side
                        // neighbours is swappable, checked at i - 1, j - 1, i + 1 and then j + 1.
                        // Without one, any explosible type except Lighting still gives an entry
                        // with direction None. A Lighting chip falls through to the pair checks
                        // below.
                        if(jChip.Explosible()){
                            if(i - 1 >= 0 && chipsMatrixForShow[i-1,j] != null && chipsMatrixForShow[i-1,j].Swapable()){
                                PotentialArea pPotentialArea = new PotentialArea(i - 1, j,i,j, 0,0,MoveDirection.Right);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                            if(j - 1 >= 0 &&chipsMatrixForShow[i,j-1] != null && chipsMatrixForShow[i,j-1].Swapable()){
                                PotentialArea pPotentialArea = new PotentialArea(i, j - 1,i,j, 0,0,MoveDirection.Up);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                            if(i + 1 < Utility.MapWidth && chipsMatrixForShow[i+1,j] != null && chipsMatrixForShow[i+1,j].Swapable()){
                                PotentialArea pPotentialArea = new PotentialArea(i + 1, j,i,j, 0,0,MoveDirection.Left);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                            if(j + 1 < Utility.MapHeight && chipsMatrixForShow[i,j+1] != null && chipsMatrixForShow[i,j+1].Swapable()){
                                PotentialArea pPotentialArea = new PotentialArea(i, j + 1,i,j, 0,0,MoveDirection.Down);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                            if(potentialAreaList.Count == 0 && jChip.type!=ChipType.Lighting){
                                PotentialArea pPotentialArea = new PotentialArea(0, 0,i,j, 0,0,MoveDirection.None);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                        }else{
                            // Each pattern asks whether (i, j) could step into a side cell and sit
                            // between two equal corner chips. For example, equal chips at (i-1,
                            // j-1) and (i-1, j+1) give a Left move into (i-1, j). That cell must
                            // exist and be empty or hold a swappable chip.
                            if(i-1  >= 0 && j-1 >= 0)
                                jChip1 = chipsMatrixForShow[i -1, j -1];
                            if(i-1  >= 0 && j + 1 < Utility.MapHeight)
                                jChip1H = chipsMatrixForShow[i - 1, j + 1];
                            if(i+1  < Utility.MapWidth && j + 1 < Utility.MapHeight)
                                jChip2 = chipsMatrixForShow[i + 1, j + 1];
                            if(i+1 < Utility.MapWidth && j-1 >= 0)
                                jChip2H = chipsMatrixForShow[i + 1, j - 1];
                            if (jChip1 != null && jChip1H != null && jChip.Equals(jChip1) && jChip.Equals(jChip1H) && 
                            cellMatrix[i-1,j] != null && cellMatrix[i-1,j].existence)
                            {
                                if(chipsMatrixForShow[i-1,j] == null || chipsMatrixForShow[i-1,j].Swapable()){
                                    PotentialArea pPotentialArea = new PotentialArea(i, j, i-1, j-1, i-1, j+1, MoveDirection.Left);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }

                            if (jChip1H != null && jChip2 != null && jChip.Equals(jChip1H)
                                && jChip.Equals(jChip2) && cellMatrix[i,j+1] != null && cellMatrix[i,j+1].existence)
                            {
                                if(chipsMatrixForShow[i,j+1] == null || chipsMatrixForShow[i,j+1].Swapable()){
                                    PotentialArea pPotentialArea = new PotentialArea(i, j, i-1, j+1, i+1, j+1, MoveDirection.Up);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }

                            if (jChip2 != null && jChip2H != null && jChip.Equals(jChip2)
                                && jChip.Equals(jChip2H) && cellMatrix[i+1,j] != null && cellMatrix[i+1,j].existence)
                            {
                                if(chipsMatrixForShow[i+1,j] == null || chipsMatrixForShow[i+1,j].Swapable()){
                                    PotentialArea pPotentialArea = new PotentialArea(i, j, i+1, j+1, i+1, j-1, MoveDirection.Right);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }

                            if (jChip2H != null && jChip1 != null && jChip.Equals(jChip2H)
                                && jChip.Equals(jChip1) && cellMatrix[i,j-1] != null && cellMatrix[i,j-1].existence)
                            {
                                if(chipsMatrixForShow[i,j-1] == null || chipsMatrixForShow[i,j-1].Swapable()){
                                    PotentialArea pPotentialArea = new PotentialArea(i, j, i-1, j-1, i+1, j-1, MoveDirection.Down);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                    }


                    //j - 1  c1  j1  C  C              j2  c3
                    //c2 j1'         C  C  c4  j2  j2'
                    if(j + 1 < Utility.MapHeight && chipsMatrixForShow[i,j+1] != null && jChip.Equals(chipsMatrixForShow[i,j+1]))
                    {
                        // With an equal pair at (i, j) and (i, j+1), the open cells are (i, j+2)
                        // above and (i, j-1) below. For the upper cell and then the lower, the
                        // checks look for an equal, swappable chip that could step in from the
                        // right, from further along the column, or from the left. The open cell
                        // must exist and be empty or hold a swappable chip.
                        if(i+1  < Utility.MapWidth && j + 2 < Utility.MapHeight)
                        {
                            Chip jChip2Down = chipsMatrixForShow[i + 1, j + 2];//c1
                            if (jChip2Down != null && jChip.Equals(jChip2Down)
                                && jChip2Down.Swapable() && cellMatrix[i,j+2] != null && cellMatrix[i,j+2].existence)
                            {
                                if(chipsMatrixForShow[i,j+2] == null || chipsMatrixForShow[i,j+2].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 1, j + 2, i, j, i, j+1, MoveDirection.Left);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(j+3 < Utility.MapHeight)
                        {
                            Chip jChip3Down = chipsMatrixForShow[i, j + 3];
                            if (jChip3Down != null && jChip.Equals(jChip3Down)
                                && jChip3Down.Swapable() && cellMatrix[i,j+2] != null && cellMatrix[i,j+2].existence)
                            {
                                if(chipsMatrixForShow[i,j+2] == null || chipsMatrixForShow[i,j+2].Swapable())
                                {                                
                                    PotentialArea pPotentialArea = new PotentialArea(i, j + 3, i, j, i, j+1, MoveDirection.Down);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i-1>= 0 && j + 2 < Utility.MapHeight)
                        {
                            Chip jChip4Down = chipsMatrixForShow[i - 1, j + 2];//C3
                            if (jChip4Down != null &&  jChip.Equals(jChip4Down)
                                 && jChip4Down.Swapable() && cellMatrix[i,j+2] != null && cellMatrix[i,j+2].existence)
                            {
                                if(chipsMatrixForShow[i,j+2] == null || chipsMatrixForShow[i,j+2].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i - 1, j + 2, i, j, i, j +1, MoveDirection.Right);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i + 1 < Utility.MapWidth && j - 1 >= 0)
                        {
                            Chip jChip2Up = chipsMatrixForShow[i + 1, j - 1];
                            if (jChip2Up != null && jChip.Equals(jChip2Up)
                                && jChip2Up.Swapable() && cellMatrix[i,j-1] != null && cellMatrix[i,j-1].existence)
                            {
                                if(chipsMatrixForShow[i,j-1] == null || chipsMatrixForShow[i,j-1].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 1, j - 1, i, j, i, j+1, MoveDirection.Left);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(j-2 >= 0){
                            Chip jChip2Up = chipsMatrixForShow[i, j-2];
                            if (jChip2Up != null && jChip.Equals(jChip2Up)
                                && jChip2Up.Swapable() && cellMatrix[i,j-1] != null && cellMatrix[i,j-1].existence)
                            {
                                if(chipsMatrixForShow[i,j-1] == null || chipsMatrixForShow[i,j-1].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i, j - 2, i, j, i, j+1, MoveDirection.Up);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i - 1 >= 0 && j - 1 >= 0)
                        {
                            Chip jChip1Up = chipsMatrixForShow[i - 1, j - 1];
                            if (jChip1Up != null && jChip.Equals(jChip1Up)
                                && jChip1Up.Swapable() && cellMatrix[i,j-1] != null && cellMatrix[i,j-1].existence)
                            {
                                if(chipsMatrixForShow[i,j-1] == null || chipsMatrixForShow[i,j-1].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i - 1, j - 1, i, j, i, j+1, MoveDirection.Right);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                    }

                    //          j1' c1
                    //c2 jC1 jC j  j1 C  C 
                    //      j2' jC2   C  C  c3 j2  j2'
                    if(i + 1 < Utility.MapWidth && chipsMatrixForShow[i+1,j] != null && jChip.Equals(chipsMatrixForShow[i+1,j]))
                    {
                        // This is the same idea along a row. With equal chips at (i, j) and (i+1,
                        // j), a third chip can step into (i+2, j) from below, from (i+3, j) or
                        // from above. It can also step into (i-1, j) from below, from (i-2, j) or
                        // from above.
                        if(i+2< Utility.MapWidth && j-1 >= 0)
                        {
                            Chip jChip2Right = chipsMatrixForShow[i + 2, j - 1];
                            if (jChip2Right != null && jChip.Equals(jChip2Right)
                                && jChip2Right.Swapable() && cellMatrix[i+2,j] != null && cellMatrix[i+2,j].existence)
                            {
                                if(chipsMatrixForShow[i+2,j] == null || chipsMatrixForShow[i+2,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 2, j - 1, i, j, i+1, j, MoveDirection.Up);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i + 3 < Utility.MapWidth)
                        {
                            Chip jChip3Right = chipsMatrixForShow[i + 3, j];
                            if (jChip3Right != null && jChip.Equals(jChip3Right)
                                && jChip3Right.Swapable() && cellMatrix[i+2,j] != null && cellMatrix[i+2,j].existence)
                            {
                                if(chipsMatrixForShow[i+2,j] == null || chipsMatrixForShow[i+2,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 3, j, i, j, i+1, j, MoveDirection.Left);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i + 2 < Utility.MapWidth && j + 1 < Utility.MapHeight)
                        {
                            Chip jChip2Right = chipsMatrixForShow[i + 2, j + 1];
                            if (jChip2Right != null && jChip.Equals(jChip2Right)
                                && jChip2Right.Swapable() && cellMatrix[i+2,j] != null && cellMatrix[i+2,j].existence)
                            {
                                if(chipsMatrixForShow[i+2,j] == null || chipsMatrixForShow[i+2,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 2, j + 1, i, j, i+1, j, MoveDirection.Down);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i-1 >=0 && j - 1 >= 0)
                        {
                            Chip jChip3Right = chipsMatrixForShow[i - 1, j - 1];
                            if (jChip3Right != null && jChip.Equals(jChip3Right)
                                && jChip3Right.Swapable() && cellMatrix[i-1,j] != null && cellMatrix[i-1,j].existence)
                            {
                                if(chipsMatrixForShow[i-1,j] == null || chipsMatrixForShow[i-1,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i - 1, j - 1, i, j, i+1, j, MoveDirection.Up);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i - 2 >= 0)
                        {
                            Chip jChip4Right = chipsMatrixForShow[i - 2, j];
                            if (jChip4Right != null && jChip.Equals(jChip4Right)
                                && jChip4Right.Swapable() && cellMatrix[i-1,j] != null && cellMatrix[i-1,j].existence)
                            {
                                if(chipsMatrixForShow[i-1,j] == null || chipsMatrixForShow[i-1,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i - 2, j, i, j, i+1, j, MoveDirection.Right);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i-1 >= 0 && j + 1 < Utility.MapHeight)
                        {
                            Chip jChip1Right = chipsMatrixForShow[i - 1, j + 1];
                            if (jChip1Right != null &&  jChip.Equals(jChip1Right)
                                && jChip1Right.Swapable() && cellMatrix[i-1,j] != null && cellMatrix[i-1,j].existence)
                            {
                                if(chipsMatrixForShow[i-1,j] == null || chipsMatrixForShow[i-1,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i - 1, j + 1, i, j, i+1, j, MoveDirection.Down);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                    }

                }
            }
        }else{
             // This mirrors the forward scan with the same checks but starts from the last cell.
             // Only the starting corner differs, so whether a move exists does not depend on the
             // coin flip.
             for (int i = Utility.MapWidth - 1; i >= 0 ; i--)
            {
                for (int j = Utility.MapHeight - 1; j >= 0 ; j--)
                {
                    if(chipsMatrixForShow[i,j] == null || !chipsMatrixForShow[i,j].Matchable())
                    {
                        continue;
                    }
                    Chip pChip1 = chipsMatrixForShow[i,j];
                    if(pChip1.Swapable())
                    {
                        Chip pChip2 = null;
                        Chip pChip2H = null;
                        Chip pChip3 = null;
                        Chip pChip3H = null;
                        if(pChip1.Explosible())
                        {
                            if(i - 1 >= 0 && chipsMatrixForShow[i-1,j] != null && chipsMatrixForShow[i-1,j].Swapable())
                            {
                                PotentialArea pPotentialArea = new PotentialArea(i - 1, j,i,j, 0,0,MoveDirection.Right);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                            if(j- 1>= 0 &&chipsMatrixForShow[i,j-1] != null && chipsMatrixForShow[i,j-1].Swapable())
                            {
                                PotentialArea pPotentialArea = new PotentialArea(i, j - 1,i,j, 0,0,MoveDirection.Up);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                            if(i + 1 < Utility.MapWidth && chipsMatrixForShow[i+1,j] != null && chipsMatrixForShow[i+1,j].Swapable())
                            {
                                PotentialArea pPotentialArea = new PotentialArea(i + 1, j,i,j, 0,0,MoveDirection.Left);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                            if(j + 1 < Utility.MapHeight && chipsMatrixForShow[i,j+1] != null && chipsMatrixForShow[i,j+1].Swapable())
                            {
                                PotentialArea pPotentialArea = new PotentialArea(i, j + 1,i,j, 0,0,MoveDirection.Down);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                            if(potentialAreaList.Count == 0 && pChip1.type!=ChipType.Lighting){
                               PotentialArea pPotentialArea = new PotentialArea(0, 0,i,j, 0,0,MoveDirection.None);
                                pPotentialArea.explode = true;
                                potentialAreaList.Add(pPotentialArea);
                                return;
                            }
                        }
                        else
                        {
                            if(i-1  >= 0 && j-1 >= 0)
                                pChip2 = chipsMatrixForShow[i -1, j -1];
                            if(i-1  >= 0 && j + 1 < Utility.MapHeight)
                                pChip2H = chipsMatrixForShow[i - 1, j + 1];
                            if(i+1  < Utility.MapWidth && j + 1 < Utility.MapHeight)
                                pChip3 = chipsMatrixForShow[i + 1, j + 1];
                            if(i+1 < Utility.MapWidth && j-1 >= 0)
                                pChip3H = chipsMatrixForShow[i + 1, j - 1];
                            if (pChip2 != null && pChip2H != null && pChip1.Equals(pChip2) && pChip1.Equals(pChip2H) && 
                                cellMatrix[i-1,j] != null && cellMatrix[i-1,j].existence)
                            {
                                if(chipsMatrixForShow[i-1,j] == null || chipsMatrixForShow[i-1,j].Swapable()){
                                    PotentialArea pPotentialArea = new PotentialArea( i, j, i-1, j-1, i-1, j+1, MoveDirection.Left);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }

                            if (pChip2H != null && pChip3 != null && pChip1.Equals(pChip2H)
                                && pChip1.Equals(pChip3) && cellMatrix[i,j+1] != null && cellMatrix[i,j+1].existence)
                            {
                                if(chipsMatrixForShow[i,j+1] == null || chipsMatrixForShow[i,j+1].Swapable()){
                                    PotentialArea pPotentialArea = new PotentialArea(i, j, i-1, j+1, i+1, j+1, MoveDirection.Up);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }

                            if (pChip3 != null && pChip3H != null && pChip1.Equals(pChip3)
                                && pChip1.Equals(pChip3H) && cellMatrix[i+1,j] != null && cellMatrix[i+1,j].existence)
                            {
                                if(chipsMatrixForShow[i+1,j] == null || chipsMatrixForShow[i+1,j].Swapable()){
                                    PotentialArea pPotentialArea = new PotentialArea( i, j, i+1, j+1, i+1, j-1, MoveDirection.Right);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }

                            if (pChip3H != null && pChip2 != null && pChip1.Equals(pChip3H)
                                && pChip1.Equals(pChip2) && cellMatrix[i,j-1] != null && cellMatrix[i,j-1].existence)
                            {
                                if(chipsMatrixForShow[i,j-1] == null || chipsMatrixForShow[i,j-1].Swapable()){
                                    PotentialArea pPotentialArea = new PotentialArea(i, j, i-1, j-1, i+1, j-1, MoveDirection.Down);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }


                    }
                    //j - 1  c1  j1  C  C              j2  c3
                    //c2 j1'         C  C  c4  j2  j2'
                    if(j + 1 < Utility.MapHeight && chipsMatrixForShow[i,j+1] != null && pChip1.Equals(chipsMatrixForShow[i,j+1]))
                    {
                        if(i+1  < Utility.MapWidth && j + 2 < Utility.MapHeight)
                        {
                            Chip jChip2Down = chipsMatrixForShow[i + 1, j + 2];//c1
                            if (jChip2Down != null && pChip1.Equals(jChip2Down)
                                && jChip2Down.Swapable() && cellMatrix[i,j+2] != null && cellMatrix[i,j+2].existence)
                            {
                                if(chipsMatrixForShow[i,j+2] == null || chipsMatrixForShow[i,j+2].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 1, j + 2, i, j,  i, j+1, MoveDirection.Left);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(j+3 < Utility.MapHeight)
                        {
                            Chip jChip3Down = chipsMatrixForShow[i, j + 3];
                            if (jChip3Down != null && pChip1.Equals(jChip3Down)
                                && jChip3Down.Swapable() && cellMatrix[i,j+2] != null && cellMatrix[i,j+2].existence)
                            {
                                if(chipsMatrixForShow[i,j+2] == null || chipsMatrixForShow[i,j+2].Swapable())
                                {                                
                                    PotentialArea pPotentialArea = new PotentialArea(i, j + 3, i, j, i, j+1, MoveDirection.Down);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i-1>= 0 && j + 2 < Utility.MapHeight)
                        {
                            Chip jChip4Down = chipsMatrixForShow[i - 1, j + 2];//C3
                            if (jChip4Down != null && pChip1.Equals(jChip4Down)
                                 && jChip4Down.Swapable() && cellMatrix[i,j+2] != null && cellMatrix[i,j+2].existence)
                            {
                                if(chipsMatrixForShow[i,j+2] == null || chipsMatrixForShow[i,j+2].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i - 1, j + 2,i, j, i, j +1, MoveDirection.Right);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i + 1 < Utility.MapWidth && j - 1 >= 0)
                        {
                            Chip jChip2Up = chipsMatrixForShow[i + 1, j - 1];
                            if (jChip2Up != null && pChip1.Equals(jChip2Up)
                                && jChip2Up.Swapable() && cellMatrix[i,j-1] != null && cellMatrix[i,j-1].existence)
                            {
                                if(chipsMatrixForShow[i,j-1] == null || chipsMatrixForShow[i,j-1].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 1, j - 1, i, j, i, j+1, MoveDirection.Left);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(j-2 >= 0){
                            Chip jChip2Up = chipsMatrixForShow[i, j-2];
                            if (jChip2Up != null && pChip1.Equals(jChip2Up)
                                && jChip2Up.Swapable() && cellMatrix[i,j-1] != null && cellMatrix[i,j-1].existence)
                            {
                                if(chipsMatrixForShow[i,j-1] == null || chipsMatrixForShow[i,j-1].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i, j - 2, i, j, i, j+1, MoveDirection.Up);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i - 1 >= 0 && j - 1 >= 0)
                        {
                            Chip jChip1Up = chipsMatrixForShow[i - 1, j - 1];
                            if (jChip1Up != null && pChip1.Equals(jChip1Up)
                                && jChip1Up.Swapable() && cellMatrix[i,j-1] != null && cellMatrix[i,j-1].existence)
                            {
                                if(chipsMatrixForShow[i,j-1] == null || chipsMatrixForShow[i,j-1].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i - 1, j - 1, i, j, i, j+1, MoveDirection.Right);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                    }

                    //          j1' c1
                    //c2 jC1 jC j  j1 C  C 
                    //      j2' jC2   C  C  c3 j2  j2'
                    if(i + 1 < Utility.MapWidth && chipsMatrixForShow[i+1,j] != null && pChip1.Equals(chipsMatrixForShow[i+1,j]))
                    {
                        if(i+2< Utility.MapWidth && j-1 >= 0)
                        {
                            Chip jChip2Right = chipsMatrixForShow[i + 2, j - 1];
                            if (jChip2Right != null && pChip1.Equals(jChip2Right)
                                && jChip2Right.Swapable() && cellMatrix[i+2,j] != null && cellMatrix[i+2,j].existence)
                            {
                                if(chipsMatrixForShow[i+2,j] == null || chipsMatrixForShow[i+2,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 2, j - 1, i, j, i+1, j, MoveDirection.Up);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i + 3 < Utility.MapWidth)
                        {
                            Chip jChip3Right = chipsMatrixForShow[i + 3, j];
                            if (jChip3Right != null && pChip1.Equals(jChip3Right)
                                && jChip3Right.Swapable() && cellMatrix[i+2,j] != null && cellMatrix[i+2,j].existence)
                            {
                                if(chipsMatrixForShow[i+2,j] == null || chipsMatrixForShow[i+2,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 3, j, i, j, i+1, j, MoveDirection.Left);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i + 2 < Utility.MapWidth && j + 1 < Utility.MapHeight)
                        {
                            Chip jChip2Right = chipsMatrixForShow[i + 2, j + 1];
                            if (jChip2Right != null && pChip1.Equals(jChip2Right)
                                && jChip2Right.Swapable() && cellMatrix[i+2,j] != null && cellMatrix[i+2,j].existence)
                            {
                                if(chipsMatrixForShow[i+2,j] == null || chipsMatrixForShow[i+2,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i + 2, j + 1, i, j, i+1, j, MoveDirection.Down);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i-1 >=0 && j - 1 >= 0)
                        {
                            Chip jChip3Right = chipsMatrixForShow[i - 1, j - 1];
                            if (jChip3Right != null && pChip1.Equals(jChip3Right)
                                && jChip3Right.Swapable() && cellMatrix[i-1,j] != null && cellMatrix[i-1,j].existence)
                            {
                                if(chipsMatrixForShow[i-1,j] == null || chipsMatrixForShow[i-1,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea( i - 1, j - 1, i, j, i+1, j, MoveDirection.Up);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i - 2 >= 0)
                        {
                            Chip jChip4Right = chipsMatrixForShow[i - 2, j];
                            if (jChip4Right != null && pChip1.Equals(jChip4Right)
                                && jChip4Right.Swapable() && cellMatrix[i-1,j] != null && cellMatrix[i-1,j].existence)
                            {
                                if(chipsMatrixForShow[i-1,j] == null || chipsMatrixForShow[i-1,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i - 2, j, i, j, i+1, j, MoveDirection.Right);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                        if(i-1 >= 0 && j + 1 < Utility.MapHeight)
                        {
                            Chip jChip1Right = chipsMatrixForShow[i - 1, j + 1];
                            if (jChip1Right != null && pChip1.Equals(jChip1Right)
                                && jChip1Right.Swapable() && cellMatrix[i-1,j] != null && cellMatrix[i-1,j].existence)
                            {
                                if(chipsMatrixForShow[i-1,j] == null || chipsMatrixForShow[i-1,j].Swapable())
                                {
                                    PotentialArea pPotentialArea = new PotentialArea(i - 1, j + 1, i, j, i+1, j, MoveDirection.Down);
                                    potentialAreaList.Add(pPotentialArea);
                                    return;
                                }
                            }
                        }
                    } 
                }
            }
        } 
    }

    /// <summary>
    /// When a move is found, this schedules the hint every 5 seconds, starting after 5, and the
    /// flash sweep every 15 seconds, starting after 15, unless hints are already scheduled. When
    /// none is found, touches and MainLoop stop, the no-move notice shows, and ReorderAllChips runs
    /// one second later; ReorderChipsCallback resumes both.
    /// </summary>
    private void FindPotentialOrReorder()
    {

        FindPotential();

        if (potentialAreaList.Count > 0)
        {
            if (!IsInvoking("PlayMatchTips"))
            {
                InvokeRepeating("PlayMatchTips", 5, 5); 
                InvokeRepeating("FlashChips", 15, 15); 
            }
        }
        else
        {
            isMoveDone = true;
            pauseMainLoop = true;
            MainGameUIManager.Instance.ShowNoPossibleMove();
            Invoke("ReorderAllChips", 1);
            

        }
    }

    /// <summary>
    /// This animates entry 0 of potentialAreaList. An explode entry marks only point1. Otherwise
    /// point1 and point2 are marked, and the chip at movePoint gets a cue for the entry's
    /// direction.
    /// </summary>
    private void PlayMatchTips()
    {
            if(potentialAreaList.Count > 0){
                PotentialArea pPotentialArea = potentialAreaList[0];
                if(pPotentialArea.explode){
                    chipsMatrixForShow[pPotentialArea.point1.x, pPotentialArea.point1.y].MatchTips();
                    return;
                }else{
                    chipsMatrixForShow[pPotentialArea.point1.x, pPotentialArea.point1.y].MatchTips();
                    chipsMatrixForShow[pPotentialArea.point2.x, pPotentialArea.point2.y].MatchTips();
                    switch (pPotentialArea.direction)
                    {
                        case MoveDirection.Down:
                            chipsMatrixForShow[pPotentialArea.movePoint.x, pPotentialArea.movePoint.y].MatchTipsDown();
                            break;
                        case MoveDirection.Left:
                            chipsMatrixForShow[pPotentialArea.movePoint.x, pPotentialArea.movePoint.y].MatchTipsLeft();
                            break;
                        case MoveDirection.Up:
                            chipsMatrixForShow[pPotentialArea.movePoint.x, pPotentialArea.movePoint.y].MatchTipsUp();
                            break;
                        case MoveDirection.Right:
                            chipsMatrixForShow[pPotentialArea.movePoint.x, pPotentialArea.movePoint.y].MatchTipsRight();
                            break;
                    }
                }
                
            }   
    }
    /// <summary>
    /// This cancels both timers started in FindPotentialOrReorder, which lets MainLoop schedule a
    /// fresh search after the board settles.
    /// </summary>
    private void StopPlayMatchTips(){
        CancelInvoke("PlayMatchTips");
        CancelInvoke("FlashChips");
    }

    /// <summary>
    /// This plays a sweep by sliding one offset table along i and giving each step a delay 0.1
    /// seconds longer than the last, skipping cells that are off the board or empty. Patterns 0 and
    /// 1 slide the diagonals from -(MapHeight - 1) up to MapWidth - 1, so a 9 by 9 board takes 17
    /// steps and the last step gets 1.7 seconds. Pattern 2 sweeps the right chevron forward,
    /// pattern 3 sweeps the left chevron backward, and pattern 4 runs both at once by resetting the
    /// counter between them.
    /// </summary>
    private void FlashChips()
    {
        float baseDelay = 0.1f;
        int pattern = UnityEngine.Random.Range(0,5);

        int counter = 0;
        switch(pattern){
            case 0:
                // Length counts every element of the two-column array, so Length / 2 is the number
                // of (i, j) rows.
                for(int i = -Utility.MapHeight + 1;i < Utility.MapWidth ; i++){
                    counter++;
                    for(int j = 0; j < flashDiagonal.Length / 2;j++){
                        int tmpi = flashDiagonal[j,0] + i;
                        int tmpj = flashDiagonal[j,1];
                        if(tmpi >= 0 && tmpi < Utility.MapWidth && tmpj >= 0 && tmpj < Utility.MapHeight){
                            if(chipsMatrixForShow[tmpi,tmpj] != null){
                                    chipsMatrixForShow[tmpi,tmpj].FlashCasually(counter * baseDelay);
                                }
                        }
                    }
                }
                break;
            case 1:
                for(int i = -Utility.MapHeight + 1;i < Utility.MapWidth ; i++){
                    counter++;
                    for(int j = 0; j < flashAntiDiagonal.Length / 2;j++){
                        int tmpi = flashAntiDiagonal[j,0] + i;
                        int tmpj = flashAntiDiagonal[j,1];
                        if(tmpi >= 0 && tmpi < Utility.MapWidth && tmpj >= 0 && tmpj < Utility.MapHeight){
                            if(chipsMatrixForShow[tmpi,tmpj] != null){
                                chipsMatrixForShow[tmpi,tmpj].FlashCasually(counter * baseDelay);
                                }
                        }
                    }
                }
                break;
            case 2:
                for(int i = -5;i <= Utility.MapWidth - 1 + 5 ; i++){
                    counter++;
                    for(int j = 0; j < flashChevronRight.Length / 2;j++){
                        int tmpi = flashChevronRight[j,0] + i;
                        int tmpj = flashChevronRight[j,1];
                        if(tmpi >= 0 && tmpi < Utility.MapWidth && tmpj >= 0 && tmpj < Utility.MapHeight){
                            if(chipsMatrixForShow[tmpi,tmpj] != null){
                                    chipsMatrixForShow[tmpi,tmpj].FlashCasually(counter * baseDelay);
                                }
                        }
                    }
                }
                break;
            case 3:
                for(int i = 5;i >= -Utility.MapWidth + 1 ; i--){
                    counter++;
                    for(int j = 0; j < flashChevronLeft.Length / 2;j++){
                        int tmpi = flashChevronLeft[j,0] + i;
                        int tmpj = flashChevronLeft[j,1];
                        if(tmpi >= 0 && tmpi < Utility.MapWidth && tmpj >= 0 && tmpj < Utility.MapHeight){
                            if(chipsMatrixForShow[tmpi,tmpj] != null){
                                    chipsMatrixForShow[tmpi,tmpj].FlashCasually(counter * baseDelay);
                                }
                        }
                    }
                }
                break;
            case 4:
            for(int i = -5;i <= Utility.MapWidth - 1 + 5 ; i++){
                    counter++;
                    for(int j = 0; j < flashChevronRight.Length / 2;j++){
                        int tmpi = flashChevronRight[j,0] + i;
                        int tmpj = flashChevronRight[j,1];
                        if(tmpi >= 0 && tmpi < Utility.MapWidth && tmpj >= 0 && tmpj < Utility.MapHeight){
                            if(chipsMatrixForShow[tmpi,tmpj] != null){
                                    chipsMatrixForShow[tmpi,tmpj].FlashCasually(counter * baseDelay);
                                }
                        }
                    }
                }
            counter = 0;
            for(int i = 5;i >= -Utility.MapWidth + 1 ; i--){
                    counter++;
                    for(int j = 0; j < flashChevronLeft.Length / 2;j++){
                        int tmpi = flashChevronLeft[j,0] + i;
                        int tmpj = flashChevronLeft[j,1];
                        if(tmpi >= 0 && tmpi < Utility.MapWidth && tmpj >= 0 && tmpj < Utility.MapHeight){
                            if(chipsMatrixForShow[tmpi,tmpj] != null){
                                    chipsMatrixForShow[tmpi,tmpj].FlashCasually(counter * baseDelay);
                                }
                        }
                    }
                }
                break;
        }

    }

    /// <summary>
    /// This reshuffles a board that has no possible move and animates the change. It predeals and
    /// then runs the same shuffle-and-adjust loop as InitChipMatrix. potentialAreaList is empty
    /// when this runs from FindPotentialOrReorder, so the loop runs at least once.
    /// </summary>
    private void ReorderAllChips()
    {
        ShufflePredeal();
        while (connectionAreaList.Count  > 0 || potentialAreaList.Count == 0)
        {
            DoShuffle();
            FindConnection();
            FindPotential();
            if (connectionAreaList.Count > 0)
            {
                ShuffleAdjustConnection(); 
            }
            else if (potentialAreaList.Count == 0)
            {
                ShuffleAdjustPotential(); 
            }else{
                break;
            }
            FindPotential(); 
            FindConnection();
        }

        bool callbackAdded = false;
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                Chip pChip = chipsMatrixForShow[i, j];
                if (pChip != null)
                {
                    // Only chips that moved are animated. CoordinateInShowMatrix still holds the
                    // cell from before the shuffle, because the shuffle only rewrote the matrix.
                    // ShuffleStart here pairs with the ShuffleEnd that ReorderChipsCallback calls.
                    if (pChip.CoordinateInShowMatrix.x != i || pChip.CoordinateInShowMatrix.y != j)
                    {
                        pChip.ShuffleStart();
                        Vector3 targetPosition = DataCenter.Instance.ChipPositionMatrix[i, j];
                        AudioManager.Instance.PlayTone(ToneType.shuffle);
                        Transform chipTransform = pChip.gameObject.transform;
                        Sequence sequence = DOTween.Sequence();
                        // Five 0.1-second scale steps run end to end, while the 0.5-second move is
                        // inserted at time 0, so both finish together.
                        sequence.Append(chipTransform.DOScale(Utility.RenewScale1, 0.1f))
                            .Append(chipTransform.DOScale(Utility.RenewScale2, 0.1f))
                            .Append(chipTransform.DOScale(Utility.RenewScale1, 0.1f))
                            .Append(chipTransform.DOScale(Utility.RenewScale2, 0.1f))
                            .Append(chipTransform.DOScale(Vector3.one, 0.1f))
                            .Insert(0f, chipTransform.DOLocalMove(targetPosition, 0.5f, false));
                        // ReorderChipsCallback is appended to only one sequence, and every
                        // sequence has the same 0.5-second length, so it runs once, when the moves
                        // finish.
                        if (!callbackAdded)
                        {
                            callbackAdded = true;
                            sequence.AppendCallback(ReorderChipsCallback);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// This resumes touches and MainLoop and hides the notice. It then snaps every chip, including
    /// those that were not animated, to its cell with a fresh coordinate and Normal status.
    /// </summary>
    private void ReorderChipsCallback()
    {
        pauseMainLoop = false;
        isMoveDone = false;
        MainGameUIManager.Instance.HideNoPossibleMove();
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                Chip pChip = chipsMatrixForShow[i, j];
                if (pChip != null)
                {
                    pChip.ShuffleEnd();
                    pChip.transform.localPosition = DataCenter.Instance.ChipPositionMatrix[i, j];
                    pChip.CoordinateInShowMatrix.Set(i, j);
                    pChip.Status = Chip.ChipStatus.Normal;
                }
            }
        }
    }

    private void GenerateBomb(int pMatchCount, ConnectionArea pConnectionArea)
    {
        ChipType type = ChipType.FireCracker;
        switch (pMatchCount)
        {
            case 1:
            case 2:
            case 3:
                return;
            case 4:
                type = ChipType.FireCracker;
                break;
            case 5:
                type = ChipType.Bomb;
                break;
            case 6:
                type = ChipType.Dynamite;
                break;
            case 7:
                type = ChipType.Nuke;
                break;
            default:
                type = ChipType.Nuke;
                break;
        }
        Vector2Int pos = pConnectionArea.centerPoint;
        Chip bomb = CreateChip(type, pos.x, pos.y, transform);
        bomb.CoordinateInShowMatrix.Set(pos.x, pos.y);
        chipsMatrixForShow[pos.x, pos.y] = bomb;
        bomb.StandStill();
    }

    /// <summary>
    /// This advances the per-move counters kept on HaizaoRoot, ChipWhirlpool and ChipShuimu, then
    /// lets the UI spend the move.
    /// </summary>
    public void CountUserMove()
    {
        HaizaoRoot.Instance.IncreaseCounter();
        ChipWhirlpool.DecreaseMoveCounter();
        ChipShuimu.DecreaseMoveCounter();

        MainGameUIManager.Instance.DoUserMove();
    }

    /// <summary>
    /// This recomputes fall links from the chips now on the board. Holes become NotExist, cells
    /// whose chip is not Moveable become Stable, and every other cell starts as None. Each None
    /// cell is then resolved by FillEmptyRuntime. A cell resolved earlier in the scan is reset to
    /// None and resolved again whenever a later cell claims it as its source.
    /// </summary>
    public void ResetChipFallenFlagMatrix()
    {
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (cellMatrix[i, j] == null || !cellMatrix[i, j].existence)
                    chipFallenFlagMatrix[i, j] = ChipFallenFlag.NotExist;
                else
                {
                    Chip pChip = chipsMatrixForShow[i, j];
                    if (pChip != null)
                    {
                        if (!pChip.Moveable())
                            chipFallenFlagMatrix[i, j] = ChipFallenFlag.Stable;
                        else
                            chipFallenFlagMatrix[i, j] = ChipFallenFlag.None;
                    }
                    else
                    {
                        chipFallenFlagMatrix[i, j] = ChipFallenFlag.None;
                    }
                }
            }
        }

        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (chipFallenFlagMatrix[i, j] == ChipFallenFlag.None)
                    FillEmptyRuntime(i, j);
            }
        }
    }

    /// <summary>
    /// This does the same job as ResetChipFallenFlagMatrix but works from cell data alone, since no
    /// chips exist yet. Locks, boxes, coral and whirlpools make a cell Stable. It also creates a
    /// portal object on each portal cell and fills portalDictionary. Positive indices are placed
    /// with PortalEntryShift and Init(false), and all other indices with PortalExitShift and
    /// Init(true).
    /// </summary>
    private void InitFallenFlagMatrixAndBornPortalQueue()
    {
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (cellMatrix[i, j] == null || !cellMatrix[i, j].existence)
                    chipFallenFlagMatrix[i, j] = ChipFallenFlag.NotExist;
                else
                {
                    if (cellMatrix[i, j].portal_idx != Utility.DATANULL)
                    {
                        int idx = cellMatrix[i, j].portal_idx;

                        if (idx > 0)
                        {
                            GameObject portal = Instantiate(PortalPrefab);
                            portal.transform.SetParent(transform);
                            portal.transform.localScale = Vector3.one;
                            portal.transform.localPosition = DataCenter.Instance.ChipPositionMatrix[i, j] - Chip.PortalEntryShift;
                            PortalManager pPortalManager = portal.GetComponent<PortalManager>();
                            pPortalManager.Init(false);
                        }
                        else
                        {
                            GameObject portal = Instantiate(PortalPrefab);
                            portal.transform.SetParent(transform);
                            portal.transform.localScale = Vector3.one;
                            portal.transform.localPosition = DataCenter.Instance.ChipPositionMatrix[i, j] - Chip.PortalExitShift;
                            PortalManager pPortalManager = portal.GetComponent<PortalManager>();
                            pPortalManager.Init(true);
                        }

                        // Both ends of a pair share the key -|idx|. For example, indices 3 and -3
                        // both use key -3, with 3 filling exit and -3 filling entry.
                        int pairIndex = Math.Abs(idx);
                        if (!portalDictionary.ContainsKey(-pairIndex))
                        {
                            portalDictionary.Add(-pairIndex, new PortalPair());
                        }
                        PortalPair pPortalPair = portalDictionary[-pairIndex];
                        if (idx > 0)
                        {
                            pPortalPair.exit.x = i;
                            pPortalPair.exit.y = j;
                        }
                        else
                        {
                            pPortalPair.entry.x = i;
                            pPortalPair.entry.y = j;
                        }
                    }

                    // Cells holding anything fixed are Stable, so they neither receive chips nor
                    // act as a source, unless later code changes their flag.
                    if (cellMatrix[i, j].locks > 0 || cellMatrix[i, j].box != BoxType.BOX_ABSENCE || cellMatrix[i, j].coral != CoralType.None || cellMatrix[i, j].whirlPoolDirection != WhirlPoolDirection.None)
                    {
                        chipFallenFlagMatrix[i, j] = ChipFallenFlag.Stable;
                    }
                    else
                    {
                        chipFallenFlagMatrix[i, j] = ChipFallenFlag.None;
                    }
                }
            }
        }

        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (chipFallenFlagMatrix[i, j] == ChipFallenFlag.None)
                    FillEmptyRuntime(i, j);
            }
        }
    }

    /// <summary>
    /// This finds where a None cell (i, j) can receive chips from. It tries, in order: being a born
    /// point; a portal exit fed by its paired entry; the cell above; the cell two above across a
    /// passable hole; (i-1, j+1), labelled DiagonalRight; and (i+1, j+1), labelled DiagonalLeft. A
    /// source qualifies if its flag is Vertical or higher, or if it is None and resolving it first
    /// gives such a flag. A claimed source is reset to None and resolved again, so each source
    /// feeds one cell. If nothing qualifies, the cell stays None.
    /// </summary>
    private void FillEmptyRuntime(int i, int j)
    {
        //Born point
        if (cellMatrix[i, j] != null && cellMatrix[i, j].isBornPoint)
        {
            chipFallenFlagMatrix[i, j] = ChipFallenFlag.Vertical;
            return;
        }

        //Portal
        if (cellMatrix[i, j] != null && cellMatrix[i, j].portal_idx != Utility.DATANULL)
        {
            int idx = cellMatrix[i, j].portal_idx;
            if (idx > 0)
            {
                // A positive-index cell is an exit fed by the entry stored under key -idx. Without
                // that key, the portal step is skipped and the other sources are tried.
                if (portalDictionary.ContainsKey(-idx))
                {
                    PortalPair pPortalPair = portalDictionary[-idx];
                    int entryIndexi = pPortalPair.entry.x;
                    int entryIndexj = pPortalPair.entry.y;
                    if (chipFallenFlagMatrix[entryIndexi, entryIndexj] >= ChipFallenFlag.Vertical)
                    {
                        chipFallenFlagMatrix[i, j] = ChipFallenFlag.PortalExit;
                        chipFallenFlagMatrix[entryIndexi, entryIndexj] = ChipFallenFlag.None;
                        FillEmptyRuntime(entryIndexi, entryIndexj); return;
                    }
                    else
                    {
                        if (chipFallenFlagMatrix[entryIndexi, entryIndexj] == ChipFallenFlag.None)
                        {
                            FillEmptyRuntime(entryIndexi, entryIndexj);
                            if (chipFallenFlagMatrix[entryIndexi, entryIndexj] >= ChipFallenFlag.Vertical)
                            {
                                chipFallenFlagMatrix[i, j] = ChipFallenFlag.PortalExit;
                                chipFallenFlagMatrix[entryIndexi, entryIndexj] = ChipFallenFlag.None;
                                FillEmptyRuntime(entryIndexi, entryIndexj); return;
                            }
                        }
                    }
                }
            }
        }

        //Vertical
        if (j + 1 >= Utility.MapHeight)
            return;
        // As an example, take a column with a born point at j = 5 and empty cells at 4 and 3.
        // Resolving 3 first resolves 4, which claims 5 and becomes Vertical, while 5 is reset and
        // becomes Vertical again as a born point. Then 3 claims 4, and 4 re-claims 5 in the same
        // way, so all three end as Vertical.
        if (chipFallenFlagMatrix[i, j + 1] >= ChipFallenFlag.Vertical)
        {
            chipFallenFlagMatrix[i, j] = ChipFallenFlag.Vertical;
            chipFallenFlagMatrix[i, j + 1] = ChipFallenFlag.None;
            FillEmptyRuntime(i, j + 1); return;
        }
        else
        {
            if (chipFallenFlagMatrix[i, j + 1] == ChipFallenFlag.None)
            {
                FillEmptyRuntime(i, j + 1);
                if (chipFallenFlagMatrix[i, j + 1] >= ChipFallenFlag.Vertical)
                {
                    chipFallenFlagMatrix[i, j] = ChipFallenFlag.Vertical;
                    chipFallenFlagMatrix[i, j + 1] = ChipFallenFlag.None;
                    FillEmptyRuntime(i, j + 1); return;
                }
            }
        }

        //GapExit
        if (chipFallenFlagMatrix[i, j + 1] == ChipFallenFlag.NotExist &&
            cellMatrix[i, j + 1] != null && cellMatrix[i, j + 1].passable && j + 2 < Utility.MapHeight)
        {
            // When the cell above is a hole marked passable, a chip may come from two cells up,
            // and this cell is labelled GapExit.
            if (chipFallenFlagMatrix[i, j + 2] >= ChipFallenFlag.Vertical)
            {
                chipFallenFlagMatrix[i, j] = ChipFallenFlag.GapExit;
                chipFallenFlagMatrix[i, j + 2] = ChipFallenFlag.None;
                FillEmptyRuntime(i, j + 2); return;
            }
            else
            {
                if (chipFallenFlagMatrix[i, j + 2] == ChipFallenFlag.None)
                {
                    FillEmptyRuntime(i, j + 2);
                    if (chipFallenFlagMatrix[i, j + 2] >= ChipFallenFlag.Vertical)
                    {
                        chipFallenFlagMatrix[i, j] = ChipFallenFlag.GapExit;
                        chipFallenFlagMatrix[i, j + 2] = ChipFallenFlag.None;
                        FillEmptyRuntime(i, j + 2); return;
                    }
                }
            }
        }
        //DiagonaRight
        if (i - 1 >= 0)
        {
            // The upper-left cell is tried before the upper-right one, so when both could feed
            // this cell, the upper-left cell wins.
            if (chipFallenFlagMatrix[i - 1, j + 1] >= ChipFallenFlag.Vertical)
            {
                chipFallenFlagMatrix[i, j] = ChipFallenFlag.DiagonalRight;
                chipFallenFlagMatrix[i - 1, j + 1] = ChipFallenFlag.None;
                FillEmptyRuntime(i - 1, j + 1);
                return;
            }
            else
            {
                if (chipFallenFlagMatrix[i - 1, j + 1] == ChipFallenFlag.None)
                {
                    FillEmptyRuntime(i - 1, j + 1);
                    if (chipFallenFlagMatrix[i - 1, j + 1] >= ChipFallenFlag.Vertical)
                    {
                        chipFallenFlagMatrix[i, j] = ChipFallenFlag.DiagonalRight;
                        chipFallenFlagMatrix[i - 1, j + 1] = ChipFallenFlag.None;
                        FillEmptyRuntime(i - 1, j + 1);
                        return;
                    }
                }
            }
        }

        //DiagonaLeft
        if (i + 1 < Utility.MapWidth)
        {
            // This is the last option. If the upper-right cell cannot feed this cell either, the
            // cell stays None and receives no chips.
            if (chipFallenFlagMatrix[i + 1, j + 1] >= ChipFallenFlag.Vertical)
            {
                chipFallenFlagMatrix[i, j] = ChipFallenFlag.DiagonalLeft;
                chipFallenFlagMatrix[i + 1, j + 1] = ChipFallenFlag.None;
                FillEmptyRuntime(i + 1, j + 1);
                return;
            }
            else
            {
                if (chipFallenFlagMatrix[i + 1, j + 1] == ChipFallenFlag.None)
                {
                    FillEmptyRuntime(i + 1, j + 1);
                    if (chipFallenFlagMatrix[i + 1, j + 1] >= ChipFallenFlag.Vertical)
                    {
                        chipFallenFlagMatrix[i, j] = ChipFallenFlag.DiagonalLeft;
                        chipFallenFlagMatrix[i + 1, j + 1] = ChipFallenFlag.None;
                        FillEmptyRuntime(i + 1, j + 1);
                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// This counts swappable basic chips per type. If the most common type has at most two, it
    /// converts chips of other types into that type until it has three. For example, with counts 2,
    /// 1 and 1 the top type needs one more, so the first chip of another type is replaced through
    /// ReplaceWith and returned to the pool. The new chip is placed by the old chip's
    /// CoordinateInShowMatrix, so this must run before DoShuffle makes coordinates stale. An empty
    /// board changes nothing.
    /// </summary>
    private void ShufflePredeal()
    {
        Dictionary<ChipType, List<Chip>> chipsByType = new Dictionary<ChipType, List<Chip>>();
        ChipType max_symbol = ChipType.Random;
        int max_value = 0;
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                Chip pChip = chipsMatrixForShow[i, j];
                if (pChip != null && pChip.Category == ChipCategory.ChipBasic && pChip.Swapable())
                {
                    if (chipsByType.ContainsKey(pChip.type))
                    {
                        chipsByType[pChip.type].Add(pChip);
                    }
                    else
                    {
                        chipsByType.Add(pChip.type,new List<Chip>());
                        chipsByType[pChip.type].Add(pChip);
                    }

                    // The comparison is strict, so on a tie the type that reached the count first
                    // stays as max_symbol.
                    if (max_value < chipsByType[pChip.type].Count)
                    {
                        max_value = chipsByType[pChip.type].Count;
                        max_symbol = pChip.type;
                    }
                }
            }
        }

        int replace_number_left = 3 - max_value;
        if (max_value <= 2 )
        {
            foreach (KeyValuePair<ChipType, List<Chip>> kv in chipsByType)
            {
                if (kv.Key != max_symbol)
                {
                    List<Chip> chips = kv.Value;
                    for (int i = 0; i < chips.Count; i++)
                    {
                        Chip pChip = chips[i];
                        Chip pNewChip = CreateChip(max_symbol,pChip.CoordinateInShowMatrix.x,pChip.CoordinateInShowMatrix.y,transform);
                        pNewChip.StandStill();
                        chipsMatrixForShow[pChip.CoordinateInShowMatrix.x,pChip.CoordinateInShowMatrix.y] = pNewChip;
                        pChip.ReplaceWith(pNewChip);
                        ChipPoolManager.Instance.AddToPool(pChip);
                        replace_number_left -- ;
                        if (replace_number_left == 0)
                            break;
                    }
                    if (replace_number_left == 0)
                        break;
                }
            }
        }
    }

    /// <summary>
    /// This collects every basic, swappable, reshufflable chip with its cell, then deals the chips
    /// back into those same cells in random order using a Fisher–Yates pass over the cell list.
    /// Chips that do not qualify never move. Only the matrix changes; transforms and
    /// CoordinateInShowMatrix keep the old cell.
    /// </summary>
    private void DoShuffle()
    {
        shuffleMaxSize = 0;
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                Chip pChip = chipsMatrixForShow[i, j];
                if (pChip != null && pChip.Category == ChipCategory.ChipBasic && pChip.Swapable() && pChip.Reshufflable)
                {
                    shuffleChipArray[shuffleMaxSize] = pChip;
                    shufflePointArray[shuffleMaxSize].Set(i, j);
                    shuffleMaxSize++;
                }
            }
        }

        // Step i puts chip i - 1 into a random one of the first i cells, then swaps that cell to
        // position i - 1 so it is not picked again. For example, with chips A, B, C in cells p0,
        // p1, p2, a roll of 0 at i = 3 puts C in p0 and leaves p2, p1 for A and B.
        for (int i = shuffleMaxSize; i > 0; i--)
        {
            int rd = UnityEngine.Random.Range(0, i);

            Vector2Int point = shufflePointArray[rd];
            chipsMatrixForShow[point.x, point.y] = shuffleChipArray[i - 1];
            shufflePointArray[rd].Swap(ref shufflePointArray[i - 1]);
        }
    }

    /// <summary>
    /// This tries to break each line left by a shuffle by swapping one of its chips with a
    /// different neighbour. For a column, it tries left and then right for each chip, and also the
    /// cell below the first chip and above the last. For a row, it tries below and then above, and
    /// also the cells beyond each end. A swap is kept only if FindConnectionAroundPoint finds no
    /// line at the neighbour cell, where the line's chip now sits. Otherwise the swap is undone and
    /// the next side is tried. Once a swap is kept, the loop moves on to the next chip of the line.
    /// </summary>
    private void ShuffleAdjustConnection()
    {
        Chip cache;
        List<Chip> matches;
        for (int k = 0; k < connectionAreaList.Count; k++)
        {
            ConnectionArea pConnectionArea = connectionAreaList[k];
            if (pConnectionArea.direction == MoveDirection.Up)
            {
                int j = pConnectionArea.startPoint.y;
                int i = pConnectionArea.startPoint.x;
                for (; j < pConnectionArea.startPoint.y + pConnectionArea.count; j++)
                {
                    // Chips in the line that are not reshufflable or not swappable stay where they
                    // are.
                    if (!chipsMatrixForShow[i, j].Reshufflable || !chipsMatrixForShow[i, j].Swapable())
                        continue;
                    if (i - 1 >= 0 && cellMatrix[i - 1, j] != null && cellMatrix[i - 1, j].existence &&
                        chipsMatrixForShow[i - 1, j] != null && 
                        !chipsMatrixForShow[i, j].Equals(chipsMatrixForShow[i - 1, j]) &&
                        chipsMatrixForShow[i - 1, j].Swapable() && chipsMatrixForShow[i - 1, j].Reshufflable)
                    {
                        cache = chipsMatrixForShow[i - 1, j];
                        chipsMatrixForShow[i - 1, j] = chipsMatrixForShow[i, j];
                        chipsMatrixForShow[i, j] = cache;

                        matches = FindConnectionAroundPoint(i - 1, j);
                        if (matches.Count > 0)
                        {
                            chipsMatrixForShow[i, j] = chipsMatrixForShow[i - 1, j];
                            chipsMatrixForShow[i - 1, j] = cache;
                        }
                        else
                            continue;
                    }

                    if (i + 1 < Utility.MapWidth && cellMatrix[i + 1, j] != null && cellMatrix[i + 1, j].existence &&
                        chipsMatrixForShow[i + 1, j] != null && 
                        !chipsMatrixForShow[i, j].Equals(chipsMatrixForShow[i + 1, j]) &&
                        chipsMatrixForShow[i + 1, j].Swapable() && chipsMatrixForShow[i + 1, j].Reshufflable)
                    {
                        cache = chipsMatrixForShow[i + 1, j];
                        chipsMatrixForShow[i + 1, j] = chipsMatrixForShow[i, j];
                        chipsMatrixForShow[i, j] = cache;

                        matches = FindConnectionAroundPoint(i + 1, j);
                        if (matches.Count > 0)
                        {
                            chipsMatrixForShow[i, j] = chipsMatrixForShow[i + 1, j];
                            chipsMatrixForShow[i + 1, j] = cache;
                        }
                        else
                            continue;
                    }

                    if (j == pConnectionArea.startPoint.y && j - 1 >= 0 && cellMatrix[i, j - 1] != null &&
                        cellMatrix[i, j - 1].existence && chipsMatrixForShow[i, j - 1] != null && 
                        !chipsMatrixForShow[i, j].Equals(chipsMatrixForShow[i, j - 1]) &&
                        chipsMatrixForShow[i, j - 1].Swapable() && chipsMatrixForShow[i, j - 1].Reshufflable)
                    {
                        cache = chipsMatrixForShow[i, j - 1];
                        chipsMatrixForShow[i, j - 1] = chipsMatrixForShow[i, j];
                        chipsMatrixForShow[i, j] = cache;

                        matches = FindConnectionAroundPoint(i, j - 1);
                        if (matches.Count > 0)
                        {
                            chipsMatrixForShow[i, j] = chipsMatrixForShow[i, j - 1];
                            chipsMatrixForShow[i, j - 1] = cache;
                        }
                        else
                            continue;
                    }

                    int expected = pConnectionArea.startPoint.y + pConnectionArea.count - 1;
                    if (j == expected && j + 1 < Utility.MapHeight && cellMatrix[i, j + 1] != null &&
                        cellMatrix[i, j + 1].existence && chipsMatrixForShow[i, j + 1] != null && 
                        !chipsMatrixForShow[i, j].Equals(chipsMatrixForShow[i, j + 1]) &&
                        chipsMatrixForShow[i, j + 1].Swapable() && chipsMatrixForShow[i, j + 1].Reshufflable)
                    {
                        cache = chipsMatrixForShow[i, j + 1];
                        chipsMatrixForShow[i, j + 1] = chipsMatrixForShow[i, j];
                        chipsMatrixForShow[i, j] = cache;

                        matches = FindConnectionAroundPoint(i, j + 1);
                        if (matches.Count > 0)
                        {
                            chipsMatrixForShow[i, j] = chipsMatrixForShow[i, j + 1];
                            chipsMatrixForShow[i, j + 1] = cache;
                        }
                        else
                            continue;
                    }
                }
            }
            else
            {
                int i = pConnectionArea.startPoint.x;
                int j = pConnectionArea.startPoint.y;
                for (; i < pConnectionArea.startPoint.x + pConnectionArea.count; i++)
                {
                    if (!chipsMatrixForShow[i, j].Reshufflable || !chipsMatrixForShow[i, j].Swapable())
                        continue;
                    if (j - 1 >= 0 && cellMatrix[i, j - 1] != null && cellMatrix[i, j - 1].existence &&
                        chipsMatrixForShow[i, j - 1] != null &&
                        !chipsMatrixForShow[i, j].Equals(chipsMatrixForShow[i, j - 1]) &&
                        chipsMatrixForShow[i, j - 1].Swapable() && chipsMatrixForShow[i, j - 1].Reshufflable)
                    {
                        cache = chipsMatrixForShow[i, j - 1];
                        chipsMatrixForShow[i, j - 1] = chipsMatrixForShow[i, j];
                        chipsMatrixForShow[i, j] = cache;

                        matches = FindConnectionAroundPoint(i, j - 1);
                        if (matches.Count > 0)
                        {
                            chipsMatrixForShow[i, j] = chipsMatrixForShow[i, j - 1];
                            chipsMatrixForShow[i, j - 1] = cache;
                        }
                        else
                            continue;
                    }

                    if (j + 1 < Utility.MapHeight && cellMatrix[i, j + 1] != null && cellMatrix[i, j + 1].existence
                        && chipsMatrixForShow[i, j + 1] != null && 
                        !chipsMatrixForShow[i, j].Equals(chipsMatrixForShow[i, j + 1]) &&
                        chipsMatrixForShow[i, j + 1].Swapable() && chipsMatrixForShow[i, j + 1].Reshufflable)
                    {
                        cache = chipsMatrixForShow[i, j + 1];
                        chipsMatrixForShow[i, j + 1] = chipsMatrixForShow[i, j];
                        chipsMatrixForShow[i, j] = cache;

                        matches = FindConnectionAroundPoint(i, j + 1);
                        if (matches.Count > 0)
                        {
                            chipsMatrixForShow[i, j] = chipsMatrixForShow[i, j + 1];
                            chipsMatrixForShow[i, j + 1] = cache;
                        }
                        else
                            continue;
                    }

                    if (i == pConnectionArea.startPoint.x && i - 1 >= 0 && cellMatrix[i - 1, j] != null &&
                        cellMatrix[i - 1, j].existence && chipsMatrixForShow[i - 1, j] != null && 
                        !chipsMatrixForShow[i, j].Equals(chipsMatrixForShow[i - 1, j]) &&
                        chipsMatrixForShow[i - 1, j].Swapable() && chipsMatrixForShow[i - 1, j].Reshufflable)
                    {
                        cache = chipsMatrixForShow[i - 1, j];
                        chipsMatrixForShow[i - 1, j] = chipsMatrixForShow[i, j];
                        chipsMatrixForShow[i, j] = cache;

                        matches = FindConnectionAroundPoint(i - 1, j);
                        if (matches.Count > 0)
                        {
                            chipsMatrixForShow[i, j] = chipsMatrixForShow[i - 1, j];
                            chipsMatrixForShow[i - 1, j] = cache;
                        }
                        else
                            continue;
                    }

                    int expected = pConnectionArea.startPoint.x + pConnectionArea.count - 1;
                    if (i == expected && i + 1 < Utility.MapWidth && cellMatrix[i + 1, j] != null &&
                        cellMatrix[i + 1, j].existence && chipsMatrixForShow[i + 1, j] != null && 
                        !chipsMatrixForShow[i, j].Equals(chipsMatrixForShow[i + 1, j]) &&
                        chipsMatrixForShow[i + 1, j].Swapable() && chipsMatrixForShow[i + 1, j].Reshufflable)
                    {
                        cache = chipsMatrixForShow[i + 1, j];
                        chipsMatrixForShow[i + 1, j] = chipsMatrixForShow[i, j];
                        chipsMatrixForShow[i, j] = cache;

                        matches = FindConnectionAroundPoint(i + 1, j);
                        if (matches.Count > 0)
                        {
                            chipsMatrixForShow[i, j] = chipsMatrixForShow[i + 1, j];
                            chipsMatrixForShow[i + 1, j] = cache;
                        }
                        else
                            continue;
                    }
                }
            }
        }
    }

    /// <summary>
    /// This tries to create a possible move by bringing a third equal chip next to a pair or into a
    /// gap. cellOfChip maps each chip's old coordinate to its cell in the shuffled matrix. Chips
    /// used in a placed pattern are marked Shuffle so later areas leave them alone; the marks are
    /// cleared at the end, since FindPotential only sees Normal chips.
    /// </summary>
    private void ShuffleAdjustPotential()
    {
        Dictionary<ChipType, List<Chip>> chipsByType = new Dictionary<ChipType, List<Chip>>();
        Dictionary<int, int> cellOfChip = new Dictionary<int, int>();
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                Chip pChip = chipsMatrixForShow[i, j];
                if (pChip != null && pChip.Category == ChipCategory.ChipBasic && pChip.Swapable() && pChip.Reshufflable)
                {
                    // Keys and values use the same i * MapHeight + j packing. With MapHeight 9, a
                    // chip whose stored coordinate is (2, 3) but which DoShuffle dealt into (4, 0)
                    // maps key 21 to 36.
                    cellOfChip.Add(pChip.CoordinateInShowMatrix.x * Utility.MapHeight + pChip.CoordinateInShowMatrix.y,
                        i * Utility.MapHeight + j);
                    if (chipsByType.ContainsKey(pChip.type))
                    {
                        chipsByType[pChip.type].Add(pChip);
                    }
                    else
                    {
                        chipsByType.Add(pChip.type,new List<Chip>());
                        chipsByType[pChip.type].Add(pChip);
                    }
                }
            }
        }
        // Areas arrive as adjacent pairs first, columns before rows, and then as gapped pairs, so
        // adjacent pairs get the first chance to claim chips.
        List<ShuffleAdjustArea> list = FindShuffleAdjustArea();
        Chip pChip1, pChip2;
        for (int i = 0; i < list.Count; i++)
        {
            ShuffleAdjustArea pArea = list[i];
            int indexi = pArea.point1.x;
            int indexj = pArea.point1.y;
            pChip1 = chipsMatrixForShow[pArea.point1.x, pArea.point1.y];
            pChip2 = chipsMatrixForShow[pArea.point2.x, pArea.point2.y];
            // An area is skipped when either of its chips has already been marked Shuffle.
            if (pChip1.Status == Chip.ChipStatus.Shuffle || pChip2.Status == Chip.ChipStatus.Shuffle)
                continue;
            if (pArea.direction == MoveDirection.Up)
            {
                // For a vertical pair at (i, j) and (i, j+1), if the cell below holds a swappable
                // chip, an equal chip is sought for (i, j-2), (i-1, j-1) or (i+1, j-1), the cells
                // from which a move into it would finish the line. Failing that, the same is done
                // above with (i-1, j+2), (i, j+3) and (i+1, j+2). The first TrySwitchForPotential
                // that succeeds ends the work on this area.
                if (pArea.mode == ShuffleAdjustMode.Connect)
                {
                    if (indexj - 1 >= 0 && chipsMatrixForShow[indexi, indexj - 1] != null &&
                        chipsMatrixForShow[indexi, indexj - 1].Swapable())
                    {
                        if (TrySwitchForPotential(indexi, indexj - 2, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi - 1, indexj - 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi + 1, indexj - 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                    }

                    if (indexj + 2 < Utility.MapHeight && chipsMatrixForShow[indexi, indexj + 2] != null &&
                        chipsMatrixForShow[indexi, indexj + 2].Swapable())
                    {
                        if (TrySwitchForPotential(indexi - 1, indexj + 2, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi, indexj + 3, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi + 1, indexj + 2, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                    }
                }
                else
                {
                    // A gapped pair at (i, j) and (i, j+2) needs the middle cell to hold a
                    // swappable chip. An equal chip is then placed beside that cell, at (i-1, j+1)
                    // or (i+1, j+1).
                    if (chipsMatrixForShow[indexi, indexj + 1] != null && chipsMatrixForShow[indexi, indexj + 1].Swapable())
                    {
                        if (TrySwitchForPotential(indexi - 1, indexj + 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi + 1, indexj + 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                    }
                }
            }
            else
            {
                // These are the row versions of the same checks. A pair at (i, j) and (i+1, j)
                // looks to its left and then its right, and a gapped pair at (i, j) and (i+2, j)
                // places an equal chip above or below its middle cell.
                if (pArea.mode == ShuffleAdjustMode.Connect)
                {
                    if (indexi - 1 >= 0 && chipsMatrixForShow[indexi - 1, indexj] != null &&
                        chipsMatrixForShow[indexi - 1, indexj].Swapable())
                    {
                        if (TrySwitchForPotential(indexi - 2, indexj, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi - 1, indexj - 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi - 1, indexj + 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                    }

                    if (indexi + 2 < Utility.MapWidth && chipsMatrixForShow[indexi + 2, indexj] != null &&
                        chipsMatrixForShow[indexi + 2, indexj].Swapable())
                    {
                        if (TrySwitchForPotential(indexi + 2, indexj + 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi + 3, indexj, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi + 2, indexj - 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                    }
                }
                else
                {
                    if (chipsMatrixForShow[indexi + 1, indexj] != null && chipsMatrixForShow[indexi + 1, indexj].Swapable())
                    {
                        if (TrySwitchForPotential(indexi + 1, indexj + 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                        if (TrySwitchForPotential(indexi + 1, indexj - 1, pChip1, pChip2, chipsByType, cellOfChip)) continue;
                    }
                }
            }
        }
        foreach (Chip pChip in chipsMatrixForShow)
        {
            if (pChip != null && pChip.Status == Chip.ChipStatus.Shuffle)
                pChip.Status = Chip.ChipStatus.Normal;
        }
    }

    /// <summary>
    /// This lists candidates for ShuffleAdjustPotential. First come adjacent equal pairs exactly
    /// two long, in columns and then rows, using the same walk-back scan as FindConnection. Then
    /// come pairs with exactly one cell between them, also in columns and then rows. Only the first
    /// chip is tested for Matchable and category, while its partner must be in Normal status with
    /// Box below 0.
    /// </summary>
    public List<ShuffleAdjustArea> FindShuffleAdjustArea()
    {
        Chip jChip;
        List<ShuffleAdjustArea> returnList = new List<ShuffleAdjustArea>();
        //Search z
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (chipsMatrixForShow[i, j] == null || !chipsMatrixForShow[i,j].Matchable() || chipsMatrixForShow[i,j].Category != ChipCategory.ChipBasic)
                    continue;

                jChip = chipsMatrixForShow[i, j];
                int counter = 0;
                do
                {
                    j++;
                    counter++;
                } while (j < Utility.MapHeight && chipsMatrixForShow[i, j] != null && jChip.Equals(chipsMatrixForShow[i, j]) &&
                         chipsMatrixForShow[i, j].Status == Chip.ChipStatus.Normal && chipsMatrixForShow[i,j].Box < 0);

                // Only runs of exactly two become Connect areas; a run of three or more gives
                // none.
                if (counter == 2)
                {
                    ShuffleAdjustArea pArea = new ShuffleAdjustArea(i, j - counter, i, j - counter + 1,
                        ShuffleAdjustMode.Connect, MoveDirection.Up);
                    returnList.Add(pArea);
                }

                if (j + 1 >= Utility.MapHeight)
                    break;
                else
                    j--;
            }
        }

        //Search heng
        for (int j = 0; j < Utility.MapHeight; j++)
        {
            for (int i = 0; i < Utility.MapWidth; i++)
            {
                if (chipsMatrixForShow[i, j] == null || !chipsMatrixForShow[i,j].Matchable() || chipsMatrixForShow[i,j].Category != ChipCategory.ChipBasic)
                    continue;
                jChip = chipsMatrixForShow[i, j];
                int counter = 0;
                do
                {
                    i++;
                    counter++;

                } while (i < Utility.MapWidth && chipsMatrixForShow[i, j] != null && jChip.Equals(chipsMatrixForShow[i, j]) &&
                         chipsMatrixForShow[i, j].Status == Chip.ChipStatus.Normal  && chipsMatrixForShow[i,j].Box < 0);
                if (counter == 2)
                {
                    ShuffleAdjustArea pArea = new ShuffleAdjustArea(i - counter, j, i - counter + 1, j,
                        ShuffleAdjustMode.Connect, MoveDirection.Right);
                    returnList.Add(pArea);
                }

                if (i + 1 >= Utility.MapWidth)
                    break;
                else
                    i--;
            }
        }

        //Search kong
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (chipsMatrixForShow[i, j] == null || !chipsMatrixForShow[i,j].Matchable() || chipsMatrixForShow[i,j].Category != ChipCategory.ChipBasic)
                    continue;
                jChip = chipsMatrixForShow[i, j];
                // The middle cell is not examined here. ShuffleAdjustPotential checks that it
                // holds a swappable chip before using the area.
                if (j + 2 < Utility.MapHeight && chipsMatrixForShow[i, j + 2] != null &&
                    jChip.Equals(chipsMatrixForShow[i, j + 2])
                    && chipsMatrixForShow[i, j + 2].Status == Chip.ChipStatus.Normal && chipsMatrixForShow[i,j+2].Box < 0)
                {
                    ShuffleAdjustArea pArea = new ShuffleAdjustArea(i, j, i, j + 2, ShuffleAdjustMode.Seperate,
                        MoveDirection.Up);
                    returnList.Add(pArea);
                }
            }
        }

        for (int j = 0; j < Utility.MapHeight; j++)
        {
            for (int i = 0; i < Utility.MapWidth; i++)
            {
                if (chipsMatrixForShow[i, j] == null || !chipsMatrixForShow[i,j].Matchable() || chipsMatrixForShow[i,j].Category != ChipCategory.ChipBasic)
                    continue;
                jChip = chipsMatrixForShow[i, j];
                if (i + 2 < Utility.MapWidth && chipsMatrixForShow[i + 2, j] != null &&
                    jChip.Equals(chipsMatrixForShow[i + 2, j])
                    && chipsMatrixForShow[i + 2, j].Status == Chip.ChipStatus.Normal && chipsMatrixForShow[i+2,j].Box < 0)
                {
                    ShuffleAdjustArea pArea = new ShuffleAdjustArea(i, j, i + 2, j, ShuffleAdjustMode.Seperate,
                        MoveDirection.Right);
                    returnList.Add(pArea);
                }
            }
        }

        return returnList;
    }

    /// <summary>
    /// This tries to make the chip at (targeti, targetj) equal to pChip1 without creating a ready
    /// line. If the target already matches, or can be swapped with another unmarked chip of
    /// pChip1's type located through pCellOfChip, the chips involved are marked Shuffle and the
    /// method returns true. A candidate swap that makes a line at either cell is undone, and the
    /// next candidate is tried. It returns false for targets that are out of range, empty or
    /// already marked, and for targets that are not both swappable and reshufflable.
    /// </summary>
    public bool TrySwitchForPotential(int targeti, int targetj, Chip pChip1, Chip pChip2, 
        Dictionary<ChipType, List<Chip>> pChipsByType, Dictionary<int,int> pCellOfChip)
    {
        // This lookup happens before the range checks, so pChip1's type must already be a key in
        // pChipsByType. That holds when pChip1 was counted as a reshufflable, swappable basic
        // chip.
        List<Chip> sameTypeChips = pChipsByType[pChip1.type];
        if (targeti < 0 || targeti >= Utility.MapWidth || targetj < 0 || targetj >= Utility.MapHeight
            || chipsMatrixForShow[targeti, targetj] == null
            || chipsMatrixForShow[targeti, targetj].Status == Chip.ChipStatus.Shuffle)
            return false;
        if (chipsMatrixForShow[targeti, targetj] != null && chipsMatrixForShow[targeti, targetj].Swapable()
            && chipsMatrixForShow[targeti, targetj].Reshufflable)
        {
            if (pChip1.Equals(chipsMatrixForShow[targeti, targetj]))
            {
                chipsMatrixForShow[targeti, targetj].Status = Chip.ChipStatus.Shuffle;
                pChip1.Status = Chip.ChipStatus.Shuffle;
                pChip2.Status = Chip.ChipStatus.Shuffle;
                return true;
            }
            for (int j = 0; j < sameTypeChips.Count; j++)
            {
                Chip pChip3 = sameTypeChips[j];
                if (pChip3 == pChip1 || pChip3 == pChip2 || pChip3.Status == Chip.ChipStatus.Shuffle)
                    continue;
                // pCellOfChip gives the matrix cell a chip now sits in. The key is x*MapHeight+y,
                // so for example key 23 with MapHeight 10 means cell (2, 3).
                int formerIndex = pCellOfChip[pChip3.CoordinateInShowMatrix.x * Utility.MapHeight + pChip3.CoordinateInShowMatrix.y];
                int formeri = formerIndex / Utility.MapHeight;
                int formerj = formerIndex % Utility.MapHeight;

                // This is a trial swap. The target's chip moves into pChip3's current cell and
                // pChip3 moves into the target, then both cells are checked for lines.
                chipsMatrixForShow[formeri, formerj] = chipsMatrixForShow[targeti, targetj];
                chipsMatrixForShow[targeti, targetj] = pChip3;
                List<Chip> targetMatches = FindConnectionAroundPoint(targeti, targetj);
                List<Chip> formerMatches = FindConnectionAroundPoint(formeri, formerj);
                if (targetMatches.Count > 0 || formerMatches.Count > 0)
                {
                    chipsMatrixForShow[targeti, targetj] = chipsMatrixForShow[formeri, formerj];
                    chipsMatrixForShow[formeri, formerj] = pChip3;
                    continue;
                }
                // The chip that left the target now sits in pChip3's old cell, so pCellOfChip
                // follows it.
                Chip moved = chipsMatrixForShow[formeri, formerj];
                pCellOfChip[moved.CoordinateInShowMatrix.x * Utility.MapHeight + moved.CoordinateInShowMatrix.y] = formerIndex;
                chipsMatrixForShow[targeti, targetj].Status = Chip.ChipStatus.Shuffle;
                pChip3.Status = Chip.ChipStatus.Shuffle;
                pChip1.Status = Chip.ChipStatus.Shuffle;
                pChip2.Status = Chip.ChipStatus.Shuffle;
                return true;
            }

        }
        return false;
    }

    /// <summary>
    /// This applies the boosters chosen before a level. Candidate cells are packed as i * MapHeight
    /// + j and are existing, reshufflable cells that are either empty or hold a basic Normal,
    /// Moveable, ice-free, reshufflable chip. The private overload removes each cell it uses, so
    /// two bombs never share a cell in one call. Each booster entry with a count above 0 is applied
    /// once.
    /// </summary>
    public void PutStartGameBomb(List<UserDaoju> userDaojuList)
    {
        List<int> replaceAbleList = new List<int>();
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (cellMatrix[i, j] != null && cellMatrix[i, j].existence && cellMatrix[i,j].reshufflable)
                {
                    Chip pChip = GameRoot.Instance.ChipsMatrixForShow[i, j];
                    if (pChip != null)
                    {
                        if (pChip.Category == ChipCategory.ChipBasic
                            && pChip.Status == Chip.ChipStatus.Normal && pChip.Moveable()  && pChip.Ices <= 0 && pChip.Reshufflable)
                            replaceAbleList.Add(i * Utility.MapHeight + j);


                    }
                    else
                    {
                        replaceAbleList.Add(i * Utility.MapHeight + j);
                    }
                }
            }
        }
        for (int i = 0; i < userDaojuList.Count; i++)
        {
            UserDaoju userDaoju = userDaojuList[i];
            if (userDaoju.count <= 0)
                continue;
            switch (userDaoju.type)
            {
                // A two-bomb booster is charged only when both placements succeed. If the first
                // bomb lands and the second finds no cell, the first bomb stays on the board and
                // the count is unchanged.
                case DaojuTypeNew.BombCombination1:
                {
                    if (PutStartGameBomb(ChipType.Dynamite, replaceAbleList))
                    {
                        if (PutStartGameBomb(ChipType.Lighting, replaceAbleList))
                        {
                            userDaoju.count--;
                            userDaoju.SaveToDatabase();
                        }
                    }
                    break;
                }
                case DaojuTypeNew.BombCombination2:
                {
                    if (PutStartGameBomb(ChipType.Bomb, replaceAbleList))
                    {
                        if (PutStartGameBomb(ChipType.Bomb, replaceAbleList))
                        {
                            userDaoju.count--;
                            userDaoju.SaveToDatabase();
                        }
                    }
                    break;
                }
                case DaojuTypeNew.Lightning:
                {
                    if (PutStartGameBomb(ChipType.Lighting, replaceAbleList))
                    {
                        userDaoju.count--;
                        userDaoju.SaveToDatabase();
                    }
                    break;
                }
                case DaojuTypeNew.AtomBomb:
                {
                    if (PutStartGameBomb(ChipType.Nuke, replaceAbleList))
                    {
                        userDaoju.count--;
                        userDaoju.SaveToDatabase();
                    }
                    break;
                }
                // Time and move boosters need no cell and are always charged; the move booster
                // also refreshes the moves text.
                case DaojuTypeNew.Add30s:
                {
                    DataCenter.Instance.CurrentLevel.currentTimeLimit += 30;
                    userDaoju.count--;
                    userDaoju.SaveToDatabase();
                    break;
                }
                case DaojuTypeNew.Add5Moves:
                {
                    DataCenter.Instance.CurrentLevel.currentMovesLimit += 5;
                    MainGameUIManager.Instance.UpdateMoveLimitText();
                    userDaoju.count--;
                    userDaoju.SaveToDatabase();
                    break;
                }
            }
        }

    }

    /// <summary>
    /// This places bombs in the same way as the bomb cases above but charges no counts. Types other
    /// than the four bomb boosters do nothing here.
    /// </summary>
    public void PutDaoju(List<DaojuTypeNew> daojuTypeList)
    {
        List<int> replaceAbleList = new List<int>();
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                if (cellMatrix[i, j] != null && cellMatrix[i, j].existence && cellMatrix[i,j].reshufflable)
                {
                    Chip pChip = GameRoot.Instance.ChipsMatrixForShow[i, j];
                    if (pChip != null)
                    {
                        if (pChip.Category == ChipCategory.ChipBasic
                            && pChip.Status == Chip.ChipStatus.Normal && pChip.Moveable() && pChip.Ices <= 0 && pChip.Reshufflable)
                            replaceAbleList.Add(i * Utility.MapHeight + j);
                    }
                    else
                    {
                        replaceAbleList.Add(i * Utility.MapHeight + j);
                    }
                }
            }
        }
        for (int i = 0; i < daojuTypeList.Count; i++)
        {
            DaojuTypeNew daojuType = daojuTypeList[i];
            switch (daojuType)
            {
                case DaojuTypeNew.BombCombination1:
                    {
                        PutStartGameBomb(ChipType.Dynamite, replaceAbleList);
                        PutStartGameBomb(ChipType.Lighting, replaceAbleList);
                        break;
                    }
                case DaojuTypeNew.BombCombination2:
                    {
                        PutStartGameBomb(ChipType.Bomb, replaceAbleList);
                        PutStartGameBomb(ChipType.Bomb, replaceAbleList);
                        break;
                    }
                case DaojuTypeNew.Lightning:
                    {
                        PutStartGameBomb(ChipType.Lighting, replaceAbleList);
                        break;
                    }
                case DaojuTypeNew.AtomBomb:
                    {
                        PutStartGameBomb(ChipType.Nuke, replaceAbleList);
                        break;
                    }
            }
            
        }

    }

    /// <summary>
    /// This picks a random candidate cell, removes any chip there through RemoveFromGame, and
    /// creates the bomb there with BombGenerate status. It then drops the cell from the list. With
    /// MapHeight 9, the packed value 31 means cell (3, 4). It returns false only when no candidates
    /// are left.
    /// </summary>
    private bool PutStartGameBomb(ChipType pBomb, List<int> pReplaceAbleList)
    {
        if (pReplaceAbleList.Count <= 0)
            return false;
        int start = UnityEngine.Random.Range(0, pReplaceAbleList.Count);
        int i = pReplaceAbleList[start] / Utility.MapHeight;
        int j = pReplaceAbleList[start] % Utility.MapHeight;
        Chip originChip = chipsMatrixForShow[i, j];
        if (originChip != null)
            originChip.RemoveFromGame();
        Chip pChip = CreateChip(pBomb, i, j,transform);
        pChip.Status = Chip.ChipStatus.BombGenerate;
        chipsMatrixForShow[i, j] = pChip;
        pChip.CoordinateInShowMatrix.Set(i, j);
        pChip.StandStill();
        pReplaceAbleList.RemoveAt(start);
        return true;
    }

    public void PauseGame()
    {
        isMoveDone = true;
        pauseMainLoop = true;
    }
    /// <summary>
    /// CatchAllShuimu also runs this through Invoke, one second after its nets start.
    /// </summary>
    public void StartGame()
    {
        isMoveDone = false;
        pauseMainLoop = false;
    }
    public void EnableTouch(){
        isMoveDone = false;
    }
    public void DisableTouch(){
        isMoveDone = true;
    }
    /// <summary>
    /// For each basic chip that holds a JellyfishCell, a net is parented to it at three times scale
    /// and shrinks to 0.8 over one second. When the shrink ends, the chip is marked for matching
    /// and the net is hidden. StartGame runs one second later to resume touches and MainLoop.
    /// </summary>
    public void CatchAllShuimu()
    {
        float scaleTime = 1.0f;
        for (int i = 0; i < Utility.MapWidth; i++)
        {
            for (int j = 0; j < Utility.MapHeight; j++)
            {
                Chip pChip = chipsMatrixForShow[i, j];
                if (pChip != null && pChip.category == ChipCategory.ChipBasic && (pChip as ChipBasic).JellyfishCell != null)
                {
                    GameObject wang = GameObject.Instantiate(WangPrefab);
                    wang.transform.SetParent(pChip.transform);
                    wang.transform.localScale = Vector3.one * 3;
                    wang.transform.localPosition = Vector3.zero;

                    // pChip and wang are declared inside the loop body, so each completion
                    // callback captures its own chip and net.
                    wang.transform.DOScale(0.8f, scaleTime).OnComplete(() =>
                    {
                        pChip.MarkMatch();
                        wang.SetActive(false);
                    });
                }
            }
        }

        Invoke("StartGame", 1);
    }

    /// <summary>
    /// This picks the tone from the cascade count modulo 11. The first matching pass after the
    /// board settles plays chip_match1, the eleventh plays chip_match11, and the twelfth wraps back
    /// to chip_match1. MainLoop increments the count only after the tone has played.
    /// </summary>
    private void PlayContinueMatchSound()
    {
        int counter = continueMatchCounter % 11;
        switch(counter){
            case 0:
                AudioManager.Instance.PlayTone(ToneType.chip_match1);
                break;
            case 1:
                AudioManager.Instance.PlayTone(ToneType.chip_match2);
                break;
            case 2:
                AudioManager.Instance.PlayTone(ToneType.chip_match3);
                break;
            case 3:
                AudioManager.Instance.PlayTone(ToneType.chip_match4);
                break;
            case 4:
                AudioManager.Instance.PlayTone(ToneType.chip_match5);
                break;
            case 5:
                AudioManager.Instance.PlayTone(ToneType.chip_match6);
                break;
            case 6:
                AudioManager.Instance.PlayTone(ToneType.chip_match7);
                break;
            case 7:
                AudioManager.Instance.PlayTone(ToneType.chip_match8);
                break;
            case 8:
                AudioManager.Instance.PlayTone(ToneType.chip_match9);
                break;
            case 9:
                AudioManager.Instance.PlayTone(ToneType.chip_match10);
                break;
            case 10:
                AudioManager.Instance.PlayTone(ToneType.chip_match11);
                break;
        }
    }
}
