/*
 * Window that shows one trainer's details: ParseOptions hands the trainer from the options to the
 * view model. Default options carry a null trainer, which SetData ignores, so the previous values
 * stay shown.
 */
using GalraLio.MyGym.View.UI;
using GalraLio.MyGym.View.UI.Windows.General;
using GalraLio.MyGym.View.UI.WindowTypes;
using GalraLio.MyGym.View.UI.Trainers;

namespace GalraLio.MyGym.Trainers.Windows
{
  public sealed class TrainerInfoWindow : Window<TrainerInfoWindowViewModel, TrainerInfoWindowOptions>
  {
    public override WindowType Type => new TrainerInfoWindowType();

    protected override TrainerInfoWindowOptions DefaultOptions => new TrainerInfoWindowOptions(null);

    protected override void ParseOptions(TrainerInfoWindowOptions opts) {
      ViewModel.SetData(opts.Trainer);
    }
  }
}
