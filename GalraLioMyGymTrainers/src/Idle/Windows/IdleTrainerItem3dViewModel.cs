/*
 * Shows a person's actor portrait under a scene transform whenever Person is bound, and hides it
 * on destroy if _hideOnDestroy is set.
 */
using GalraLio.MyGym.Data.Person.Info;
using UnityEngine;
using UnityWeld.Binding;

namespace GalraLio.MyGym.Trainers.Idle.Windows
{
  public sealed class IdleTrainerItem3dViewModel : MonoBehaviour
  {
    /// <summary>
    /// Parent transform in scene where the portrait is shown
    /// </summary>
    [SerializeField] private Transform _portraitTransform;
    [SerializeField] private bool _hideOnDestroy = true;
    private IPersonInfo _person;

    [Binding]
    public IPersonInfo Person {
      set {
        _person = value;
        TryUpdateView();
      }
    }

    private void TryUpdateView() {
      // Binding null leaves any earlier portrait shown.
      _person?.GetActor().GetPortrait().Show(_portraitTransform);
    }

    private void OnDestroy() {
      if (_hideOnDestroy)
        _person?.GetActor().GetPortrait().Hide();
    }
  }
}
