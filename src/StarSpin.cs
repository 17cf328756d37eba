using UnityEngine;

public class StarSpin : MonoBehaviour {
	public float speed;
	// Use this for initialization
	void Start () {
		// Applied once in Start; later changes to speed are ignored.
		gameObject.GetComponent<Animator>().speed = speed;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
