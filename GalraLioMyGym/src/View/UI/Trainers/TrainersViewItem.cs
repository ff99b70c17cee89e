/*
 * One row of the trainers list, driven through write-only properties that forward to generic-view
 * elements by alias. Awake finds the client holder and the two portrait anchors, creates or reuses
 * four client slots, and wires the info button to report the row index through actionShowInfo.
 * Setting mode chooses which section is visible and which anchor receives the portrait, so mode
 * must be set before portrait.
 */
using System;
using GalraLio.MyGym.View.UI.Base;
using GalraLio.MyGym.View.Actors.Helpers;
using GalraLio.MyGym.View.Data;

using UnityEngine;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Trainers
{
  [RequireComponent(typeof(UIGenericView))]
  public class TrainersViewItem : UIBaseViewListItem
  {
    [HideInInspector]
    public TrainerClientInfoView[] clients = new TrainerClientInfoView[4];

    public Action  actionHire { set{genericView.SetButtonCallback("btnHire", value);} }
    public Action<int> actionShowInfo;
    public Action  actionAssign { set{genericView.SetButtonCallback("btnAssign", value);} }
    public Action  actionLevelUp { set{genericView.SetButtonCallback("btnLvlUp", value);} }

    public bool canAssign { set { genericView.SetActive("btnAssign", value); } }
    public bool levelUpOn { set { genericView.SetActive("btnLvlUp", value); } }
    public bool isFull { set { genericView.SetActive("btnFull", value); } }

    public ViewMode mode { set { SetViewMode(value);} }
    public string nameOfPerson{set{genericView.SetText("name", value);}}
    public string level { set{genericView.SetText("level", value);} }
    public string expTxt { set{genericView.SetText("expTxt", value);} }
    public float expProgress{set{genericView.SetSliderValue("expProgress" ,value);}}
    public int levelUnlock {set{genericView.SetText("levelUnlock", value.ToString());}}
    public Cost hirePrice {set {SetCost(value);} }
    /// <summary>
    /// Shows or hides the hire button together with its price text and currency icon.
    /// </summary>
    public bool hireBtnOn { set {genericView.SetActive("btnHire", value); genericView.SetActive("hirePrice", value); genericView.SetActive("hirePriceIcon", value);} }
    public bool skillTooLow { set {genericView.SetActive("btnSkillTooLow",value); } }

    protected CharacterPortrait portraitObject;
    private Transform portraitInfo;
    private Transform portraitHire;
    private Transform portraitHolder;

    public GameObject clientSlotPrefab;


    public CharacterPortrait portrait {set{SetPortrait(value);} }

    private void Awake()
    {
      base.Awake();

      var clientsHolder = genericView.GetTransform("clientsHolder", false);
      portraitInfo = genericView.GetTransform("portraitInfo", false);
      portraitHire = genericView.GetTransform("portraitHire", false);

      // clientSlotPrefab must be assigned whenever a slot named TrainerClientSlot_N is missing,
      // because it is cloned for each missing slot.
      CreateClientSlots(clientsHolder, clientSlotPrefab, genericView, clients);

      genericView.SetButtonCallback("btnInfo", OnInfoClick);
    }


    private void SetCost(Cost cost)
    {
      genericView.SetText("hirePrice", cost.value.ToString());
      genericView.SetSprite("hirePriceIcon", cost.GetSprite());
    }

    private void OnInfoClick()
    {
      // Passes this item's idx; does nothing when there is no subscriber.
      if (actionShowInfo != null)
        actionShowInfo(idx);
    }

    /// <summary>
    /// Reuses a child already registered in the generic view as TrainerClientSlot_0 to
    /// TrainerClientSlot_3. Otherwise it clones slotPrefab under clientsHolder with that name and
    /// sets the slot's generic-view alias to the same name, so later lookups find it.
    /// </summary>
    public static void CreateClientSlots(Transform clientsHolder, GameObject slotPrefab, 
      UIGenericView genericView, TrainerClientInfoView[] clients)
    {
      for (int i = 0; i < 4; i++)
      {
        var InfoInstanceName = "TrainerClientSlot_" + i;
        var childGO = genericView.GetGameObject(InfoInstanceName, true);
        if (childGO == null)
        {
          childGO = UIBaseView.InstantiatePrefab(slotPrefab, clientsHolder, InfoInstanceName);
          clients[i] = childGO.GetComponent<TrainerClientInfoView>();
          clients[i].name = "TrainerClientSlot_" + i;
          clients[i].genericView.alias = clients[i].name;
        }
        else
          clients[i] = childGO.GetComponent<TrainerClientInfoView>();
      }
    }

    private void SetViewMode(TrainersViewItem.ViewMode viewMode)
    {
      genericView.SetActive("info", viewMode == TrainersViewItem.ViewMode.Info);
      genericView.SetActive("hire", viewMode == TrainersViewItem.ViewMode.Hire);
      genericView.SetActive("locked", viewMode == TrainersViewItem.ViewMode.Locked);

      // Locked has no portrait anchor, so SetPortrait does nothing until mode is Hire or Info.
      if (viewMode == ViewMode.Hire)
        portraitHolder = portraitHire;
      else if (viewMode == ViewMode.Info)
        portraitHolder = portraitInfo;
      else
        portraitHolder = null;
    }

    /// <summary>
    /// The previous portrait is hidden and released before the new one is shown under the current
    /// anchor, and a null portrait just clears it. With no anchor nothing changes, not even the old
    /// portrait.
    /// </summary>
    private void SetPortrait(CharacterPortrait portrait)
    {
      if (portraitHolder != null)
      {
        if (portraitObject != null)
        {
          portraitObject.Hide();
          portraitObject = null;
        }

        if (portrait != null)
        {
          portrait.Show(portraitHolder);
          portraitObject = portrait;
        }
      }
    }


    public enum ViewMode
    {
      Hire, Info, Locked
    }
  }
}
