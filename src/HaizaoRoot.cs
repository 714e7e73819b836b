/*
 * Controls seaweed spreading. IncreaseCounter counts steps while any seaweed exists and sets
 * Active after two; Expand then gathers every possible growth into a packed list, picks one at
 * random, has that chip grow and resets the count. Expand clears Active when fewer than two steps
 * have passed or nothing can grow. The counters are static and outlive this object; Reset clears
 * the step count.
 */
using UnityEngine;

public class HaizaoRoot : MonoBehaviour {
    public static HaizaoRoot Instance;

    public static int ExpandCounter;    //膨胀步数计数
    public static int HaizaoCounter = 0;    //全场海藻的数目

    private bool active = false;
    public bool Active {
        get { return active; }
        set { active = value; }
    }

    /// <summary>
    /// Room for four packed moves per cell, one for each direction, so even a board full of seaweed
    /// fits.
    /// </summary>
    private int[] ExpandArray = new int[Utility.MapWidth * Utility.MapHeight * 4];
    private int ExpandArraySize;

    private void Awake() {
        Instance = this;
        HaizaoCounter = 0;
    }

    private void OnDestroy() {
        Instance = null;
        HaizaoCounter = 0;
    }

    public static void Reset() {
        ExpandCounter = 0;
    }

    // Use this for initialization
    void Start () {
        float sf = DataCenter.Instance.ScaleFactor;
        gameObject.transform.localScale = new Vector3(sf, sf, 1);
        gameObject.transform.localPosition = DataCenter.Instance.MapCenterPoint;
    }
	
    public void Expand() {
        Cell[,] cellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;
        if (ExpandCounter >= 2) {
            ExpandArraySize = 0;
            for (int i = 0; i < Utility.MapWidth; ++i) {
                for (int j = 0; j < Utility.MapHeight; ++j) {
                    Chip chip = GameRoot.Instance.ChipsMatrixForShow[i, j];
                    Chip ChipL = i - 1 >= 0 ? GameRoot.Instance.ChipsMatrixForShow[i - 1, j] : null;
                    Chip ChipR = i + 1 < Utility.MapWidth ? GameRoot.Instance.ChipsMatrixForShow[i + 1, j] : null;
                    Chip ChipU = j + 1 < Utility.MapHeight ? GameRoot.Instance.ChipsMatrixForShow[i, j + 1] : null;
                    Chip ChipD = j - 1 >= 0 ? GameRoot.Instance.ChipsMatrixForShow[i, j - 1] : null;
                    // A neighbour qualifies when its cell exists and it holds no chip, or a
                    // swappable basic chip without a jellyfish cell; && binds tighter than ||, so
                    // an empty neighbour needs no further test.
                    if (chip != null && chip.type == ChipType.Haizao) {
                        if (i - 1 >= 0 && cellMatrix[i - 1, j] != null && cellMatrix[i - 1, j].existence) {   //左侧有细胞
                            if (ChipL == null || ChipL.category == ChipCategory.ChipBasic && ((ChipBasic)ChipL).JellyfishCell == null && ChipL.Swapable()) {
                                // Each move is packed as (i*MapHeight+j)*10 plus a direction code:
                                // up 0, left 1, right 2, down 3.
                                ExpandArray[ExpandArraySize++] = (i * Utility.MapHeight + j) * 10 + 1;
                            }
                        }
                        if (j + 1 < Utility.MapHeight && cellMatrix[i, j + 1] != null && cellMatrix[i, j + 1].existence) {   //上侧有细胞
                            if (ChipU == null || ChipU.category == ChipCategory.ChipBasic && ((ChipBasic)ChipU).JellyfishCell == null && ChipU.Swapable()) {
                                ExpandArray[ExpandArraySize++] = (i * Utility.MapHeight + j) * 10;
                            }
                        }
                        if (i + 1 < Utility.MapWidth && cellMatrix[i + 1, j] != null && cellMatrix[i + 1, j].existence) {   //右侧有细胞
                            if (ChipR == null || ChipR.category == ChipCategory.ChipBasic && ((ChipBasic)ChipR).JellyfishCell == null && ChipR.Swapable()) {
                                ExpandArray[ExpandArraySize++] = (i * Utility.MapHeight + j) * 10 + 2;
                            }
                        }
                        if (j - 1 >= 0 && cellMatrix[i, j - 1] != null && cellMatrix[i, j - 1].existence) {   //下侧有细胞
                            if (ChipD == null || ChipD.category == ChipCategory.ChipBasic && ((ChipBasic)ChipD).JellyfishCell == null && ChipD.Swapable()) {
                                ExpandArray[ExpandArraySize++] = (i * Utility.MapHeight + j) * 10 + 3;
                            }
                        }
                    }
                }
            }
            if (ExpandArraySize == 0) {
                //没有可以扩展的细胞
                active = false;
                return;
            }
            // Decoding reverses the packing: with MapHeight 9, cell (2,3) growing right packs to
            // 212, and 212/10/9 = 2, 21%9 = 3, 212%10 = 2. The code is cast straight to
            // MoveDirection, so it depends on that enum using these values.
            int packedMove = ExpandArray[Random.Range(0, ExpandArraySize)];
            int si = packedMove / 10 / Utility.MapHeight;
            int sj = (packedMove / 10) % Utility.MapHeight;
            MoveDirection dir = (MoveDirection)(packedMove % 10);
            ((ChipHaizao)GameRoot.Instance.ChipsMatrixForShow[si, sj]).Expand(dir);
            ExpandCounter = 0;
        } else {
            //还没满足2步骤计数
            active = false;
        }
    }

    public void IncreaseCounter() {
        // Steps taken while the board has no seaweed are not counted.
        if (HaizaoCounter > 0) {
            ++ExpandCounter;
            if (ExpandCounter >= 2) {
                active = true;
            }
        }
    }
}
