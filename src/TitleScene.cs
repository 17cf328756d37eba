/*
 * Fades the title logo, crystal and camera background in over 1.5 s, then fades the painting out
 * and loads the game scene when that fade completes.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class TitleScene : MonoBehaviour
{
	private bool inputAllowed=false;
	
	public SpriteRenderer logoCrystal;
	public SpriteRenderer logoText0;
	public SpriteRenderer logoText1;
	public SpriteRenderer logoPainting;
	public SpriteRenderer tapText;
	
	private SpriteRenderer logo;
	
	public Camera cam;
	
	/// <summary>
	/// Everything starts clear so that Start's tween fades it in from nothing.
	/// </summary>
	void Awake()
	{
		logoCrystal.color = Color.clear;
		logoText0.color = Color.clear;
		logoText1.color = Color.clear;
		logoPainting.color = Color.clear;
		tapText.color = Color.clear;
		cam.backgroundColor = Color.clear;
	}
	
	
	void Update ()
	{
		if(Input.GetMouseButtonDown(0))
		{
			if(inputAllowed)
			{
				inputAllowed = false;
				StartCoroutine("PrepGame");
			}
		}
	}
	
	
	void Start()
	{
		logo = logoText0;
		
		Color newCol = Color.clear;
		
		// Only logoText0, the crystal and the camera background are faded in here; logoText1 and
		// tapText stay clear.
		DOTween.To(() => newCol, c => newCol = c, Color.white, 1.5f).OnUpdate(() =>
		{
			logo.color = newCol;
			logoCrystal.color = newCol;
			cam.backgroundColor = newCol;
		});
		
		StartCoroutine("NextStep");
	}
	
	IEnumerator NextStep()
	{
		// Waits out the logo's 1.5 s fade; the scene load is chained to the end of the painting's
		// 0.5 s fade that follows.
		yield return new WaitForSeconds(1.5f);
		
		logoPainting.DOColor(Color.clear, 0.5f).OnComplete(() =>
		{
			StartGame();
		});
	}
	
	IEnumerator PrepGame()
	{
		yield return null;
	}
	
	/// <summary>
	/// Loads by scene name, so a scene with that name must be in the build settings.
	/// </summary>
	void StartGame()
	{
		Application.LoadLevel("TestSceneLandscape");
	}
}
