/*
 * Drives an NGUI slider whose foreground shifts from green through yellow to red as the value
 * falls. SetValue sets the colour and can flash the bar through Brighten. HealTween is a separate
 * scale pulse.
 */
using UnityEngine;
using DG.Tweening;

public class CustomProgressBar : MonoBehaviour
{
	[HideInInspector] public UISlider slider;
	private UISprite foreground;
	private UIWidget parent;

	void Awake ()
	{
		slider = GetComponent<UISlider>();
		foreground = slider.transform.FindChild("Foreground").GetComponent<UISprite>();
        parent = GetComponent<UIWidget>();
	}

	public void SetValue (float percentage, string source = "Damage", bool brighten = true)
	{
		slider.value = percentage;
		// Above 0.95 the bar is green at alpha 0.8. From 0.5 to 0.95, red is (1-p)*2, so 0.75
		// gives red 0.5. Below 0.5, green is 2p, so 0.25 gives green 0.5. At 0 or below, the
		// colour is left as it was.
		if (percentage > 0.95f)
		{
			foreground.color = Color.green - new Color( 0f, 0f, 0f, 0.2f );
		}
		else if (percentage >= 0.5f && percentage < 1f)
		{
			foreground.color = new Color( (1f - percentage)*2f, 1f, 0f, 0.8f );
		}
		else if (percentage < 0.5f && percentage > 0f)
		{
			foreground.color = new Color( 1f, percentage+percentage, 0f, 0.8f );
		}
		if(brighten) {
			// Later checks override earlier ones, so a bar wider than 100 always gets 10 seconds.
			float time = 1.4f;
			if(percentage < 0.5f) {
				time = 2.5f;
			}
			if(source == "Heal") {
				time = 3.5f;
			}
            if(parent.width > 100){
                time = 10f;
            }
			Brighten(time);
		}
	}	
	
	public void Brighten(float time) {
		Color thisCol = new Color(0f, 0f, 0f, 1f);
		Color dir = new Color(0f, 0f, 0f, 0.3f);
		// Fades this object's own sprite from opaque black to 0.3 alpha with a slow-start ease.
		DOTween.To( ()=> thisCol, c=> thisCol = c, dir, time).SetEase(Ease.InQuint).OnUpdate(
			()=> {
				GetComponent<UISprite>().color = thisCol;
			});
	}

    public void HealTween() {  //scale up and settle back down
		transform.DOScale(new Vector3(1.3f, 2.5f, 1f), 0.15f).SetEase(Ease.OutExpo).OnComplete(
			()=>{
				transform.DOScale(new Vector3(1f, 1f, 1f), 0.15f).SetEase(Ease.InCubic);
			});

    }

}
