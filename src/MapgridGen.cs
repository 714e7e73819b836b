/*
 * Builds the board background from the current level's cell matrix. Filled cells get checkerboard
 * block sprites, and the outline of the filled area gets frame sprites chosen from neighbour
 * patterns. Corners come first, then straight runs of edge found by scanning columns and rows.
 * Frames sit on the points between cells, so they are placed half a chip off the block grid. After
 * building, Start scales the whole object by the shared scale factor and moves it to the map
 * centre.
 */
using UnityEngine;

public class MapgridGen : MonoBehaviour {
    public GameObject gridFrame;
    public GameObject gridBlock;
    public Sprite gridBlock1;
    public Sprite gridBlock2;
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

    private Level currentLevel = null;

    private void Start() {
        // This field is set before GenerateGrid because both sprite helpers read the level bounds
        // from it.
        currentLevel = DataCenter.Instance.CurrentLevel;
        GenerateGrid();
        float scale = DataCenter.Instance.ScaleFactor;
        gameObject.transform.localScale = new Vector3(scale, scale, 1);
        gameObject.transform.localPosition = DataCenter.Instance.MapCenterPoint;
    }

    private void GenerateGrid() {
        Cell[,] cellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;
        int i, j;
        // The matrix is padded by one cell on each side: cell (i, j) is stored at (i + 1, j + 1)
        // and the border stays 0. Every neighbour read below at index - 1 or + 1 therefore stays
        // in range and counts as empty.
        int[,] paddedMatrix = new int[Utility.MapWidth + 2, Utility.MapHeight + 2];
        // initial paddedMatrix
        for (i = 0; i < Utility.MapWidth; i++) {
            for (j = 0; j < Utility.MapHeight; j++) {
                if (cellMatrix[i, j] == null || !cellMatrix[i, j].existence) {
                    paddedMatrix[i + 1, j + 1] = 0;
                } else {
                    paddedMatrix[i + 1, j + 1] = 1;
                }
            }
        }

        // add block
        Sprite sprite = null;
        // Blocks alternate by parity. When i and j are both odd or both even the block gets
        // gridBlock2, otherwise gridBlock1, so (1, 1) is gridBlock2 and (2, 1) is gridBlock1.
        for (i = 1; i < Utility.MapWidth + 1; i++) {
            for (j = 1; j < Utility.MapHeight + 1; j++) {
                if (paddedMatrix[i, j] == 1) {
                    if (i % 2 == 0) {
                        if (j % 2 == 0) {
                            sprite = gridBlock2;
                        } else {
                            sprite = gridBlock1;
                        }
                    } else {
                        if (j % 2 == 0) {
                            sprite = gridBlock1;
                        } else {
                            sprite = gridBlock2;
                        }
                    }
                    AddSpriteBlock(sprite, i, j);
                }
            }
        }

        // add Frame
        for (i = 1; i < Utility.MapWidth + 1; i++) {
            for (j = 1; j < Utility.MapHeight + 1; j++) {
                if (paddedMatrix[i, j] == 1) {
                    // left-bottom
                    if (paddedMatrix[i - 1, j] != 1 && paddedMatrix[i, j - 1] != 1) {
                        if (paddedMatrix[i - 1, j - 1] == 1) {
                            AddSpriteFrame(back2x_1, i - 1, j - 1);
                        } else {
                            AddSpriteFrame(back1_4, i - 1, j - 1);
                        }
                    }
                    // left-up
                    if (paddedMatrix[i - 1, j] != 1 && paddedMatrix[i, j + 1] != 1) {
                        if (paddedMatrix[i - 1, j + 1] == 1) {
                            AddSpriteFrame(back2x_2, i - 1, j);
                        } else {
                            AddSpriteFrame(back1_1, i - 1, j);
                        }
                    }
                    // right-bottom
                    if (paddedMatrix[i + 1, j] != 1 && paddedMatrix[i, j - 1] != 1 && paddedMatrix[i + 1, j - 1] != 1) {
                        AddSpriteFrame(back1_3, i, j - 1);
                    }
                    // right-up
                    if (paddedMatrix[i + 1, j] != 1 && paddedMatrix[i, j + 1] != 1 && paddedMatrix[i + 1, j + 1] != 1) {
                        AddSpriteFrame(back1_2, i, j);
                    }
                } else {
                    // An empty cell whose two side neighbours and the diagonal between them are
                    // all filled sits in an inner corner. For example, filled left, lower and
                    // lower-left cells put back3_2 at this cell's lower-left corner.
                    if (paddedMatrix[i - 1, j] == 1 && paddedMatrix[i, j - 1] == 1 && paddedMatrix[i - 1, j - 1] == 1) {
                        AddSpriteFrame(back3_2, i - 1, j - 1);
                    }
                    if (paddedMatrix[i - 1, j] == 1 && paddedMatrix[i, j + 1] == 1 && paddedMatrix[i - 1, j + 1] == 1) {
                        AddSpriteFrame(back3_3, i - 1, j);
                    }
                    if (paddedMatrix[i + 1, j] == 1 && paddedMatrix[i, j - 1] == 1 && paddedMatrix[i + 1, j - 1] == 1) {
                        AddSpriteFrame(back3_1, i, j - 1);
                    }
                    if (paddedMatrix[i + 1, j] == 1 && paddedMatrix[i, j + 1] == 1 && paddedMatrix[i + 1, j + 1] == 1) {
                        AddSpriteFrame(back3_4, i, j);
                    }
                }
            }
        }

        // edge
        i = 1;
        // Walks each column for runs of filled cells whose left neighbour is empty and puts
        // back2_2 on the joints between cells in a run. A run over rows 2 to 4 gives count 3 and
        // frames at (i - 1, 2) and (i - 1, 3). A single cell has no joint, which is why count must
        // be at least 2; the ends of a run get the corner sprites above.
        for (i = 1; i <= Utility.MapWidth + 1; i++) {
            int tempj, count;
            for (j = 1; j <= Utility.MapHeight + 1; j++) {
                tempj = j;
                count = 0;
                while (paddedMatrix[i, tempj] == 1 && paddedMatrix[i - 1, tempj] != 1) { // 当前块为黑块且左边为白块
                    tempj++;
                    count++;
                }
                if (count >= 2) {
                    for (int x = 1; x < count; x++) {
                        AddSpriteFrame(back2_2, i - 1, j - 1 + x);
                    }
                    // Setting j to tempj skips the run. The loop's j++ then also passes tempj,
                    // which already failed the while test.
                    j = tempj;
                }
            }
        }

        // edge  黑块且右边为白块
        i = 1;
        // Columns go up to MapWidth + 1 so that the right edge of the last real column is found
        // through the padding column. Frames are placed at i - 1, on the filled column's right
        // side.
        for (i = 1; i <= Utility.MapWidth + 1; i++) {
            int tempj, count;
            for (j = 1; j <= Utility.MapHeight + 1; j++) {
                tempj = j;
                count = 0;
                while (paddedMatrix[i, tempj] != 1 && paddedMatrix[i - 1, tempj] == 1) { // 当前块为白块且左边为黑块
                    tempj++;
                    count++;
                }
                if (count >= 2) {
                    for (int x = 1; x < count; x++) {
                        AddSpriteFrame(back2_4, i - 1, j - 1 + x);
                    }
                    j = tempj;
                }
            }
        }

        // 黑块且上方为白
        j = 1;
        // This is the same run search along rows. Filled cells with an empty cell below get
        // back2_1 on their bottom edge, and the next pass puts back2_3 on the top edge of filled
        // cells lying under an empty one.
        for (j = 1; j <= Utility.MapHeight + 1; j++) {
            int tempi, count;
            for (i = 1; i <= Utility.MapWidth + 1; i++) {
                tempi = i;
                count = 0;
                while (paddedMatrix[tempi, j] == 1 && paddedMatrix[tempi, j - 1] != 1) {
                    tempi++;
                    count++;
                }
                if (count >= 2) {
                    for (int x = 1; x < count; x++) {
                        AddSpriteFrame(back2_1, i - 1 + x, j - 1);
                    }
                    i = tempi;
                }
            }
        }
        // 黑块且下方为白
        j = 1;
        for (j = 1; j <= Utility.MapHeight + 1; j++) {
            int tempi, count;
            for (i = 1; i <= Utility.MapWidth + 1; i++) {
                tempi = i;
                count = 0;
                while (paddedMatrix[tempi, j] != 1 && paddedMatrix[tempi, j - 1] == 1) {
                    tempi++;
                    count++;
                }
                if (count >= 2) {
                    for (int x = 1; x < count; x++) {
                        AddSpriteFrame(back2_3, i - 1 + x, j - 1);
                    }
                    i = tempi;
                }
            }
        }
    }

    private void AddSpriteFrame(Sprite pSprite, int pIndexi, int pIndexj) {
        GameObject go = Instantiate(gridFrame);
        go.transform.SetParent(gameObject.transform);
        // Positions are centred on the level's used bounds, and frames use + 1 where blocks use +
        // 2. For example, cells spanning columns 0 to 8 give a block X of 5, so padded column 5
        // (the middle cell, 4) lands at x = 0. The frame X of 4.5 puts frame column 4 at -0.5
        // chips, on that block's left edge.
        float X = (currentLevel.maxWidth + currentLevel.minWidth + 1f) / 2f;
        float Y = (currentLevel.maxHeight + currentLevel.minHeight + 1f) / 2f;
        float x = (pIndexi - X) * Utility.ChipWidthInWorldSpace;
        float y = (pIndexj - Y) * Utility.ChipWidthInWorldSpace;
        go.transform.localPosition = new Vector3(x, y);
        go.transform.localScale = Vector3.one;
        go.GetComponent<SpriteRenderer>().sprite = pSprite;
    }

    private void AddSpriteBlock(Sprite pSprite, int pIndexi, int pIndexj) {
        GameObject go = Instantiate(gridBlock);
        go.transform.SetParent(gameObject.transform);
        float X = (currentLevel.maxWidth + currentLevel.minWidth + 2f) / 2f;
        float Y = (currentLevel.maxHeight + currentLevel.minHeight + 2f) / 2f;
        float x = (pIndexi - X) * Utility.ChipWidthInWorldSpace;
        float y = (pIndexj - Y) * Utility.ChipWidthInWorldSpace;
        go.transform.localPosition = new Vector3(x, y);
        go.transform.localScale = Vector3.one;
        go.GetComponent<SpriteRenderer>().sprite = pSprite;
    }
}
