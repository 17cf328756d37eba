/*
 * Turns presses on this area into taps, using the pointer position to pick a target. In battle
 * mode a tap attacks a monster; otherwise it sends a heal to a party member. Three
 * CountdownTimers, advanced by hand in Update, carry state between presses. A 0.075 s cooldown
 * drops presses, a 1.25 s window holds the attack animation before returning to idle, and a 0.5 s
 * hold makes time run faster until release. Damage lands when the tap effect's animation ends, and
 * heals land when the heal icon's tween completes.
 */
using UnityEngine;
using DG.Tweening;
using PathologicalGames;
using System.Collections;
using Facebook.Unity.Example;

public class TapArea : MonoBehaviour
{
    private CountdownTimer cooldownTimer;
    private CountdownTimer breakTimer;
    private CountdownTimer speedTimer;
    private HeroSprite playerSprite;

    private void Start()
    {
        playerSprite = GameManager.Instance.viewManager.partyView.playerSprite;

        InitInputEvent();
    }

    private void Update()
    {
        // While GUI input mode is on, none of the timers advance, so they resume where they
        // stopped.
        if(ViewManager.GUI_INPUT_MODE)
        {
            return;
        }
        // Holding a press for 0.5 s shows the clock and raises the speed through TimeManager.
        // Release, handled in InitInputEvent, sets it back to 1 and cancels this timer.
        if (speedTimer != null)
        {
            speedTimer.Update();
            if (speedTimer.HasElapsed())
            {
                speedTimer = null;
                GameManager.Instance.viewManager.ShowClock();
                TimeManager.Instance.SpeedChange(4f, 2.25f);
            }
        }

        if (breakTimer != null)
        {
            breakTimer.Update();
            if (breakTimer.HasElapsed())
            {
                breakTimer = null;

                // Returns to idle only in battle mode; outside it the animation is not reset here.
                if (GameManager.battleMode)
                {
                    playerSprite.spineAnim.state.SetAnimation(0, "idle", true);
                }
            }
        }

        if (cooldownTimer != null)
        {
            cooldownTimer.Update();
            if (cooldownTimer.HasElapsed())
            {
                cooldownTimer = null;
            }
        }
    }

    public void InitInputEvent()
    {
        UIEventListener listener = UIEventListener.Get(this.gameObject);
        if (listener)
        {
            listener.onPress = delegate (GameObject go, bool pressed)
            {
                if (pressed)
                {
                    if (cooldownTimer != null || ViewManager.GUI_INPUT_MODE)
                    {
                        return;
                    }

                    GameManager.Instance.viewManager.rightPopupPanel.SlideOut();

                    Tap(Input.mousePosition.x, Input.mousePosition.y);
                    // missionTap counts every accepted press, and each hundredth one (100, 200, …)
                    // is reported to analytics.
                    int click = ++GameManager.Instance.playerManager.missionTap;
                    // Presses during the next 0.075 s are ignored.
                    cooldownTimer = new CountdownTimer(0.075f, true);

                    if (click % 100 == 0)
                    {
                        GoogleAnalyticsHelper.TapEvent(click);
                    }

                    // Each accepted press restarts the 0.5 s hold timer.
                    speedTimer = new CountdownTimer(0.5f, false);
                }
                else
                {
                    // Release always resets the speed and hides the clock, even when the press was
                    // dropped by the cooldown.
                    TimeManager.Instance.SpeedChange(1f, 2.25f);
                    speedTimer = null;
                    GameManager.Instance.viewManager.HideClock();
                }
            };
        }
    }

    /// <summary>
    /// posX and posY are screen coordinates. When both are 0, the target shakes instead of being
    /// punched and the god-finger achievement is not counted. boost adds to the multiplier for both
    /// damage and healing.
    /// </summary>
    public void Tap(float posX = 0f, float posY = 0f, float boost = 0f)
    {
        GameManager gm = GameManager.Instance;

        ClickAnim();

        // Only the click sparkle appears unless an encounter is running and not yet eliminated.
        if (gm.currentEncounter != null && !gm.currentEncounter.IsEliminated())
        {
            // The attack animation starts only when no break window is open, so rapid taps keep
            // one loop running until 1.25 s after the first.
            if (breakTimer == null)
            {
                breakTimer = new CountdownTimer(1.25f, false);
                playerSprite.spineAnim.state.SetAnimation(0, "attack", true);
            }

            if (GameManager.battleMode)
            {
                float critical = gm.playerManager.GetCrit();
                // Example: TapDamage 10, party tap damage 5, tapMultiplier 1, critical 0.5, boost
                // 0 and addTapDamage 0 give 15 × 1.5 = 22.5. A critical above 0 also flags the
                // popup number and doubles the punch strength.
                float tapDamage = (gm.playerManager.TapDamage + gm.partyManager.GetTapDamage()) * (gm.playerManager.tapMultiplier + critical + boost) + MathUtil.addTapDamage;

                // Falls back to the monster with the least HP when the pointer hits none. With no
                // monster at all, the tap does nothing.
                MonsterSprite targSprite = GetMonsterTap();
                if (targSprite == null)
                {
                    targSprite = gm.viewManager.monsterView.GetLeastHpMonster();
                    if (targSprite == null)
                    {
                        return;
                    }
                }

                BoundingBoxFollower follower = targSprite.follower;
                // Without a follower and current collider, the tap is dropped and deals no damage.
                if (follower == null || follower.CurrentCollider == null)
                {
                    return;
                }

                Transform tapEffect = targSprite.AddBoundEffect("Tap");
                Tap tap = tapEffect.GetComponent<Tap>();
                // Damage is applied when the effect animation finishes, using the amount computed
                // at tap time. The encounter is checked again because it may have ended during the
                // animation.
                tap.PlayAnim(delegate ()
                {
                    if (gm.currentEncounter == null || gm.currentEncounter.IsEliminated())
                    {
                        return;
                    }

                    targSprite.PromptText(MathUtil.GetNumericString(tapDamage), "TapDamage", critical > 0);

                    if (posX == 0 && posY == 0)
                    {
                        targSprite.ShakeSprite();
                    }
                    else
                    {
                        int amount = critical > 0 ? 10 : 5;
                        Vector3 tapPos = Camera.main.ScreenToWorldPoint(new Vector3(posX, posY, 0f));
                        targSprite.PunchSprite(tapPos, amount);

                        AchievementManager.Instance.AddCount("ACHIEVEMENT_GOD_FINGER", tapDamage);
                    }

                    // targSprite.index selects the matching enemy in the current encounter.
                    gm.enemyManager.AttackMonster(tapDamage, gm.currentEncounter.enemies[targSprite.index]);
                    gm.viewManager.UpdateMissionStats();
                });
            }
            else
            {
                // Outside battle mode a tap heals the hero under the pointer, or else the one with
                // the least HP.
                if (gm.partyManager.members.Count > 0)
                {
                    PartyMember pm = null;
                    HeroSprite targSprite = GetHeroTap();
                    if (targSprite == null)
                    {
                        targSprite = gm.viewManager.partyView.GetLeastHpMember();
                        if (targSprite == null)
                        {
                            return;
                        }
                    }

                    pm = gm.partyManager.members[targSprite.index];

                    // The heal icon spawns above and to the right of the player sprite, jittered
                    // within 0.4 units on x and y.
                    Vector3 worldPos = playerSprite.gameObject.transform.position + new Vector3(UnityEngine.Random.Range(1.8f, 2.2f), UnityEngine.Random.Range(6.3f, 6.7f), 3f);
                    Transform heal = GameManager.Instance.Spawn("Effects", "HealIcon", worldPos, Quaternion.identity);

                    // The lifebar's position is converted from UI camera space through screen
                    // space into main-camera world space, where the icon moves.
                    Vector3 targPos = targSprite.uiCamera.cachedCamera.WorldToScreenPoint(targSprite.lifebar.transform.position);
                    Vector3 worldTarg = Camera.main.ScreenToWorldPoint(targPos);

                    // Uses the same formula as tap damage but without the critical term.
                    float healAmount = (gm.playerManager.TapDamage + gm.partyManager.GetTapDamage()) * (gm.playerManager.tapMultiplier + boost) + MathUtil.addTapDamage;

                    // The heal is applied only when the 0.3 s flight ends, and the icon then
                    // returns to the Effects pool.
                    heal.DOMove(worldTarg, 0.3f).SetEase(Ease.OutQuint).OnComplete(delegate ()
                    {
                        PathologicalGames.PoolManager.Pools["Effects"].Despawn(heal);
                        targSprite.lifebar.HealTween();
                        pm.Heal(healAmount, false);
                    });

                    HealFX();

                    // Fades the icon in from transparent white over 0.05 s by tweening a local
                    // colour and copying it to the sprite on each update.
                    tk2dSprite healSpr = heal.GetComponent<tk2dSprite>();
                    Color col = new Color(1f, 1f, 1f, 0f);

                    DG.Tweening.DOTween.To(
                        () => { return col; },
                        delegate (Color c) { col = c; },
                        Color.white, 0.05f).OnUpdate(
                        delegate ()
                    {
                        healSpr.color = col;
                    });
                }
            }
        }
    }

    /// <summary>
    /// The first heal activates powerFX at scale 0.3. Each later heal grows it by 0.075 while its x
    /// scale is at most 1.5, spins it for 2 s, and then starts a shrink of the same step. The
    /// coroutine starts only while this object is active in the hierarchy, since Unity cannot run
    /// coroutines on inactive objects.
    /// </summary>
    private void HealFX()
    {
        Transform powerFX = GameManager.Instance.viewManager.powerFX;

        if (!powerFX.gameObject.activeSelf)
        {
            powerFX.gameObject.SetActive(true);
            powerFX.localScale = new Vector3(0.3f, 0.3f, 1f);
        }
        else if (powerFX.gameObject.activeSelf)
        {
            if (powerFX.localScale.x <= 1.5f)
            {
                powerFX.localScale += new Vector3(0.075f, 0.075f, 0f);
            }

            powerFX.DOLocalRotate(new Vector3(0f, 0f, -1000f), 2, RotateMode.FastBeyond360).SetEase(Ease.Linear).OnComplete(delegate ()
               {
                   if (this.gameObject.activeInHierarchy)
                   {
                       StartCoroutine(PowerFXOff());
                   }
               });
        }
    }

    public static IEnumerator PowerFXOff()
    {
        // The shrink waits 0.75 s after the spin ends.
        yield return new WaitForSeconds(0.75f);

        GameManager.Instance.viewManager.powerFX.localScale -= new Vector3(0.075f, 0.075f, 0f);
    }

    public static void ClickAnim()
    {
        // Spawns the Shine effect at the pointer, flattened to z 0.
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        worldPos.z = 0f;

        GameManager.Instance.Spawn("Effects", "Shine", worldPos, Quaternion.identity);
    }

    /// <summary>
    /// Returns the first ray hit under the pointer that is an active hero whose lifebar value is
    /// above 0, or null.
    /// </summary>
    public HeroSprite GetHeroTap()
    {
        RaycastHit2D[] hits;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        hits = Physics2D.GetRayIntersectionAll(ray);

        for (int i = 0; i < hits.Length; i++)
        {
            GameObject go = hits[i].collider.gameObject;
            HeroSprite sprite = go.GetComponent<HeroSprite>();

            if (go.activeInHierarchy && sprite != null && sprite.lifebar.slider.value > 0)
            {
                return sprite;
            }
        }

        return null;
    }

    /// <summary>
    /// Monster counterpart of GetHeroTap, using the same active and lifebar test.
    /// </summary>
    public MonsterSprite GetMonsterTap()
    {
        RaycastHit2D[] hits;
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        hits = Physics2D.GetRayIntersectionAll(ray);

        for (int i = 0; i < hits.Length; i++)
        {
            GameObject go = hits[i].collider.gameObject;
            MonsterSprite sprite = go.GetComponent<MonsterSprite>();

            if (go.activeInHierarchy && sprite != null && sprite.lifebar.slider.value > 0)
            {
                return sprite;
            }
        }

        return null;
    }
}
