/*
 * Builds the ground layer of the board: GenerateGround turns a GroundType into a placed ground
 * chip, and GenerateGroundFrame draws the outline around ground tiles. The frame pass copies the
 * chip matrix into a bordered 0/1 tileMatrix, then places corner and edge sprites through
 * AddSpriteFrame, which reuses, replaces or creates the object held in groundFrameMatrix and marks
 * it updated. A closing sweep recycles every frame not marked in that call, so each call brings
 * the outline in line with the current board.
 */
using System;
using UnityEngine;

public class GroundRoot : MonoBehaviour {
    public static GroundRoot Instance;

    public GameObject gridFrame;

    public Sprite back1_1;
    public Sprite back1_2;
    public Sprite back1_3;
    public Sprite back1_4;

    public Sprite back2_1;
    public Sprite back2_2;
    public Sprite back2_3;
    public Sprite back2_4;

    public Sprite back3_1;
    public Sprite back3_2;
    public Sprite back3_3;
    public Sprite back3_4;

    public Sprite back2x_1;
    public Sprite back2x_2;

    public GameObject groundEmptyPrefab;
    public GameObject groundWithGoldPrefab;
    public GameObject groundWithDoubleGoldPrefab;
    public GameObject groundWithFirecrackerPrefab;
    public GameObject groundWithBombPrefab;
    public GameObject groundWithDynamitePrefab;
    public GameObject groundWithNukePrefab;
    public GameObject groundwithLightningPrefab;
    public GameObject groundWithStonePrefab;
    public GameObject groundWithDoubleStonePrefab;
    public GameObject groundWithStoneAndGoldPrefab;
    public GameObject groundWithStoneAndDoubleGoldPrefab;
    public GameObject groundWithDoubleStoneAndGoldPrefab;
    public GameObject groundWithDoubleStoneAndDoubleGoldPrefab;
    public GameObject groundWithGranite1Prefab;
    public GameObject GroundWithGranite2Prefab;
    public GameObject GroundWithStoneAndTyresPrefab;
    public GameObject groundWithTyresPrefab;

    /// <summary>
    /// Both grids have a one-cell border, so lookups at i-1 and i+1 stay inside the array. Frames
    /// are indexed by tile corners: corner (a,b) is shared by tileMatrix cells (a,b), (a+1,b),
    /// (a,b+1) and (a+1,b+1).
    /// </summary>
    private GroundFrame[,] groundFrameMatrix = new GroundFrame[Utility.MapWidth+2, Utility.MapHeight+2];

    private int[,] tileMatrix = new int[Utility.MapWidth+2, Utility.MapHeight+2];

    public enum GroundFramePosition {
        UpLeft, UpRight, DownLeft, DownRight
    };

    /// <summary>
    /// Offsets of a chip's four corners from its centre, half a chip width along each axis.
    /// </summary>
    public static Vector3 UpLeftPosition = new Vector3(-0.5f * Utility.ChipWidthInWorldSpace, 0.5f * Utility.ChipWidthInWorldSpace, 0);
    public static Vector3 UpRightPosition = new Vector3(0.5f * Utility.ChipWidthInWorldSpace, 0.5f * Utility.ChipWidthInWorldSpace, 0);
    public static Vector3 DownLeftPosition = new Vector3(-0.5f * Utility.ChipWidthInWorldSpace, -0.5f * Utility.ChipWidthInWorldSpace, 0);
    public static Vector3 DownRightPosition = new Vector3(0.5f * Utility.ChipWidthInWorldSpace, -0.5f * Utility.ChipWidthInWorldSpace, 0);

    private void Awake() {
        Instance = this;
    }

    private void OnDestroy() {
        Instance = null;
    }

    // Use this for initialization
    void Start() {
        // Scales the whole layer and centres it on the map, so children can be placed in unscaled
        // chip units.
        float sf = DataCenter.Instance.ScaleFactor;
        gameObject.transform.localScale = new Vector3(sf, sf, 1);
        gameObject.transform.localPosition = DataCenter.Instance.MapCenterPoint;
    }

    public ChipGround GenerateGround(GroundType pType, int pIndexi, int pIndexj, GameObject pParent) {
        GameObject prefab = null;
        switch (pType) {
            case GroundType.GROUND_EMPTY:
                prefab = groundEmptyPrefab;
                break;
            case GroundType.GROUND_WITH_BOMB:
                prefab = groundWithBombPrefab;
                break;
            case GroundType.GROUND_WITH_DOUBLE_GOLD:
                prefab = groundWithDoubleGoldPrefab;
                break;
            case GroundType.GROUND_WITH_DOUBLE_STONES:
                prefab = groundWithDoubleStonePrefab;
                break;
            case GroundType.GROUND_WITH_DOUBLE_STONES_AND_DOUBLE_GOLD:
                prefab = groundWithDoubleStoneAndDoubleGoldPrefab;
                break;
            case GroundType.GROUND_WITH_DOUBLE_STONES_AND_GOLD:
                prefab = groundWithDoubleStoneAndGoldPrefab;
                break;
            case GroundType.GROUND_WITH_DYNAMITE:
                prefab = groundWithDynamitePrefab;
                break;
            case GroundType.GROUND_WITH_FIRECRACKER:
                prefab = groundWithFirecrackerPrefab;
                break;
            case GroundType.GROUND_WITH_GOLD:
                prefab = groundWithGoldPrefab;
                break;
            case GroundType.GROUND_WITH_GRANITE:
                // Random.Range with int bounds excludes the upper bound, so each granite tile gets
                // one of the two prefabs with equal odds.
                if (UnityEngine.Random.Range(0, 2) == 0) {
                    prefab = groundWithGranite1Prefab;
                } else {
                    prefab = GroundWithGranite2Prefab;
                }
                break;
            case GroundType.GROUND_WITH_LIGHTNING:
                prefab = groundwithLightningPrefab;
                break;
            case GroundType.GROUND_WITH_NUKE:
                prefab = groundWithNukePrefab;
                break;
            case GroundType.GROUND_WITH_STONES:
                prefab = groundWithStonePrefab;
                break;
            case GroundType.GROUND_WITH_STONES_AND_DOUBLE_GOLD:
                prefab = groundWithStoneAndDoubleGoldPrefab;
                break;
            case GroundType.GROUND_WITH_STONES_AND_GOLD:
                prefab = groundWithStoneAndGoldPrefab;
                break;
            case GroundType.GROUND_WITH_STONES_AND_TYRES:
                prefab = GroundWithStoneAndTyresPrefab;
                break;
            case GroundType.GROUND_WITH_TYRES:
                prefab = groundWithTyresPrefab;
                break;
        }
        return CreateGround(pType, pIndexi, pIndexj, pParent.transform, prefab);
    }

    public void GenerateGroundFrame(Chip[,] pChipMatrix) {

        for (int i = 0; i < Utility.MapWidth; ++i) {
            for (int j = 0; j < Utility.MapHeight; ++j) {
                // A tile is framed ground only when it is a ground chip, not granite or empty, and
                // standing still; moving chips and every other cell give 0. Chip (i,j) goes to
                // (i+1,j+1), so the outer rows and columns stay at the array's default 0 as the
                // border.
                if (pChipMatrix[i, j] != null && pChipMatrix[i, j].type == ChipType.Ground && ((ChipGround)pChipMatrix[i, j]).GroundType != GroundType.GROUND_WITH_GRANITE && ((ChipGround)pChipMatrix[i, j]).GroundType != GroundType.GROUND_EMPTY && pChipMatrix[i, j].CurrentActionFlow == Chip.ChipActionFlow.StandStill) {
                    tileMatrix[i+1, j+1] = 1;
                } else {
                    tileMatrix[i+1, j+1] = 0;
                }
            }
        }

        // Corner pass. For tileMatrix cell (i,j), frame indices i-1 or i and j-1 or j are its four
        // corners.
        for (int i = 1; i < Utility.MapWidth + 1; ++i ) {
            for (int j = 1; j < Utility.MapHeight + 1; ++j) {
                // Filled tile: outer corners. On the left side a filled diagonal means two tiles
                // meet only at that corner, so the double sprite back2x_1 or back2x_2 is used
                // there.
                if (tileMatrix[i, j] == 1) {
                    if (tileMatrix[i-1, j] != 1 && tileMatrix[i, j-1] != 1) {
                        if (tileMatrix[i-1 ,j-1] == 1) {
                            AddSpriteFrame(back2x_1, i-1, j-1);
                        } else {
                            AddSpriteFrame(back1_4, i-1, j-1);
                        }
                    }
                    if (tileMatrix[i-1, j] != 1 && tileMatrix[i, j+1] != 1) {
                        if (tileMatrix[i-1, j+1] == 1) {
                            AddSpriteFrame(back2x_2, i-1, j);
                        } else {
                            AddSpriteFrame(back1_1, i-1, j);
                        }
                    }
                    // Right-side corners need the diagonal empty too. With tiles (i,j) and
                    // (i+1,j-1) filled, both would claim corner (i,j-1), and the left-side check
                    // of (i+1,j-1) already places back2x_2 there.
                    if (tileMatrix[i + 1, j] != 1 && tileMatrix[i, j - 1] != 1 && tileMatrix[i+1, j-1] != 1) {
                        AddSpriteFrame(back1_3, i, j - 1);
                    }
                    if (tileMatrix[i + 1, j] != 1 && tileMatrix[i, j + 1] != 1 && tileMatrix[i+1, j+1] != 1) {
                        AddSpriteFrame(back1_2, i, j);
                    }
                } else {
                    // Empty tile: an inner corner goes where two orthogonal neighbours and the
                    // diagonal between them are all filled; which back3 sprite is used depends on
                    // the side those tiles lie on.
                    if (tileMatrix[i - 1, j] == 1 && tileMatrix[i, j - 1] == 1 && tileMatrix[i - 1, j - 1] == 1 ) {
                        AddSpriteFrame(back3_2, i - 1, j - 1);
                    }
                    if (tileMatrix[i - 1, j] == 1 && tileMatrix[i, j + 1] == 1 && tileMatrix[i - 1, j + 1] == 1) {
                        AddSpriteFrame(back3_3, i - 1, j);
                    }
                    if (tileMatrix[i + 1, j] == 1 && tileMatrix[i, j - 1] == 1 && tileMatrix[i + 1, j - 1] == 1) {
                        AddSpriteFrame(back3_1, i, j - 1);
                    }
                    if (tileMatrix[i + 1, j] == 1 && tileMatrix[i, j + 1] == 1 && tileMatrix[i + 1, j + 1] == 1) {
                        AddSpriteFrame(back3_4, i, j);
                    }
                }
            }
        }

        // Edge passes. A run of n tiles with a gap on one side has n-1 corners inside it; the
        // corners at its ends were set above. A run over tileMatrix rows 2 to 4 gives frames at rows
        // 2 and 3. Jumping j to k skips the run, and the zero border makes sure the while stops.
        for (int i = 1; i <= Utility.MapWidth + 1; ++i) {
            // Left edges: runs of filled tiles in column i whose left neighbour is empty, with
            // frames on corner column i-1.
            for (int j = 1; j <= Utility.MapHeight+1; ++j) {
                int k = j;
                int counter = 0;
                while (tileMatrix[i, k] == 1 && tileMatrix[i-1, k] != 1) {
                    k = k + 1;
                    counter = counter + 1;
                }
                if (counter >= 2) {
                    for (int z = 1; z < counter; ++z)
                        AddSpriteFrame(back2_2, i-1, j-1+z);
                    // After j = k the loop's ++j resumes at k+1, skipping tile k, which has just
                    // ended the run.
                    j = k;
                } else {
                    //不加操作
                }
            }
        }
        for (int i = 1; i <= Utility.MapWidth + 1; ++i) {
            for (int j = 1; j <= Utility.MapHeight + 1; ++j) {
                int k = j;
                int counter = 0;
                // Right edges: empty tiles whose left neighbour is filled, which is the right side
                // of column i-1. Letting i reach MapWidth+1 finds the last real column's edge
                // against the border.
                while (tileMatrix[i, k] != 1 && tileMatrix[i-1, k] == 1) {
                    k = k + 1;
                    counter = counter + 1;
                }
                if (counter >= 2) {
                    for (int z = 1; z < counter; ++z)
                        AddSpriteFrame(back2_4, i-1, j - 1 + z);
                    j = k;
                } else {
                    //不加操作
                }
            }
        }
        for (int j = 1; j <= Utility.MapHeight+1; ++j) {
            for (int i = 1; i <= Utility.MapWidth + 1; ++i) {
                int k = i;
                int counter = 0;
                // Bottom edges: the same scan along rows, for filled tiles whose lower neighbour
                // j-1 is empty.
                while (tileMatrix[k, j] == 1 && tileMatrix[k, j-1] != 1) {
                    k = k + 1;
                    counter = counter + 1;
                }
                if (counter >= 2) {
                    for (int z = 1; z < counter; ++z)
                        AddSpriteFrame(back2_1, i-1 + z, j - 1);
                    i = k;
                } else {
                    //不加操作
                }
            }
        }
        for (int j = 1; j <= Utility.MapHeight+1; ++j) {
            for (int i = 1; i <= Utility.MapWidth + 1; ++i) {
                int k = i;
                int counter = 0;
                // Top edges: empty tiles just above filled ones; j reaching MapHeight+1 covers the
                // top of the highest row.
                while (tileMatrix[k, j] !=  1 && tileMatrix[k, j-1] == 1) {
                    k = k + 1;
                    counter = counter + 1;
                }
                if (counter >= 2) {
                    for (int z = 1; z < counter; ++z)
                        AddSpriteFrame(back2_3, i-1 + z, j - 1);
                    i = k;
                } else {
                    //不加操作
                }
            }
        }

        // Frames marked in this call are kept and their mark cleared for the next call; any frame
        // this call did not reach goes to the garbage pool and its slot is emptied.
        for (int i = 0; i < Utility.MapWidth + 2; ++i) {
            for (int j = 0; j < Utility.MapHeight + 2; ++j) {
                GroundFrame gf = groundFrameMatrix[i, j];
                if (gf != null) {
                    if (gf.updated == true) {
                        gf.updated = false;
                    } else {
                        ChipPoolManager.Instance.AddToGarbagePool(gf.gridFrame);
                        groundFrameMatrix[i, j] = null;
                    }
                }
            }
        }

    }
    private void AddSpriteFrame(Sprite pSprite, int pIndexi, int pIndexj) {
        // Sprites are compared by reference. If one call reaches a corner twice with different
        // sprites, the later sprite replaces the earlier object.
        GroundFrame gf = groundFrameMatrix[pIndexi, pIndexj];

        if (gf != null) {
            if (gf.sprite == pSprite) {
                gf.updated = true;
            } else {
                ChipPoolManager.Instance.AddToGarbagePool(gf.gridFrame);
                GameObject go = CreateSprite(pSprite, pIndexi, pIndexj);
                gf.sprite = pSprite;
                gf.updated = true;
                gf.gridFrame = go;
            }
        } else {
            GameObject go = CreateSprite(pSprite, pIndexi, pIndexj);
            groundFrameMatrix[pIndexi, pIndexj] = new GroundFrame(pSprite, go, true);
        }
    }

    private GameObject CreateSprite(Sprite pSprite, int pIndexi, int pIndexj) {
        // A new copy of the gridFrame template, parented to this layer so it takes on the scale
        // and position set in Start.
        GameObject go = Instantiate(gridFrame);
        go.transform.SetParent(gameObject.transform);
        Level level = DataCenter.Instance.CurrentLevel;
        // Centres the corner grid on the level's used area. For example, minWidth 0 and maxWidth 8
        // give centerX 4.5, so corner 0 sits 4.5 chip widths left of centre.
        float centerX = (level.maxWidth + level.minWidth + 1) / 2.0f;
        float centerY = (level.maxHeight + level.minHeight + 1) / 2.0f;
        // Corner index a lands at (a - center) chip widths, so with centerX 4.5 corner 5 sits half
        // a chip right of centre.
        float x = (pIndexi - centerX) * Utility.ChipWidthInWorldSpace;
        float y = (pIndexj - centerY) * Utility.ChipWidthInWorldSpace;
        go.transform.localPosition = new Vector3(x, y);
        go.transform.localScale = Vector3.one;
        go.GetComponent<SpriteRenderer>().sprite = pSprite;
        return go;
    }

    private ChipGround CreateGround(GroundType pType, int pIndexi, int pIndexj, Transform pParent, GameObject prefab) {
        // Placed at the precomputed position of its cell. GroundType is set from the request, so
        // granite records GROUND_WITH_GRANITE whichever prefab was picked.
        GameObject go = Instantiate(prefab);
        go.transform.SetParent(pParent);
        go.transform.localPosition = DataCenter.Instance.ChipPositionMatrix[pIndexi, pIndexj];
        go.transform.localScale = Vector3.one;
        ChipGround cg = go.GetComponent<ChipGround>();
        cg.GroundType = pType;
        return cg;
    }

    /// <summary>
    /// Per-corner record: sprite tells whether a new placement can keep the object, and updated
    /// marks frames placed during the current GenerateGroundFrame call.
    /// </summary>
    public class GroundFrame {
        public Sprite sprite;
        public bool updated;
        public GameObject gridFrame;

        public GroundFrame(Sprite pSprite, GameObject pGridFrame, bool pUpdated) {
            sprite = pSprite;
            gridFrame = pGridFrame;
            updated = pUpdated;
        }
    }

}
