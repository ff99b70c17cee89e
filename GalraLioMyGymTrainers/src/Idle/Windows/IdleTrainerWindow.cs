/*
 * Window for the idle trainer reward. It reports IdleTrainerWindowType, and its empty override
 * makes background clicks do nothing.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;

namespace GalraLio.MyGym.Trainers.Idle.Windows
{
  public sealed class IdleTrainerWindow : Window<IdleTrainerWindowViewModel>
  {
    public override WindowType Type => new IdleTrainerWindowType();

    public override void OnBackgroundClick() {
    }
  }
}
