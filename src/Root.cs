/*
 * Singleton for the main game UI root. CreateGameMainRoot builds it from the Prefab/UI/root
 * resource and places it 30 units up. OnOutStage destroys it, and OnDestroy then clears the chip
 * pool's garbage, when a pool exists, and drops the static reference.
 */
using UnityEngine;

public class Root : MonoBehaviour {
    public static Root Instance;

    private void Awake() {
        Instance = this;
    }

    private void OnDestroy() {
        if (ChipPoolManager.Instance != null) {
            ChipPoolManager.Instance.ClearGarbagePool();
        }
        Instance = null;
    }

    public void Hide() {
        gameObject.GetComponent<Animator>().Play("GameRootHide");
    }

    public static void CreateGameMainRoot() {
        GameObject pfb = Resources.Load("Prefab/UI/root") as GameObject;
        GameObject go = Instantiate(pfb);
        Root rootUIManager = go.GetComponent<Root>();
        rootUIManager.transform.localScale = Vector3.one;
        rootUIManager.transform.localPosition = new Vector3(0f, 30.0f, 0f);
    }

    public void OnStage() {
    }

    public void OnOutStage() {
        Destroy(gameObject);
    }
}
