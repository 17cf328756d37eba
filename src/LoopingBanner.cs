/*
 * Runs a boss-battle banner whose sprite glows in an endless yoyo while copies of its label scroll
 * across it, a new copy every labelSpawnTime seconds. Begin fades the banner in, and ShutDown
 * fades it out and then deactivates it.
 */
using UnityEngine;
using DG;
using DG.Tweening;

public class LoopingBanner : MonoBehaviour 
{
	public UIWidget banner;
	public UILabel label;
	public float labelSpawnTime;
	public float labelSlideTime;
	private CountdownTimer spawnTimer;

	void Awake()
	{
		label.text = StringsFactory.Instance.GetString("UI_BOSS_BATTLE");
	}

	void Start()
	{
		SpawnLabel();
		spawnTimer = new CountdownTimer(labelSpawnTime, false);

		Color glowCol = Color.red;
		DOTween.To(()=>glowCol, c=>glowCol = c,new Color(0.92f, 0.08f, 0.08f, 0.84f), 0.5f)
			.SetLoops(-1, LoopType.Yoyo)
				.OnUpdate(()=>{
					// The endless glow tween keeps calling back, so it skips the write once the
					// banner is gone.
					if(banner != null)
					{
						banner.GetComponent<UISprite>().color = glowCol;	
					}
				});
	}

	void Update()
	{
		if(spawnTimer != null)
		{
			spawnTimer.Update();
			if(spawnTimer.HasElapsed())
			{
				spawnTimer.Reset();
				SpawnLabel();
			}
		}
	}
	
	public void Begin()
	{
		float alpha = 0f;
		UIWidget baseWidget = GetComponent<UIWidget>();
		baseWidget.alpha = alpha;
		DOTween.To(()=>alpha, a=>alpha=a, 1f, 0.75f)
			.OnUpdate(()=>{
				if(baseWidget != null)
				{
					baseWidget.alpha = alpha;
				}
			});
	}

	public void ShutDown()
	{
		float alpha = 1f;
		UIWidget baseWidget = GetComponent<UIWidget>();
		DOTween.To(()=>alpha, a=>alpha=a, 0f, 2.75f)
			.OnUpdate(()=>{
				if(baseWidget != null)
				{
					baseWidget.alpha = alpha;
				}
			}).OnComplete(()=>{
				if(gameObject != null)
				{
					NGUITools.SetActiveSelf(gameObject, false);
				}
			});
	}

	public void SpawnLabel()
	{
		// The slide runs from the template's right edge to just past the banner's left edge, so
		// each copy fully leaves the banner.
		float slideX = label.worldCorners[2].x - banner.worldCorners[1].x + 0.05f;

		// The template label stays in place and only its clones move; each clone destroys itself
		// when its slide ends.
		GameObject labelObj = NGUITools.AddChild(gameObject, label.gameObject);
		labelObj.transform.position = label.transform.position;

		labelObj.GetComponent<UIWidget>().SetAnchor((Transform)null);
		labelObj.transform.DOMoveX(labelObj.transform.position.x - slideX, labelSlideTime).SetEase(Ease.Linear)
			.OnComplete(()=>{
			NGUITools.Destroy(labelObj);
		});
	}
}
