/*
 * Emits particles from the center of one element on a ParticleCanvas through a self-rescheduling
 * chain of one-shot dispatcher timers. EmitParticles computes an interval from
 * MaxParticlesEmittedPerSecond and RadiationLevel and starts a timer. The timer's callback adds a
 * Particle with random size and direction when the canvas is under MaxParticles, then calls
 * EmitParticles again. The _emitting flag marks a live chain, so EmitParticlesEvent starts a chain
 * only when none is running; the chain ends when RadiationLevel or MaxParticlesEmittedPerSecond is
 * zero or below or the canvas disables emitters. Settings are inheritable attached properties read
 * from the controlling element, and the emission point stays cached until a size change or arrange
 * pass clears it.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using Xceed.Wpf.Blendables;
using Xceed.Wpf.Blendables.Utils;

namespace Xceed.Wpf.Blendables.Windows.Futures
{
  public sealed class ParticleEmitter
  {
    #region Constructors

    /// <summary>
    /// Emission begins at once, so creating the emitter is enough to start particles. The
    /// routed-event handler is added with handledEventsToo true, so it still runs if another
    /// handler marks the event handled.
    /// </summary>
    internal ParticleEmitter( ParticleCanvas canvas, UIElement controllingElement )
    {
      this._particleCanvas = canvas;
      this._controllingElement = controllingElement;
      this._controllingElement.AddHandler( FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler( this.ControllingElementSizeChanged ) );
      this._controllingElement.AddHandler( ParticleEmitter.EmitParticlesEvent, new RoutedEventHandler( this.EmitParticles ), true );
      this.EmitParticles();
    }

    #endregion

    #region Public Properties

    #region DefaultTravelDistancePerSecond Attached Property

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static double GetDefaultTravelDistancePerSecond( DependencyObject d )
    {
      return ( double )d.GetValue( ParticleEmitter.DefaultTravelDistancePerSecondProperty );
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static void SetDefaultTravelDistancePerSecond( DependencyObject d, double value )
    {
      d.SetValue( ParticleEmitter.DefaultTravelDistancePerSecondProperty, value );
    }

    /// <summary>
    /// Inherits lets a value set on the canvas reach every child emitter unless the child sets its
    /// own; the other attached settings here work the same way.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static readonly DependencyProperty DefaultTravelDistancePerSecondProperty = DependencyProperty.RegisterAttached(
      "DefaultTravelDistancePerSecond",
      typeof( double ),
      typeof( ParticleEmitter ),
      new FrameworkPropertyMetadata( 100.0, FrameworkPropertyMetadataOptions.Inherits ) );

    /// <summary>
    /// The instance wrappers read and write on the controlling element, so they see inherited
    /// values, and a write overrides the value for that element only.
    /// </summary>
    public double DefaultTravelDistancePerSecond
    {
      get
      {
        return ( double )this._controllingElement.GetValue( ParticleEmitter.DefaultTravelDistancePerSecondProperty );
      }
      set
      {
        this._controllingElement.SetValue( ParticleEmitter.DefaultTravelDistancePerSecondProperty, value );
      }
    }

    #endregion
    
    #region MaxParticlesEmittedPerSecond Attached Property

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static int GetMaxParticlesEmittedPerSecond( DependencyObject d )
    {
      return ( int )d.GetValue( ParticleEmitter.MaxParticlesEmittedPerSecondProperty );
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static void SetMaxParticlesEmittedPerSecond( DependencyObject d, int value )
    {
      d.SetValue( ParticleEmitter.MaxParticlesEmittedPerSecondProperty, value );
    }

    /// <summary>
    /// Defaults to 10 per second, which sets the shortest interval: 100 ms when RadiationLevel is 1
    /// or more. Zero or below stops the emitter until the value becomes positive again.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static readonly DependencyProperty MaxParticlesEmittedPerSecondProperty = DependencyProperty.RegisterAttached(
      "MaxParticlesEmittedPerSecond",
      typeof( int ),
      typeof( ParticleEmitter ),
      new FrameworkPropertyMetadata( 10, FrameworkPropertyMetadataOptions.Inherits, ParticleEmitter.OnRadiationLevelChanged ) );

    public int MaxParticlesEmittedPerSecond
    {
      get
      {
        return ( int )this._controllingElement.GetValue( ParticleEmitter.MaxParticlesEmittedPerSecondProperty );
      }
      set
      {
        this._controllingElement.SetValue( ParticleEmitter.MaxParticlesEmittedPerSecondProperty, value );
      }
    }

    #endregion

    #region ParticleDiameter Attached Property

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static double GetParticleDiameter( DependencyObject d )
    {
      return ( double )d.GetValue( ParticleEmitter.ParticleDiameterProperty );
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static void SetParticleDiameter( DependencyObject d, double value )
    {
      d.SetValue( ParticleEmitter.ParticleDiameterProperty, value );
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static readonly DependencyProperty ParticleDiameterProperty = DependencyProperty.RegisterAttached(
      "ParticleDiameter",
      typeof( double ),
      typeof( ParticleEmitter ),
      new FrameworkPropertyMetadata( 10.0, FrameworkPropertyMetadataOptions.Inherits ),
      ParticleEmitter.ValidateParticleDiameter );

    public double ParticleDiameter
    {
      get
      {
        return ( double )this._controllingElement.GetValue( ParticleEmitter.ParticleDiameterProperty );
      }
      set
      {
        this._controllingElement.SetValue( ParticleEmitter.ParticleDiameterProperty, value );
      }
    }

    /// <summary>
    /// Negative values and NaN throw instead of returning false; zero and positive infinity pass.
    /// </summary>
    private static bool ValidateParticleDiameter( object value )
    {
      double diameter = ( double )value;

      if( diameter < 0.0 || double.IsNaN( diameter ) )
        throw new ArgumentException( "ParticleDiameter must be a positive value." );

      return true;
    }

    #endregion
    
    #region ParticleDiameterVariance Attached Property

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static double GetParticleDiameterVariance( DependencyObject d )
    {
      return ( double )d.GetValue( ParticleEmitter.ParticleDiameterVarianceProperty );
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static void SetParticleDiameterVariance( DependencyObject d, double value )
    {
      d.SetValue( ParticleEmitter.ParticleDiameterVarianceProperty, value );
    }

    /// <summary>
    /// Adds up to this much to ParticleDiameter per particle; with the defaults of 10 and 2.5, a
    /// diameter falls in [10, 12.5).
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static readonly DependencyProperty ParticleDiameterVarianceProperty = DependencyProperty.RegisterAttached(
      "ParticleDiameterVariance",
      typeof( double ),
      typeof( ParticleEmitter ),
      new FrameworkPropertyMetadata( 10.0 / 4.0, FrameworkPropertyMetadataOptions.Inherits ) );

    public double ParticleDiameterVariance
    {
      get
      {
        return ( double )this._controllingElement.GetValue( ParticleEmitter.ParticleDiameterVarianceProperty );
      }
      set
      {
        this._controllingElement.SetValue( ParticleEmitter.ParticleDiameterVarianceProperty, value );
      }
    }

    #endregion
    
    #region ParticleLifetime Attached Property

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static Duration GetParticleLifetime( DependencyObject d )
    {
      return ( Duration )d.GetValue( ParticleEmitter.ParticleLifetimeProperty );
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static void SetParticleLifetime( DependencyObject d, Duration value )
    {
      d.SetValue( ParticleEmitter.ParticleLifetimeProperty, value );
    }

    /// <summary>
    /// Also sets how far a particle travels, as lifetime seconds times
    /// DefaultTravelDistancePerSecond.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static readonly DependencyProperty ParticleLifetimeProperty = DependencyProperty.RegisterAttached(
      "ParticleLifetime",
      typeof( Duration ),
      typeof( ParticleEmitter ),
      new FrameworkPropertyMetadata( new Duration( TimeSpan.FromSeconds( 2.0 ) ), FrameworkPropertyMetadataOptions.Inherits ) );

    public Duration ParticleLifetime
    {
      get
      {
        return ( Duration )this._controllingElement.GetValue( ParticleEmitter.ParticleLifetimeProperty );
      }
      set
      {
        this._controllingElement.SetValue( ParticleEmitter.ParticleLifetimeProperty, value );
      }
    }

    #endregion

    #region RadiationLevel Attached Property

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static double GetRadiationLevel( DependencyObject d )
    {
      return ( double )d.GetValue( ParticleEmitter.RadiationLevelProperty );
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static void SetRadiationLevel( DependencyObject d, double value )
    {
      d.SetValue( ParticleEmitter.RadiationLevelProperty, value );
    }

    /// <summary>
    /// Scales the emission rate with a cap of 1, and a value of zero or below stops emission.
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1062:Validate arguments of public methods" )]
    public static readonly DependencyProperty RadiationLevelProperty = DependencyProperty.RegisterAttached(
      "RadiationLevel",
      typeof( double ),
      typeof( ParticleEmitter ),
      new FrameworkPropertyMetadata( 0.75, FrameworkPropertyMetadataOptions.Inherits, ParticleEmitter.OnRadiationLevelChanged ) );

    /// <summary>
    /// Raising the event on the element lets a stopped emitter there restart when the level (or
    /// MaxParticlesEmittedPerSecond, which shares this callback) becomes positive again.
    /// </summary>
    private static void OnRadiationLevelChanged( DependencyObject d, DependencyPropertyChangedEventArgs e )
    {
      if( d is UIElement )
      {
        ( d as UIElement ).RaiseEvent( new RoutedEventArgs( ParticleEmitter.EmitParticlesEvent, d ) );
      }
    }

    public double RadiationLevel
    {
      get
      {
        return ( double )this._controllingElement.GetValue( ParticleEmitter.RadiationLevelProperty );
      }
      set
      {
        this._controllingElement.SetValue( ParticleEmitter.RadiationLevelProperty, value );
      }
    }

    #endregion
 
    #region ControllingElement Property

    public UIElement ControllingElement
    {
      get
      {
        return this._controllingElement;
      }
    }

    #endregion
   
    #region EmissionPoint Property

    /// <summary>
    /// Center of the controlling element in canvas coordinates, computed on the first read after
    /// invalidation and then cached. For example, a 40x20 element at canvas position (100,50) gives
    /// (120,60). An element that is not a FrameworkElement uses its own top-left corner.
    /// </summary>
    public Point EmissionPoint
    {
      get
      {
        if( PointHelper.IsEmpty( this._emissionPoint ) )
        {
          this._emissionPoint = new Point();

          if( this._controllingElement is FrameworkElement )
          {
            this._emissionPoint = new Point( ( this._controllingElement as FrameworkElement ).RenderSize.Width / 2, ( this._controllingElement as FrameworkElement ).RenderSize.Height / 2 );
          }

          this._emissionPoint = this._controllingElement.TranslatePoint( this._emissionPoint, this._particleCanvas );
        }

        return this._emissionPoint;
      }
    }

    #endregion

    #endregion

    #region Fields

    // Constant Elements

    private static class PointHelper
    {
      public static Point Empty
      {
        get
        {
          return new Point( double.NaN, double.NaN );
        }
      }

      /// <summary>
      /// NaN marks a point not yet computed, since a Point struct cannot be null; both coordinates
      /// must be NaN.
      /// </summary>
      public static bool IsEmpty( Point point )
      {
        return double.IsNaN( point.X ) && double.IsNaN( point.Y );
      }
    }

    // Fields

    private readonly UIElement _controllingElement;
    private readonly ParticleCanvas _particleCanvas;
    private bool _emitting;
    private Point _emissionPoint = ParticleEmitter.PointHelper.Empty;

    #endregion

    #region Methods

    #region Public / Internal

    internal void InvalidateEmissionPoint()
    {
      this._emissionPoint = ParticleEmitter.PointHelper.Empty;
    }

    /// <summary>
    /// Setting RadiationLevel to zero makes the next EmitParticles call end the chain, so a timer
    /// already pending still fires once and may add one more particle. RemoveHandler works with new
    /// delegate instances because delegates with the same target and method compare equal.
    /// </summary>
    internal void Kill()
    {
      this.RadiationLevel = 0;
      this._controllingElement.RemoveHandler( FrameworkElement.SizeChangedEvent, new SizeChangedEventHandler( this.ControllingElementSizeChanged ) );
      this._controllingElement.RemoveHandler( ParticleEmitter.EmitParticlesEvent, new RoutedEventHandler( this.EmitParticles ) );
    }

    #region RadiationLevel Methods

    public static readonly RoutedEvent EmitParticlesEvent = EventManager.RegisterRoutedEvent(
      "EmitParticles",
      RoutingStrategy.Direct,
      typeof( RoutedEventHandler ),
      typeof( ParticleEmitter ) );

    /// <summary>
    /// Skipped while a chain is running, so repeated events never start parallel timers that would
    /// multiply the emission rate.
    /// </summary>
    private void EmitParticles( object sender, RoutedEventArgs e )
    {
      if( this._emitting == false )
      {
        this.EmitParticles();
      }
    }

    #endregion

    #endregion

    #region Private

    /// <summary>
    /// Only the element's own size changes invalidate the cached center; marking the event handled
    /// stops further handling of it.
    /// </summary>
    private void ControllingElementSizeChanged( object sender, SizeChangedEventArgs e )
    {
      if( e.OriginalSource == this._controllingElement )
      {
        this.InvalidateEmissionPoint();
        e.Handled = true;
      }
    }

    /// <summary>
    /// For example, 10 per second at RadiationLevel 0.75 gives 1000 / 7.5, about 133 ms, while
    /// RadiationLevel 2 is clamped to 1 and gives 100 ms. The DispatcherTimer constructor that
    /// takes a handler starts the timer immediately.
    /// </summary>
    private void EmitParticles()
    {
      if( this.RadiationLevel <= 0 || this.MaxParticlesEmittedPerSecond <= 0 || this._particleCanvas.AreEmittersEnabled == false )
      {
        this._emitting = false;
        return;
      }

      this._emitting = true;

      // Calculate the interval between each particle emission using the maximum number of particles emitted per second, coalesced with the controlling element's RadiationLevel
      Duration interval = new Duration( TimeSpan.FromMilliseconds( 1000.0 / ( this.MaxParticlesEmittedPerSecond * Math.Min( 1.0, this.RadiationLevel ) ) ) );

      new DispatcherTimer( interval.TimeSpan, DispatcherPriority.Normal, this.EmitParticlesDispatched, this._controllingElement.Dispatcher );
    }

    private void EmitParticlesDispatched( object sender, EventArgs args )
    {
      DispatcherTimer timer = sender as DispatcherTimer;
      if( timer == null )
        return;

      // Stopping makes each timer one-shot; the next step gets its own timer from EmitParticles,
      // so changed settings take effect at each step.
      timer.Stop();

      // At the cap this step emits nothing, but the chain keeps running, so emission resumes once
      // particles are removed. The Math.Max below keeps a negative variance from producing a
      // negative size.
      if( this._particleCanvas.Particles.Count < this._particleCanvas.MaxParticles )
      {
        // Calculate the diameter of this particle
        double particleDiameter = Math.Max( 0, this.ParticleDiameter + ( this._particleCanvas.NextDouble * this.ParticleDiameterVariance ) );

        // Calculate the distance this particle will travel according her lifetime and DefaultTravelDistancePerSecond values
        double distanceTravelled = this.ParticleLifetime.TimeSpan.TotalSeconds * this.DefaultTravelDistancePerSecond;

        // Calculate a random direction for this particle
        double randomRadiantAngle = MathUtils.DegreesToRadians( ( this._particleCanvas.NextDouble * 360 ) );

        // Calculate points
        Point emissionPoint = this.EmissionPoint;

        // The destination is an offset from the emission point, not an absolute position. With the
        // defaults the distance is 2 s times 100, which is 200, so an angle of 90 degrees gives
        // about (0, 200). That points straight down, since canvas y grows downward.
        Point destinationPoint = new Point( distanceTravelled * Math.Cos( randomRadiantAngle ), distanceTravelled * Math.Sin( randomRadiantAngle ) );

        // Create the particle to emit
        this._particleCanvas.Particles.Add( new Particle( new Size( particleDiameter, particleDiameter ), emissionPoint, destinationPoint, this.ParticleLifetime ) );
      }

      // The next step is scheduled whether or not a particle was added, and this call is what ends
      // the chain when emission is disabled.
      this.EmitParticles();
    }

    #endregion

    #endregion
  }
}
