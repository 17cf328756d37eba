using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// The monster slots of the battle view. While the party travels the group walks in from one
/// screen width to the right; the battle begins when it arrives.
/// </summary>
public class MonsterView : MonoBehaviour {
	public List<MonsterSprite> monsters;

	private Tweener moveTween;
	private float restX;

	void Awake() {
		restX = transform.position.x;
	}

	public void StartMove(float travelTime) {
		StopMove();
		float screenWidth = 2f * Camera.main.orthographicSize * Screen.width / Screen.height;
		transform.position = new Vector3(restX + screenWidth, transform.position.y, transform.position.z);
		moveTween = transform.DOMoveX(restX, travelTime).SetEase(Ease.Linear).OnComplete(delegate {
			moveTween = null;
			Singleton<GameManager>.Instance.enemyManager.StartCombat();
		});
	}

	public void StopMove() {
		if(moveTween != null)
			moveTween.Kill();
		moveTween = null;
	}

	/// <summary>
	/// The slot of the living enemy with the least hp, or null when none is left.
	/// </summary>
	public MonsterSprite GetLeastHpMonster() {
		Enemy least = null;
		foreach(Enemy enemy in Singleton<GameManager>.Instance.currentEncounter.enemies) {
			if(enemy.hp > 0 && (least == null || enemy.hp < least.hp))
				least = enemy;
		}
		return least == null ? null : monsters[least.viewReference];
	}
}
