/*
 * Spawns background scenery on a timer for one parallax layer. Every `frequency` seconds it picks
 * a random prefab from layerObjects, spawns it from the "LayerObjects" pool under this transform
 * with a random height, scale and tint, and a depth taken from its height. It then attaches a
 * ParallaxEffect set to this layer's speed and direction. Init registers the layer with the
 * nearest BackgroundManager ancestor and adds pool entries for prefabs not yet pooled. OnDisable
 * despawns pooled children, and OnEnable runs Init again only after Start has run it once.
 */
using UnityEngine;
using System.Collections.Generic;

using PathologicalGames;
using DG.Tweening;

public class LayerHandler : MonoBehaviour
{
	public List<GameObject>	layerObjects;

	[Header("Behaviour")]
	public float frequency;
	public float moveSpeed;
	public LayerDirection layerDirection;

	[Header("Layer Object Attributes")]
	public int renderOrder;
	public float rotation;
	public float minYPos = 1.5f;
	public float maxYPos = 2.5f;
	public float minXScale = 0.8f;
	public float maxXScale = 1.2f;
	public float minYScale = 1.0f;
	public float maxYScale = 2.0f;

	[Header("Layer Object Color")]
	public float minRed = 1.0f;
	public float maxRed = 1.0f;
	public float minGreen = 1.0f;
	public float maxGreen = 1.0f;
	public float minBlue = 1.0f;
	public float maxBlue = 1.0f;
	public float minAlpha = 1.0f;
	public float maxAlpha = 1.0f;

	[Space(30)]
	public bool paused;

	/// <summary>
	/// Stays false until Init completes. Update does nothing before then, and OnEnable uses it to
	/// skip the first enable, which comes before Start.
	/// </summary>
	bool	 started;

	CountdownTimer	timer;

	Vector3 bottom;
	Vector3 top;

	BackgroundManager bgManager;

	void Awake()
	{
		// World-space top and bottom at mid-width, used to map a spawn height onto a depth.
		bottom = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 0f, 0f));
		top = Camera.main.ViewportToWorldPoint(new Vector3(0.5f, 1f, 0f));
	}

	void OnDisable()
	{
		// Children are gathered first, so the loop does not walk the transform's children while
		// despawn calls act on them.
		List<Transform> layers = new List<Transform>();
		foreach (Transform child in transform)
		{
			layers.Add(child);
		}
		for (int i = 0; i < layers.Count; i++)
		{
			// Only children the pool reports as spawned are despawned; any other children stay.
			if (PoolManager.Pools.ContainsKey("LayerObjects") && PoolManager.Pools["LayerObjects"].IsSpawned(layers[i]))
			{
				PoolManager.Pools["LayerObjects"].Despawn(layers[i]);
			}
		}
	}

	void OnEnable()
	{
		if (!started)
		{
			return;
		}

		Init();
	}


	void Start()
	{
		Init();
	}

	public void Init()
	{
		started = false;

		// find the background manager
		var obj = transform.parent;
		// Stops at the first ancestor with a BackgroundManager. Because bgManager is never
		// cleared, later Init calls keep the manager found earlier, though AddLayer is still
		// called on each Init.
		while (obj != null && bgManager == null)
		{
			bgManager = obj.GetComponent<BackgroundManager>();
			obj = obj.parent;
		}

		if (bgManager != null)
		{
			bgManager.AddLayer(this);
		}

		foreach (var objectPrefab in layerObjects)
		{
			if (!PoolManager.Pools["LayerObjects"].prefabs.ContainsKey(objectPrefab.name))
			{
				PoolManager.Pools["LayerObjects"].CreatePrefabPool(new PrefabPool(objectPrefab.transform));
			}
		}

		// Each Init starts a new timer of `frequency` seconds.
		timer = new CountdownTimer(frequency, false);
		started = true;
	}

	void Update()
	{
		if (!started || paused)
		{
			return;
		}

		if (timer != null)
		{
			timer.Update();

			if (timer.HasElapsed())
			{
				// The integer Range excludes its upper bound, so every prefab can be chosen;
				// layerObjects needs at least one entry.
				var index = Random.Range(0, layerObjects.Count);
				SpawnLayerObj(layerObjects[index]);
				timer.Reset();
			}
		}
	}

	public void Pause()
	{
		paused = true;
		// Pause and Resume rely on Init having created the timer.
		timer.Pause();
	}

	public void Resume()
	{
		paused = false;
		timer.Resume();
	}

	public void SpawnLayerObj(GameObject obj)
	{
		// Any layerDirection other than LEFT or RIGHT moves left.
		MoveDirection dir = MoveDirection.LEFT;
		if (layerDirection == LayerDirection.LEFT)
		{
			dir = MoveDirection.LEFT;
		}
		else if (layerDirection == LayerDirection.RIGHT)
		{
			dir = MoveDirection.RIGHT;
		}

		var spawnPos = Camera.main.transform.position  + new Vector3(0f, UnityEngine.Random.Range(minYPos, maxYPos), 0f);

		var position = ParallaxEffect.GetRandomStart(obj, dir, spawnPos);
		
		// Maps height to depth: the camera's bottom edge gives z = -5 and its top edge gives 0.
		// For example, with bottom.y = -5 and top.y = 5, y = 0 gives (1 - 0.5) * -5 = -2.5.
		position.z = (1f - ((position.y - bottom.y))/(top.y - bottom.y))*-5f;

		var xform = PoolManager.Pools["LayerObjects"].Spawn(obj.name, position, Quaternion.identity, transform);
		var sprite = xform.GetComponent<tk2dSprite>();

		xform.transform.localEulerAngles = new Vector3(0f, 0f, rotation);

		if (sprite != null)
		{
			var r = Random.Range(minRed, maxRed);
			var g = Random.Range(minGreen, maxGreen);
			var b = Random.Range(minBlue, maxBlue);
			var a = Random.Range(minAlpha, maxAlpha);
			sprite.color = new Color(r,g,b,a);
			sprite.SortingOrder = renderOrder;
			sprite.scale = new Vector3(Random.Range(minXScale, maxXScale), Random.Range(minYScale, maxYScale), 1f);
		}

		var p = xform.GetComponent<ParallaxEffect>();
		if (p == null)
		{
			p = xform.gameObject.AddComponent<ParallaxEffect>();
		}

		p.moveSpeed = moveSpeed;
		p.direction = dir;
		p.startupPos = position;
		// The effect is fully configured before Init runs, and it does not loop.
		p.loop = false;

		p.SetBgManager(bgManager);
		p.layerHandler = this;

		p.Init();
	}
}
