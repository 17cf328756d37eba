/*
 * Keeps registries of parallax backgrounds and layer handlers keyed by their GameObject instance
 * IDs, and pauses or resumes them together with the inspector-assigned Spine animations. The Add
 * methods create each dictionary on first use and ignore an object already registered. Pause and
 * Resume return early when no background was ever added, which leaves the Spine animations and
 * layers untouched too; layers alone are skipped when none were added.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class BackgroundManager : MonoBehaviour
{
	public float wind;
	public bool testMode;
	public List<SkeletonAnimation> spineAnims;
	
	public Dictionary<int, ParallaxEffect> backgrounds;
	public Dictionary<int, LayerHandler> layers;
	
	public void AddBackground(ParallaxEffect background)
	{
		if(backgrounds == null)
			backgrounds = new Dictionary<int, ParallaxEffect>();
		
		if(!backgrounds.ContainsKey(background.gameObject.GetInstanceID()))
			backgrounds.Add(background.gameObject.GetInstanceID(), background);
	}
	
	/// <summary>
	/// Precondition: AddBackground must have run at least once, since backgrounds stays null until
	/// then.
	/// </summary>
	public void RemoveBackground(ParallaxEffect background)
	{
		if(backgrounds.ContainsKey(background.gameObject.GetInstanceID()))
			backgrounds.Remove(background.gameObject.GetInstanceID());
	}
	
	
	public void AddLayer(LayerHandler layer)
	{
		if(layers == null)
			layers = new Dictionary<int, LayerHandler>();
		
		if(!layers.ContainsKey(layer.gameObject.GetInstanceID()))
			layers.Add(layer.gameObject.GetInstanceID(), layer);
	}
	
	public void RemoveLayer(LayerHandler layer)
	{
		if(layers.ContainsKey(layer.gameObject.GetInstanceID()))
			layers.Remove(layer.gameObject.GetInstanceID());
	}
	
	
	public void Pause()
	{
		if(backgrounds == null)
			return;
		
		// ToList iterates a copy of the values, so the loop is unaffected if the dictionary
		// changes while it runs.
		foreach(ParallaxEffect bg in backgrounds.Values.ToList())
			bg.paused = true;
		
		foreach(SkeletonAnimation anim in spineAnims)
			anim.timeScale = 0f;
		
		if(layers == null)
			return;
		
		foreach(LayerHandler layer in layers.Values.ToList())
			layer.Pause();
	}
	
	public void Resume()
	{
		if(backgrounds == null)
			return;
		
		foreach(ParallaxEffect bg in backgrounds.Values.ToList())
			bg.paused = false;
		
		foreach(SkeletonAnimation anim in spineAnims)
			anim.timeScale = 1f;
		
		if(layers == null)
			return;
		
		foreach(LayerHandler layer in layers.Values.ToList())
			layer.Resume();
	}
}
