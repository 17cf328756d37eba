/*
 * Draws mission progress on a horizontal bar. Boss markers sit at the encounter positions of boss
 * groups, and a party marker and a highlight fill tween forward as encounters are cleared. Init
 * must run before UpdateProgress, since it sets the total encounter count and the bar ends that
 * both use.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LocationBar : MonoBehaviour
{
	public UISprite partyMarker;
	public UISprite bar;
	public UIBasicSprite highlightSprite;

	private List<GameObject> bossMarkers; 

	private Vector3 left;
	private Vector3 right;
	private float distance;
	private int encounterCount;

	private DG.Tweening.Tween markerTween;
	private DG.Tweening.Tween highlightTween;
	// Use this for initialization
	void Awake()
	{
		bossMarkers = new List<GameObject>();
		CalculateEndPoints();
		Reset();
	}

	public void CalculateEndPoints()
	{
		// NGUI world corners run bottom-left, top-left, top-right, bottom-right, so left and right
		// are the midpoints of the bar's two vertical edges.
		Vector3[] corners = bar.GetComponent<UIWidget>().worldCorners;
		Vector3 v0 = corners[0];
		Vector3 v1 = corners[1];
		Vector3 v2 = corners[2];
		Vector3 v3 = corners[3];
		
		left = new Vector3(v0.x, (v0.y + v1.y)/2, v0.z);
		right = new Vector3(v2.x, (v3.y + v2.y)/2, v2.z);
		
		distance = right.x - left.x;
	}

	public void Init(Mission mission)
	{
		bar.GetComponent<UIWidget>().ResetAndUpdateAnchors();
		CalculateEndPoints();

		encounterCount = 0;
		foreach(int c in mission.encounterCounts)
		{
			encounterCount = encounterCount + c;
		}

		// Drops the marker's anchor so anchoring does not override the position set below.
		partyMarker.GetComponent<UIWidget>().SetAnchor((Transform)null);

		partyMarker.transform.position = left;
		// Depth 41 keeps the party marker drawn above the boss markers at depth 40.
		partyMarker.GetComponent<UIWidget>().depth = 41;

		int encountersSoFar = 0;
		for(int i = 0; i < mission.encounterCounts.Count; i ++)
		{
			encountersSoFar += mission.encounterCounts[i];
			// Markers sit at the end of each group: counts [3, 2] over a distance of 10 put them 6
			// and 10 units from the left end.
			float xDisplace = (distance/encounterCount) * encountersSoFar;
			Vector3 markerPos = left + new Vector3(xDisplace, 0f, 0f);
			
			GameObject markerPrefab = null;
			if(mission.bossMultipliers[i] == Mission.GetBossHpMultiplier(BossEncounter.MINI_BOSS))
			{
				markerPrefab = Resources.Load("Prefabs/GUI/MiniBossMarker") as GameObject;
			}
			else if(mission.bossMultipliers[i] == Mission.GetBossHpMultiplier(BossEncounter.NORMAL))
			{
				markerPrefab = Resources.Load("Prefabs/GUI/BossMarker") as GameObject;
			}
			else if(mission.bossMultipliers[i] == Mission.GetBossHpMultiplier(BossEncounter.SUPER_BOSS))
			{
				markerPrefab = Resources.Load("Prefabs/GUI/SuperBossMarker") as GameObject;
			}
			else
			{
				// Groups whose multiplier matches no boss type get no marker.
				continue;
			}
			
			GameObject bossMarker = NGUITools.AddChild(gameObject, markerPrefab);
			bossMarker.transform.position = markerPos;
			bossMarker.GetComponent<UIWidget>().depth = 40;
			bossMarkers.Add(bossMarker);
		}
	}

	public void UpdateProgress(Mission mission, float duration = 0f)
	{
		Vector3 markerPos = GetEncounterPos(mission.overallCounter);
		float fillAmt = (float)mission.overallCounter / (float)encounterCount;

		// Snaps the marker to the previous encounter before tweening, so each call animates
		// exactly one step.
		partyMarker.transform.position = GetEncounterPos(mission.overallCounter - 1);
		markerTween = partyMarker.transform.DOMove(markerPos, duration).SetEase(Ease.Linear);

		// The fill tweens from the previous step's fraction to the current one: counter 3 of 5
		// tweens the drawn width from 0.4 to 0.6.
		float highlightValue = (float)(mission.overallCounter - 1) / (float)encounterCount;

		highlightTween = DOTween.To(()=> highlightValue, h=> highlightValue = h, fillAmt, duration).OnUpdate(()=>{
			highlightSprite.drawRegion = new Vector4(0f, 0f, highlightValue, 1f);
		}).OnComplete (()=> {
			highlightSprite.drawRegion = new Vector4(0f, 0f, highlightValue, 1f);
		}).SetEase(Ease.Linear);
	}

	public Vector3 GetEncounterPos(int overallCounter)
	{
		float xDisplace = (overallCounter) * (distance/encounterCount);
		return left + new Vector3(xDisplace, 0f, 0f);
	}

	public void Reset()
	{
		if(markerTween != null)
		{
			// Complete jumps a running tween to its end state before it is dropped.
			markerTween.Complete();
			markerTween = null;
		}
		if(highlightTween != null)
		{
			highlightTween.Complete();
			highlightTween = null;
		}

		partyMarker.transform.position = left;

		for(int i = 0; i < bossMarkers.Count; i ++)
		{
			NGUITools.Destroy(bossMarkers[i]);
		}
		bossMarkers.Clear();
	}
}
