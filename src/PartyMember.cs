using System.Collections.Generic;

/// <summary>
/// A hero of the roster. Base values come from the PartyMembers file; ResolveStatUpgrade turns them
/// into maxHp, dps and tapDamage. viewReference is the HeroSprite slot, -1 while
/// the hero is not shown.
/// </summary>
public class PartyMember
{
	// Seconds a fallen hero waits before getting up again.
	private const float DEATH_TIME = 60f;

	public string name;
	public string description;
	public string spineAnim;
	public string icon;
	public string skin;
	public string evolution;
	public HeroPlacement placement;
	public int viewReference;

	public int level;
	public int maxLevel;
	public float levelExp;
	public int boost;
	// The price of the next boost, read with the boost reduction as it stands.
	public float boostExp { get { return MathUtil.GetHeroBoostCost(this); } }

	public float baseHp;
	public float baseDps;
	public float baseTapDamage;
	public float baseBoostExp;
	public float attackSpeed;
	public float critChance;

	public float hp;
	public float maxHp;
	public float dps;
	public float tapDamage;
	public bool dead;

	public PlayerSkill activeSkill;
	public List<PlayerSkill> skills;
	public Equipment[] equipments;
	public List<KeyValuePair<string, float>> equipmentSlots;

	public CountdownTimer attackTimer;
	public CountdownTimer deathTimer;
	// Ticked by PartyManager.Update while the hero is in the party.
	public CountdownTimer regenTimer;

	public PartyMember(string name) {
		this.name = name;
		placement = HeroPlacement.BENCH;
		viewReference = -1;
		boost = 1;
		equipments = new Equipment[3];
		equipmentSlots = new List<KeyValuePair<string, float>>();
	}

	/// <summary>
	/// Recomputes the stats from level, boost, the party hp bonus and the equipment. hp is only
	/// capped, so callers set it afterwards when they want a full hero.
	/// </summary>
	public void ResolveStatUpgrade() {
		maxHp = MathUtil.GetHeroHP(this) + MathUtil.addHp;
		dps = MathUtil.GetHeroDps(this);
		tapDamage = MathUtil.GetHeroTapDamage(this);

		foreach (Equipment equipment in equipments) {
			if (equipment != null)
				equipment.Resolve(this);
		}

		if (hp > maxHp)
			hp = maxHp;
	}

	/// <summary>
	/// The party dps bonus and the skill multiplier are read live, as they change while fighting.
	/// </summary>
	public float GetCurrentDPS() {
		return (dps + MathUtil.addDps) * GameManager.Instance.partyManager.dpsMultiplier;
	}

	public int GetEquipmentCount() {
		int count = 0;
		foreach (Equipment equipment in equipments) {
			if (equipment != null)
				count++;
		}
		return count;
	}

	/// <summary>
	/// Exp is kept even at max level, as the reward entry rebuilds its start from it.
	/// </summary>
	public void AddExp(float exp) {
		levelExp += exp;
		while (level < maxLevel && levelExp >= MathUtil.GetHeroLevelCost(this))
			LevelUp();
	}

	public void LevelUp() {
		levelExp -= MathUtil.GetHeroLevelCost(this);
		level++;
		ResolveStatUpgrade();
	}

	/// <summary>
	/// Pays boostExp, the price of the next boost, from the player's boost exp. The hp gained is
	/// given to a living hero.
	/// </summary>
	public void IncreaseBoost() {
		GameManager.Instance.playerManager.SpendExp(boostExp);
		float oldMaxHp = maxHp;
		boost++;
		ResolveStatUpgrade();
		if (!dead)
			hp += maxHp - oldMaxHp;

		if (viewReference != -1) {
			HeroSprite sprite = GameManager.Instance.viewManager.partyView.members[viewReference];
			sprite.lifebar.SetValue(hp / maxHp);
			sprite.AnimateBoost();
		}
	}

	public void ApplyDamage(float damage) {
		if (dead)
			return;

		hp -= damage;
		if (hp <= 0) {
			hp = 0;
			dead = true;
			deathTimer = new CountdownTimer(DEATH_TIME);
		}

		if (viewReference == -1)
			return;

		HeroSprite sprite = GameManager.Instance.viewManager.partyView.members[viewReference];
		sprite.lifebar.SetValue(hp / maxHp);
		if (dead) {
			sprite.MarkAsInactive();
			sprite.deathTimer = deathTimer;
		}
	}

	public void Revive() {
		dead = false;
		hp = maxHp;
		deathTimer = null;

		if (viewReference == -1)
			return;

		HeroSprite sprite = GameManager.Instance.viewManager.partyView.members[viewReference];
		sprite.deathTimer = null;
		sprite.MarkAsActive();
		sprite.lifebar.SetValue(1f, "Heal");
	}

	/// <summary>
	/// A fallen hero is not healed. showText brightens the life bar.
	/// </summary>
	public void Heal(float amount, bool showText) {
		if (dead)
			return;

		hp += amount;
		if (hp > maxHp)
			hp = maxHp;

		if (viewReference != -1)
			GameManager.Instance.viewManager.partyView.members[viewReference].lifebar.SetValue(hp / maxHp, "Heal", showText);
	}

	/// <summary>
	/// Heals MathUtil.addRegen every second until the hero leaves the party.
	/// </summary>
	public void StartRegen() {
		regenTimer = new CountdownTimer(1f);
	}
}
