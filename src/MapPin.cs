/*
 * Marks one mission on the scrollable map, showing its lock state and raid status and reacting to
 * a mouse release while selected. Start resolves the parent map and the mission data. Update polls
 * the raid state every frame and, on a release without dragging, either ends a finished raid or
 * opens the mission panel.
 */
using System;
using UnityEngine;

public class MapPin : MonoBehaviour
{
	public String		missionId;
	public GameObject	lockObj;
	public GameObject	unlockObj;
	
	public MissionData	missionData;
	
	[HideInInspector]
	public bool			selected;
	[HideInInspector]
	public int			missionIndex;

	ScrollableMap		scrollableMap;

	GameObject 			raidMarker;
	GameObject 			latestMarker;
	bool				raidUpdated;

	
	void Start()
	{
		raidUpdated = false;
		selected = false;
		scrollableMap = transform.parent.GetComponent<ScrollableMap>();
		missionData = EnemyFactory.Instance.GetMissionData(missionId);
		missionIndex = EnemyFactory.Instance.GetMissionIndex(missionId);
		UpdateLockState();
		UpdateRaidState();
	}
	
	
	public void UpdateLockState()
	{
		if(missionData == null)
		{
			return;
		}

		if(latestMarker != null)
		{
			Destroy(latestMarker);
		}
		
		if(missionData.locked)
		{
			// A locked pin stays visible only when the mission before it is unlocked, so the next
			// mission to unlock shows as locked while later ones, and a locked first mission, are
			// hidden.
			if(missionIndex > 0 && 
			   !EnemyFactory.Instance.missions[missionIndex-1].locked)
			{
				gameObject.SetActive(true);
			}
			else
			{
				gameObject.SetActive(false);
			}
			lockObj.SetActive(true);
			unlockObj.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);
			lockObj.SetActive(false);
			unlockObj.SetActive(true);
			if(missionId == EnemyFactory.misionUnlocked)
			{
				scrollableMap.CenterToPos(transform.position);
				latestMarker = Instantiate(scrollableMap.raidLatestMarker);
				latestMarker.transform.parent = transform;
				latestMarker.transform.localPosition = new Vector3(0, 0, -1);
			}
		}
	}
	
	
	public void UpdateRaidState()
	{
		if(missionData == null)
		{
			return;
		}
		
		if(missionData.hasRaid)
		{
			// A raid with no timer is finished; raidUpdated stops the complete marker from being
			// rebuilt every frame.
			if(missionData.raidTimer == null && !raidUpdated)
			{
				if(raidMarker != null)
				{
					Destroy(raidMarker);
				}
				raidUpdated = true;
				raidMarker = Instantiate(scrollableMap.raidCompleteMarker);
				raidMarker.transform.parent = transform;
				raidMarker.transform.localPosition = new Vector3(0, 0, -1);
			}
			else if(raidMarker == null)
			{
				raidUpdated = false;
				raidMarker = Instantiate(scrollableMap.raidMarker);
				raidMarker.transform.parent = transform;
				raidMarker.transform.localPosition = new Vector3(0, 0, -1);
			}
		}
	}
	
	
	void Update()
	{
		UpdateRaidState();
		if(Input.GetMouseButtonUp(0))
		{
			if(selected && !scrollableMap.dragMode)
			{
				if(raidUpdated)
				{
					raidUpdated = false;
					Destroy(raidMarker);
					RaidManager.Instance.EndRaid(missionId);
				}
				else
				{
					NGUITools.SetActiveSelf(scrollableMap.missionPanel.gameObject, true);
					if(missionIndex != -1)
					{
						scrollableMap.missionPanel.ShowMission(missionIndex);
						scrollableMap.pressed = false;
						scrollableMap.disableInput = true;
					}
				}
			}
			// Any release clears the selection, whether or not it opened anything.
			selected = false;
		}
	}
}
