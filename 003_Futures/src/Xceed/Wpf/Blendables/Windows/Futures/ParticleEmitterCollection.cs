/*
 * Read-only live view over the canvas's emitter list; its constructor is internal, so callers
 * cannot create one and cannot add or remove emitters.
 */
using System.Collections.ObjectModel;
using Xceed.Wpf.Blendables;

namespace Xceed.Wpf.Blendables.Windows.Futures
{
  public sealed class ParticleEmitterCollection : ReadOnlyObservableCollection<ParticleEmitter>
  {
    #region Constructors

    internal ParticleEmitterCollection( ObservableCollection<ParticleEmitter> collection )
      : base ( collection )
    {
    }

    #endregion
  }
}
