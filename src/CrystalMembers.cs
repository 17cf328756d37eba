/*
 * Holds public references to five glow objects, a whiteout sprite and two skeleton animations,
 * with no logic.
 */
using UnityEngine;

public class CrystalMembers : MonoBehaviour {
	public GameObject glow1;
	public GameObject glow2;
	public GameObject glow3;
	public GameObject glow4;
	public GameObject glow5;
	public tk2dSprite whiteout;
	public SkeletonAnimation crystalCrack;
	public SkeletonAnimation crystalCharge;
}
