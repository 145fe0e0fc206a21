/*
 * Moves one particle from its emission point along a straight offset over its lifetime, driven by
 * the canvas's clock calling UpdatePosition on each tick. The constructor centers the control on
 * the origin through Canvas.Left and Canvas.Top, and a translate transform then carries it toward
 * origin plus offset. Once the lifetime has passed, the particle switches from Floating to Burst.
 * A one-shot dispatcher timer later removes it from its parent canvas's particle list, which the
 * canvas mirrors by dropping it from Children, and the particle is then marked Removed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Xceed.Wpf.Blendables;

namespace Xceed.Wpf.Blendables.Windows.Futures
{
  public class Particle : Control
  {
    #region Constructors

    static Particle()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata( typeof( Particle ), new FrameworkPropertyMetadata( typeof( Particle ) ) );
    }

    public Particle()
      : this( new Size( 0.0, 0.0 ), new Point(), new Point(), new Duration( TimeSpan.FromMilliseconds( 0.0 ) ) )
    {
    }

    /// <summary>
    /// Birth and death are DateTime.Now ticks, so a 2 s duration puts death 20,000,000 ticks after
    /// birth. Left and Top are set so the control's center sits on origin: origin (100,50) with
    /// size 10x10 gives Left 95 and Top 45. The scale transform comes before the translate in the
    /// group, so any scaling acts in the control's own coordinates before the move.
    /// </summary>
    public Particle( Size size, Point origin, Point translate, Duration duration )
    {
      new LicensingHelper().VerifyLicense();

      this._birth = DateTime.Now.Ticks;
      this._death = this._birth + duration.TimeSpan.Ticks;
      this._duration = duration;
      this._contactTimeout = this._birth;
      this._size = size;

      this.Width = size.Width;
      this.Height = size.Height;

      this._origin = origin;
      ParticleCanvas.SetLeft( this, this._origin.X - ( size.Width / 2 ) );
      ParticleCanvas.SetTop( this, this._origin.Y - ( size.Height / 2 ) );
      this._translate = translate;

      TransformGroup transformGroup = new TransformGroup();
      this._scaleTransform = new ScaleTransform( 1, 1 );
      this._translateTransform = new TranslateTransform( 0, 0 );
      transformGroup.Children.Add( this._scaleTransform );
      transformGroup.Children.Add( this._translateTransform );
      this.RenderTransform = transformGroup;
    }

    #endregion

    #region Properties

    #region DelayRemovalAfterParticleBursts Property

    /// <summary>
    /// Delay between bursting and removal from the canvas; with the default of zero, removal waits
    /// only for the next dispatcher timer callback.
    /// </summary>
    public TimeSpan DelayRemovalAfterParticleBursts
    {
      get
      {
        return ( TimeSpan )GetValue( DelayRemovalAfterParticleBurstsProperty );
      }
      set
      {
        SetValue( DelayRemovalAfterParticleBurstsProperty, value );
      }
    }

    public static readonly DependencyProperty DelayRemovalAfterParticleBurstsProperty = DependencyProperty.Register(
      "DelayRemovalAfterParticleBursts",
      typeof( TimeSpan ),
      typeof( Particle ),
      new FrameworkPropertyMetadata( TimeSpan.Zero ) ); // Default as TimeSpan.Zero

    #endregion

    #region State Property

    public ParticleState State
    {
      get
      {
        return ( ParticleState )GetValue( StateProperty );
      }
      set
      {
        SetValue( StateProperty, value );
      }
    }

    public static readonly DependencyProperty StateProperty = DependencyProperty.Register(
      "State",
      typeof( ParticleState ),
      typeof( Particle ),
      new FrameworkPropertyMetadata( ParticleState.Floating ) );

    #endregion

    #endregion

    #region Events

    #endregion

    #region Fields

    // Constants

    private const double MIN_TRAVEL_RATE = 200.0;

    // Fields

    private long _birth;
    private long _death;
    private long _contactTimeout;
    private Point _origin;
    /// <summary>
    /// Offset from _origin, not an absolute point; the translate transform reaches it when progress
    /// equals 1.
    /// </summary>
    private Point _translate;
    private TranslateTransform _translateTransform;
    private ScaleTransform _scaleTransform;
    private Duration _duration;
    private Size _size;

    #endregion

    #region Methods

    #region Public / Internal

    /// <summary>
    /// Restarts the particle from wherever it is currently drawn. The current translation is folded
    /// into the origin and the transform is reset. The lifetime clock restarts with the same
    /// duration, newDestination becomes the new offset, and the parameterless overload then applies
    /// the first step.
    /// </summary>
    internal void UpdatePosition( Point newDestination )
    {
      Point newOrigin = new Point();
      newOrigin.X = this._origin.X + this._translateTransform.X;
      newOrigin.Y = this._origin.Y + this._translateTransform.Y;

      this._translateTransform.X = 0;
      this._translateTransform.Y = 0;

      this._birth = DateTime.Now.Ticks;
      this._death = this._birth + this._duration.TimeSpan.Ticks;

      this._origin = newOrigin;
      ParticleCanvas.SetLeft( this, this._origin.X - ( this._size.Width / 2 ) );
      ParticleCanvas.SetTop( this, this._origin.Y - ( this._size.Height / 2 ) );
      this._translate = newDestination;

      this.UpdatePosition();
    }

    internal void UpdatePosition()
    {
      long timestamp = DateTime.Now.Ticks;

      // The State check makes the burst happen once; later ticks keep moving the particle but
      // schedule no further removal timers.
      if( timestamp > this._death && this.State == ParticleState.Floating )
      {
        this.KillParticle();
      }

      // Fraction of the lifetime elapsed, for example 1 s into a 2 s lifetime gives 0.5.
      double progress = ( double )( timestamp - this._birth ) / ( this._death - this._birth );

      // After death the particle keeps drifting at half speed until it is removed: raw progress
      // 1.5 becomes 1.25.
      if( progress > 1.0 )
      {
        progress = 1.0 + ( ( progress - 1.0 ) / 2.0 );
      }

      this._translateTransform.X = this._translate.X * progress;
      this._translateTransform.Y = this._translate.Y * progress;
    }

    #endregion

    #region Private

    /// <summary>
    /// The DispatcherTimer constructor that takes a handler starts the timer at once. Removal is
    /// deferred so the canvas's tick loop, which is enumerating Particles, is not disturbed by a
    /// synchronous Remove.
    /// </summary>
    private void KillParticle()
    {
      this.State = ParticleState.Burst;

      new DispatcherTimer( this.DelayRemovalAfterParticleBursts, DispatcherPriority.Normal, this.OnKillParticle, this.Dispatcher );
    }

    private void OnKillParticle( object sender, EventArgs args )
    {
      DispatcherTimer timer = sender as DispatcherTimer;
      if( timer == null )
        return;

      // Stopping here makes the timer fire only once.
      timer.Stop();

      ParticleCanvas particleCanvas = this.Parent as ParticleCanvas;
      // Parent is the canvas because the canvas adds each particle to its Children. Remove raises
      // the collection change that takes the particle out of Children, and Removed is set only if
      // the particle was still listed.
      if( particleCanvas != null && particleCanvas.Particles.Remove( this ) )
      {
        this.State = ParticleState.Removed;
      }
    }

    #endregion

    #endregion
  }

  /// <summary>
  /// Floating is the default; Burst follows the end of the lifetime; Removed follows removal from
  /// the canvas.
  /// </summary>
  public enum ParticleState
  {
    Burst,
    Floating,
    Removed
  }
}
