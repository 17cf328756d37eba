/*
 * A timed raid sends party members on a mission away from the main view. The constructor marks the
 * members as raiding, loads the mission by id and starts a countdown on the mission data, sized by
 * GetRaidTime. EndRaid puts the members back on the bench, grants the mission's resources and
 * rolls loot per encounter. It then opens a rewards panel whose closing routine shows the missions
 * panel and the right popup again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Raid
{
    public MissionData missionData;
    public Mission mission;
    public List<PartyMember> members;
    /// <summary>
    /// Loot won in the last EndRaid, keyed by loot name; the same name can appear more than once.
    /// </summary>
    public List<KeyValuePair<string, LootData>> loots;

    private GameManager gm;

    public Raid(MissionData missionData, List<PartyMember> members)
    {
        foreach (PartyMember member in members)
        {
            member.placement = HeroPlacement.RAID;
        }

        gm = Singleton<GameManager>.Instance;

        this.missionData = missionData;
        this.mission = Singleton<EnemyFactory>.Instance.GetMission(missionData.id);
        this.members = members;

        float timeLeft = GetRaidTime(missionData, members);
        // The timer lives on the mission data, which the raid manager ticks each frame to tell
        // when the raid is over.
        this.missionData.raidTimer = new CountdownTimer(timeLeft, true);
        this.missionData.hasRaid = true;
    }

    public void EndRaid()
    {
        foreach (PartyMember member in members)
        {
            member.placement = HeroPlacement.BENCH;
        }

        missionData.hasRaid = false;

        // The right popup is hidden here and shown again by postRoutine in DisplayRaidReward once
        // the rewards panel finishes.
        NGUITools.SetActiveSelf(gm.viewManager.rightPopupPanel.baseObject, false);
        Mission.GiveRewards(mission.resources, members);

        GetLoots();

        DisplayRaidReward();
    }

    /// <summary>
    /// Rolls once for every encounter across all stages. The chance starts at 0.1, grows by 0.05
    /// after each miss and resets to 0.1 after a hit, so after 3 misses a roll below 0.25 wins.
    /// encounter records a 1-based index counted over the whole mission.
    /// </summary>
    public void GetLoots()
    {
        loots = new List<KeyValuePair<string, LootData>>();
        float chance = 0.1f;
        int currentEncounter = 1;
        for (int i = 0; i < mission.encounterCounts.Count; i++)
        {
            int count = mission.encounterCounts[i];
            for (int j = 0; j < count; j++)
            {
                float rand = Random.Range(0f, 1f);
                if (rand < chance)
                {
                    KeyValuePair<string, float> loot = mission.GetRandomLoot();

                    LootData lootData = new LootData();
                    lootData.name = loot.Key;
                    lootData.count = loot.Value;
                    lootData.encounter = currentEncounter;
                    // Names the item factory knows use the item's sprite; other names are treated
                    // as resources and take their icon from the icon sprite manager.
                    InventoryItem item = Singleton<ItemFactory>.Instance.GetItem(loot.Key);
                    if (item == null)
                    {
                        lootData.spriteName = Singleton<IconSpriteManager>.Instance.GetSprite(loot.Key);
                    }
                    else
                    {
                        lootData.spriteName = item.spriteName;
                    }

                    loots.Add(new KeyValuePair<string, LootData>(loot.Key, lootData));
                    
                    chance = 0.1f;
                }
                else
                {
                    chance += 0.05f;
                }
                currentEncounter++;
            }
        }
    }

    public void DisplayRaidReward()
    {
        GameObject resource = Resources.Load("Prefabs/GUI/RewardsPanel") as GameObject;
        GameObject tempObj = Singleton<GameManager>.Instance.viewManager.AddPanel(resource, false, true);
        RewardsPanel panel = tempObj.GetComponent<RewardsPanel>();

        VoidDelegate postRoutine = delegate
        {
            gm.viewManager.ShowMissionsPanel();
            NGUITools.SetActiveSelf(gm.viewManager.rightPopupPanel.baseObject, true);
        };

        Hashtable args = new Hashtable();
        args.Add("title", Singleton<StringsFactory>.Instance.GetString("UI_MISSION_COMPLETE"));
        args.Add("rewards", mission.resources);
        args.Add("loots", loots);
        args.Add("postRoutine", postRoutine);
        args.Add("members", members);
        panel.Init(args);
    }


    /// <summary>
    /// The raid lasts the mission's raid power divided by the members' summed power, times 60: a
    /// power of 300 against two heroes of 50 each gives 300 / 100 * 60 = 180. With no members the
    /// sum is 0, and float division by 0 gives infinity for a positive power.
    /// </summary>
    public static float GetRaidTime(MissionData mission, List<PartyMember> members)
    {
        float sumPower = 0f;
        foreach (PartyMember member in members)
        {
            sumPower += MathUtil.GetHeroRaidPower(member);
        }

        return MathUtil.GetMissionRaidPower(mission) / sumPower * 60f;
    }
}
