/*
 * Dialog that lets the player choose between a cloud save and a device save. Both public entry
 * points feed the ten-argument Show. It fills the labels and progress sliders, stores the two
 * callbacks, activates the panel and starts a coroutine that enables the buttons after a delay. A
 * button click takes its own callback, clears both, hides the view and then invokes it, so each
 * Show leads to at most one choice.
 */
using System;
using System.Collections;
using GalraLio.MyGym.Core.Network;
using GalraLio.MyGym.Data;
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using UnityEngine.UI;

namespace GalraLio.MyGym.View.UI
{
  public class SaveConflictView : UIGenericMonoBehaviour
  {
    /// <summary>
    /// Colour applied to whichever level is strictly higher.
    /// </summary>
    public Color newerColor;
    /// <summary>
    /// Seconds the buttons stay disabled after Show. Zero or less enables them one frame later.
    /// </summary>
    public float waitUntilButtonsEnabledTime = 1f;
    private Action onUseCloud;
    private Action onUseDevice;

    /// <summary>
    /// Write-only properties that forward to child components looked up by name through
    /// genericView.
    /// </summary>
    private bool btnUseCloud
    {
      set => this.genericView.GetComponent<Selectable>("btnUseCloud").interactable = value;
    }

    private bool btnUseDevice
    {
      set => this.genericView.GetComponent<Selectable>("btnUseDevice").interactable = value;
    }

    private string txtCloudLevel
    {
      set => this.genericView.SetText("txtCloudLevel", value);
    }

    private string txtCloudExperience
    {
      set => this.genericView.SetText("txtCloudExperience", value);
    }

    private string txtCloudSaveTime
    {
      set => this.genericView.SetText("txtCloudSaveTime", value);
    }

    private string txtDeviceLevel
    {
      set => this.genericView.SetText("txtDeviceLevel", value);
    }

    private string txtDeviceExperience
    {
      set => this.genericView.SetText("txtDeviceExperience", value);
    }

    private string txtDeviceSaveTime
    {
      set => this.genericView.SetText("txtDeviceSaveTime", value);
    }

    private void Awake()
    {
      this.genericView.SetButtonCallback("btnUseCloud", new Action(this.OnUseCloudClick));
      this.genericView.SetButtonCallback("btnUseDevice", new Action(this.OnUseDeviceClick));
    }

    public void Show(
      int cloudLevel,
      string cloudExperience,
      float cloudExpRatio,
      TimeSpan cloudDateAgo,
      int deviceLevel,
      string deviceExperience,
      float deviceExpRatio,
      TimeSpan deviceDateAgo,
      Action onUseCloud,
      Action onUseDevice)
    {
      // Only a strictly higher level is coloured. Cloud 5 against device 3 wraps the 5 in a colour
      // tag built from the RGBA hex of newerColor, while equal levels leave both plain.
      this.txtCloudLevel = cloudLevel <= deviceLevel ? Loc.Get("SaveConflictViewPanelLevel", cloudLevel) : Loc.Get("SaveConflictViewPanelLevel", string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(this.newerColor), cloudLevel));
      this.txtCloudExperience = cloudExperience;
      this.txtCloudSaveTime = Loc.Get("SaveConflictViewPanelSaved", cloudDateAgo.ToShortTimeString());
      this.txtDeviceLevel = deviceLevel <= cloudLevel ? Loc.Get("SaveConflictViewPanelLevel", deviceLevel) : Loc.Get("SaveConflictViewPanelLevel", string.Format("<color=#{0}>{1}</color>", ColorUtility.ToHtmlStringRGBA(this.newerColor), deviceLevel));
      this.txtDeviceExperience = deviceExperience;
      this.txtDeviceSaveTime = Loc.Get("SaveConflictViewPanelSaved", deviceDateAgo.ToShortTimeString());
      this.onUseCloud = onUseCloud;
      this.onUseDevice = onUseDevice;
      // The buttons start disabled so a click that lands as the dialog appears cannot pick a save.
      // The coroutine turns them back on.
      this.btnUseCloud = false;
      this.btnUseDevice = false;
      this.genericView.GetComponent<Slider>("progressCloud").value = cloudExpRatio;
      this.genericView.GetComponent<Slider>("progressDevice").value = deviceExpRatio;
      // The object must be active before StartCoroutine, because Unity will not start a coroutine
      // on an inactive GameObject.
      this.Show();
      this.StartCoroutine(this.DelayedButtonsEnableJob());
    }

    public void Show(ConflictViewData data, Action onUseCloud, Action onUseDevice)
    {
      this.Show(data.CloudLevel, data.CloudExp, data.CloudExpRatio, data.CloudDateAgo, data.DeviceLevel, data.DeviceExp, data.DeviceExpRatio, data.DeviceDateAgo, onUseCloud, onUseDevice);
    }

    /// <summary>
    /// Conflict between the save linked to a social network account (the cloud side) and the
    /// device save; the same choice as Show.
    /// </summary>
    public void ShowSocialConflict(ConflictViewData data, Action onUseCloud, Action onUseDevice)
    {
      this.Show(data, onUseCloud, onUseDevice);
    }

    /// <summary>
    /// Deactivates only this object, not the parent that the private Show also activates.
    /// </summary>
    public void Hide()
    {
      this.gameObject.SetActive(false);
      this.onUseCloud = null;
      this.onUseDevice = null;
    }

    private IEnumerator DelayedButtonsEnableJob()
    {
      yield return null;
      if (this.waitUntilButtonsEnabledTime > 0f)
        yield return new WaitForSeconds(this.waitUntilButtonsEnabledTime);
      this.btnUseCloud = true;
      this.btnUseDevice = true;
    }

    private void OnUseCloudClick()
    {
      // The callback is copied before clearing, so a second click finds null. Hiding before the
      // call lets the callback open the dialog again without its new callbacks being wiped.
      Action onUseCloud = this.onUseCloud;
      this.onUseCloud = null;
      this.onUseDevice = null;
      this.Hide();
      if (onUseCloud == null)
        return;
      onUseCloud();
    }

    private void OnUseDeviceClick()
    {
      Action onUseDevice = this.onUseDevice;
      this.onUseCloud = null;
      this.onUseDevice = null;
      this.Hide();
      if (onUseDevice == null)
        return;
      onUseDevice();
    }

    private void Show()
    {
      this.gameObject.SetActive(true);
      this.transform.parent.gameObject.SetActive(true);
    }
  }
}
