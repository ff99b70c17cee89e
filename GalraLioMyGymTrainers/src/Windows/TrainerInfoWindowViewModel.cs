/*
 * View model for the trainer info window. SetData copies a trainer's stats into bindable
 * properties, and each setter raises a change notification only when the value actually changes.
 * NameOfPerson can also be set through its binding: a new, non-empty name is stored and broadcast
 * with TrainerChangedNameSignal. The workstation label comes from LogicTrainers, and the idle
 * reward text comes from the maximum reward computed by LogicIdleTrainer.
 */
using GalraLio.MyGym.Data;
using GalraLio.MyGym.Logic.Persons;
using GalraLio.MyGym.Logic.Trainers.Facade;
using GalraLio.MyGym.Trainers.Idle.Logic;
using GalraLio.MyGym.View.UI.Windows.General;
using UnityEngine;
using UnityWeld.Binding;
using GalraLio.MyGym.Data.Person.Info;

namespace GalraLio.MyGym.Trainers.Windows
{
  [Binding]
  public sealed class TrainerInfoWindowViewModel : WindowViewModel
  {
    [Inject]
    public LogicTrainers LogicTrainers { private get => _logicTrainers; set { if (Equals(_logicTrainers, value)) return; _logicTrainers = value; OnPropertyChanged(nameof(LogicTrainers)); } }

    [Inject]
    public LogicIdleTrainer LogicIdleTrainer { private get => _logicIdleTrainer; set { if (Equals(_logicIdleTrainer, value)) return; _logicIdleTrainer = value; OnPropertyChanged(nameof(LogicIdleTrainer)); } }

    [Inject]
    public TrainerChangedNameSignal TrainerChangedNameSignal { private get => _trainerChangedNameSignal; set { if (Equals(_trainerChangedNameSignal, value)) return; _trainerChangedNameSignal = value; OnPropertyChanged(nameof(TrainerChangedNameSignal)); } }

    [Binding]
    public IPersonInfo Person { get => _person; set { if (Equals(_person, value)) return; _person = value; OnPropertyChanged(nameof(Person)); } }

    /// <summary>
    /// Null or empty values are ignored, so the name can't be cleared, and a trainer with an empty
    /// name keeps the text shown before. A real change dispatches the signal with the current
    /// _trainerInfo and the new name.
    /// </summary>
    [Binding]
    public string NameOfPerson { get => _name; set { if (string.Equals(_name, value, System.StringComparison.Ordinal)) return; if (string.IsNullOrEmpty(value)) return; if (_name == value) return; _name = value; OnPropertyChanged(nameof(NameOfPerson)); TrainerChangedNameSignal?.Dispatch(_trainerInfo, value); } }

    [Binding]
    public int Level { get => _level; private set { if (_level == value) return; _level = value; OnPropertyChanged(nameof(Level)); } }

    [Binding]
    public string ExpTxt { get => _expTxt; private set { if (string.Equals(_expTxt, value, System.StringComparison.Ordinal)) return; _expTxt = value; OnPropertyChanged(nameof(ExpTxt)); } }

    [Binding]
    public float ExpProgress { get => _expProgress; private set { if (_expProgress == value) return; _expProgress = value; OnPropertyChanged(nameof(ExpProgress)); } }

    [Binding]
    public int MaxClients { get => _maxClients; private set { if (_maxClients == value) return; _maxClients = value; OnPropertyChanged(nameof(MaxClients)); } }

    [Binding]
    public string BestWorkstation { get => _bestWorkstation; private set { if (string.Equals(_bestWorkstation, value, System.StringComparison.Ordinal)) return; _bestWorkstation = value; OnPropertyChanged(nameof(BestWorkstation)); } }

    [Binding]
    public string CoinsBonus { get => _coinsBonus; private set { if (string.Equals(_coinsBonus, value, System.StringComparison.Ordinal)) return; _coinsBonus = value; OnPropertyChanged(nameof(CoinsBonus)); } }

    [Binding]
    public Sprite NextUnlockSprite { get => _nextUnlockSprite; private set { if (Equals(_nextUnlockSprite, value)) return; _nextUnlockSprite = value; OnPropertyChanged(nameof(NextUnlockSprite)); } }

    [Binding]
    public string NextUnlockText { get => _nextUnlockText; private set { if (string.Equals(_nextUnlockText, value, System.StringComparison.Ordinal)) return; _nextUnlockText = value; OnPropertyChanged(nameof(NextUnlockText)); } }

    [Binding]
    public string IdleReward { get => _idleReward; private set { if (string.Equals(_idleReward, value, System.StringComparison.Ordinal)) return; _idleReward = value; OnPropertyChanged(nameof(IdleReward)); } }

    private LogicTrainers _logicTrainers;
    private LogicIdleTrainer _logicIdleTrainer;
    private TrainerChangedNameSignal _trainerChangedNameSignal;
    private IPersonInfo _person;
    /// <summary>
    /// The trainer last passed to SetData, which name-change signals refer to.
    /// </summary>
    private IPersonTrainerInfo _trainerInfo;
    private string _name;
    private int _level;
    private string _expTxt;
    private float _expProgress;
    private int _maxClients;
    private string _bestWorkstation;
    private string _coinsBonus;
    private Sprite _nextUnlockSprite;
    private string _nextUnlockText;
    private string _idleReward;

    public void SetData(IPersonTrainerInfo trainer) {
      if (trainer == null)
        return;

      // Assigned before NameOfPerson so that any signal raised by the name assignment carries this
      // trainer, not the previous one.
      _trainerInfo = trainer;
      NameOfPerson = trainer.name;
      Level = trainer.level;
      ExpTxt = trainer.expTxt;
      ExpProgress = trainer.expProgress;
      MaxClients = trainer.clientsMax;
      // Shown as a percentage string, e.g. 15 becomes "15%".
      CoinsBonus = $"{trainer.coinsBonus}%";
      NextUnlockSprite = trainer.nextUnlock.sprite;
      NextUnlockText = trainer.nextUnlock.text;
      // Looks up the equipment for the trainer's level; when none is found, the null-conditional
      // passes a null id to Loc.Get.
      BestWorkstation = Data.Loc.Get(LogicTrainers.GetBestEquipmentForTrainerLevel(trainer.level)?.locNameId);
      // The text is the reward at the duration cap, in the form "coins / time", not the reward
      // actually earned offline.
      IdleReward = LogicIdleTrainer.GetMaxReward(trainer);
      Person = trainer;
    }
  }
}
