/*
 * Loads hero templates from the PartyMembers CSV resource and hands out fresh hero instances built
 * from them. Init must run first: it creates the member list and skeleton cache and fills the
 * summon groups. GetPartyMember copies a template into a new PartyMember with its own active-skill
 * instance. Random and group summons only pick a name and then go through GetPartyMember, so they
 * share its null-on-failure behavior.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Globalization;
using CsvHandler;
using System.Linq;

public class PartyFactory : Singleton<PartyFactory> {	
	/// <summary>
	/// Template heroes read from the CSV; callers receive copies, not these objects.
	/// </summary>
	public List<PartyMember> members;
	/// <summary>
	/// One skeleton asset per distinct spineAnim name, shared by every hero using it.
	/// </summary>
	public Dictionary<string, SkeletonDataAsset> skeletons;
	public Dictionary<string, List<string>> summonGroups;

	public void Init()
	{
		InitSummonGroup();
		skeletons = new Dictionary<string, SkeletonDataAsset>();
		members = new List<PartyMember>();
		TextAsset data = Resources.Load("InputFiles/PartyMembers") as TextAsset;
		CsvAssetReader inStream = new CsvAssetReader(data.text);
		CsvRow partyMemberRow = new CsvRow();
		
		bool isFirstRow = true;
		bool hasRead = false;
		
		int rowCtr = 0;
		while(inStream.ReadRow(partyMemberRow))
		{
			// The prefix is built before incrementing, so the header is reported as Row 0.
			string rowPrefix = "InputFiles/PartyMembers: Row " + rowCtr;
			rowCtr ++;
			
			// The first row is treated as a header and never parsed.
			if(isFirstRow)
			{
				isFirstRow = false;
			}
			else
			{
				// Rows with no cells or a blank name are skipped without counting as read.
				if(partyMemberRow.Count == 0 || string.IsNullOrEmpty(((string)partyMemberRow[0]).Trim()))
				{
					continue;
				}

				PartyMember member = new PartyMember(inStream.ReadColWithCheck((string)partyMemberRow[0],"name",rowPrefix));
				member.description = inStream.ReadColWithCheck((string)partyMemberRow[1],"description",rowPrefix);
				member.spineAnim = inStream.ReadColWithCheck((string)partyMemberRow[2],"spineAnim",rowPrefix);				
				member.icon = inStream.ReadColWithCheck((string)partyMemberRow[3],"icon",rowPrefix);
				member.skin = inStream.ReadColWithCheck((string)partyMemberRow[4],"skin",rowPrefix);
				member.activeSkill = Singleton<SkillFactory>.Instance.GetActiveSkill(inStream.ReadColWithCheck((string)partyMemberRow[5],"skill",rowPrefix));
				member.level = int.Parse(inStream.ReadColWithCheck((string)partyMemberRow[6],"level",rowPrefix));
				member.maxLevel = int.Parse(inStream.ReadColWithCheck((string)partyMemberRow[7],"maxLevel",rowPrefix));
				// InvariantCulture keeps "." as the decimal separator whatever the device locale
				// is.
				member.baseBoostExp = float.Parse(inStream.ReadColWithCheck((string)partyMemberRow[8],"baseBoost",rowPrefix), CultureInfo.InvariantCulture);
				member.baseHp = float.Parse(inStream.ReadColWithCheck((string)partyMemberRow[9],"baseHp",rowPrefix), CultureInfo.InvariantCulture);
				member.baseDps = float.Parse(inStream.ReadColWithCheck((string)partyMemberRow[10],"baseDps",rowPrefix), CultureInfo.InvariantCulture);
				member.baseTapDamage = float.Parse(inStream.ReadColWithCheck((string)partyMemberRow[11],"baseTapDamage",rowPrefix), CultureInfo.InvariantCulture);
				member.attackSpeed = float.Parse(inStream.ReadColWithCheck((string)partyMemberRow[12],"attackSpeed",rowPrefix), CultureInfo.InvariantCulture);
				// Evolution is read directly, so it may be empty.
				member.evolution = ((string)partyMemberRow[13]).Trim();

				// Columns from 14 on are read as type/tier pairs; an odd trailing column would
				// index past the row end.
				for(int i=14; i<partyMemberRow.Count; i+=2)
				{
					string equipType = inStream.ReadColWithCheck((string)partyMemberRow[i],"equipType",rowPrefix);
					float equipTier = float.Parse(inStream.ReadColWithCheck((string)partyMemberRow[i+1],"equipTier",rowPrefix), CultureInfo.InvariantCulture);
					member.equipmentSlots.Add(new KeyValuePair<string, float>(equipType, equipTier));
				}
				
				
				// Each animation's skeleton is loaded only the first time its name appears.
				if(!skeletons.ContainsKey(member.spineAnim))
					skeletons.Add(member.spineAnim, Resources.Load("SkeletonData/" + member.spineAnim) as SkeletonDataAsset);
				
				members.Add(member);
				hasRead = true;
			}			
		}
		
		// An empty or header-only file leaves members empty and only logs an error.
		if(!hasRead)
		{
			Debug.LogError("No data read for PartyFactory.Init! Please check the file 'InputFiles/PartyMembers'.");
		}
		
	}

	public PartyMember GetPartyMember(string name)
	{
		try
		{
			// Single throws when the name matches zero or several templates; both cases are
			// reported as not found below, and the method returns null.
			PartyMember member = members.Single(x=> x.name == name);
			
			PartyMember newMember = new PartyMember(member.name);

			newMember.description = member.description;
			newMember.maxLevel = member.maxLevel;
			newMember.baseHp = member.baseHp;
			newMember.spineAnim = member.spineAnim;
			newMember.icon = member.icon;
			newMember.skin = member.skin;
			// A fresh skill from the factory, pointed back at the new member, so skill state is
			// not shared with the template.
			newMember.activeSkill = Singleton<SkillFactory>.Instance.GetActiveSkill(member.activeSkill.name);
			newMember.activeSkill.member = newMember;
			newMember.skills = member.skills;
			newMember.level = member.level;
			newMember.baseBoostExp = member.baseBoostExp;
			newMember.baseDps = member.baseDps;			
			newMember.baseTapDamage = member.baseTapDamage;
			newMember.attackSpeed = member.attackSpeed;
			// hp is set from maxHp only after this call, so the hero starts at whatever maxHp
			// ResolveStatUpgrade leaves.
			newMember.ResolveStatUpgrade();
			newMember.hp = newMember.maxHp; 
			newMember.evolution = member.evolution;
			
			for(int i=0; i<member.equipmentSlots.Count; i++)
			{
				newMember.equipmentSlots.Add(member.equipmentSlots[i]);
			}			
			
			return newMember;			
		}
		catch(System.Exception ex)
		{
			string errorMsg = string.Empty;
			
			if(ex.GetBaseException() is System.InvalidOperationException)
			{
				errorMsg += "Hero with the name \"" + name + "\" not found.\n";
			}
			
			errorMsg += "Exception caught in GetPartyMember function under PartyFactory class.\n" + ex.ToString();
			Debug.LogError(errorMsg);
		}		
		
		return null;
	}

	public PartyMember GetRandomPartyMember(float summonCost)
	{
		//Use levels
		List<PartyMember> filteredMembers = null;
		// Summon cost picks a level band: 1 the lowest, 1000 the middle, any other cost the highest.
		if(summonCost == 1)
		{
			filteredMembers = members.Where(x=>(x.level >= 1 && x.level <= 2)).ToList<PartyMember>();
		}
		else if(summonCost == 1000)
		{
			filteredMembers = members.Where(x=>(x.level >= 3 && x.level <= 5)).ToList<PartyMember>();
		}
		else
		{
			filteredMembers = members.Where(x=>(x.level >= 6 && x.level <= 10)).ToList<PartyMember>();
		}
		
		// Random.Range with ints excludes the upper bound; an empty band makes index 0 out of
		// range.
		int rndIndx = Random.Range(0, filteredMembers.Count);
		return GetPartyMember(filteredMembers[rndIndx].name);
	}

	
	public SkeletonDataAsset GetSkeleton(string spineAnim)
	{
		// Unknown animation names give null rather than throwing.
		if(skeletons.ContainsKey(spineAnim))
			return skeletons[spineAnim];
		
		return null;
	}

	public void InitSummonGroup(){
		summonGroups = new Dictionary<string, List<string>>();
		List<string> heroSummonGroup1 = new List<string>();
		heroSummonGroup1.Add("Hopping Crow");
		heroSummonGroup1.Add("Novisse");
		heroSummonGroup1.Add("Wadjet");
		heroSummonGroup1.Add("Spring Sentry");
		// Names listed here must match CSV names exactly, or GetPartyMember logs an error and
		// returns null.
		summonGroups.Add("Minor Hero Summon", heroSummonGroup1);

		List<string> heroSummonGroup2 = new List<string>();
		heroSummonGroup2.Add("Screaming Eagle");
		heroSummonGroup2.Add("Stone Raven");
		heroSummonGroup2.Add("Big Bear");
		heroSummonGroup2.Add("Ice Queen");
		heroSummonGroup2.Add("Ssweh the White");
		heroSummonGroup2.Add("Steropes");
		heroSummonGroup2.Add("Fall Sentry");
		summonGroups.Add("Hero Summon", heroSummonGroup2);
	}

	public PartyMember SummonByGroup(string groupName){
		// The dictionary indexer throws for a group name not added in InitSummonGroup.
		int rnd = Random.Range(0, summonGroups[groupName].Count);
		return GetPartyMember(summonGroups[groupName][rnd]);
	}
}
