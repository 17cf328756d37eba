using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System;
using CsvHandler;
using Spine.Unity;

public class EnemyFactory : Singleton<EnemyFactory> {

	/// <summary>
	/// List of enemies
	/// </summary>
	public List<Enemy> enemies;
    
	/// <summary>
	/// List of stages
	/// </summary>
	public List<StageData> stages;
    
	/// <summary>
	/// List of missions
	/// </summary>
	public List<MissionData> missions;
    
    /// <summary>
    /// Hash containing all created skeletons for stage backgrounds
    /// </summary>
    public Dictionary<string, SkeletonDataAsset> skeletons;
    
    /// <summary>
    /// Id of the last unlocked mission
    /// </summary>
	public static string misionUnlocked;

	/// <summary>
	/// Initialize
	/// </summary>
	public void Init() {

        // Stage backgrounds and enemy skeletons share this cache, so it has to exist before
        // ParseEnemies fills it.
        skeletons = new Dictionary<string, SkeletonDataAsset>();

		// The order matters: GetStage resolves enemy names against the enemy list, and
		// ParseMissionEncounters appends to missions that ParseMissions must already have created.
		ParseEnemies();
        ParseStages();
		ParseMissions();
        ParseMissionEncounters();
    }

    /// <summary>
    /// Read CSV for monster data
    /// </summary>
    private void ParseEnemies() {

		// Create a list to cache the values of the csv file
		enemies = new List<Enemy> ();

		// Load the csv text file using Unitys Resource loading system. (File must be located in your project in a folder called Resources)
		var mapTextAsset = Resources.Load ("InputFiles/Enemies") as TextAsset;
		CsvAssetReader reader = new CsvAssetReader (mapTextAsset.text);
		CsvRow row = new CsvRow ();

		// This bool discards the first row of data since its just the header
		bool firstRow = true;
		bool wellFormatted = false;
		int rowIndex = 0;

		while (reader.ReadRow(row)) {

			string inputFileRow = "InputFiles/Enemies: Row " + rowIndex.ToString ();
			rowIndex++;
			if(firstRow == true){ firstRow = false; continue; }

			// If the first cell of the row is empty, we can assume its the last line of the csv file
			if(row.Count == 0 || String.IsNullOrEmpty(((string)row[0]).Trim()))
				continue;

			// Create the enemy
			Enemy newEnemy = new Enemy();

			// Get all the values
			newEnemy.name = reader.ReadColWithCheck((string)row[0], "name", inputFileRow);
			newEnemy.spineAnim = reader.ReadColWithCheck((string)row[1], "spineAnim", inputFileRow);
			newEnemy.skin = reader.ReadColWithCheck((string)row[2], "skin", inputFileRow);

			// If skeleton is not yet loaded, load it
			if( !skeletons.ContainsKey( newEnemy.spineAnim ) ) {
				// A missing asset is still stored as a null value, so the file is tried only once
				// and GetSkeleton returns null for that key afterwards.
				skeletons.Add( newEnemy.spineAnim, Resources.Load("SkeletonData/"+newEnemy.spineAnim) as SkeletonDataAsset );
			}
			
			// The dialogue columns are optional, but once column 3 exists, column 4 has to exist
			// as well.
			if (row.Count > 3) {
				string dialogueType = reader.ReadColWithCheck((string)row[3], "dialogueType", inputFileRow);
				string dialogueParam = reader.ReadColWithCheck((string)row[4], "dialogueParam", inputFileRow);
				if (!string.IsNullOrEmpty(dialogueType) && dialogueType == "dialogue") {
					newEnemy.dialogue = true;
					newEnemy.dialogueParam = dialogueParam;
				}
			}

			// Add the element to the list
			enemies.Add (newEnemy);
			wellFormatted = true;
		}

		if (!wellFormatted) {
			Debug.LogError ("No data read for ParseEnemies! Please check the file 'InputFiles/Enemies'.");
		}
    }
    
	/// <summary>
	/// Gets the enemy object
	/// </summary>
	/// <returns>The enemy.</returns>
	/// <param name="name">Name.</param>
	public Enemy GetEnemy(string name) {

		try {
			// Create a copy of the required monster
			Enemy required = enemies.Single(x => x.name == name);
			// Each caller gets a fresh copy, so hp and hpPercentage set on one stage's enemy never
			// touch the cached template or any other stage.
			return new Enemy(){ 
				name = required.name, 
				spineAnim = required.spineAnim, 
				skin = required.skin, 
				dialogue = required.dialogue, 
				dialogueParam = required.dialogueParam
			};
		}
		catch(Exception ex){

			string errorMessage = string.Empty;

			// If not found, throw an error
			if(ex.GetBaseException() is InvalidOperationException) 
				errorMessage += "Monster with the name \"" + name + "\" not found.\n";
			errorMessage += "Exception caught in GetEnemy function under EnemyFactory class.\n" + ex.ToString();
			Debug.LogError (errorMessage);
		}
		return null;
	}

	/// <summary>
	/// Read CSV for stage data
	/// </summary>
	private void ParseStages() {
		
		// Create a list to cache the values of the csv file
		stages = new List<StageData> ();
		
		// Load the csv text file using Unitys Resource loading system. (File must be located in your project in a folder called Resources)
		var mapTextAsset = Resources.Load ("InputFiles/Stages") as TextAsset;
		CsvAssetReader reader = new CsvAssetReader (mapTextAsset.text);
		CsvRow row = new CsvRow ();
		
		// This bool discards the first row of data since its just the header
		bool firstRow = true;
		bool wellFormatted = false;
		int rowIndex = 0;
		while (reader.ReadRow(row)) {
			
			string inputFileRow = "InputFiles/Stages: Row " + rowIndex.ToString ();
			rowIndex++;
			if(firstRow == true){ firstRow = false; continue; }
			
			// If the first cell of the row is empty, we can assume its the last line of the csv file
			if(row.Count == 0 || String.IsNullOrEmpty(((string)row[0]).Trim()))
				continue;
			
			// Create a stage data instance
			StageData newStage = new StageData();
			newStage.enemies = new List<string>();
			newStage.chances = new List<int>();
			newStage.hpPercentage = new List<float>();

			// Get all the values
			newStage.name = reader.ReadColWithCheck((string)row[0], "name", inputFileRow);
			newStage.background = reader.ReadColWithCheck((string)row[1], "background", inputFileRow);

			// From column 2 on, columns come in triples of enemy, chance and hpPercentage. A
			// trailing partial triple makes row[i+1] or row[i+2] out of range.
			for(int i=2; i<row.Count; i+=3) {
				newStage.enemies.Add( reader.ReadColWithCheck((string)row[i], "enemy", inputFileRow));
				newStage.chances.Add( int.Parse( reader.ReadColWithCheck((string)row[i+1], "chance", inputFileRow) ) );
				newStage.hpPercentage.Add( float.Parse( reader.ReadColWithCheck((string)row[i+2], "hpPercentage", inputFileRow), CultureInfo.InvariantCulture ) );
			}

			// Add the element to the list
			stages.Add (newStage);
			wellFormatted = true;
		}

		if (!wellFormatted) {
			Debug.LogError ("No data read for ParseStages! Please check the file 'InputFiles/Stages'.");
		}
	}

	/// <summary>
	/// Gets the stage object
	/// </summary>
	/// <returns>The stage.</returns>
	/// <param name="name">Name.</param>
	public Stage GetStage(string name) {
		
		try {
			// Find the required stage data
			StageData stageData = stages.Single(x => x.name == name);

			Stage stage = new Stage ();
			stage.normalEnemies = new List<Enemy> ();
			stage.normalChances = new List<int> ();
			stage.bossEnemies = new List<Enemy> ();
			stage.bossChances = new List<int> ();
			stage.maxNormalProb = 0;
			stage.maxBossProb = 0;
			stage.name = stageData.name;
			stage.background = stageData.background;
			
			// An hpPercentage above 1 makes the enemy a boss, and 1 or less makes it a normal
			// enemy. Each list is kept sorted by ascending chance.
			for(int i=0; i<stageData.enemies.Count; i++) {
				bool inserted = false;
				// GetEnemy returns null for an unknown name, so the next line throws, and the
				// whole stage is logged as an error and returned as null.
				Enemy enemy = GetEnemy( stageData.enemies[i] );
				enemy.hpPercentage = stageData.hpPercentage[i];
				if( enemy.hpPercentage > 1 ) {
					for(int j=0; j<stage.bossChances.Count; j++) {
						// The strict less-than puts an equal chance after the entries already
						// present. For example, chances 30, 10, 30 end up as 10, 30, 30, in file
						// order among the ties.
						if( stageData.chances[i] < stage.bossChances[j] ) {
							inserted = true;
							stage.bossChances.Insert(j, stageData.chances[i]);
							stage.bossEnemies.Insert(j, enemy);
							break;
						}
					}
					if( !inserted ) {
						stage.bossChances.Add( stageData.chances[i] );
						stage.bossEnemies.Add( enemy );
					}
					// The max is simply the largest single chance. It is not a sum of the chances.
					if( stageData.chances[i] > stage.maxBossProb ) {
						stage.maxBossProb = stageData.chances[i];
					}
				} else {
					for(int j=0; j<stage.normalChances.Count; j++) {
						if( stageData.chances[i] < stage.normalChances[j] ) {
							inserted = true;
							stage.normalChances.Insert(j, stageData.chances[i]);
							stage.normalEnemies.Insert(j, enemy);
							break;
						}
					}
					if( !inserted ) {
						stage.normalChances.Add( stageData.chances[i] );
						stage.normalEnemies.Add( enemy );
					}
					if( stageData.chances[i] > stage.maxNormalProb ) {
						stage.maxNormalProb = stageData.chances[i];
					}
				}
			}

			return stage;
		}
		catch(Exception ex){
			
			string errorMessage = string.Empty;
			
			// If not found, throw an error
			if(ex.GetBaseException() is InvalidOperationException) 
				errorMessage += "Stage with the name \"" + name + "\" not found.\n";
			errorMessage += "Exception caught in GetStage function under EnemyFactory class.\n" + ex.ToString();
			Debug.LogError (errorMessage);
		}
		return null;
	}

	/// <summary>
	/// Read CSV for mission data
	/// </summary>
	private void ParseMissions() {

		// Create a list to cache the values of the csv file
		missions = new List<MissionData> ();
		
		// Load the csv text file using Unitys Resource loading system. (File must be located in your project in a folder called Resources)
		var mapTextAsset = Resources.Load ("InputFiles/Missions") as TextAsset;
		CsvAssetReader reader = new CsvAssetReader (mapTextAsset.text);
		CsvRow row = new CsvRow ();
		
		// This bool discards the first row of data since its just the header
		bool firstRow = true;
		bool wellFormatted = false;
		int rowIndex = 0;
		
		while (reader.ReadRow(row)) {
			
			string inputFileRow = "InputFiles/Missions: Row " + rowIndex.ToString ();
			rowIndex++;
			if(firstRow == true){ firstRow = false; continue; }
			
			// If the first cell of the row is empty, we can assume its the last line of the csv file
			if(row.Count == 0 || String.IsNullOrEmpty(((string)row[0]).Trim()))
				continue;
			
			string id = reader.ReadColWithCheck((string)row[0], "id", inputFileRow);

			// Skip test ids for production
			if(!Constants.TEST_SETTINGS_ENABLED && id.StartsWith("x")) {
				continue;
			}

			// Create an mission
			MissionData mission = new MissionData();
			mission.stages = new List<string>();
			mission.encounterCounts = new List<int>();
			mission.levelGains = new List<float>();
			mission.bossMultipliers = new List<float>();
			mission.resources = new Dictionary<string, float> ();
			mission.loots = new List<string>();
			mission.lootNums = new List<float>();
			mission.lootChances = new List<float>();
			
			// Get all the values
			mission.id = id;
			mission.name = id;
            mission.tier = float.Parse( reader.ReadColWithCheck((string)row[1], "tier", inputFileRow), CultureInfo.InvariantCulture );
			float cooldown = float.Parse( reader.ReadColWithCheck((string)row[2], "cooldownTime", inputFileRow), CultureInfo.InvariantCulture );
            // The cooldown column is in hours and is stored in seconds. For example, 1.5 becomes
            // (int)90 * 60 = 5400. The minutes are truncated before the second multiply, so 0.01
            // gives 0.
            mission.cooldownTime = (int)(cooldown * 60) * 60;
			mission.energyReq = float.Parse( reader.ReadColWithCheck((string)row[3], "energyReq", inputFileRow), CultureInfo.InvariantCulture );
            // missionKey is read without ReadColWithCheck because it may be left blank. A blank
            // key means the mission starts unlocked.
            mission.missionKey = ((string)row[4]).Trim();
			mission.description = reader.ReadColWithCheck((string)row[5], "description", inputFileRow);

			for (int i = 6; i < row.Count; i += 3) {

				// Get the resource name and count
				string resourceName = reader.ReadColWithCheck ((string)row [i], "resource name", inputFileRow);
				float resourceCount = float.Parse (reader.ReadColWithCheck ((string)row [i + 1], "resource count", inputFileRow), CultureInfo.InvariantCulture);
				float resourceChance = float.Parse (reader.ReadColWithCheck ((string)row [i + 2], "resource chance", inputFileRow), CultureInfo.InvariantCulture);

				// A chance of exactly 0 means a guaranteed resource, and duplicate names are
				// summed. Any other chance makes a separate loot entry, and duplicate loot entries
				// are kept.
				if (resourceChance == 0) {

					// If resource already exists, add to its count
					if (mission.resources.ContainsKey (resourceName)) {
						mission.resources [resourceName] += resourceCount;
					} else {
						mission.resources.Add (resourceName, resourceCount);
					}
				} else {
					// Add loot to the list
					mission.loots.Add(resourceName);
					mission.lootNums.Add(resourceCount);
					mission.lootChances.Add(resourceChance);
				}
			}
            
			// UnlockLevel clears this flag for every mission whose key equals the id passed to it.
			mission.locked = !string.IsNullOrEmpty(mission.missionKey);
						
			if(!mission.locked) {
				// Unlocked missions are read in file order, so this ends up holding the last
				// unlocked mission in the file.
				misionUnlocked = mission.id;
			}
			
			// Add the element to the list
			missions.Add (mission);
			wellFormatted = true;
		}

		if (!wellFormatted) {
			Debug.LogError ("No data read for ParseMissions! Please check the file 'InputFiles/Missions'.");
		}
	}

	/// <summary>
	/// Read CSV for mission encounter data
	/// </summary>
	public void ParseMissionEncounters() {

		// Load the csv text file using Unitys Resource loading system. (File must be located in your project in a folder called Resources)
		var mapTextAsset = Resources.Load ("InputFiles/MissionEncounters") as TextAsset;
		CsvAssetReader reader = new CsvAssetReader (mapTextAsset.text);
		CsvRow row = new CsvRow ();
		
		// This bool discards the first row of data since its just the header
		bool firstRow = true;
		bool wellFormatted = false;
		int rowIndex = 0;
		
		while (reader.ReadRow(row)) {
			
			string inputFileRow = "InputFiles/MissionEncounters: Row " + rowIndex.ToString ();
			rowIndex++;
			if(firstRow == true){ firstRow = false; continue; }
			
			// If the first cell of the row is empty, we can assume its the last line of the csv file
			if(row.Count == 0 || String.IsNullOrEmpty(((string)row[0]).Trim()))
				continue;
			
			// Each row adds one encounter to an existing mission. Rows for the same id are
			// appended in file order, and that order is the order the stages are played in.
			string id = reader.ReadColWithCheck((string)row[0], "name", inputFileRow);
			
			if( !Constants.TEST_SETTINGS_ENABLED && id.StartsWith("x") ) {
				continue;
			}
			
			// Find a mission with the name
			int idx = -1;
			MissionData mission = null;
			for(int i=0; i<missions.Count; i++) {
				if( missions[i].id == id ) {
					idx = i;
					mission = missions[i];
					break;
				}
			}

			// Get all the stages
			mission.stages.Add( reader.ReadColWithCheck((string)row[1], "stage", inputFileRow));
			mission.encounterCounts.Add( int.Parse( reader.ReadColWithCheck((string)row[2], "encounterCount", inputFileRow) ) );
            mission.levelGains.Add(float.Parse(reader.ReadColWithCheck((string)row[3], "levelGain", inputFileRow), CultureInfo.InvariantCulture));
            BossEncounter bossType = (BossEncounter)Enum.Parse(typeof(BossEncounter), reader.ReadColWithCheck((string)row[4], "bossType", inputFileRow));
            // Only the boss multiplier is kept, not the BossEncounter value. An unknown enum name
            // makes Enum.Parse throw.
            mission.bossMultipliers.Add(Mission.GetBossHpMultiplier(bossType));
            // MissionData is changed in place, so this store has no effect when it is a class. It
            // only matters if MissionData is a struct.
            missions[idx] = mission;

			wellFormatted = true;
		}
		
		if (!wellFormatted) {
			Debug.LogError ("No data read for ParseMissionEncounters! Please check the file 'InputFiles/MissionEncounters'.");
		}
	}

	/// <summary>
	/// Gets the mission.
	/// </summary>
	/// <returns>The mission.</returns>
	/// <param name="id">Identifier.</param>
	public Mission GetMission(string id) {
		
		try {
			// Find the required mission data
			MissionData mission = missions.Single(x => x.id == id);
			
			// Every collection is copied, so changes made to a running Mission never reach the
			// MissionData cache.
			Mission newMission = new Mission ();
			newMission.resources = new Dictionary<string, float>();
			newMission.bossMultipliers = new List<float>();
			newMission.stages = new List<Stage>();
			newMission.encounterCounts = new List<int>();
            newMission.levelGains = new List<float>();
            newMission.loots = new List<string>();
			newMission.lootNums = new List<float>();
			newMission.lootChances = new List<float>();
            
			// Get all the values
			newMission.id = mission.id;
			newMission.name = mission.name;
			newMission.description = mission.description;
			newMission.tier = mission.tier;
			foreach(KeyValuePair<string, float> pair in mission.resources) {
				newMission.resources.Add(pair.Key, pair.Value);
			}
			foreach(string loot in mission.loots) {
				newMission.loots.Add(loot);
			}
			foreach(float chance in mission.lootChances) {
				newMission.lootChances.Add(chance);
			}
			foreach(float num in mission.lootNums) {
				newMission.lootNums.Add(num);
			}
			
			// The four per-stage lists are index-aligned, one entry per encounter row. A stage
			// that fails to load adds a null rather than shifting the indexes.
			for(int i=0; i<mission.stages.Count; i++) {
				newMission.stages.Add( GetStage(mission.stages[i]) );
				newMission.encounterCounts.Add( mission.encounterCounts[i] );
                newMission.levelGains.Add(mission.levelGains[i]);
                newMission.bossMultipliers.Add(mission.bossMultipliers[i]);
            }

			// The loot lists have to be filled in before this call.
			newMission.SetupLootChances();

			return newMission;
		}
		catch(Exception ex){
			
			string errorMessage = string.Empty;
			
			// If not found, throw an error
			if(ex.GetBaseException() is InvalidOperationException) 
				errorMessage += "Mission with the name \"" + id + "\" not found.\n";
			errorMessage += "Exception caught in GetMission function under EnemyFactory class.\n" + ex.ToString();
			Debug.LogError (errorMessage);
		}
		return null;
	}
    
	/// <summary>
	/// Gets the skeleton.
	/// </summary>
	/// <returns>The skeleton.</returns>
	/// <param name="name">name.</param>
	public SkeletonDataAsset GetSkeleton( string name ) {
		if( skeletons.ContainsKey( name ) )
			return skeletons[name];
		return null;
	}

	// Update is called once per frame
	void Update () {
		// A timer is dropped once it elapses, so a null timer means the mission is not on
		// cooldown.
		foreach (MissionData mission in missions) {
			if (mission.cooldownTimer != null) {
				mission.cooldownTimer.Update ();
				if (mission.cooldownTimer.HasElapsed ()) {
					mission.cooldownTimer = null;
				}
			}
		}
	}

	/// <summary>
	/// Start the cooldown for a given mission id
	/// </summary>
	/// <param name="id">Identifier.</param>
	/// <param name="timeElapsed">Time elapsed.</param>
	public void StartMissionCooldown(string id, float timeElapsed = 0) {
		
		try {
			// Find the required mission data
			MissionData mission = missions.Single(x => x.id == id);
			// The timer is rebuilt on every call, which restarts any cooldown already running.
			// timeElapsed lets a restored save count down only the time that is left.
			mission.cooldownTimer = new CountdownTimer(mission.cooldownTime, true);
			
			if(timeElapsed > 0) {
				mission.cooldownTimer.AddTime(timeElapsed);
			}
		}
		catch(Exception ex){
			
			string errorMessage = string.Empty;
			
			// If not found, throw an error
			if(ex.GetBaseException() is InvalidOperationException) 
				errorMessage += "Mission with the name \"" + id + "\" not found.\n";
			errorMessage += "Exception caught in StartMissionCooldown function under EnemyFactory class.\n" + ex.ToString();
			Debug.LogError (errorMessage);
		}
	}

	/// <summary>
	/// The key is matched against missionKey, not against id. Every mission sharing the key
	/// unlocks, and misionUnlocked keeps the last one in list order.
	/// </summary>
	public void UnlockLevel( string missionKey ) {
		for(int i=0; i<missions.Count; i++) {
			if( missions[i].missionKey == missionKey ) {
				missions[i].locked = false;
				misionUnlocked = missions[i].id;
			}
		}
	}

	public void UnlockRaid( string id ) {
		for(int i=0; i<missions.Count; i++) {
			if( missions[i].id == id ) {
				missions[i].canRaid = true;
			}
		}
	}

	public MissionData GetMissionData( string id ) {
		for(int i=0; i<missions.Count; i++) {
			if( missions[i].id == id ) {
				return missions[i];
			}
		}
		return null;
	}

	public int GetMissionIndex( string id ) {
		for(int i=0; i<missions.Count; i++) {
			if( missions[i].id == id ) {
				return i;
			}
		}
		return -1;
	}
}
