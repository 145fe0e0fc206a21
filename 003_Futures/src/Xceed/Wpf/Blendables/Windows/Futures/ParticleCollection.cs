/*
 * Observable list of live particles; the canvas mirrors its Add and Remove changes into Children.
 */
using System.Collections.ObjectModel;
using Xceed.Wpf.Blendables;

namespace Xceed.Wpf.Blendables.Windows.Futures
{
  public sealed class ParticleCollection : ObservableCollection<Particle>
  {
    #region Constructors

    public ParticleCollection()
    {
    }

    #endregion
  }
}
