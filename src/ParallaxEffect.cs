using UnityEngine;
using PathologicalGames;

/// <summary>
/// Moves a background layer sideways at moveSpeed while not paused. A looping layer starts over
/// from startupPos after a screen width; a decoration spawned by a LayerHandler is despawned once
/// it has crossed the screen.
/// </summary>
public class ParallaxEffect : MonoBehaviour
{
	public float moveSpeed;
	public MoveDirection direction;
	public Vector3 startupPos;
	public bool loop = true;
	[HideInInspector]
	public bool paused;
	// The LayerHandler that spawned this decoration.
	public LayerHandler layerHandler { get; set; }

	private BackgroundManager bgManager;
	private float lastTime;

	/// <summary>
	/// A layer placed in a background loops from where it stands and registers with the nearest
	/// BackgroundManager above it; decorations are set up by their LayerHandler instead.
	/// </summary>
	void Start()
	{
		if(!loop)
			return;
		startupPos = transform.position;
		var obj = transform.parent;
		while(obj != null && obj.GetComponent<BackgroundManager>() == null)
			obj = obj.parent;
		SetBgManager(obj == null ? null : obj.GetComponent<BackgroundManager>());
		Init();
	}

	public void Init()
	{
		transform.position = startupPos;
		lastTime = Time.time;
	}

	public void SetBgManager(BackgroundManager manager)
	{
		bgManager = manager;
		if(manager != null)
			manager.AddBackground(this);
	}

	void Update()
	{
		// Time.time is scaled time, so the layers keep to the game's speed.
		float delta = Time.time - lastTime;
		lastTime = Time.time;
		if(paused)
			return;
		transform.position += new Vector3(direction == MoveDirection.LEFT ? -moveSpeed * delta : moveSpeed * delta, 0f, 0f);
		if(Mathf.Abs(transform.position.x - startupPos.x) < (loop ? 2f * HalfScreenWidth() : 2f * (HalfScreenWidth() + 3f)))
			return;
		if(loop)
		{
			transform.position = startupPos;
		}
		else
		{
			if(bgManager != null)
				bgManager.RemoveBackground(this);
			PoolManager.Pools["LayerObjects"].Despawn(transform);
		}
	}

	/// <summary>
	/// Just off the screen edge the object moves away from, one to three units further out so the
	/// decorations do not line up.
	/// </summary>
	public static Vector3 GetRandomStart(GameObject obj, MoveDirection dir, Vector3 spawnPos)
	{
		float x = HalfScreenWidth() + Random.Range(1f, 3f);
		return spawnPos + new Vector3(dir == MoveDirection.LEFT ? x : -x, 0f, 0f);
	}

	static float HalfScreenWidth()
	{
		return Camera.main.orthographicSize * Screen.width / Screen.height;
	}
}
