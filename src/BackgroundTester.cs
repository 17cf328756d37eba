/*
 * Spawns the prefab named by targetPrefab from the "Background" pool at a fixed position on scene
 * start.
 */
using UnityEngine;
using PathologicalGames;

public class BackgroundTester : MonoBehaviour
{
	public string targetPrefab;
	
	void Start ()
	{
		PoolManager.Pools["Background"].Spawn(targetPrefab, new Vector3(-15.57f, -15.68f), Quaternion.identity);
	}
}
