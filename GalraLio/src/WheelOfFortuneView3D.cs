/*
 * Drives the wheel's blinking animation and an overhead countdown placed at the child
 * "OverheadPos". SetTimer spawns the TimerIcon through the serialized holder on first use, pins it
 * at that child's position and restarts the countdown. When the countdown ends, the icon hides and
 * blinking turns on. timerIsOn reports whether the icon is currently shown.
 */
using System;
using GalraLio.MyGym.View.UI.HUD.Skip;
using UnityEngine;

public class WheelOfFortuneView3d : MonoBehaviour
{
    Animator animator;
    [SerializeField]
    protected TimerIcon.Holder timerOverhead;
    public bool setBlinking
    {
        set
        {
            animator.SetBool("Blinking", value);
        }
    }

    public bool timerIsOn => TimerIsOn();

    private void Awake()
    {
        animator = GetComponent<Animator>();
    }


    public void SetTimer(float seconds)
    {
        // The holder's prefab must be set. With no prefab nothing spawns, icon stays null and
        // CreateTimer cannot use it.
        if(timerOverhead.instance == null)
        {
            CreateTimer();
        }
        SetTime(seconds);
    }

    public void HideTimer()
    {
        if(timerOverhead.instance)
        {
            timerOverhead.icon.gameObject.SetActive(false);
        }
    }
    private void CreateTimer()
    {
        // The position is read once, so moving the wheel later does not move the timer.
        var fixedPosition = transform.Find("OverheadPos").position;
        timerOverhead.Instantiate(this);
        timerOverhead.icon.worldPositionProvider = new GalraLio.MyGym.View.UI.OverheadUI.FixedWorldPositionProvider(fixedPosition);
        timerOverhead.icon.gameObject.SetActive(true);
    }

    private void SetTime(float seconds)
    {
        var endTime = DateTime.UtcNow + TimeSpan.FromSeconds(seconds);
        timerOverhead.instance.SetData(endTime, null, true, OnTimerComplete);
        timerOverhead.icon.gameObject.SetActive(true);
    }

    private void OnTimerComplete()
    {
        timerOverhead.icon.gameObject.SetActive(false);
        setBlinking = true;
    }

    private bool TimerIsOn()
    {
        if(timerOverhead.instance == null)
            return false;

        return timerOverhead.icon.gameObject.activeSelf;
    }
}
