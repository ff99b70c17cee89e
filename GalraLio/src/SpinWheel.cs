/*
 * Spins this transform about z to a random segment in a coroutine, then reports the result: the
 * FSM gets a "GetPrize" event and actionItemSelected receives the segment index. Calls to Spin are
 * ignored while a spin runs, and Start must first set the angle per segment.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using System;

public class SpinWheel : MonoBehaviour
{

    public List<Sprite> prizeIcon;
    public List<int> prizeValue;

    public int itemNumber;
    public int wheelSize;
    public List<AnimationCurve> animationCurves;
    public PlayMakerFSM FSM;


    public bool spinning;

    public Action<int> actionItemSelected;

    private float anglePerItem;
    private int randomTime;

    void Start()
    {
        spinning = false;
        anglePerItem = 360 / wheelSize;
    }

    public void Spin()
    {
        if (spinning)
            return;
        randomTime = Random.Range(1, 1);
        itemNumber = Random.Range(0, wheelSize);

        // Example: wheelSize 8 gives 45 degrees per item, so randomTime 1 with item 3 gives -720 +
        // 135 = -585, reached over 2 seconds.
        float maxAngle = -360 * randomTime * 2 + itemNumber * anglePerItem;

        StartCoroutine(SpinTheWheel(2 * randomTime, maxAngle));
    }

    IEnumerator SpinTheWheel(float time, float maxAngle)
    {

        spinning = true;
        float timer = 0.0f;
        float startAngle = transform.eulerAngles.z;
        // Subtracting the start angle keeps the final absolute angle on the target, whatever the
        // wheel's current angle is.
        maxAngle -= startAngle;

        int animationCurveNumber = Random.Range(0, animationCurves.Count);

        while (timer < time)
        {
            float angle = maxAngle * animationCurves[animationCurveNumber].Evaluate(timer / time);

            transform.eulerAngles = new Vector3(0.0f, 0.0f, angle + startAngle);
            timer += Time.deltaTime;

            yield return 0;
        }

        transform.eulerAngles = new Vector3(0.0f, 0.0f, maxAngle + startAngle);
        spinning = false;
        FSM.SendEvent("GetPrize");
        actionItemSelected?.Invoke(itemNumber);
    }
}
