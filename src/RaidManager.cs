/*
 * Keeps two lists, running raids and raids whose timer has run out. Update ticks each running
 * raid's timer once per frame and moves raids whose time has elapsed to completedRaids. EndRaid
 * later finishes one completed raid by mission id, which grants its rewards, and drops it. Init
 * must run before the first Update, since both lists start null.
 */
using System.Collections.Generic;
using UnityEngine;

public class RaidManager : Singleton<RaidManager> {

    public List<Raid> raids;
    public List<Raid> completedRaids;
	
    public void Init()
    {
        raids = new List<Raid>();
        completedRaids = new List<Raid>();
    }

    public void AddRaid(MissionData mission, List<PartyMember> members)
    {
        // Building the raid starts its countdown, and the start is also sent as an analytics event
        // with the mission name.
        Raid raid = new Raid(mission, members);
        raids.Add(raid);

        GoogleAnalyticsHelper.StartRaidEvent(mission.name);
    }
	
    public void EndRaid(string missionId)
    {
        int index = -1;
        // Only the first completed raid with that id is ended and removed; an unknown id does
        // nothing.
        for (int i = 0; i < completedRaids.Count; i++)
        {
            if (completedRaids[i].missionData.id == missionId)
            {
                completedRaids[i].EndRaid();
                index = i;
                break;
            }
        }

        if (index != -1)
        {
            completedRaids.RemoveAt(index);
        }
    }

	void Update ()
    {
        List<int> indices = new List<int>();
        for (int i = 0; i < raids.Count; i++)
        {
            Raid raid = raids[i];
            MissionData mission = raid.missionData;
            // A raid with a null timer is skipped and stays in raids.
            if (mission.raidTimer == null)
            {
                continue;
            }

            mission.raidTimer.Update();
            if (mission.raidTimer.HasElapsed())
            {
                mission.raidTimer = null;
                indices.Add(i);
            }
        }

        for (int i = 0; i < indices.Count; i++)
        {
            // Indices were collected in ascending order, and each removal shifts later items down
            // by one, so the i-th removal subtracts i: indices 1 and 3 remove positions 1 and then
            // 2.
            int index = indices[i] - i;
            completedRaids.Add(raids[index]);
            raids.RemoveAt(index);
        }
    }
}
