/*
 * Saves and restores the player's game state in encrypted, tagged ES2 files kept in a folder named
 * after the user, and syncs that state with a server. SaveData writes every section into the temp
 * file and then copies it over the main save file. Each Load method opens its own reader on the
 * temp file and sets only the values whose tags exist. On the web player, a byte array stands in
 * for the files. After server registration, offline time (logTime) is added to cooldowns, skills,
 * energy, raids and experience. Update polls the download and login flags to start those
 * coroutines, and the saving and blockSynch flags keep save and sync runs from overlapping.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

/// <summary>
/// Scene component reached through Singleton&lt;SaveManager&gt;, so every caller shares one set of
/// flags, logTime and in-memory save bytes.
/// </summary>
public class SaveManager : Singleton<SaveManager> {

    /// <summary>
    /// Main save file. Uploads are copied from it, and it is the fallback that SaveData restores
    /// the temp file from when a write fails.
    /// </summary>
    public const string SAVE_FILE = "player.sav";
    /// <summary>
    /// Every Load method reads this file, not SAVE_FILE. SaveData writes it first, and
    /// DownloadSaveFile refreshes it from the downloaded save.
    /// </summary>
    public const string TEMP_FILE = "player_temp.sav";
    /// <summary>
    /// Short-lived copy used to upload or receive the save, so the main file is never sent or
    /// overwritten while it is in use.
    /// </summary>
    public const string SERVER_FILE = "player_server.sav";
    /// <summary>
    /// Device id reported by the server at registration. RegisterOnServer compares it with this
    /// device's id to decide whether to offer a save sync.
    /// </summary>
    public string servDeviceId = string.Empty;
    /// <summary>
    /// Polled by Update: setting this true starts DownloadSaveFile once, and the flag is cleared in
    /// the same frame.
    /// </summary>
    public bool download;
    /// <summary>
    /// Polled by Update: setting this true starts FBLogin with its loading panel once, then the
    /// flag is cleared.
    /// </summary>
    public bool login;
    public bool connected;
    /// <summary>
    /// Seconds spent offline: the server's logged time minus the saved in-game time. Cooldowns,
    /// skills, energy, raids and offline experience are advanced by it. It is zeroed in the
    /// download callback.
    /// </summary>
    public float logTime;
    /// <summary>
    /// Set on the first "Log Time" reply so that the offline catch-up in RegisterOnServer runs at
    /// most once.
    /// </summary>
    public bool logged;
    /// <summary>
    /// Re-entry guard for SaveData. It is set for the whole write and cleared at the end, whether
    /// the write succeeded or failed.
    /// </summary>
    public bool saving;
    /// <summary>
    /// True while an upload or download is running. UploadSaveFile refuses to start while it is
    /// set.
    /// </summary>
    public bool blockSynch;

    /// <summary>
    /// On the web player this holds the whole encrypted save. HasSaveData and HasTempData treat any
    /// non-null value as saved data being present.
    /// </summary>
    private byte[] rawSaveData;

    public void SaveData() {

        // Nothing is written when saving is disabled, when a save is already running, or when the
        // game has not started yet.
        if (!Constants.SAVE_ENABLED || this.saving || !Singleton<GameManager>.Instance.started) return;
        this.saving = true;
        // The temp file is removed first so the writer starts from an empty file rather than
        // leftover tags.
        this.DeleteFile(SaveManager.TEMP_FILE);

        try {
            // Every section writes under its own tag prefix. Readers look values up by tag, so the
            // order of these calls does not affect loading.
            using (var writer = ES2Writer.Create(GetSaveDir() + SaveManager.TEMP_FILE, GetEncryptSettings())) {
                
                SaveBenchMembers(writer);
                SavePlayerStats(writer);
                SaveAchievements(writer);

                SaveMissionCooldown(writer);
                SaveRaid(writer);
                SaveTutorial(writer);
                // Party, mission, skill and in-app skill sections are written only during an
                // unfinished mission. Without them, the matching Load methods find no tag and
                // return early.
                if (Singleton<GameManager>.Instance.currentMission != null && !Singleton<GameManager>.Instance.currentMission.IsComplete()) {
                    SavePartyMembers(writer);
                    SavePartyStats(writer);
                    SaveMission(writer);
                    SaveMissionStats(writer);
                    SaveSkillStatus(Singleton<GameManager>.Instance.viewManager.partyView.activeSkills, writer);
                    SaveIAPSKillStatus(Singleton<GameManager>.Instance.playerManager.iapSkill, writer);
                }

                // The web player cannot keep files, so the written bytes are copied into
                // rawSaveData and writer.Save is skipped.
                if (this.IsWeb()) {
                    byte[] binaryData = writer.stream.ReadAllBytes();
                    this.rawSaveData = new byte[binaryData.Length];
                    Array.Copy(binaryData, this.rawSaveData, binaryData.Length);
                } else {
                    writer.Save();
                }
            }
            // This runs only after the writer has been disposed. The old save is deleted first
            // because File.Copy will not overwrite, and the temp file stays in place for the Load
            // methods.
            this.DeleteFile(SaveManager.SAVE_FILE);
            this.CopyFile(SaveManager.TEMP_FILE, SaveManager.SAVE_FILE);
            CustomLogger.LogSave("Game Saved " + Application.persistentDataPath + "/" + GetSaveDir() + SaveManager.SAVE_FILE);
        } catch (SystemException e) {
            this.DeleteFile(SaveManager.TEMP_FILE);
            this.CopyFile(SaveManager.SAVE_FILE, SaveManager.TEMP_FILE);
            Debug.Log(e.ToString() + " " + e.Message);
        }

        saving = false;
    }

    /// <summary>
    /// Does the full save in its first step and then yields one frame, so callers can run it
    /// through StartCoroutine.
    /// </summary>
    public IEnumerator SaveDataAsynch() {
        SaveData();
        yield return null;
    }

    /// <summary>
    /// Writes each mission's canRaid flag, then the active and completed raids as one indexed list.
    /// Each raid stores its mission id, member names and elapsed timer, with 0 when the timer is
    /// missing.
    /// </summary>
    public void SaveRaid(ES2Writer writer)
    {
        List<MissionData> missions = Singleton<EnemyFactory>.Instance.missions;
        writer.Write(missions.Count, "Raid_missionCount");

        for (int i = 0; i < missions.Count; i++) {
            writer.Write(missions[i].canRaid, "Raid_canRaid" + i);
        }

        // Works on a copy so that adding the completed raids does not change RaidManager.raids.
        List<Raid> raids = new List<Raid>(Singleton<RaidManager>.Instance.raids);
        raids.AddRange(Singleton<RaidManager>.Instance.completedRaids);
        // With no raids, Raid_count is not written, so LoadRaid's count stays 0 and no raids are
        // rebuilt.
        if (raids.Count == 0) return;

        writer.Write(raids.Count, "Raid_count");
        for (int i = 0; i < raids.Count; i++) {
            writer.Write(raids[i].missionData.id, "Raid" + i + "_missionId");
            writer.Write(raids[i].members.Count, "Raid" + i + "_playerCount");
            for (int j = 0; j < raids[i].members.Count; j++)
                writer.Write(raids[i].members[j].name, "Raid" + i + "_partyMember" + j);

            if (raids[i].missionData.raidTimer == null)
                writer.Write(0f, "Raid" + i + "_raidTime");
            else
                writer.Write(raids[i].missionData.raidTimer.TimeElapsed(), "Raid" + i + "_raidTime");
        }
    }

    /// <summary>
    /// Rebuilds raids from saved mission ids and member names. Members are looked up on the bench,
    /// so LoadBenchMembers must run first. Offline time is added separately by UpdateRaidTime.
    /// </summary>
    public void LoadRaid() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;

        // Both raid lists are cleared before the tag check, so a save without raid data still
        // leaves RaidManager empty.
        Singleton<RaidManager>.Instance.raids.Clear();
        Singleton<RaidManager>.Instance.completedRaids.Clear();
        using (var reader = this.GetDataReader()) {

            if (!reader.TagExists("Raid_missionCount")) return;

            List<MissionData> missions = Singleton<EnemyFactory>.Instance.missions;
            int missionCount = 0;
            this.ReadData(reader, "Raid_missionCount", ref missionCount);

            // Restores canRaid by position. The mission list must have at least missionCount
            // entries, in the order they had when saved.
            for (int i = 0; i < missionCount; i++) {
                this.ReadData(reader, "Raid_canRaid" + i, ref missions[i].canRaid);
            }

            PartyManager pm = Singleton<GameManager>.Instance.partyManager;
            int count = 0;
            this.ReadData(reader, "Raid_count", ref count);
            for (int i = 0; i < count; i++) {
                string missionId = string.Empty;
                MissionData mission = null;
                this.ReadData(reader, "Raid" + i + "_missionId", ref missionId);
                mission = Singleton<EnemyFactory>.Instance.GetMissionData(missionId);

                List<PartyMember> members = new List<PartyMember>();
                int playerCount = 0;
                this.ReadData(reader, "Raid" + i + "_playerCount", ref playerCount);

                for (int j = 0; j < playerCount; j++) {
                    string playerName = string.Empty;
                    this.ReadData(reader, "Raid" + i + "_partyMember" + j, ref playerName);
                    // Each saved name is turned into a bench index, and the member object is taken
                    // from memberBench.
                    int pmIndex = pm.GetBenchIndex(playerName);
                    members.Add(pm.memberBench[pmIndex]);
                }

                Singleton<RaidManager>.Instance.AddRaid(mission, members);
                float time = 0;
                this.ReadData(reader, "Raid" + i + "_raidTime", ref time);

                // A finished raid (time 0) has its timer run out, so RaidManager moves it to completedRaids.
                if (time == 0)
                    time = mission.raidTimer.GetDuration();
                // The timer is touched only after AddRaid has registered the raid. Adding the
                // saved elapsed time makes it resume where it stopped.
                mission.raidTimer.AddTime(time);

            }
        }
    }
    
    /// <summary>
    /// Writes the global unlock value and each mission's lock flag. The elapsed time is written
    /// only for missions whose cooldown timer exists, so a missing time tag means no cooldown was
    /// running.
    /// </summary>
    public void SaveMissionCooldown(ES2Writer writer) {

        List<MissionData> missions = Singleton<EnemyFactory>.Instance.missions;
        writer.Write(EnemyFactory.misionUnlocked, "MissionCooldown_missionUnlocked");
        writer.Write(missions.Count, "MissionCooldown_count");
        for (int i = 0; i < missions.Count; i++) {
            writer.Write(missions[i].locked, "MissionCooldown" + i + "_locked");
            if (missions[i].cooldownTimer != null)
                writer.Write(missions[i].cooldownTimer.TimeElapsed(), "MissionCooldown" + i + "_time");
        }

    }

    /// <summary>
    /// Restores lock flags and restarts saved cooldowns with offline time added. Example: 30 s
    /// elapsed at save and a logTime of 600 restart the cooldown at 630 s. Before registration sets
    /// logTime, nothing is added.
    /// </summary>
    public void LoadMissionCooldown() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;

        using (var reader = this.GetDataReader()) {

            if (!reader.TagExists("MissionCooldown_count")) return;

            // Reads straight into the static field, which keeps its value if the tag is missing.
            this.ReadData(reader, "MissionCooldown_missionUnlocked", ref EnemyFactory.misionUnlocked);
            int count = 0;
            this.ReadData(reader, "MissionCooldown_count", ref count);
            for (int i = 0; i < count; i++) {
                // Applies by index, so the mission list order must match the order used when
                // saving.
                this.ReadData(reader, "MissionCooldown" + i + "_locked", ref Singleton<EnemyFactory>.Instance.missions[i].locked);
                if (reader.TagExists("MissionCooldown" + i + "_time")) {
                    float timeElapsed = 0;
                    this.ReadData(reader, "MissionCooldown" + i + "_time", ref timeElapsed);
                    timeElapsed += logTime;
                    Singleton<EnemyFactory>.Instance.StartMissionCooldown(Singleton<EnemyFactory>.Instance.missions[i].id, timeElapsed);
                }
            }
        }
        
    }

    /// <summary>
    /// Tutorial keys are stored as enum name strings next to their flags, numbered in dictionary
    /// order.
    /// </summary>
    public void SaveTutorial(ES2Writer writer) {
        writer.Write(Singleton<TutorialHandler>.Instance.triggers.Count, "Tutorial_count");
        int counter = 0;
        foreach (KeyValuePair<TutorialKey, bool> entry in Singleton<TutorialHandler>.Instance.triggers) {
            writer.Write(entry.Key.ToString(), "Tutorial_trigger" + counter + "_key");
            writer.Write(entry.Value, "Tutorial_trigger" + counter + "_value");
            counter++;
        }
    }

    /// <summary>
    /// Copies saved flags onto keys already in the trigger dictionary. Saved keys that are not
    /// present are ignored and are never added.
    /// </summary>
    public void LoadTutorial() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;

        using (var reader = this.GetDataReader()) {
            if (!reader.TagExists("Tutorial_count")) return;
            int count = 0;
            this.ReadData(reader, "Tutorial_count", ref count);
            for (int i = 0; i < count; i++) {
                string keyName = string.Empty;
                bool value = false;
                this.ReadData(reader, "Tutorial_trigger" + i + "_key", ref keyName);
                this.ReadData(reader, "Tutorial_trigger" + i + "_value", ref value);
                // Enum.Parse throws when the stored name is no longer a TutorialKey member.
                TutorialKey key = (TutorialKey)Enum.Parse(typeof(TutorialKey), keyName);
                if (Singleton<TutorialHandler>.Instance.triggers.ContainsKey(key)) {
                    Singleton<TutorialHandler>.Instance.triggers[key] = value;
                }
            }
        }
    }

    /// <summary>
    /// Only each loot's LootData value is written. LoadPartyStats rebuilds the dictionary-style key
    /// from the loot name.
    /// </summary>
    public void SavePartyStats(ES2Writer writer) {
        PartyManager pm = Singleton<GameManager>.Instance.partyManager;
        writer.Write(pm.lootMissCount, "PartyStat_lootMissCount");
        writer.Write(pm.loots.Count, "PartyStat_lootCount");
        for (int i = 0; i < pm.loots.Count; i++) {
            LootData ld = pm.loots[i].Value;
            writer.Write(ld.name, "PartyStat_loot" + i + "_name");
            writer.Write(ld.count, "PartyStat_loot" + i + "_count");
            writer.Write(ld.tier, "PartyStat_loot" + i + "_tier");
            writer.Write(ld.encounter, "PartyStat_loot" + i + "_encounter");
            writer.Write(ld.spriteName, "PartyStat_loot" + i + "_spriteName");
        }
    }


    /// <summary>
    /// Replaces the loot list with the saved entries and refreshes the loot counter label. Example:
    /// three saved loots set the label to "x3".
    /// </summary>
    public void LoadPartyStats() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;

        using (var reader = this.GetDataReader()) {
            if (!reader.TagExists("PartyStat_lootMissCount")) return;

            PartyManager pm = Singleton<GameManager>.Instance.partyManager;
            this.ReadData(reader, "PartyStat_lootMissCount", ref pm.lootMissCount);

            int count = 0;
            this.ReadData(reader, "PartyStat_lootCount", ref count);
            // The list is cleared after the count is read and before new entries are added, so the
            // saved count fully decides the result.
            pm.loots.Clear();

            for (int i = 0; i < count; i++) {
                LootData ld = new LootData();
                this.ReadData(reader, "PartyStat_loot" + i + "_name", ref ld.name);
                this.ReadData(reader, "PartyStat_loot" + i + "_count", ref ld.count);
                this.ReadData(reader, "PartyStat_loot" + i + "_tier", ref ld.tier);
                this.ReadData(reader, "PartyStat_loot" + i + "_encounter", ref ld.encounter);
                this.ReadData(reader, "PartyStat_loot" + i + "_spriteName", ref ld.spriteName);
                pm.loots.Add(new KeyValuePair<string, LootData>(ld.name, ld));
            }

            Singleton<GameManager>.Instance.viewManager.partyView.lootLabel.text = "x" + pm.loots.Count;
        }

    }
    
    /// <summary>
    /// Saves each active party member's stats, current hp, dead flag, equipped item ids, remaining
    /// death time, and attack timer duration and elapsed time. Empty equipment slots write no tag.
    /// </summary>
    public void SavePartyMembers(ES2Writer writer) {
        List<PartyMember> members = Singleton<GameManager>.Instance.partyManager.members;
        writer.Write(members.Count, "PartyMember_count");
        for (int i = 0; i < members.Count; i++) {
            writer.Write(members[i].name, "PartyMember" + i + "_name");
            writer.Write(members[i].baseDps, "PartyMember" + i + "_baseDps");
            writer.Write(members[i].baseTapDamage, "PartyMember" + i + "_baseTapDamage");
            writer.Write(members[i].boost, "PartyMember" + i + "_boost");
            writer.Write(members[i].baseBoostExp, "PartyMember" + i + "_baseBoostExp");
            writer.Write(members[i].level, "PartyMember" + i + "_level");
            writer.Write(members[i].levelExp, "PartyMember" + i + "_levelExp");
            writer.Write(members[i].baseHp, "PartyMember" + i + "_baseHp");
            writer.Write(members[i].hp, "PartyMember" + i + "_hp");
            writer.Write(members[i].maxHp, "PartyMember" + i + "_maxHp");
            writer.Write(members[i].dead, "PartyMember" + i + "_dead");

            // There are three equipment slots per member. A null slot writes nothing, so on load
            // that slot keeps whatever the factory member already had.
            for (int j = 0; j < 3; j++)
                if (members[i].equipments[j] != null)
                    writer.Write(members[i].equipments[j].id, "PartyMember" + i + "_equipment" + j);
            
            if (members[i].dead)
                writer.Write(members[i].deathTimer.GetRemainingTime(), "PartyMember" + i + "_deathTimer");

            if (members[i].attackTimer != null) {
                writer.Write(members[i].attackTimer.GetDuration(), "PartyMember" + i + "_attackDuration");
                writer.Write(members[i].attackTimer.TimeElapsed(), "PartyMember" + i + "_attackTime");
            }
        }
    }

    /// <summary>
    /// Rebuilds the active party from factory members named in the save. Entries with an empty name
    /// are skipped, and unknown names are logged and skipped. Base stats are applied and upgrades
    /// resolved, and then saved hp and maxHp are read.
    /// </summary>
    public void LoadPartyMembers() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;

        // The party is emptied before the tag check, so a save with no party section leaves no
        // active members.
        Singleton<GameManager>.Instance.partyManager.members.Clear();
        using (var reader = this.GetDataReader()) {
            if (!reader.TagExists("PartyMember_count")) return;
            int memberCount = 0;
            this.ReadData(reader, "PartyMember_count", ref memberCount);
            for (int i = 0; i < memberCount; i++) {
                string memberName = string.Empty;
                this.ReadData(reader, "PartyMember" + i + "_name", ref memberName);
                if (string.IsNullOrEmpty(memberName)) continue;
                PartyMember pm = Singleton<PartyFactory>.Instance.GetPartyMember(memberName);
                if (pm == null) {
                    Debug.LogError("Member not found: " + memberName);
                } else {
                    this.ReadData(reader, "PartyMember" + i + "_baseDps", ref pm.baseDps);
                    this.ReadData(reader, "PartyMember" + i + "_baseTapDamage", ref pm.baseTapDamage);
                    this.ReadData(reader, "PartyMember" + i + "_boost", ref pm.boost);
                    this.ReadData(reader, "PartyMember" + i + "_baseBoostExp", ref pm.baseBoostExp);
                    this.ReadData(reader, "PartyMember" + i + "_level", ref pm.level);
                    this.ReadData(reader, "PartyMember" + i + "_levelExp", ref pm.levelExp);
                    this.ReadData(reader, "PartyMember" + i + "_baseHp", ref pm.baseHp);
                    // Placement and base stats are set before ResolveStatUpgrade. hp and maxHp are
                    // read afterwards, so the saved values override what the upgrade step set.
                    pm.placement = HeroPlacement.PARTY;
                    pm.ResolveStatUpgrade();
                    this.ReadData(reader, "PartyMember" + i + "_hp", ref pm.hp);
                    this.ReadData(reader, "PartyMember" + i + "_maxHp", ref pm.maxHp);
                    this.ReadData(reader, "PartyMember" + i + "_dead", ref pm.dead);

                    for (int j = 0; j < 3; j++) {
                        string equipmentId = string.Empty;
                        this.ReadData(reader, "PartyMember" + i + "_equipment" + j, ref equipmentId);
                        if (!string.IsNullOrEmpty(equipmentId))
                            pm.equipments[j] = Singleton<ItemFactory>.Instance.GetEquipment(equipmentId);
                    }

                    if (pm.dead) {
                        float duration = 0;
                        this.ReadData(reader, "PartyMember" + i + "_deathTimer", ref duration);
                        // The death timer restarts with the saved remaining time as its full
                        // length. It is not advanced by logTime.
                        pm.deathTimer = new CountdownTimer(duration, false);
                    }
                    // The attack duration tag exists only if the member had an attack timer. The
                    // timer is rebuilt and then moved forward by the saved elapsed time.
                    if (reader.TagExists("PartyMember" + i + "_attackDuration")) {
                        float duration = 0;
                        this.ReadData(reader, "PartyMember" + i + "_attackDuration", ref duration);
                        pm.attackTimer = new CountdownTimer(duration, false);
                        float time = 0;
                        this.ReadData(reader, "PartyMember" + i + "_attackTime", ref time);
                        pm.attackTimer.AddTime(time);
                    }

                    // Regeneration starts only after hp and the death state are restored, and then
                    // the member joins the party.
                    pm.StartRegen();
                    Singleton<GameManager>.Instance.partyManager.members.Add(pm);
                }
            }
        }
    }

    /// <summary>
    /// Bench members store fewer fields than party members: no hp, boost, death state or timers.
    /// </summary>
    public void SaveBenchMembers(ES2Writer writer) {
        List<PartyMember> members = Singleton<GameManager>.Instance.partyManager.memberBench;
        writer.Write(members.Count, "BenchMember_count");
        for (int i = 0; i < members.Count; i++) {
            writer.Write(members[i].name, "BenchMember" + i + "_name");
            writer.Write(members[i].baseDps, "BenchMember" + i + "_baseDps");
            writer.Write(members[i].baseTapDamage, "BenchMember" + i + "_baseTapDamage");
            writer.Write(members[i].level, "BenchMember" + i + "_level");
            writer.Write(members[i].levelExp, "BenchMember" + i + "_levelExp");
            writer.Write(members[i].baseHp, "BenchMember" + i + "_baseHp");

            for (int j = 0; j < 3; j++)
                if (members[i].equipments[j] != null)
                    writer.Write(members[i].equipments[j].id, "BenchMember" + i + "_equipment" + j);
        }
    }

    /// <summary>
    /// Rebuilds the bench from factory members in saved order. Equipment is assigned before
    /// ResolveStatUpgrade, and placement is set to BENCH. Empty names are skipped, and unknown
    /// names are logged and skipped.
    /// </summary>
    public void LoadBenchMembers() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;

        // The bench is emptied before the tag check. LoadRaid depends on the bench rebuilt here.
        Singleton<GameManager>.Instance.partyManager.memberBench.Clear();
        using (var reader = this.GetDataReader()) {
            if (!reader.TagExists("BenchMember_count")) return;
            int memberCount = 0;
            this.ReadData(reader, "BenchMember_count", ref memberCount);
            for (int i = 0; i < memberCount; i++) {
                string memberName = string.Empty;
                this.ReadData(reader, "BenchMember" + i + "_name", ref memberName);
                if (string.IsNullOrEmpty(memberName)) continue;
                PartyMember pm = Singleton<PartyFactory>.Instance.GetPartyMember(memberName);
                if (pm == null) {
                    Debug.LogError("Member not found: " + memberName);
                } else {
                    this.ReadData(reader, "BenchMember" + i + "_baseDps", ref pm.baseDps);
                    this.ReadData(reader, "BenchMember" + i + "_baseTapDamage", ref pm.baseTapDamage);
                    this.ReadData(reader, "BenchMember" + i + "_level", ref pm.level);
                    this.ReadData(reader, "BenchMember" + i + "_levelExp", ref pm.levelExp);
                    this.ReadData(reader, "BenchMember" + i + "_baseHp", ref pm.baseHp);

                    for (int j = 0; j < 3; j++) {
                        string equipmentId = string.Empty;
                        this.ReadData(reader, "BenchMember" + i + "_equipment" + j, ref equipmentId);
                        if (!string.IsNullOrEmpty(equipmentId))
                            pm.equipments[j] = Singleton<ItemFactory>.Instance.GetEquipment(equipmentId);
                    }

                    pm.placement = HeroPlacement.BENCH;
                    pm.ResolveStatUpgrade();
                    Singleton<GameManager>.Instance.partyManager.memberBench.Add(pm);

                }
            }
        }
    }

    /// <summary>
    /// Writes player totals, level and hp, every inventory item after slot 0 with stack counts and
    /// artifact data, and the energy timer's remaining time.
    /// </summary>
    public void SavePlayerStats(ES2Writer writer) {

        PlayerManager pm = Singleton<GameManager>.Instance.playerManager;
        // inGameTime is refreshed just before it is written. RegisterOnServer subtracts this value
        // from the server time to get logTime.
        pm.inGameTime = Singleton<GameManager>.Instance.realtimeSinceStartup - pm.pauseTime;
        writer.Write(pm.inGameTime, "PlayerStat_inGameTime");
        writer.Write(pm.resources, "PlayerStat_resources");
        writer.Write(pm.boostExp, "PlayerStat_boostExp");
        writer.Write(pm.levelExp, "PlayerStat_levelExp");
        writer.Write(pm.invSlot, "PlayerStat_invSlot");
        // Slot 0 is always treated as the InvExpansion item. Only its expand count is stored, and
        // the item loop below skips it.
        writer.Write(((InvExpansion)pm.items[0]).expandCount, "PlayerStat_expandCount");
        writer.Write(pm.level, "PlayerStat_level");
        writer.Write(pm.hp, "PlayerStat_hp");

        // Items are tagged from index 1 and the count leaves out slot 0. Example: 4 items store
        // itemCount 3 and tags item1 to item3.
        writer.Write(pm.items.Count - 1, "PlayerStat_itemCount");
        for (int i = 1; i < pm.items.Count; i++) {
            writer.Write(pm.items[i].id, "PlayerStat_item" + i + "_id");
            if (pm.items[i].stackable)
                writer.Write(pm.itemStackCount[pm.items[i].id], "PlayerStat_item" + i + "_count");
            if (pm.items[i] is Artifact) {
                Artifact a = (Artifact)pm.items[i];
                writer.Write(a.level, "PlayerStat_art" + i + "_level");
                writer.Write(a.tier, "PlayerStat_art" + i + "_tier");
                writer.Write(a.encounter, "PlayerStat_art" + i + "_encounter");
            }
        }

        if (pm.energyTimer != null)
            writer.Write(pm.energyTimer.GetRemainingTime(), "PlayerStat_energyTimer");
    }

    /// <summary>
    /// Restores player totals, level and hp, rebuilds the inventory after slot 0, and recreates the
    /// energy timer. ResolveLevel runs before hp is read, so the saved hp wins.
    /// </summary>
    public void LoadPlayerStats() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;
        
        PlayerManager pm = Singleton<GameManager>.Instance.playerManager;
        using (var reader = this.GetDataReader()) {
            // Resources are cleared first and replaced only if the tag exists. Without the tag
            // they stay empty.
            pm.resources.Clear();
            this.ReadData(reader, "PlayerStat_inGameTime", ref pm.inGameTime);
            this.ReadDictionary(reader, "PlayerStat_resources", ref pm.resources);
            this.ReadData(reader, "PlayerStat_boostExp", ref pm.boostExp);
            this.ReadData(reader, "PlayerStat_levelExp", ref pm.levelExp);
            this.ReadData(reader, "PlayerStat_invSlot", ref pm.invSlot);
            this.ReadData(reader, "PlayerStat_expandCount", ref ((InvExpansion)pm.items[0]).expandCount);
            this.ReadData(reader, "PlayerStat_level", ref pm.level);
            pm.ResolveLevel();
            this.ReadData(reader, "PlayerStat_hp", ref pm.hp);
            int itemCount = 0;

            // Everything but the InvExpansion in slot 0 is removed before the item count tag is
            // checked. A save without items therefore leaves only slot 0.
            while (pm.items.Count > 1)
                pm.RemoveItem(1);
            
            // When there is no item count tag the method returns here, so the energy timer below
            // is not restored either.
            if (!reader.TagExists("PlayerStat_itemCount")) return;
            this.ReadData(reader, "PlayerStat_itemCount", ref itemCount);
            // Goes from 1 to itemCount inclusive, matching the 1-based tags written by
            // SavePlayerStats.
            for (int i = 1; i <= itemCount; i++) {
                string itemId = string.Empty;
                this.ReadData(reader, "PlayerStat_item" + i + "_id", ref itemId);
                InventoryItem ii = Singleton<ItemFactory>.Instance.GetItem(itemId);
                if (ii == null) {
                    Debug.LogError("Item not found " + itemId);
                } else {
                    int count = 1;
                    if (ii.stackable)
                        this.ReadData(reader, "PlayerStat_item" + i + "_count", ref count);

                    if (ii is Artifact) {
                        Artifact a = (Artifact)ii;
                        this.ReadData(reader, "PlayerStat_art" + i + "_level", ref a.level);
                        this.ReadData(reader, "PlayerStat_art" + i + "_tier", ref a.tier);
                        this.ReadData(reader, "PlayerStat_art" + i + "_encounter", ref a.encounter);
                    }
                    // A stack of N is rebuilt by adding the same item instance N times.
                    // Non-stackable items are added once.
                    for (int j = 0; j < count; j++) {
                        pm.AddItem(ii);
                    }
                }

                
            }

            if (reader.TagExists("PlayerStat_energyTimer")) {
                float timeElapsed = 0;
                this.ReadData(reader, "PlayerStat_energyTimer", ref timeElapsed);
                // The value read is the remaining time stored by SavePlayerStats, used as the new
                // timer's length.
                pm.energyTimer = new CountdownTimer(timeElapsed, true);
            }
            
        }

    }

    /// <summary>
    /// Grants one energy for every full 120 s offline, up to 50, and moves the energy timer forward
    /// by the leftover seconds. Example: 40 energy and a logTime of 300 add 2 energy and 60 s on
    /// the timer.
    /// </summary>
    public void UpdateEnergyTime() {
        PlayerManager pm = Singleton<GameManager>.Instance.playerManager;
        if (pm.GetResourceCount("Energy") >= 50) return;

        float remainingEnergy = 50 - pm.GetResourceCount("Energy");
        float energyToAdd = (int)(logTime / 120.0f);
        // Caps the grant at what is still missing. Example: 45 energy and a logTime of 900 give 7,
        // capped to 5.
        energyToAdd = energyToAdd > remainingEnergy ? remainingEnergy : energyToAdd;
        if (energyToAdd > 0)
            pm.AddResource("Energy", energyToAdd);

        float remainingTimeToAdd = logTime % 120.0f;
        // The leftover seconds apply only while energy is still below 50 and a timer exists. At
        // the cap they are dropped.
        if (pm.GetResourceCount("Energy") < 50 && pm.energyTimer != null) {
            pm.energyTimer.AddTime(remainingTimeToAdd);
        }
    }

    /// <summary>
    /// Adds the full offline time to every mission that has a raid timer. Missions without one are
    /// skipped.
    /// </summary>
    public void UpdateRaidTime() {
        List<MissionData> missions = Singleton<EnemyFactory>.Instance.missions;
        for (int i = 0; i < missions.Count; i++) {
            if (missions[i].raidTimer != null)
                missions[i].raidTimer.AddTime(this.logTime);
        }
    }

    public void SaveMissionStats(ES2Writer writer) {
        PlayerManager pm = Singleton<GameManager>.Instance.playerManager;
        writer.Write(pm.missionBoost, "MissionStat_missionBoost");
        writer.Write(pm.missionBoostSpent, "MissionStat_missionBoostSpent");
        writer.Write(pm.missionGold, "MissionStat_missionGold");
        writer.Write(pm.missionTap, "MissionStat_missionTap");
        writer.Write(pm.missionDamage, "MissionStat_missionDamage");
        writer.Write(pm.missionMonsterKill, "MissionStat_missionMonsterKill");
        writer.Write(pm.missionBossKill, "MissionStat_missionBossKill");
    }

    public void LoadMissionStats() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;
        
        PlayerManager pm = Singleton<GameManager>.Instance.playerManager;
        using (var reader = this.GetDataReader()) {
            if (!reader.TagExists("MissionStat_missionBoost")) return;
            this.ReadData(reader, "MissionStat_missionBoost", ref pm.missionBoost);
            this.ReadData(reader, "MissionStat_missionBoostSpent", ref pm.missionBoostSpent);
            this.ReadData(reader, "MissionStat_missionGold", ref pm.missionGold);
            this.ReadData(reader, "MissionStat_missionTap", ref pm.missionTap);
            this.ReadData(reader, "MissionStat_missionDamage", ref pm.missionDamage);
            this.ReadData(reader, "MissionStat_missionMonsterKill", ref pm.missionMonsterKill);
            this.ReadData(reader, "MissionStat_missionBossKill", ref pm.missionBossKill);
        }
    }

    /// <summary>
    /// Stage, encounter and overall counters are stored one lower than their live values. Example:
    /// stage 3 is stored as 2. LoadMission reads them back unchanged.
    /// </summary>
    public void SaveMission(ES2Writer writer) {
        Mission m = Singleton<GameManager>.Instance.currentMission;
        int currentStage = m.currentStage - 1;
        int currentEncounter = m.currentEncounter - 1;
        int overallCounter = m.overallCounter - 1;
        writer.Write(m.id, "Mission_id");
        writer.Write(currentStage, "Mission_currentStage");
        writer.Write(currentEncounter, "Mission_currentEncounter");
        writer.Write(overallCounter, "Mission_overallEncounter");
        writer.Write(m.encounterHp, "Mission_encounterHp");
    }

    /// <summary>
    /// Rebuilds the saved mission from its id, restores its counters and encounter hp, recomputes
    /// the level gain so far, and restarts it in the UI. An unknown id is logged and the load
    /// stops.
    /// </summary>
    public void LoadMission() {
        CustomLogger.LogSave("Loading mission " + Application.persistentDataPath + "/" + GetSaveDir() + SaveManager.TEMP_FILE);
        if (!Constants.SAVE_ENABLED || !HasTempData()) {
            CustomLogger.LogSave("Cannot load mission " + Application.persistentDataPath + "/" + GetSaveDir() + SaveManager.TEMP_FILE);
            return;
        }
        using (var reader = this.GetDataReader()) {
            if (!reader.TagExists("Mission_id")) return;

            string missionId = string.Empty;
            this.ReadData(reader, "Mission_id", ref missionId);
            GameManager gm = Singleton<GameManager>.Instance;
            Mission m = Singleton<EnemyFactory>.Instance.GetMission(missionId);

            if (m == null) {
                Debug.LogError("Mission not found " + missionId);
                return;
            }

            this.ReadData(reader, "Mission_currentStage", ref m.currentStage);
            this.ReadData(reader, "Mission_currentEncounter", ref m.currentEncounter);
            this.ReadData(reader, "Mission_overallEncounter", ref m.overallCounter);
            this.ReadData(reader, "Mission_encounterHp", ref m.encounterHp);


            // Calculate total level gain if load a mission. Not the most efficient way but should be fine.
            int overallCount = 0;
            // For each stage up to currentStage + 1, every encounter passed adds that stage's
            // share of levelGains until overallCounter encounters are counted. encounterCounts
            // must have at least currentStage + 2 entries.
            for (int i = 0; i <= m.currentStage + 1; i++) {
                for (int j = 0; j < m.encounterCounts[i]; j++) {
                    Debug.Log(j + " Current Stage: " + m.currentStage + " Encounter Counts: " + m.encounterCounts[i]);
                    // The break leaves only the inner loop. Later stages then stop at once,
                    // because overallCount already equals the target.
                    if (overallCount == m.overallCounter) break;
                    // Example: levelGains[0] = 10 with 5 encounters adds 2 per encounter, so
                    // overallCounter 3 adds 6. The sum is added to the existing totalLevelGain.
                    m.totalLevelGain += (m.levelGains[i] / m.encounterCounts[i]);
                    overallCount++;
                }
            }

            Debug.Log("Loaded Level Gain: " + m.totalLevelGain);

            // Open panels are removed and the mission is made current before the location bar and
            // StartMission use it.
            gm.viewManager.RemovePanels();
            gm.currentMission = m;
            gm.viewManager.locationBar.Init(m);
            gm.StartMission(true, m.currentEncounter);
            gm.viewManager.locationBar.UpdateProgress(m, 0);
            // Uses the current logTime, which is still 0 if the server registration has not
            // finished.
            AddOfflineExp();
            
            // The boss warning pane is shown at once if the restored position is just before a
            // boss.
            if (m.IsApproachingBoss())
                NGUITools.SetActiveSelf(gm.viewManager.warningPane.gameObject, true);
        }
    }


    /// <summary>
    /// Saves only skills that have a timer. The first pass counts them, and the second stores each
    /// one under a compact number along with its list index, elapsed time and mode. Example: timers
    /// on skills 0 and 2 store Skill_count 2, Skill0_index 0 and Skill1_index 2.
    /// </summary>
    public void SaveSkillStatus(List<PlayerSkill> skills, ES2Writer writer) {
        int itemCount = 0;
        for (int i = 0; i < skills.Count; i++) {
            if (skills[i].timer != null)
                itemCount++;
        }

        writer.Write(itemCount, "Skill_count");
        itemCount = 0;
        for (int i = 0; i < skills.Count; i++) {
            if (skills[i].timer != null) {
                writer.Write(i, "Skill" + itemCount + "_index");
                writer.Write(skills[i].timer.TimeElapsed(), "Skill" + itemCount + "_timeElapsed");
                writer.Write(skills[i].effectMode, "Skill" + itemCount + "_effectMode");
                itemCount++;
            }
        }
    }

    /// <summary>
    /// Restores saved skill timers by list index, with offline time added to the elapsed time.
    /// Active effects are re-run and their timer advanced, and cooldowns get a new timer of
    /// cooldownTime advanced by the same amount.
    /// </summary>
    public void LoadSkillStatus() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;
        List<PlayerSkill> skills = Singleton<GameManager>.Instance.viewManager.partyView.activeSkills;
        using (var reader = this.GetDataReader()) {
            if (!reader.TagExists("Skill_count")) return;
            int itemCount = 0;
            this.ReadData(reader, "Skill_count", ref itemCount);
            for (int i = 0; i < itemCount; i++) {
                int index = 0;
                this.ReadData(reader, "Skill" + i + "_index", ref index);
                float timeElapsed = 0;
                this.ReadData(reader, "Skill" + i + "_timeElapsed", ref timeElapsed);
                timeElapsed += logTime;
                bool effectMode = false;
                this.ReadData(reader, "Skill" + i + "_effectMode", ref effectMode);
 
                if (effectMode) {
                    // In effect mode the skill is executed and its effect reapplied first. The
                    // timer is then advanced, so the skill must have a timer once Execute has run.
                    skills[index].Execute();
                    skills[index].AddCharEffect();
                    skills[index].timer.AddTime(timeElapsed);
                } else {
                    skills[index].timer = new CountdownTimer(skills[index].cooldownTime, false);
                    skills[index].timer.AddTime(timeElapsed);
                }
            }
        }
    }

    /// <summary>
    /// Nothing is written when no in-app skill is active, so LoadIAPSkillStatus stops at its tag
    /// check.
    /// </summary>
    public void SaveIAPSKillStatus(IAPSkill iapSkill, ES2Writer writer) {
        if (iapSkill == null) return;
        writer.Write(iapSkill.name, "IAPSkill_name");
        writer.Write(iapSkill.levelNum, "IAPSkill_levelNum");
    }

    /// <summary>
    /// Looks the saved skill up in SkillFactory and applies the saved level. It then makes the
    /// skill the player's active one, executes it and refreshes its UI. An unknown name is logged
    /// and nothing changes.
    /// </summary>
    public void LoadIAPSkillStatus() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;
        using (var reader = this.GetDataReader()) {
            if (!reader.TagExists("IAPSkill_name")) return;
            string name = string.Empty;
            this.ReadData(reader, "IAPSkill_name", ref name);
            IAPSkill skill = Singleton<SkillFactory>.Instance.GetIAPSkill(name);
            if (skill == null) {
                Debug.LogError("IAPSkill not found " + name);
                return;
            }
            this.ReadData(reader, "IAPSkill_levelNum", ref skill.levelNum);
            Singleton<GameManager>.Instance.playerManager.iapSkill = skill;
            Singleton<GameManager>.Instance.playerManager.iapSkill.Execute();
            Singleton<GameManager>.Instance.viewManager.partyView.UpdateIAPSkill();
        }
         
    }

    /// <summary>
    /// Each achievement is stored under a running number with its name, progress, current goal,
    /// goal and reward lists, and done and claimed values.
    /// </summary>
    public void SaveAchievements(ES2Writer writer) {
        Dictionary<string, GameAchievement> achievements = AchievementManager.Instance.achievements;
        writer.Write(achievements.Count, "Achievement_count");

        int counter = 0;
        foreach (KeyValuePair<string, GameAchievement> entry in achievements) {
            writer.Write(entry.Value.name, "Achievement" + counter + "_name");
            writer.Write(entry.Value.progress, "Achievement" + counter + "_progress");
            writer.Write(entry.Value.currentGoal, "Achievement" + counter + "_currentGoal");
            writer.Write(entry.Value.goals, "Achievement" + counter + "_goals");
            writer.Write(entry.Value.resourceNames, "Achievement" + counter + "_resourceNames");
            writer.Write(entry.Value.resourceCounts, "Achievement" + counter + "_resourceCounts");

            writer.Write(entry.Value.done, "Achievement" + counter + "_done");
            writer.Write(entry.Value.claimed, "Achievement" + counter + "_claimed");
            counter++;
        }
    }

    /// <summary>
    /// Replaces all achievements with new GameAchievement objects built from the saved names and
    /// values. Entries with an empty name are skipped. Dictionary.Add throws if two entries share a
    /// name.
    /// </summary>
    public void LoadAchievements() {
        if (!Constants.SAVE_ENABLED || !HasTempData()) return;
        using (var reader = this.GetDataReader()) {
            if (!reader.TagExists("Achievement_count")) return;

            int count = 0;
            this.ReadData(reader, "Achievement_count", ref count);

            // Cleared only after the tag check, so a save without achievements keeps the current
            // ones.
            AchievementManager.Instance.achievements.Clear();
            for (int i = 0; i < count; i++) {
                string name = string.Empty;
                this.ReadData(reader, "Achievement" + i + "_name", ref name);
                if (string.IsNullOrEmpty(name)) continue;
                GameAchievement ga = new GameAchievement(name);
                this.ReadData(reader, "Achievement" + i + "_progress", ref ga.progress);
                this.ReadData(reader, "Achievement" + i + "_currentGoal", ref ga.currentGoal);
                this.ReadList(reader, "Achievement" + i + "_goals", ref ga.goals);
                this.ReadList(reader, "Achievement" + i + "_resourceNames", ref ga.resourceNames);
                this.ReadList(reader, "Achievement" + i + "_resourceCounts", ref ga.resourceCounts);
                this.ReadList(reader, "Achievement" + i + "_done", ref ga.done);
                this.ReadList(reader, "Achievement" + i + "_claimed", ref ga.claimed);
                AchievementManager.Instance.achievements.Add(name, ga);
            }
        }
    }

    /// <summary>
    /// Assigns only when the tag exists, so the container keeps its current or default value
    /// otherwise. Every Load method relies on this for optional fields.
    /// </summary>
    public void ReadData<T>(ES2Reader reader, string tag, ref T container) {
        if (reader.TagExists(tag))
            container = reader.Read<T>(tag);
    }
    /// <summary>
    /// Same rule as ReadData: a missing tag leaves the list unchanged.
    /// </summary>
    public void ReadList<T>(ES2Reader reader, string tag, ref List<T> container) {
        if (reader.TagExists(tag))
            container = reader.ReadList<T>(tag);
    }
    /// <summary>
    /// Same rule as ReadData: a missing tag leaves the dictionary unchanged.
    /// </summary>
    public void ReadDictionary<T1, T2>(ES2Reader reader, string tag, ref Dictionary<T1, T2> container) {
        if (reader.TagExists(tag))
            container = reader.ReadDictionary<T1, T2>(tag);
    }

    /// <summary>
    /// Returns a new reader on the temp file, or on rawSaveData on the web player. Callers own it
    /// and dispose it through their using blocks.
    /// </summary>
    public ES2Reader GetDataReader() {
        if (this.IsWeb())
            return ES2Reader.Create(this.rawSaveData, this.GetEncryptSettings());
        CustomLogger.LogSave("Load Data: " + GetSaveDir() + SaveManager.TEMP_FILE);

        return ES2Reader.Create(GetSaveDir() + SaveManager.TEMP_FILE, GetEncryptSettings());
    }


    /// <summary>
    /// Get the encrypt setting.
    /// </summary>
    public ES2Settings GetEncryptSettings() {
        // Writers and readers must use the same settings. Every save, load and reader here builds
        // them from this one method, with AES128 encryption on.
        ES2Settings settings = new ES2Settings();
        settings.Init();
        settings.encryptionPassword = "ENCRYPTION_PASSWORD"; //Change the encryption password
        settings.encrypt = true;
        settings.encryptionType = ES2Settings.EncryptionType.AES128;
        return settings;
    }

    /// <summary>
    /// Determines whether this instance has saved data.
    /// </summary>
    public bool HasSaveData() {
        // Checks for the main save file in the current user's folder. On the web player only
        // rawSaveData is checked.
        if (this.IsWeb())
            return this.rawSaveData != null;

        string fullFilePath = Application.persistentDataPath + "/" + GetSaveDir() + SaveManager.SAVE_FILE;
        return File.Exists(fullFilePath);
    }

    /// <summary>
    /// Every Load method checks this first, because they read the temp file and not the main save.
    /// </summary>
    public bool HasTempData() {
        if (this.IsWeb())
            return this.rawSaveData != null;

        string fullFilePath = Application.persistentDataPath + "/" + GetSaveDir() + SaveManager.TEMP_FILE;
        return File.Exists(fullFilePath);
    }

    /// <summary>
    /// Paths depend on the current userName. Example: user "abc" gives "abc/". A name change from
    /// registration therefore points saves at a different folder.
    /// </summary>
    public string GetSaveDir() {
        return Singleton<GameManager>.Instance.userName + "/";
    }

    /// <summary>
    /// Adds the offline exp.
    /// </summary>
    public void AddOfflineExp() {
        // Grants boost for the offline time, computed from the current mission's encounter hp and
        // the party. Nothing is granted outside a mission.
        GameManager gm = Singleton<GameManager>.Instance;

        if (gm.currentMission != null) {
            gm.playerManager.AddBoost(MathUtil.GetOfflineExp(gm.currentMission.encounterHp, gm.partyManager, logTime));
        }
    }

    /// <summary>
    /// Unless discrete, shows a loading panel, starts a connection check and waits a fixed 3 s
    /// before reading connected. Discrete logins skip the check and always go on to Facebook init
    /// and server registration.
    /// </summary>
    public IEnumerator FBLogin(bool discrete) {

        LoadingPanel loadingPanel = null;
        if (!discrete) {
            GameObject loadingPrefab = Resources.Load("Prefabs/GUI/LoadingPanel") as GameObject;
            GameObject loadingObj = Singleton<GameManager>.Instance.viewManager.AddPanel(loadingPrefab, false, true);
            loadingPanel = loadingObj.GetComponent<LoadingPanel>();
            loadingPanel.Init(Singleton<StringsFactory>.Instance.GetString("MSG_FB_LOGIN"), null, -1);

            StartCoroutine(this.CheckConnection());
            // connected is set almost at once by CheckConnection. The fixed wait mainly keeps the
            // loading panel on screen.
            yield return new WaitForSeconds(3.0f);

            loadingPanel.Kill();
        }

        if (discrete || connected) {
            FacebookHelper.Instance.Init(delegate {
                StartCoroutine(this.RegisterOnServer(discrete));
            });
        } else if (!discrete) {
            GameObject msgBoxPrefab = Resources.Load("Prefabs/GUI/CustomMessageBox") as GameObject;
            GameObject msgBoxObj = Singleton<GameManager>.Instance.viewManager.AddPanel(msgBoxPrefab, false, true);
            CustomMessageBox messageBox = msgBoxObj.GetComponent<CustomMessageBox>();
            messageBox.PlaceRight();
            messageBox.Init(Singleton<StringsFactory>.Instance.GetString("MSG_CANT_CONNECT"), Singleton<StringsFactory>.Instance.GetString("UI_OK"), delegate {
                Singleton<GameManager>.Instance.viewManager.ShowBattleView();
            }, false);
        }
        yield return null;
    }

    /// <summary>
    /// Posts the user name, device id and, if logged in, the Facebook user id. The reply can carry
    /// server time, device id and name, or a newly registered name. Offline time is worked out from
    /// it, the user name is stored, and a save sync dialog may be offered.
    /// </summary>
    public IEnumerator RegisterOnServer(bool discrete) {
        CustomLogger.LogSave("Register on Server");

        string url = "https://saves.example/incrpg/register.php";
        WWWForm form = new WWWForm();
        form.AddField("name", Singleton<GameManager>.Instance.userName);
        form.AddField("deviceId", SystemInfo.deviceUniqueIdentifier);

        bool isLoggedIn = FacebookHelper.Instance.IsLoggedIn();
        if (isLoggedIn)
            form.AddField("facebookName", FacebookHelper.Instance.userId);
        
        WWW www = new WWW(url, form);
        yield return www;
        if (www.error == null) {
            Debug.Log(www.text);
            if (www.text.StartsWith("Log Time")) {
                // The reply is split on commas and at least three parts are expected, "Log Time:
                // …", "Device Id: …" and "Name: …", with the labels stripped.
                string[] results = www.text.Split(',');
                if (!this.logged) {
                    this.logged = true;
                    // Example: a server time of 5000 and a saved inGameTime of 4400 give a logTime
                    // of 600 s. The catch-up calls below then use that value.
                    this.logTime = float.Parse(results[0].Replace("Log Time: ", string.Empty), CultureInfo.InvariantCulture) - Singleton<GameManager>.Instance.playerManager.inGameTime;
                    this.AddOfflineExp();
                    this.LoadMissionCooldown();
                    this.LoadSkillStatus();
                    this.UpdateEnergyTime();
                    this.UpdateRaidTime();
                }
                this.servDeviceId = results[1].Replace("Device Id: ", string.Empty);
                // Overwriting userName moves GetSaveDir to that user's folder for every later file
                // operation.
                Singleton<GameManager>.Instance.userName = results[2].Replace("Name: ", string.Empty);
            } else if (www.text.StartsWith("User registered")) {
                Singleton<GameManager>.Instance.userName = www.text.Replace("User registered: ", string.Empty);
            }

            // The password sent with later uploads and downloads is set to the user name here.
            Singleton<GameManager>.Instance.password = Singleton<GameManager>.Instance.userName;

            PlayerPrefs.SetString("IncRpg_username", Singleton<GameManager>.Instance.userName);
        } else {
            Debug.Log("WWW error: " + www.error);
        }

        // Runs even after a request error. A visible login always offers the sync dialog, and a
        // discrete login offers it only when the server's device id differs from this device's.
        if (!discrete || (!string.IsNullOrEmpty(servDeviceId) && servDeviceId != SystemInfo.deviceUniqueIdentifier)) {
            //Prompt user whether to synch their save file
            GameObject synchPanelPrefab = Resources.Load("Prefabs/GUI/SynchSaveDialog") as GameObject;
            Singleton<GameManager>.Instance.viewManager.AddPanel(synchPanelPrefab, false, false);
            yield break;
        }

    }

    /// <summary>
    /// Uploads a copy of the main save, or rawSaveData on the web player. It refuses when there is
    /// no save, saving is disabled, the user is not logged in to Facebook, or another sync is
    /// running. blockSynch stays set until the upload ends.
    /// </summary>
    public IEnumerator UploadSaveFile() {

        CustomLogger.LogSave("Uploading Save File");
        if (!this.HasSaveData() || !Constants.SAVE_ENABLED || !FacebookHelper.Instance.IsLoggedIn() || this.blockSynch) {
            CustomLogger.LogSave("Uploading Stopped");
            yield break;
        }

        this.blockSynch = true;
        string dest = this.GetSaveDir() + SaveManager.SERVER_FILE;

        //Create a temp file for the server copy
        this.DeleteFile(SaveManager.SERVER_FILE);
        // blockSynch takes the copy result. On success it stays true through the upload, and on a
        // failed copy it is false and the upload stops.
        this.blockSynch = this.CopyFile(SaveManager.SAVE_FILE, SaveManager.SERVER_FILE);

        if (!blockSynch) {
            CustomLogger.LogSave("Uploading Stopped");
            yield break;
        }

        string url = "https://saves.example/incrpg/ES2.php";
        // User name and password are escaped for the query string. The tag is "data_" plus the
        // user name, so each user's upload is stored apart.
        url += "?webfilename=player_server.sav&webusername=" + Uri.EscapeDataString(Singleton<GameManager>.Instance.userName) + "&webpassword=" + Uri.EscapeDataString(Singleton<GameManager>.Instance.password);
        ES2Web web = new ES2Web(url + "&tag=" + Uri.EscapeDataString("data_" + Singleton<GameManager>.Instance.userName));
        if (this.IsWeb()) {
            yield return this.StartCoroutine(web.UploadRaw(this.rawSaveData));
        } else {
            yield return this.StartCoroutine(web.UploadRaw(ES2.LoadRaw(dest)));
        }

        // After an error the server copy stays on disk. The next upload deletes it before copying
        // again.
        if (web.isError) {
            Debug.Log(web.errorCode + ": " + web.error);
        } else {
            this.DeleteFile(SaveManager.SERVER_FILE);
            CustomLogger.LogSave("Save File Uploaded " + dest);
        }
        this.blockSynch = false;
    }

    /// <summary>
    /// Downloads the server save behind a loading panel. On success it replaces rawSaveData, or on
    /// other platforms the save and temp files, so the Load methods read the downloaded state.
    /// </summary>
    public IEnumerator DownloadSaveFile() {
        if (!Constants.SAVE_ENABLED) yield break;
        CustomLogger.LogSave("Downloading...");
        this.blockSynch = true;
        GameObject loadingPrefab = Resources.Load("Prefabs/GUI/LoadingPanel") as GameObject;
        GameObject loadingObj = Singleton<GameManager>.Instance.viewManager.AddPanel(loadingPrefab, false, true);
        LoadingPanel loadingPanel = loadingObj.GetComponent<LoadingPanel>();
        // Callback handed to the loading panel: it re-runs PostRegister and view setup and clears
        // logTime, so no offline time is applied to the downloaded state.
        loadingPanel.Init(Singleton<StringsFactory>.Instance.GetString("MSG_DOWNLOAD"), delegate {
            Singleton<GameManager>.Instance.PostRegister();
            Singleton<GameManager>.Instance.viewManager.Init();
            this.logTime = 0;
        }, -1);

        string dest = this.GetSaveDir() + SaveManager.SERVER_FILE;
        
        string url = "https://saves.example/incrpg/ES2.php";
        url += "?webfilename=player_server.sav&webusername=" + Uri.EscapeDataString(Singleton<GameManager>.Instance.userName) + "&webpassword=" + Uri.EscapeDataString(Singleton<GameManager>.Instance.password);
        ES2Web web = new ES2Web(url + "&tag=" + Uri.EscapeDataString("data_" + Singleton<GameManager>.Instance.userName));

        yield return this.StartCoroutine(web.Download());

        if (web.isError) {
            Debug.Log(web.errorCode + ": " + web.error);
        } else {
            if (this.IsWeb()) {
                this.rawSaveData = new byte[web.data.Length];
                Array.Copy(web.data, this.rawSaveData, web.data.Length);
            } else {
                // Files are deleted before each copy because File.Copy will not overwrite. The
                // download lands in SERVER_FILE, becomes SAVE_FILE, and is copied into TEMP_FILE
                // for loading.
                this.DeleteFile(SaveManager.SERVER_FILE);
                this.DeleteFile(SaveManager.SAVE_FILE);
                web.SaveToFile(dest);
                this.CopyFile(SaveManager.SERVER_FILE, SaveManager.SAVE_FILE);
                this.DeleteFile(SaveManager.SERVER_FILE);
                this.DeleteFile(SaveManager.TEMP_FILE);
                this.CopyFile(SaveManager.SAVE_FILE, SaveManager.TEMP_FILE);
                CustomLogger.LogSave("Save File Downloaded " + this.GetSaveDir() + SaveManager.TEMP_FILE);
            }
        }
        // The panel is closed and the sync lock released whether or not the download failed.
        loadingPanel.Kill();
        this.blockSynch = false;
    }

    /// <summary>
    /// Turns the public download and login flags into coroutine starts, once per set.
    /// </summary>
    void Update() {
        if (download) {
            download = false;
            StartCoroutine(this.DownloadSaveFile());
        }

        if (login) {
            login = false;
            StartCoroutine(this.FBLogin(false));
        }
    }

    public void DeleteFile(string filename) {
        // Does nothing when saving is disabled or on the web player, which has no save files.
        if (!Constants.SAVE_ENABLED || this.IsWeb()) return;
        string dest = Application.persistentDataPath + "/" + GetSaveDir() + filename;
        if (File.Exists(dest)) File.Delete(dest);
    }

    /// <summary>
    /// Returns false only when File.Copy throws, so success or a missing source gives true, as does
    /// any call on the web player. File.Copy is called without overwrite, so callers delete the
    /// destination first.
    /// </summary>
    public bool CopyFile(string source, string dest) {
        if (this.IsWeb()) return true;
        source = Application.persistentDataPath + "/" + GetSaveDir() + source;
        dest = Application.persistentDataPath + "/" + GetSaveDir() + dest;
        if (!File.Exists(source)) return true;
        try {
            File.Copy(source, dest);
        } catch (Exception e) {
            Debug.Log(e.Message);
            return false;
        }
        return true;
    }

    /// <summary>
    /// True only on the Windows and macOS web player platforms, where the save lives in
    /// rawSaveData.
    /// </summary>
    public bool IsWeb() {
        return Application.platform == RuntimePlatform.WindowsWebPlayer || Application.platform == RuntimePlatform.OSXWebPlayer;
    }

    /// <summary>
    /// The web player always counts as connected. Elsewhere it reads InternetReachabilityVerifier's
    /// status once, and only a verified network counts.
    /// </summary>
    public IEnumerator CheckConnection() {
        if (this.IsWeb()) {
            this.connected = true;
            yield break;
        }

        this.connected = InternetReachabilityVerifier.Instance.status == InternetReachabilityVerifier.Status.NetVerified;
        CustomLogger.LogSave("Server connected: " + this.connected);
        
        yield return null;
    }
}
