/*
 * Spawns timed power-up effects at a given position and moves each one to the block grid's Z
 * depth. Each public Spawn method starts a coroutine that instantiates a prefab, calls Show,
 * waits, calls Hide, waits for the hide to finish and then destroys the instance, so the effects
 * remove themselves. The most recently awakened manager is reachable through Current.
 */
using UnityEngine;
using System.Collections;

public class PowerupEffectManager : MonoBehaviour 
{
	/// <summary>
	/// Set by Awake and cleared by OnDestroy. It is null before any manager has awakened.
	/// </summary>
	private static PowerupEffectManager _current = null;
	public static PowerupEffectManager Current{ get{return _current;}}
	
	public GameObject crossBombEnergyBeamPrefab;
	public GameObject bombPulseRingPrefab;
	public GameObject wildguyEffectPrefab;
	
	public float crossBombEnergyBeamDuration = 1.0f;
	public float crossBombExpandTime = 0.25f;

	public float bombPulseRingWaitBeforeFade = 1.0f;
	public float bombPulseRingExpandTime = 0.25f;
	public float bombPulseRingFadeOutTime = 0.25f;
	public float bombPulseRingSize = 1.0f;
	
	public float wildguyEffectRingWaitBeforeFade = 1.0f;
	public float wildguyEffectRingExpandTime = 0.25f;
	public float wildguyEffectRingFadeOutTime = 0.25f;
	public float wildguyEffectRingSize = 1.0f;
	
	void OnDestroy()
	{
		_current = null;	
	}
	
	void Awake()
	{
		_current = this;
	}
	
	public void SpawnCrossBombEnergyBeams(Vector3 spawnPosition)
	{
		StartCoroutine( SpawnCrossBombEnergyBeamsCR(spawnPosition) );
	}
	
	public void SpawnBombPulseRing(Vector3 spawnPosition)
	{
		StartCoroutine( SpawnBombPulseRingCR(spawnPosition) );	
	}
	
	public void SpawnWildguyEffect(Vector3 spawnPosition)
	{
		StartCoroutine( SpawnWildguyEffectCR(spawnPosition) );	
	}
	
	IEnumerator SpawnBombPulseRingCR(Vector3 spawnPosition)
	{
		// Only Z is replaced, so the effect keeps the caller's X and Y but draws at the block
		// grid's depth.
		spawnPosition.z = ZLayerManager.Current.GetZDepth(ZLayer.Game_BlockGrid);
		
		BombPulseRing pulseRing = InstantiateUtility.Instantiate<BombPulseRing>(bombPulseRingPrefab, true);
		pulseRing.transform.position = spawnPosition;
		pulseRing.Show(bombPulseRingExpandTime, bombPulseRingSize);
		
		// The wait starts as soon as the expansion starts. With the defaults the ring lives 1.0 +
		// 0.25 = 1.25 seconds before Destroy.
		yield return new WaitForSeconds(bombPulseRingWaitBeforeFade);
		
		pulseRing.Hide(bombPulseRingFadeOutTime);
		// Destroy comes only after the full fade time, so the object is not removed partway
		// through the fade.
		yield return new WaitForSeconds(bombPulseRingFadeOutTime);
		
		InstantiateUtility.Destroy(pulseRing.gameObject);
	
	}
	
	IEnumerator SpawnCrossBombEnergyBeamsCR(Vector3 spawnPosition)
	{
		spawnPosition.z = ZLayerManager.Current.GetZDepth(ZLayer.Game_BlockGrid);
		
		CrossBombEnergyBeam beamHorizontal = InstantiateUtility.Instantiate<CrossBombEnergyBeam>(crossBombEnergyBeamPrefab, true);
		CrossBombEnergyBeam beamVertical = InstantiateUtility.Instantiate<CrossBombEnergyBeam>(crossBombEnergyBeamPrefab, true);
		
		// Both beams come from one prefab. Turning one by 90 degrees about Z makes it
		// perpendicular to the other, so together they form a cross.
		beamVertical.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 90.0f);
		
		beamHorizontal.transform.position = spawnPosition;
		beamVertical.transform.position = spawnPosition;
		
		beamHorizontal.Show(crossBombExpandTime);
		beamVertical.Show(crossBombExpandTime);
		
		yield return new WaitForSeconds(crossBombEnergyBeamDuration);
		
		// crossBombExpandTime is used again as the collapse time. With the defaults, both beams
		// are destroyed 1.0 + 0.25 seconds after spawning.
		beamHorizontal.Hide(crossBombExpandTime);
		beamVertical.Hide(crossBombExpandTime);
		yield return new WaitForSeconds(crossBombExpandTime);
		
	InstantiateUtility.Destroy(beamHorizontal.gameObject);
		InstantiateUtility.Destroy(beamVertical.gameObject);
	}
	
	IEnumerator SpawnWildguyEffectCR(Vector3 spawnPosition)
	{
		spawnPosition.z = ZLayerManager.Current.GetZDepth(ZLayer.Game_BlockGrid);
		
		WildguyEffect wildguyEffectRing = InstantiateUtility.Instantiate<WildguyEffect>(wildguyEffectPrefab, true);
		
		wildguyEffectRing.transform.position = spawnPosition;
			
		wildguyEffectRing.Show(wildguyEffectRingExpandTime, wildguyEffectRingSize);
		// Follows the same lifetime as the pulse ring, using its own wait, fade and size settings.
		yield return new WaitForSeconds(wildguyEffectRingWaitBeforeFade);
		
		wildguyEffectRing.Hide(wildguyEffectRingFadeOutTime);
		yield return new WaitForSeconds(wildguyEffectRingFadeOutTime);
			
		
		InstantiateUtility.Destroy(wildguyEffectRing.gameObject);
	}
}
