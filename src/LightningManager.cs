/*
 * Manages the lightning bomb that builds up over a level. Init places a waiting lightning chip
 * under this object and sets the charge added per ChargeLightning call. Each call adds that charge
 * to the radial progress bar. When the bar reaches 100, the call picks a random eligible board
 * cell and flies the waiting chip there along a curved one-second path, then creates a new waiting
 * chip. While the flight runs, the target cell is held in BombGenerate status, and
 * IsLightningFlying reports true until the flight completes.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class LightningManager : MonoBehaviour
{
    public static LightningManager Instance;

    /// <summary>
    /// Offset along world Y and -Z of one chip width. It is scaled by a random factor to bend the
    /// flight path.
    /// </summary>
    private static Vector3 Delta1 = new Vector3(0, Utility.ChipWidthInWorldSpace, -Utility.ChipWidthInWorldSpace);
    /// <summary>
    /// Scale applied to the waiting chip under this object; it is reset to one once the chip lands
    /// on the board.
    /// </summary>
    private static float LightningScaleFactor = 75;

    /// <summary>
    /// Percent added per charge. For example, if toLightEnough is 10, each call adds 100/10 × 1.5 =
    /// 15, so the bar first overflows on the seventh call (105, carried over as 5).
    /// </summary>
    private float _chargeAmount;

    public GameObject LightningPrefab;

    /// <summary>
    /// The chip currently waiting to fly. It is replaced by a new instance each time one is
    /// launched.
    /// </summary>
    private ChipBomb _lightningChip;

    private bool _isLightningFlying = false;
    /// <summary>
    /// Reused list of eligible cells, stored as packed indices.
    /// </summary>
    private List<int> replaceAbleList = new List<int>();

    public ChipBomb LightningChip
    {
        get
        {
            return this._lightningChip;
        }
    }

    public bool IsLightningFlying
    {
        get
        {
            return this._isLightningFlying;
        }
        set
        {
            this._isLightningFlying = value;
        }
    }

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void Init()
    {
        GameObject lightningObject = GameObject.Instantiate(LightningPrefab);

        this._lightningChip = lightningObject.GetComponent<ChipBomb>();
        this._lightningChip.PlayGenerateAnimation = false;
        lightningObject.transform.SetParent(this.transform);
        lightningObject.transform.localScale = Vector3.one * LightningScaleFactor;
        lightningObject.transform.localPosition = Vector3.zero;

        // Init must run before ChargeLightning, which uses this charge and the waiting chip
        // created here.
        this._chargeAmount = 100 / DataCenter.Instance.CurrentLevel.toLightEnough * 1.5f;
    }

    public void HideLightningChip()
    {
        this._lightningChip.gameObject.SetActive(false);
    }

    public void ChargeLightning()
    {
        Cell[,] cellMatrix = DataCenter.Instance.CurrentLevel.cellMatrix;
        replaceAbleList.Clear();
            

        float newValue = ProgressBar.ProgressRadialBehaviour.Instance.Value + this._chargeAmount;
        if (newValue < 100)
        {
            ProgressBar.ProgressRadialBehaviour.Instance.Value = newValue;
            // Below the threshold, no flight starts from this call and the flag is cleared.
            this._isLightningFlying = false;
        }
        else
        {
            // The overflow above 100 carries into the next cycle instead of being dropped.
            ProgressBar.ProgressRadialBehaviour.Instance.Value = newValue - 100;

            Chip replaceChip = null;
            ChipBomb flyingChip = null;
            for (int j = 0; j < Utility.MapWidth; j++)
            {
                for (int i = 0; i < Utility.MapHeight; i++)
                {
                    // A cell is eligible if it exists and is reshufflable. It must also be empty,
                    // or hold a basic chip that is in normal status, movable, free of ice and
                    // reshufflable.
                    if (cellMatrix[j, i] != null && cellMatrix[j, i].existence && cellMatrix[j, i].reshufflable)
                    {
                        Chip chip = GameRoot.Instance.ChipsMatrixForShow[j, i];
                        if (chip != null)
                        {
                            if (chip.Category == ChipCategory.ChipBasic && chip.Status == Chip.ChipStatus.Normal && chip.Moveable() && chip.Ices <= 0 && chip.Reshufflable)
                            {
                                // Packs column j and row i into one integer as j * MapHeight + i.
                                // For example, with MapHeight 9, j = 2 and i = 4 give 22.
                                replaceAbleList.Add(j * Utility.MapHeight + i);
                            }
                        }
                        else
                        {
                            replaceAbleList.Add(j * Utility.MapHeight + i);
                        }
                    }
                }
            }


            // If no cell qualifies, the bar is still reduced by 100 and no chip flies.
            if (replaceAbleList.Count > 0)
            {
                int packedIndex = replaceAbleList[UnityEngine.Random.Range(0, replaceAbleList.Count)];
                // Unpacks the index: dividing gives the first matrix index (the column j) and the
                // remainder gives the row. For example, 22 / 9 = 2 and 22 % 9 = 4.
                int indexi = packedIndex / Utility.MapHeight;
                int indexj = packedIndex % Utility.MapHeight;
                replaceChip = GameRoot.Instance.ChipsMatrixForShow[indexi, indexj];
                
                flyingChip = this._lightningChip;
                flyingChip.CoordinateInShowMatrix.Set(indexi, indexj);
                // An occupied cell keeps its chip, marked BombGenerate, until the flight ends. An
                // empty cell is taken by the flying chip immediately, so nothing else fills it
                // meanwhile.
                if (replaceChip != null)
                {   
                    replaceChip.Status = Chip.ChipStatus.BombGenerate;
                }
                else
                {   
                    GameRoot.Instance.ChipsMatrixForShow[indexi, indexj] = flyingChip;
                    flyingChip.Status = Chip.ChipStatus.BombGenerate;
                }

                Vector3 startPos = flyingChip.transform.position;
                Vector3 endPos = GameRoot.Instance.transform.TransformPoint(DataCenter.Instance.ChipPositionMatrix[indexi, indexj]);
                // A random factor from 0 to 3 gives each flight a different curve.
                Vector3 midPos = startPos + LightningManager.Delta1 * UnityEngine.Random.Range(0f, 3f);

                Vector3[] path = {startPos, midPos, endPos};
                flyingChip.LightningFlyStart();
                this._isLightningFlying = true;

                Sequence seq = DOTween.Sequence();
                // A CatmullRom path through start, mid and end points over one second. The
                // OnComplete is attached to the sequence, so it runs when the whole flight
                // finishes.
                seq.Append(flyingChip.transform.DOPath(path, 1f, PathType.CatmullRom, PathMode.TopDown2D)).OnComplete(
                    () =>
                    {
                        this._isLightningFlying = false;
                        if (replaceChip != null)
                        {   
                            // The displaced chip is removed only on arrival, and the flying chip
                            // then takes its slot using the coordinates stored at launch.
                            replaceChip.RemoveFromGame();

                            GameRoot.Instance.ChipsMatrixForShow[flyingChip.CoordinateInShowMatrix.x, flyingChip.CoordinateInShowMatrix.y] = flyingChip;
                            flyingChip.Status = Chip.ChipStatus.Normal;
                            
                        }
                        else
                        {   
                            flyingChip.Status = Chip.ChipStatus.Normal;
                        }

                        flyingChip.StandStill();

                        // Reparenting to the board and resetting scale to one undoes the enlarged
                        // waiting-area scale.
                        flyingChip.transform.SetParent(GameRoot.Instance.transform);
                        flyingChip.transform.localScale = Vector3.one;
                        flyingChip.LightningFlyEnd();
                    });

                // A fresh waiting chip is created at once, while the previous one is still in
                // flight, so the next overflow always has a chip to launch.
                GameObject lightningObject = GameObject.Instantiate(LightningPrefab);

                this._lightningChip = lightningObject.GetComponent<ChipBomb>();
                this._lightningChip.PlayGenerateAnimation = false;
                lightningObject.transform.SetParent(this.transform);
                lightningObject.transform.localScale = Vector3.one * LightningScaleFactor;
                lightningObject.transform.localPosition = Vector3.zero;
            }
        }
    }
}
