/// <summary>
/// A monster of an encounter. viewReference is its MonsterSprite slot, -1 while it has none.
/// </summary>
public class Enemy
{
	public string name;
	public string spineAnim;
	public string skin;
	public bool dialogue;
	public string dialogueParam;
	public float hp;
	public float maxHp;
	public float hpPercentage;
	public float boostExp;
	public int viewReference;
	public bool dead;

	public Enemy() {
		viewReference = -1;
	}

	public void ApplyDamage(float damage) {
		hp -= damage;
		// Clamped at exactly 0, since AttackMonster counts a kill only when hp == 0.
		if (hp <= 0) {
			hp = 0;
			dead = true;
		}

		if (viewReference == -1)
			return;

		MonsterSprite sprite = GameManager.Instance.viewManager.monsterView.monsters[viewReference];
		sprite.lifebar.SetValue(hp / maxHp);
		if (dead)
			sprite.MarkAsInactive();
	}
}
