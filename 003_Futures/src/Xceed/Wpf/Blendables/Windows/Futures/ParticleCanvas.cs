/*
 * Hosts elements that emit particles, together with the particles themselves. Each arrange pass
 * compares every child's EmitParticles attached value with its Emitter attached value and creates
 * or kills a ParticleEmitter to match. Emitters add Particle objects to the Particles collection.
 * The collection's change handler mirrors them into Children and starts a single animation clock
 * whose per-frame invalidation calls UpdatePosition on every particle. When the last particle is
 * removed, the clock is stopped and released, and one Random is shared by all emitters through
 * NextDouble.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Xceed.Wpf.Blendables;

namespace Xceed.Wpf.Blendables.Windows.Futures
{
  public class ParticleCanvas : Canvas
  {
    #region Constructors

    /// <summary>
    /// The handler must be attached before any emitter can add particles, because Children and the
    /// clock are updated only from it. The emitter list is published through a read-only wrapper,
    /// so only this canvas changes it.
    /// </summary>
    public ParticleCanvas()
    {
      new LicensingHelper().VerifyLicense();
       
      _particles.CollectionChanged += ParticleCollectionChanged;

      SetParticles( _particles );
      SetEmitters( new ParticleEmitterCollection( _emitters ) );
    }

    #endregion

    #region Properties

    #region AreEmittersEnabled Property

    public bool AreEmittersEnabled
    {
      get
      {
        return (bool)GetValue( AreEmittersEnabledProperty );
      }
      set
      {
        SetValue( AreEmittersEnabledProperty, value );
      }
    }

    /// <summary>
    /// Turning this back on raises EmitParticlesEvent on each child so stopped emitters restart;
    /// turning it off lets each emitter's next scheduled step see the flag and stop.
    /// </summary>
    public static readonly DependencyProperty AreEmittersEnabledProperty = DependencyProperty.Register(
      "AreEmittersEnabled",
      typeof(bool),
      typeof(ParticleCanvas),
      new FrameworkPropertyMetadata(true, OnAreEmittersEnabledChanged)); 

    #endregion

    #region Particles Property

    private static readonly DependencyPropertyKey ParticlesPropertyKey = DependencyProperty.RegisterReadOnly(
      "Particles",
      typeof( ParticleCollection ),
      typeof( ParticleCanvas ),
      null );

    public static readonly DependencyProperty ParticlesProperty = ParticlesPropertyKey.DependencyProperty;

    #endregion

    #region EmitParticles Attached Property

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1046:DoNotOverloadOperatorEqualsOnReferenceTypes" )]
    public static bool GetEmitParticles( DependencyObject d )
    {
      return ( bool )d.GetValue( ParticleCanvas.EmitParticlesProperty );
    }

    public static void SetEmitParticles( DependencyObject d, bool value )
    {
      d.SetValue( ParticleCanvas.EmitParticlesProperty, value );
    }

    /// <summary>
    /// AffectsParentArrange means toggling the value on a child re-runs this canvas's
    /// ArrangeOverride, which is where emitters are created or removed.
    /// </summary>
    public static readonly DependencyProperty EmitParticlesProperty = DependencyProperty.RegisterAttached(
      "EmitParticles",
      typeof( bool ),
      typeof( ParticleCanvas ),
      new FrameworkPropertyMetadata( false, FrameworkPropertyMetadataOptions.AffectsParentArrange ) );

    #endregion

    #region Emitter Attached Property

    public static ParticleEmitter GetEmitter( DependencyObject d )
    {
      return ( ParticleEmitter )d.GetValue( ParticleCanvas.EmitterProperty );
    }

    public static void SetEmitter( DependencyObject d, ParticleEmitter value )
    {
      d.SetValue( ParticleCanvas.EmitterProperty, value );
    }

    public static readonly DependencyProperty EmitterProperty = DependencyProperty.RegisterAttached(
      "Emitter",
      typeof( ParticleEmitter ),
      typeof( ParticleCanvas ) );

    #endregion

    #region Emitters Property

    private static readonly DependencyPropertyKey EmittersPropertyKey = DependencyProperty.RegisterReadOnly(
      "Emitters",
      typeof( ParticleEmitterCollection ),
      typeof( ParticleCanvas ),
      new FrameworkPropertyMetadata( null ) ); // No callback handler

    public static readonly DependencyProperty EmittersProperty = EmittersPropertyKey.DependencyProperty;

    #endregion

    #region MaxParticles Property

    public int MaxParticles
    {
      get
      {
        return (int)GetValue( MaxParticlesProperty );
      }
      set
      {
        SetValue( MaxParticlesProperty, value );
      }
    }

    /// <summary>
    /// Emitters skip a scheduled emission while Particles.Count is at or above this value, which
    /// defaults to 100.
    /// </summary>
    public static readonly DependencyProperty MaxParticlesProperty = DependencyProperty.Register(
      "MaxParticles",
      typeof( int ),
      typeof( ParticleCanvas ),
      new FrameworkPropertyMetadata( 100 ) ); // Constant value
     
    #endregion

    #region NextDouble Property

    /// <summary>
    /// Values lie in [0,1), and each read advances the shared generator.
    /// </summary>
    internal double NextDouble
    {
      get
      {
        return this._random.NextDouble();
      }
    }

    #endregion

    #endregion

    #region Fields

    // Fields

    private AnimationClock _clock;
    private readonly Random _random = new Random();
    private readonly ObservableCollection<ParticleEmitter> _emitters = new ObservableCollection<ParticleEmitter>();
    private readonly ParticleCollection _particles = new ParticleCollection();

    #endregion

    #region Methods

    #region Public / Internal

    #region AreEmittersEnabled Methods

    private static void OnAreEmittersEnabledChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      ParticleCanvas particleCanvas = d as ParticleCanvas;

      if( particleCanvas == null )
        return;

      particleCanvas.OnAreEmittersEnabledChanged( e );
    }

    private void OnAreEmittersEnabledChanged( DependencyPropertyChangedEventArgs e )
    {
      // Emitters register for this event on their own elements with handledEventsToo set. They
      // start a new emission chain only when they are not already emitting, so raising the event
      // on every child does not double a running emitter.
      foreach( UIElement child in this.Children )
      {
        child.RaiseEvent( new RoutedEventArgs( ParticleEmitter.EmitParticlesEvent, child ) );
      }
    }

    #endregion

    #region Particles Methods

    public ParticleCollection Particles
    {
      get
      {
        return (ParticleCollection)GetValue( ParticlesProperty );
      }
    }

    protected void SetParticles( ParticleCollection value )
    {
      SetValue( ParticlesPropertyKey, value );
    }

    #endregion

    #region Emitters Methods

    public ParticleEmitterCollection Emitters
    {
      get
      {
        return ( ParticleEmitterCollection )GetValue( EmittersProperty );
      }
    }

    protected void SetEmitters( ParticleEmitterCollection value )
    {
      SetValue( EmittersPropertyKey, value );
    }

    #endregion

    #endregion

    #region Protected / Private

    #region Protected UIElement Override Methods

    /// <summary>
    /// This runs on every arrange, including after any child moves, and invalidating the emission
    /// point lets the emitter recompute its cached center lazily in canvas coordinates. For
    /// example, a child with EmitParticles true and no Emitter gets a new emitter. A child whose
    /// flag turned false but still carries an emitter has it killed and cleared.
    /// </summary>
    protected override Size ArrangeOverride( Size arrangeSize )
    {
      foreach( UIElement child in this.Children )
      {
        bool emitParticles = ( bool )child.GetValue( ParticleCanvas.EmitParticlesProperty );
        ParticleEmitter emitter = child.GetValue( ParticleCanvas.EmitterProperty ) as ParticleEmitter;

        if( emitParticles )
        {
          if( emitter == null )
          {
            emitter = this.AddEmitterForElement( child );
          }
          emitter.InvalidateEmissionPoint();
        }
        else if( emitter != null )
        {
          this.RemoveEmitterForElement( child, emitter );
        }
      }

      return base.ArrangeOverride( arrangeSize );
    }

    protected override void OnVisualChildrenChanged( DependencyObject visualAdded, DependencyObject visualRemoved )
    {
      // Particles come and go constantly and never carry emitters, so only other removed elements
      // have their emitter killed.
      if( ( visualRemoved != null ) && ( ( visualRemoved is Particle ) == false ) && visualRemoved is UIElement )
      {
        this.RemoveEmitterForElement( ( UIElement )visualRemoved, null );
      }

      base.OnVisualChildrenChanged( visualAdded, visualRemoved );
    }

    #endregion

    /// <summary>
    /// Reuses an emitter already attached to the element and adds it to the list only if it is
    /// absent, so the list holds no duplicates. A new emitter starts emitting in its own
    /// constructor.
    /// </summary>
    private ParticleEmitter AddEmitterForElement( UIElement element )
    {
      if( element == null )
        return null;

      ParticleEmitter emitter = element.GetValue( ParticleCanvas.EmitterProperty ) as ParticleEmitter;
      if( emitter == null )
      {
        emitter = new ParticleEmitter( this, element );
        this._emitters.Add( emitter );

        element.SetValue( ParticleCanvas.EmitterProperty, emitter );
      }
      else if( !this._emitters.Contains( emitter ) )
      {
        this._emitters.Add( emitter );
      }

      return emitter;
    }
    
    /// <summary>
    /// Fires on each clock tick while the clock runs. Particles that burst here only schedule their
    /// removal, so the collection is not changed during this enumeration.
    /// </summary>
    private void ParticleClockInvalidated( object sender, EventArgs e )
    {
      foreach( Particle item in this.Particles )
      {
        item.UpdatePosition();
      }
    }

    /// <summary>
    /// Only Add and Remove are acted on; other actions change neither Children nor the clock.
    /// </summary>
    private void ParticleCollectionChanged( object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e )
    {
      switch( e.Action )
      {
        case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
          {
            foreach( Particle item in e.NewItems.Cast<Particle>() )
            {
              // Adding to Children makes this canvas the particle's Parent, which the particle
              // uses to remove itself.
              this.Children.Add( item );
            }

            // Add clock
            if( this._clock == null )
            {
              // The animated value is never read; the clock exists only for its
              // CurrentTimeInvalidated ticks, and Duration.Forever keeps them coming until the
              // clock is stopped.
              DoubleAnimation clockAnimation = new DoubleAnimation( 1, Duration.Forever );
              this._clock = clockAnimation.CreateClock();
              this._clock.CurrentTimeInvalidated += ParticleClockInvalidated;
              this._clock.Controller.Begin();
            }

            break;
          }

        case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
          {
            foreach( Particle item in e.OldItems.Cast<Particle>() )
            {
              this.Children.Remove( item );
            }

            // Remove clock if complete
            if( this._particles.Count == 0 )
            {
              this._clock.Controller.Stop();
              this._clock.CurrentTimeInvalidated -= ParticleClockInvalidated;
              this._clock = null;
            }

            break;
          }
      }
    }

    /// <summary>
    /// Passing null looks the emitter up from the attached property. Kill stops emission and
    /// detaches handlers. Clearing the attached value lets a later EmitParticles true create a
    /// fresh emitter.
    /// </summary>
    private void RemoveEmitterForElement( UIElement element, ParticleEmitter emitter )
    {
      if( emitter == null )
      {
        emitter = element.GetValue( ParticleCanvas.EmitterProperty ) as ParticleEmitter;
      }

      if( emitter != null )
      {
        emitter.Kill();
        this._emitters.Remove( emitter );
      }

      element.ClearValue( ParticleCanvas.EmitterProperty );
    }       

    #endregion

    #endregion
  }
}
