/*
 * Sends "Swipe" to this object's state machine in every frame where the first touch moves more
 * than twice as far vertically as horizontally. For example, a delta of (3, 7) qualifies because 7
 * > 6.
 */
using UnityEngine;

public class TouchDetection : MonoBehaviour 
{
	PlayMakerFSM FSM;
	
	void Start () 
	{
		FSM = GetComponent<PlayMakerFSM>();
	}
	
	// Update is called once per frame
	void Update () 
	{
        if(Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);
            float x = Mathf.Abs(touch.deltaPosition.x);
            float y = Mathf.Abs(touch.deltaPosition.y);

            if (y > x * 2)
            {
                FSM.SendEvent("Swipe");
            }
        }
    }
}
