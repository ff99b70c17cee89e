using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;


public class TouchDetection : MonoBehaviour {

    
	private PlayMakerFSM FSM;

	// Use this for initialization
	void Start () 
	{
		FSM = GetComponent<PlayMakerFSM> ();
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (Input.touchCount > 0)
			{
				// check if most of the movement is vertical 
				
				Touch touch = Input.GetTouch(0);
				float deltaX = Mathf.Abs(touch.deltaPosition.x);
				float deltaY = Mathf.Abs(touch.deltaPosition.y);
				// Counts as a swipe only when vertical travel exceeds twice the horizontal, e.g.
				// dx 3, dy 7; fires on every such frame.
				if (deltaY > deltaX * 2) FSM.SendEvent("Swipe");
			}

	}
}
