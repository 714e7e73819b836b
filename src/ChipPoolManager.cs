/*
 * Recycles chip objects. AddToPool deactivates a chip, reparents it under this manager and queues
 * it by its type value; GetChip dequeues one and resets its status, or returns null. Only type
 * values 0 to 6 and 32 to 36 have queues, and chips of any other type go to the garbage list,
 * which ClearGarbagePool destroys. Instance is set in Awake and cleared in OnDestroy, and the
 * queues exist only once Start has run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
public class ChipPoolManager : MonoBehaviour
{
    public static ChipPoolManager Instance=null;
    private Queue<Chip>[] chipPool;
    private List<GameObject> garbagePool;

    void Awake()
    {
        ChipPoolManager.Instance=this;
    }

    void OnDestroy()
    {
        ChipPoolManager.Instance=null;
    }
    public Queue<Chip>[] ChipPool
    {
        get {
            return this.chipPool;
        }
    }
    public List<GameObject> GarbagePool
    {
        get {
            return this.garbagePool;
        }
    }
    void Start()
    {
        // 100 slots indexed by (int)ChipType; only 0 to 6 and 32 to 36 get a queue, and the rest
        // stay null.
        this.chipPool = new Queue<Chip>[100];
        for (int i = 0; i <= 6; i++)
        {
            this.chipPool[i] = new Queue<Chip>();
        }
        for (int j = 32; j <= 36; j++)
        {
            this.chipPool[j] = new Queue<Chip>();
        }
        this.garbagePool = new List<GameObject>();
    }

    public void AddToGarbagePool(GameObject tobj)
    {
        tobj.SetActive(false);
        tobj.transform.SetParent(base.transform);
        this.garbagePool.Add(tobj);
    }

    public void AddToPool(Chip tChip)
    {
        tChip.gameObject.SetActive(false);
        tChip.transform.SetParent(transform);
        // For example, a chip of type value 3 is queued, while one of type value 10 finds null and
        // goes to garbagePool instead.
        Queue<Chip> queue = this.chipPool[(int)tChip.type];
        if (queue != null)
        {
            queue.Enqueue(tChip);
        }
        else
        {
            this.garbagePool.Add(tChip.gameObject);
        }
    }

    public Chip GetChip(ChipType type)
    {
        Queue<Chip> queue = this.chipPool[(int)type];
        // A missing or empty queue gives null, so the caller gets no pooled chip and has to obtain
        // one elsewhere.
        if (queue != null && queue.Count > 0)
        {
            Chip chip = queue.Dequeue();
            chip.ResetChipStatus();
            return chip;
        }
        return null;
    }

    public void ClearGarbagePool()
    {
        for (int i = 0; i < this.garbagePool.Count; i++)
        {
            Object.Destroy(this.garbagePool[i]);
        }
        this.garbagePool.Clear();
        System.GC.Collect();
    }

    public void ClearChipPool()
    {
        // Walks the same index ranges that Start filled, so every queue visited here exists.
        for (int i = 0; i <= 6; i++)
        {
            Queue<Chip> queue = this.chipPool[i];
            foreach (Chip chip in queue)
            {
                Object.Destroy(chip.gameObject);
            }
            queue.Clear();
        }
        for (int j = 32; j <= 36; j++)
        {
            Queue<Chip> queue = this.chipPool[j];
            foreach (Chip chip in queue)
            {
                Object.Destroy(chip.gameObject);
            }
            queue.Clear();
        }
        System.GC.Collect();
    }
}
