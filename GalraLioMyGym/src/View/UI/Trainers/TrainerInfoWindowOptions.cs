/*
 * Carries the trainer to display, as a read-only reference, in the options passed to a window.
 */
using GalraLio.MyGym.Data.Person.Info;
using GalraLio.MyGym.View.UI.Windows.General;

namespace GalraLio.MyGym.View.UI.Trainers
{
  public sealed class TrainerInfoWindowOptions : IWindowOptions
  {
    public readonly IPersonTrainerInfo Trainer;

    public TrainerInfoWindowOptions(IPersonTrainerInfo trainer)
    {
      this.Trainer = trainer;
    }
  }
}
