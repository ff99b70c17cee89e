/*
 * Shows one trainer client slot. Setting state activates exactly one of the "locked", "empty",
 * "inProgress" and "done" elements and fetches the task marker objects. iterationsGoal and
 * iterationsDone then light the first N of those markers.
 */
using GalraLio.MyGym.View.UI.Base;
using UnityEngine;
using GalraLio.MyGym.Logic.Trainers;
using GalraLio.MyGym.Data;

namespace GalraLio.MyGym.View.UI.Trainers
{
  [RequireComponent(typeof(UIGenericView))]
  public class TrainerClientInfoView : UIGenericMonoBehaviour
  {
    private GameObject[] tasks;
    private GameObject[] tasksDone;

    public TrainerClientType state
    {
     set {SetState(value);}
    }

    public int lvlUnlock
    {
      set{SetLvlUnlock(value);}
    }

    public int iterationsGoal
    {
      set { EnableGameObjects(value, tasks); }
    }

    public int iterationsDone
    {
      set { EnableGameObjects(value, tasksDone); }
    }

    private void SetState(TrainerClientType infoType)
    {
      genericView.SetActive("locked", (infoType == TrainerClientType.Locked));
      genericView.SetActive("empty", (infoType == TrainerClientType.Empty));
      genericView.SetActive("inProgress", (infoType == TrainerClientType.InProgress));
      genericView.SetActive("done", (infoType == TrainerClientType.Done));

      // The marker arrays exist only after a state has been set, so state must be assigned before
      // iterationsGoal or iterationsDone.
      tasks = genericView.GetGameObjects("task", 3);
      tasksDone = genericView.GetGameObjects("taskDone", 3);
    }

    private void SetLvlUnlock(int value)
    {
      genericView.SetText("lvlUnlock", Loc.Get("idLvl") + " " + value);
    }

    /// <summary>
    /// Activates index i only when i &lt; value. With value 2 and three markers, the first two show
    /// and the third hides; a value of 0 or less hides them all.
    /// </summary>
    private void EnableGameObjects(int value, GameObject[] arr)
    {
      for (int i = 0; i < arr.Length; i++)
        arr[i].SetActive(i < value);
    }
  }
}
