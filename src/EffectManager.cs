/*
 * Plays pooled particle effects, lightning arcs, shock waves and flying pickups for the board, and
 * is reached through the static Instance set in Awake. Start fills one queue per effect type and a
 * shared queue of lightning arcs. PlayEffect takes a wrapper from its type's queue, or makes a new
 * one when that queue is empty. Bomb explosions combine a shock wave, an effect, a tone and some
 * charge stars. Each star flies along a three-point DOTween path to the lightning chip or to a
 * collect item, and a completion callback updates game state there.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DigitalRuby.LightningBolt;

public class EffectManager : MonoBehaviour
{
	/// <summary>
	/// Read by effect index, as (int)EffectType, so the entries must follow the enum order and
	/// reach at least the highest type played, or MakeEffectWrapper throws
	/// IndexOutOfRangeException.
	/// </summary>
	public float[] effectDurationArray;
	/// <summary>
	/// Indexed the same way as effectDurationArray; each entry is the prefab cloned for that effect
	/// type.
	/// </summary>
	public ParticleWrapper[] effectPrefabArray;
	
	public LightningBoltScript LightningPrefab;
	
	/// <summary>
	/// One queue per effect type, created on first use by MakeEffectWrapper; PlayEffect dequeues
	/// from it.
	/// </summary>
	private Dictionary<EffectType, Queue<ParticleWrapper>> effectDictionary = new Dictionary<EffectType, Queue<ParticleWrapper>>();
	private Queue<LightningBoltScript> LightningArcQueue = new Queue<LightningBoltScript>();
	
	/// <summary>
	/// Computed once at static initialization from Utility.ChipWidthInWorldSpace, so later changes
	/// to that value are not seen here.
	/// </summary>
	static Vector3 OneChipUp = new Vector3(0, Utility.ChipWidthInWorldSpace, 0);
	/// <summary>
	/// World units per second used in every flight-duration formula below.
	/// </summary>
	static float StarFlySpeed = 13f;
	
	static int PreloadBasicEffectCapacity = 20;
	static int PreloadEffectCapacity = 5;
	static int LightningArcCapacity = 50;
	
	public enum EffectType {
		BasicMatch,
		GemStone,
		ChipExplode,
		BombGenerate,
		YanhuaExplosion,
		PutongExplosion,
		DingshiExplosion,
		YuanzidanExplosion,
		ShandianExplosion,
		ChargeDiamond,
		ChargeLightning,
		SnowPop,
		GroundBroken,
		ShellBroken,
		GraniteBroken,
		IceBroken,
		LockBroken,
		BoxBroken1,
		BoxBroken2,
		BoxBroken3,
		MoshuiBroken,
		TrashBroken,
		HaixingBroken
	}
	
	public static EffectManager Instance;
	
	/// <summary>
	/// Static, so it survives across instances; Awake resets it to zero for each new manager.
	/// </summary>
	public static int ExplosionCounter = 0;
	
	#region init
	void Awake()
	{
		Instance = this;
		ExplosionCounter = 0;
	}
	
	void OnDestroy()
	{
		Instance = null;
	}

	/// <summary>
	/// Preloads 5 wrappers for each bomb and charge type, 20 for each of the three per-cell effect
	/// types, and 50 arcs. SnowPop and the broken-tile types get no preload and start with an empty
	/// queue on first play.
	/// </summary>
	void Start ()
	{
		for (int i = 0; i < PreloadEffectCapacity; ++i) {
			MakeEffectWrapper(EffectType.BombGenerate, true);
			MakeEffectWrapper(EffectType.YanhuaExplosion, true);
			MakeEffectWrapper(EffectType.PutongExplosion, true);
			MakeEffectWrapper(EffectType.DingshiExplosion, true);
			MakeEffectWrapper(EffectType.YuanzidanExplosion, true);
			MakeEffectWrapper(EffectType.ShandianExplosion, true);
			MakeEffectWrapper(EffectType.ChargeDiamond, true);
			MakeEffectWrapper(EffectType.ChargeLightning, true);
		}
		
		for (int i = 0; i < PreloadBasicEffectCapacity; ++i) {
			MakeEffectWrapper(EffectType.BasicMatch, true);
			MakeEffectWrapper(EffectType.GemStone, true);
			MakeEffectWrapper(EffectType.ChipExplode, true);
		}
		
		
		// Hands the arc queue to LightningBoltScript through its static field, so code on the bolt
		// side can reach the same pool this class dequeues from.
		LightningBoltScript.ScriptQueue = LightningArcQueue;
		
		for (int i = 0; i < LightningArcCapacity; ++i) {
			LightningBoltScript arc = Instantiate(LightningPrefab);
			// Arcs are parented to this object's parent, not to this object, matching the fallback
			// path in PlayLightningEffect.
			arc.transform.SetParent(transform.parent);
			arc.transform.localScale = Vector3.one;
			arc.gameObject.SetActive(false);
			LightningArcQueue.Enqueue(arc);
		}
	}
	
	
	/// <summary>
	/// Gets or creates the queue for the type, then clones the prefab at that type's index and
	/// gives it the duration at the same index. The clone receives the queue and the flag through
	/// Init. Start passes true for every preload, while PlayEffect's fallback leaves it false, so
	/// Init's handling of the flag decides whether a fresh instance starts inside the pool.
	/// </summary>
	ParticleWrapper MakeEffectWrapper(EffectType et, bool enqueue = false)
	{
		ParticleWrapper particle = null;
		// These defaults are always overwritten by the array reads below.
		float duration = 3f;
		Queue<ParticleWrapper> queue = null;

		if (effectDictionary.ContainsKey(et)) {
			queue = effectDictionary[et];
		} else {
			queue = new Queue<ParticleWrapper>();
			effectDictionary.Add(et, queue);
		}
		particle = effectPrefabArray[(int)et];
		duration = effectDurationArray[(int)et];

		ParticleWrapper wrapper = Instantiate(particle);
		wrapper.transform.SetParent(transform);
		wrapper.transform.localScale = Vector3.one;
		wrapper.Init(queue, enqueue);
		wrapper.SetDuration(duration);
		return wrapper;
	}

	#endregion
	
	#region PlayEffect
	public void PlayBasicMatchEffect( int i , int j) {
		PlayEffect(EffectType.BasicMatch, DataCenter.Instance.ChipPositionMatrix[i,j]);
	}
	
	public void PlayGemStoneEffect(int i, int j) {
		PlayEffect(EffectType.GemStone, DataCenter.Instance.ChipPositionMatrix[i,j]);
	}
	
	public void PlayChipExplodeEffect( int i , int j) {
		PlayEffect(EffectType.ChipExplode, DataCenter.Instance.ChipPositionMatrix[i,j]);
	}
	
	public void PlayBombGenerateEffect(Vector3 position) {
		PlayEffect(EffectType.BombGenerate, position);
	}
	
	public void PlaySnowPopEffect(int i, int j) {
		PlayEffect(EffectType.SnowPop, DataCenter.Instance.ChipPositionMatrix[i,j]);
	}
	
	/// <summary>
	/// Reuses a pooled arc when one is queued and activates it. A newly instantiated arc is not
	/// activated here, so it keeps the prefab's active state. The caller gets the bolt with both
	/// endpoints set.
	/// </summary>
	public LightningBoltScript PlayLightningEffect(GameObject start, GameObject end) {
		LightningBoltScript bolt = null;
		if (LightningArcQueue.Count > 0) {
			bolt = LightningArcQueue.Dequeue();
			bolt.gameObject.SetActive(true);
		} else {
			bolt = Instantiate(LightningPrefab);
			bolt.transform.SetParent(transform.parent);
			bolt.transform.localScale = Vector3.one;
		}
		
		bolt.StartObject = start;
		bolt.EndObject = end;
		return bolt;
	}
	#endregion
	
	#region Bomb Explosion
	/// <summary>
	/// The shock wave takes the chip's world position, while the particle effect is placed at its
	/// localPosition.
	/// </summary>
	public void PlayFireworkHitEffect(Chip pChip)
	{
		PlayShockWave(pChip.transform.position, 0.3f, 0.4f, 0.008f, 0.05f);
		PlayEffect(EffectType.YanhuaExplosion, pChip.transform.localPosition);
	}
	
	public void PlayFireworkHitEffectWhenChipIsNull(Vector3 worldPosition, Vector3 localPosition) {
		PlayShockWave(worldPosition, 0.3f, 0.4f, 0.008f, 0.05f);
		PlayEffect(EffectType.YanhuaExplosion, localPosition);
	}
	
	/// <summary>
	/// Shock-wave radius and amplitude grow from FireCracker to Nuke, and the base charge stars go
	/// 1, 2, 3, 4. Lighting gets a larger wave, no tone and no base star. Any other chip type plays
	/// nothing, but it still counts an explosion and gets the chain stars.
	/// </summary>
	public void PlayBombExplosionEffect(Chip pChip, Vector3 position, int chainBombCount)
	{
		float waveSize = 0.05f;
		switch(pChip.type) {
		
		case ChipType.FireCracker:
			PlayShockWave(pChip.transform.position, 0.3f, 0.4f, 0.02f, waveSize);
			PlayEffect(EffectType.YanhuaExplosion, position);
			ChargeLightning(pChip.gameObject);
			
			AudioManager.Instance.PlayTone(ToneType.bomb1);
			break;
			
		case ChipType.Bomb:
			PlayShockWave(pChip.transform.position, 0.6f, 0.35f, 0.03f, waveSize);
			PlayEffect(EffectType.PutongExplosion, position);
			ChargeLightning(pChip.gameObject);
			ChargeLightning(pChip.gameObject);
			AudioManager.Instance.PlayTone(ToneType.bomb2);
			break;
			
		case ChipType.Dynamite:
			PlayShockWave(pChip.transform.position, 1.0f, 0.3f, 0.04f, waveSize);
			PlayEffect(EffectType.DingshiExplosion, position);
			ChargeLightning(pChip.gameObject);
			ChargeLightning(pChip.gameObject);
			ChargeLightning(pChip.gameObject);
			AudioManager.Instance.PlayTone(ToneType.bomb3);
			break;
			
		case ChipType.Nuke:
			PlayShockWave(pChip.transform.position, 1.5f, 0.2f, 0.06f, waveSize);
			PlayEffect(EffectType.YuanzidanExplosion, position);
			ChargeLightning(pChip.gameObject);
			ChargeLightning(pChip.gameObject);
			ChargeLightning(pChip.gameObject);
			ChargeLightning(pChip.gameObject);
			AudioManager.Instance.PlayTone(ToneType.bomb4);
			break;
			
		case ChipType.Lighting:
			PlayShockWave(pChip.transform.position, 3.0f, 0.2f, 0.09f, 0.09f);
			PlayEffect(EffectType.ShandianExplosion, position);
			break;
		}
		
		EffectManager.ExplosionCounter++;
		
		// The chain is counted from 3, so each value of chainBombCount above 2 adds one more charge
		// star. A value of 2 or less adds none.
		for (int i = 3; i <= chainBombCount; ++i)
		{
			ChargeLightning(pChip.gameObject);
		}
	}

	public void PlayShockWave(Vector3 position, float radius, float speed, float amplitude, float waveSize)
	{
		ShockWave.Get().StartIt(position, radius, speed, amplitude, waveSize);
	}
	
	/// <summary>
	/// A wrapper taken from the queue is not re-enqueued here; returning it to the pool is outside
	/// this method. When the queue is missing or empty, a new wrapper is made and played at once.
	/// </summary>
	public GameObject PlayEffect(EffectType eType, Vector3 position)
	{
		Queue<ParticleWrapper> queue = null;
		if (effectDictionary.ContainsKey(eType)) {
			queue = effectDictionary[eType];
			if (queue.Count > 0) {
				var particle = queue.Dequeue();
				particle.Play(position);
				return particle.gameObject;
			}
		}
		
		var newInstance = MakeEffectWrapper(eType);
		newInstance.Play(position);
		
		return newInstance.gameObject;
	}
	#endregion
	
	#region ChargeLightning
	public void ChargeLightning(GameObject pBomb)
	{
		// No stars fly once the mission is complete, so LightningManager is not charged after that
		// point.
		if (LevelInfoWrapper.Instance.MissionComplete) return;

		Vector3 startPos = pBomb.transform.position;
		// The control point sits 0 to 3 chip widths above the bomb, picked at random, so stars
		// from the same bomb take different arcs.
		Vector3 middlePos = startPos + OneChipUp * Random.Range(0f, 3f);
		
		Vector3 lightningPos = LightningManager.Instance.LightningChip.transform.position;
		
		float distance = Vector3.Distance(startPos, lightningPos);
		// The duration is 1 + d·(1/13 − 1/20), so it grows slowly with distance. For example, d =
		// 10 gives 0.769 + 0.5 ≈ 1.27 s, and d = 20 gives ≈ 1.54 s.
		float duration = distance / StarFlySpeed + (1f - distance/20f);
		
		var star =  PlayEffect(EffectType.ChargeLightning, startPos);
		star.transform.localScale = Vector3.one;
		star.transform.position = startPos;
		
		Vector3[] path = {startPos, middlePos, lightningPos};
		
		// Set before the tween starts. This method only sets the flag; it never clears it.
		LightningManager.Instance.IsLightningFlying = true;
		
		Sequence s = DOTween.Sequence();
		// The callback is appended after the path tween, so LightningManager.ChargeLightning runs
		// only when the star arrives. The star is then deactivated without being reparented.
		s.Append(star.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.TopDown2D, 10).SetEase(Ease.InSine))
		 .AppendCallback(LightningManager.Instance.ChargeLightning)
		 .OnComplete(()=>{star.SetActive(false);});
	}
	#endregion
	
	#region Collection
	public void CollectionDiamond(GameObject pDiamond)
	{
		Vector3 startPos = pDiamond.transform.position;
		
		CollectItem collectItem = LevelInfoWrapper.Instance.GetCollectItem(CollectItemType.Diamond);
		Vector3 endPos = collectItem.transform.position;
		Vector3 normalized = (endPos  - startPos).normalized;
		
		// interPos is the midpoint of the straight line from the diamond to the collect item.
		Vector3 interPos = startPos + normalized * Vector3.Distance(endPos, startPos) * 0.5f;
		
		Vector3 middlePos;
		
		// Random.Range with integers excludes the upper bound, so this gives 0 or 1. The path bows
		// two chip widths to the left or right of the midpoint, rotated ±90° about z.
		if (Random.Range(0, 2) == 0) {
			middlePos = Quaternion.Euler(0, 0, 90) * normalized * Utility.ChipWidthInWorldSpace * 2 + interPos;
		} else {
			middlePos = Quaternion.Euler(0, 0, -90) * normalized * Utility.ChipWidthInWorldSpace * 2 + interPos;
		}
		
		
		// Uses the straight-line distance. The Haixing and Shuimu versions use the length of both
		// legs through the control point instead.
		float distance = Vector3.Distance(startPos, endPos);
		float duration = distance / StarFlySpeed + (1f - distance/20f);
		
		var star =  PlayEffect(EffectType.ChargeDiamond, startPos);
		// The star is parented to the diamond, which is the object that flies, so the star follows
		// it along the path.
		star.transform.SetParent(pDiamond.transform);
		star.transform.localPosition = Vector3.zero;
		star.transform.localScale = Vector3.one;

		Vector3[] path = {startPos, middlePos, endPos};
		
		collectItem.ChargeFlying = true;
		AudioManager.Instance.PlayTone(ToneType.target_fly);
		
		Sequence flyingSequence = DOTween.Sequence();
		flyingSequence.Append(pDiamond.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.TopDown2D, 10).SetEase(Ease.InQuad))
		 .OnComplete(()=>{	
			// The star is moved back under GameRoot before the diamond goes to the garbage pool,
			// so it is not pooled along with the diamond.
			star.transform.SetParent(GameRoot.Instance.transform);
			star.SetActive(false);
			ChipPoolManager.Instance.AddToGarbagePool(pDiamond);
			LevelInfoWrapper.Instance.DoCollectItem(CollectItemType.Diamond);
		});
	}
	
	/// <summary>
	/// Follows the same flow as CollectionDiamond, but its control point is 0 to 3 chip widths
	/// straight up, and it uses InSine easing.
	/// </summary>
	public void CollectionHaixing(GameObject pHaixing)
	{
		Vector3 startPos = pHaixing.transform.position;
		
		Vector3 middlePos = startPos + OneChipUp * Random.Range(0f, 3f);
		
		CollectItem collectItem = LevelInfoWrapper.Instance.GetCollectItem(CollectItemType.Haixing);
		Vector3 endPos = collectItem.transform.position;
		
		// The distance is measured through the control point. For example, legs of 2 and 8 give d
		// = 10 and about 1.27 s.
		float distance = Vector3.Distance(startPos, middlePos) + Vector3.Distance(middlePos, endPos);
		float duration = distance / StarFlySpeed + (1f - distance/20f);
		
		var star =  PlayEffect(EffectType.ChargeDiamond, startPos);
		star.transform.SetParent(pHaixing.transform);
		star.transform.localPosition = Vector3.zero;
		star.transform.localScale = Vector3.one;

		Vector3[] path = {startPos, middlePos, endPos};
		
		collectItem.ChargeFlying = true;
		AudioManager.Instance.PlayTone(ToneType.target_fly);
		
		Sequence flyingSequence = DOTween.Sequence();
		flyingSequence.Append(pHaixing.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.TopDown2D, 10).SetEase(Ease.InSine))
		 .OnComplete(()=>{
			star.transform.SetParent(GameRoot.Instance.transform);
			star.SetActive(false);
			ChipPoolManager.Instance.AddToGarbagePool(pHaixing);
			LevelInfoWrapper.Instance.DoCollectItem(CollectItemType.Haixing);
		});
	}
	
	/// <summary>
	/// Matches CollectionHaixing step for step, but collects CollectItemType.Shuimu. It still uses
	/// the ChargeDiamond star effect.
	/// </summary>
	public void CollectionShuimu(GameObject pShuimu)
	{
		Vector3 startPos = pShuimu.transform.position;
		
		Vector3 middlePos = startPos + OneChipUp * Random.Range(0f, 3f);
		
		CollectItem collectItem = LevelInfoWrapper.Instance.GetCollectItem(CollectItemType.Shuimu);
		Vector3 endPos = collectItem.transform.position;
		
		float distance = Vector3.Distance(startPos, middlePos) + Vector3.Distance(middlePos, endPos);
		float duration = distance / StarFlySpeed + (1f - distance/20f);
		
		var star =  PlayEffect(EffectType.ChargeDiamond, startPos);
		star.transform.SetParent(pShuimu.transform);
		star.transform.localPosition = Vector3.zero;
		star.transform.localScale = Vector3.one;

		Vector3[] path = {startPos, middlePos, endPos};
		
		collectItem.ChargeFlying = true;
		AudioManager.Instance.PlayTone(ToneType.target_fly);
		
		Sequence flyingSequence = DOTween.Sequence();
		flyingSequence.Append(pShuimu.transform.DOPath(path, duration, PathType.CatmullRom, PathMode.TopDown2D, 10).SetEase(Ease.InSine))
		 .OnComplete(()=>{
			star.transform.SetParent(GameRoot.Instance.transform);
			star.SetActive(false);
			ChipPoolManager.Instance.AddToGarbagePool(pShuimu);
			LevelInfoWrapper.Instance.DoCollectItem(CollectItemType.Shuimu);
		});
	}
	#endregion
}
