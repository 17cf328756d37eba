/*
 * Boots the factories and managers, then runs the battle loop each frame through two lists of
 * timed commands. Commands scheduled during a frame go into pendingCommands and move into
 * queuedCommands at the next update, so the queue is only shrunk while it is being walked. New
 * commands are inserted ahead of any whose remaining time is longer than the new command's
 * duration. Update does nothing until PostRegister sets started, stops everything while a
 * travel-prep timer runs, and saves on a 30-second timer. Losing focus saves and pauses; regaining
 * focus adds the paused span to the player's pause time.
 */
using UnityEngine;
using System.Collections.Generic;
using PathologicalGames;
using System;

public enum BattlePhase { Battle, Victory, Defeat }

public class GameManager : Singleton<GameManager> {
    [HideInInspector]
    public string userName;
    [HideInInspector]
    public string password;
    public List<TimedCommand> queuedCommands;
    public List<TimedCommand> pendingCommands;
    public ViewManager viewManager;
    public EnemyGroup currentEncounter;
    public Mission currentMission;
    public PartyManager partyManager;
    public EnemyManager enemyManager;
    public PlayerManager playerManager;
    public BackgroundManager bgManager;
    public List<CountdownTimer> timers;
    public CountdownTimer saveTimer;
    public bool lansdscape;
    public bool started, debugBattle, debugSave, debugPurchase, debugSound;
    /// <summary>
    /// Static, so it is shared across scenes. Only EndMission clears it here; while it is true,
    /// Update checks each frame whether the encounter is finished.
    /// </summary>
    public static bool battleMode = false;
    int screenWidth, screenHeight;
    CountdownTimer travelPrepTimer;
    /// <summary>
    /// Moment focus was lost, measured on realtimeSinceStartup, so the next focus gain can add the
    /// paused span.
    /// </summary>
    float pauseTime;
    /// <summary>
    /// Base of realtimeSinceStartup, which counts wall-clock seconds and keeps advancing while
    /// Time.timeScale is 0.
    /// </summary>
    DateTime gameStartTime;
    void Awake() {
        gameStartTime = DateTime.UtcNow;
        DG.Tweening.DOTween.Init(false, true, DG.Tweening.LogBehaviour.ErrorsOnly);
        InitAudioPlayers();
        timers = new List<CountdownTimer>();
        screenWidth = Screen.width;
        screenHeight = Screen.height;
        // Falls back to the device identifier when no username has been stored.
        userName = PlayerPrefs.HasKey("IncRpg_username") ? PlayerPrefs.GetString("IncRpg_username") : SystemInfo.deviceUniqueIdentifier;
        Debug.Log("Username: " + userName + " " + PlayerPrefs.HasKey("IncRpg_username"));
    }
    /// <summary>
    /// The factories are initialized before the managers are built. PostRegister runs at once
    /// without waiting for the login or registration coroutine to finish.
    /// </summary>
    void Start() {
        Singleton<EnemyFactory>.Instance.Init();
        Singleton<SkillFactory>.Instance.Init();
        Singleton<PartyFactory>.Instance.Init();
        Singleton<ItemFactory>.Instance.Init();
        Singleton<RaidManager>.Instance.Init();
        Singleton<TutorialHandler>.Instance.Init();
        playerManager = new PlayerManager();
        partyManager = new PartyManager();
        enemyManager = new EnemyManager();
        queuedCommands = new List<TimedCommand>();
        pendingCommands = new List<TimedCommand>();
        if(Constants.SAVE_ENABLED) {
            if(PlayerPrefs.HasKey("IncRpg_username") && PlayerPrefs.HasKey("HasFB") && PlayerPrefs.GetString("HasFB") == "true")
                StartCoroutine(Singleton<SaveManager>.Instance.FBLogin(true));
            else
                StartCoroutine(Singleton<SaveManager>.Instance.RegisterOnServer(true));
        }
        PostRegister();
    }

    public void PostRegister() {
        playerManager.InitAttributes();
        viewManager.partyView.RefreshPartyStats();
        Singleton<SaveManager>.Instance.LoadMissionCooldown();
        Singleton<SaveManager>.Instance.LoadRaid();
        saveTimer = new CountdownTimer(30f, true);
        if(Constants.ANALYTICS_ENABLED) {
            GoogleAnalytics.StartTracking();
        }
        // Gate checked at the top of Update, so per-frame work starts only after the player
        // attributes and saved state are loaded.
        started = true;
    }

    void Update() {
        if(!started)
            return;
        // While travel prep runs, Update returns early, so no commands, regen or autosave run.
        // Once it elapses, the next encounter is checked.
        if(travelPrepTimer != null) {
            travelPrepTimer.Update();
            if(travelPrepTimer.HasElapsed()) {
                travelPrepTimer = null;
                enemyManager.CheckCurrentEncounter();
            }
            return;
        }
        if(battleMode) {
            // In battle with no encounter or only eliminated enemies, the frame is spent polling
            // CheckForTravel and the command queue is frozen.
            if(currentEncounter == null || currentEncounter.IsEliminated()) {
                CheckForTravel();
                return;
            }
        }
        partyManager.Update();
        playerManager.Update();
        // Transfer runs before the queue update, so commands re-added during the previous pass
        // take effect this frame.
        TransferPendingCommands();
        UpdateQueuedCommands();
        if(saveTimer != null) {
            saveTimer.Update();
            if(saveTimer.HasElapsed()) {
                SaveAsynch();
                StartCoroutine(Singleton<SaveManager>.Instance.UploadSaveFile());
                saveTimer.Reset();
            }
        }
        if(screenWidth != Screen.width || screenHeight != Screen.height) {
            screenWidth = Screen.width;
            screenHeight = Screen.height;
        }
    }

    #region Save System
    void OnApplicationQuit() {
        Singleton<SaveManager>.Instance.SaveData();
    }

    /// <summary>
    /// Example: focus lost at 100 s and regained at 160 s adds 60 to playerManager.pauseTime.
    /// </summary>
    void OnApplicationFocus(bool focus) {
        if(focus) {
            if(playerManager != null)
                playerManager.pauseTime += Singleton<GameManager>.Instance.realtimeSinceStartup - pauseTime;
            Resume();
        }
        else {
            if(playerManager != null) {
                pauseTime = Singleton<GameManager>.Instance.realtimeSinceStartup;
                playerManager.inGameTime = Singleton<GameManager>.Instance.realtimeSinceStartup;
            }
            Singleton<SaveManager>.Instance.SaveData();
            Pause();
        }
    }
    #endregion

    #region Time Management
    //check whether it's the end of the stage; if so, return to world map
    public void CheckForTravel() {
        var isStageDone = true;
        for(int i = 0; i < partyManager.members.Count; i++) {
            HeroSprite charMember = viewManager.partyView.members[i];
            PartyMember member = partyManager.members[i];
            if(member.hp > 0 && charMember.spineAnim.state.GetCurrent(0).Animation.name != "idle") {
                isStageDone = false;
                break;
            }
        }
        if(isStageDone) {
            // Not recreated on later frames, because Update returns early while travelPrepTimer is
            // set.
            travelPrepTimer = new CountdownTimer(.5f, false);
        }
    }

    public void ClearStage() {
        currentEncounter = null;
    }

    public void TransferPendingCommands() {
        foreach (var command in pendingCommands) {
            EnqueueCommand(command);
        }
        pendingCommands.Clear();
    }

    /// <summary>
    /// The index advances only when the command stays, since RemoveAt shifts later items down. An
    /// elapsed repeating command is reset and goes to the pending list. Enemy attacks get a random
    /// 2 to 4 second delay; other commands reuse their duration. A command whose timer became null
    /// is dropped.
    /// </summary>
    public void UpdateQueuedCommands() {
        var index = 0;
        while (index < queuedCommands.Count) {
            var command = queuedCommands[index];
            command.Update();
            //if command has stopped respawning
            if (command.timer == null) {
                queuedCommands.RemoveAt(index);
            }
            else if (command.timer.HasElapsed()) {
                if (command.reset) {
                    var duration = command is EnemyAttackCommand ? UnityEngine.Random.Range(2f, 4f) : command.timer.GetDuration();
                    command.timer.Reset(duration);
                    AddPendingCommand(command);
                }
                queuedCommands.RemoveAt(index);
            }
            else {
                index++;
            }
        }
    }

    /// <summary>
    /// Inserts before the first entry whose remaining time exceeds the new command's full duration,
    /// otherwise appends. Example: remaining times 1, 3, 5 with a new duration of 2 give 1, 2, 3,
    /// 5.
    /// </summary>
    void AddCommand (List<TimedCommand> commandList, TimedCommand command) {
        int index = -1;
        for(int i = 0; i < commandList.Count; i++) {
            if(command.timer.GetDuration() < commandList[i].timer.GetRemainingTime()) {
                index = i;
                break;
            }
        }
        if(index == -1)
            commandList.Add(command);
        else
            commandList.Insert(index, command);
    }

    public void EnqueueCommand(TimedCommand command) {
        AddCommand(queuedCommands, command);
    }

    /// <summary>
    /// Party attacks are dropped when there is no encounter, no next enemy, or the member is
    /// benched. Attacks from dead enemies are dropped. Dropped commands stop repeating.
    /// </summary>
    public void AddPendingCommand(TimedCommand command) {
        if(command is PartyAttackCommand && (currentEncounter == null || currentEncounter.GetNextEnemy() == null || ((PartyAttackCommand)command).partyMember.placement == HeroPlacement.BENCH))
            return;
        if(command is EnemyAttackCommand && ((EnemyAttackCommand)command).enemy.dead)
            return;
        AddCommand(pendingCommands, command);
    }

    /// <summary>
    /// timeScale 0 halts scaled time, but CountdownTimers in the registered list are paused
    /// individually; null entries are skipped.
    /// </summary>
    public void Pause() {
        Time.timeScale = 0;
        foreach(CountdownTimer t in timers) {
            if(t != null)
                t.Pause();
        }
    }

    public void Resume() {
        Time.timeScale = 1;
        foreach(CountdownTimer t in timers) {
            if(t != null)
                t.Resume();
        }
    }
    #endregion

    #region Game Events
    public void InitAudioPlayers() {
        SFXManager.Instance.ParseAudio();
        BGMManager.Instance.ParseAudio();
    }

    /// <summary>
    /// The currentEncounter parameter is a stage index for UpdateStage and hides the field of the
    /// same name. A resumed mission uses a 3.5 second travel instead of 30 seconds and skips the
    /// exp, heal, stats and analytics reset.
    /// </summary>
    public void StartMission(bool fromSave = false, int currentEncounter = 0) {
        viewManager.partyView.lootLabel.text = "x" + partyManager.loots.Count.ToString();
        viewManager.ShowBattleView();
        currentMission.UpdateStage(currentEncounter, true);
        viewManager.SetupParty();

        if(fromSave) {
            enemyManager.StartTravel(3.5f);
            Singleton<TimeManager>.Instance.StartMission(3.5f);
        }
        else {
            enemyManager.StartTravel(30.0f);
            Singleton<TimeManager>.Instance.StartMission(30.0f);
        }
        playerManager.StartRegen();
        //reset exp and party stats
        if (!fromSave) {
            playerManager.boostExp = playerManager.startingBoost;
            viewManager.partyView.RefreshExp(0);
            playerManager.Heal(playerManager.maxHp, false);
            playerManager.ResetMissionStats();
            GoogleAnalyticsHelper.StartMissionEvent(currentMission.name);
            SaveAsynch();
        }
    }

    /// <summary>
    /// Clears the queued commands and the encounter before rewards are shown. Clearing battleMode
    /// ends the per-frame encounter check.
    /// </summary>
    public void EndMission() {
        GoogleAnalyticsHelper.EndMissionEvent(currentMission.name);
        Singleton<TimeManager>.Instance.Reset();
        NGUITools.SetActiveSelf(viewManager.warningPane.gameObject, false);
        viewManager.ClearMonsters();
        viewManager.RemovePanels();

        queuedCommands.Clear();
        ClearStage();

        currentMission.DestroyBackground();
        enemyManager.DisplayRewards(currentMission.CompletionRoutine);

        battleMode = false;
    }
    #endregion

    #region Texture Atlas
    /// <summary>
    /// Looks the pool up by name in PoolManager.Pools.
    /// </summary>
    public Transform Spawn(string poolName , string prefabName, Vector3 pos, Quaternion quaternion) {
        return PoolManager.Pools[poolName].Spawn(prefabName, pos, quaternion);
    }
    public Transform Spawn(string poolName, string prefabName, Transform parent) {
        return PoolManager.Pools[poolName].Spawn(prefabName, parent);
    }
    /// <summary>
    /// A null target is ignored before the pool is looked up.
    /// </summary>
    public void Despawn(string poolname, Transform target) {
        if(target == null)
            return;
        PoolManager.Pools[poolname].Despawn(target);
    }
    #endregion

    #region Save Management
    public void SaveAsynch() {
        StartCoroutine(Singleton<SaveManager>.Instance.SaveDataAsynch());
    }
    #endregion

    /// <summary>
    /// Seconds since Awake, taken from UTC wall-clock time rather than Unity's frame clock.
    /// </summary>
    public float realtimeSinceStartup {
        get {
            return (float)(DateTime.UtcNow - gameStartTime).TotalSeconds;
        }
    }
}
