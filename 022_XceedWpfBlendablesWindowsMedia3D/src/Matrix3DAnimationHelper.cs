/*
 * Animates a Matrix3D from a start value to an end value by linearly interpolating all sixteen
 * elements, driven by a WPF clock rather than by an animation's output. Start computes the
 * element-wise difference, builds a ParallelTimeline of the set Duration and frame rate, and
 * begins its clock. On each clock tick, the clock's progress becomes a fraction, which an
 * IterativeEquation can optionally reshape, and ApplyProgress then raises AnimatedValueChanged
 * with the new matrix. SetNewToValue retargets mid-flight from the current value, and clock
 * completion forces the end value before Completed is raised. Start must run before SetNewToValue
 * or Stop, since both use the clock it creates.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;

using Xceed.Wpf.Blendables.Windows.Media.Animation;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
  /// <summary>
  /// Provides hepler methods for interpolating between two Matrix3D values.  This class
  /// contains an Animation instance which is clocked, so that that animation will be used to
  /// progressively interpolate the value between the supplied from and to values.
  /// </summary>
  internal class Matrix3DAnimationHelper
  {
    /// <summary>
    /// Fixed span passed to the IterativeEquation together with the progress fraction expressed in
    /// seconds.
    /// </summary>
    static readonly TimeSpan _oneSecond = TimeSpan.FromSeconds( 1 );
    /// <summary>
    /// Without an equation, each tick's progress fraction is applied unchanged.
    /// </summary>
    public Matrix3DAnimationHelper(
      Duration duration,
      Matrix3D from,
      Matrix3D to )
    {
      _duration = duration;
      _from = from;
      _to = to;
    }

    /// <summary>
    /// Same as the linear form, but each tick's fraction passes through the equation before
    /// interpolation.
    /// </summary>
    public Matrix3DAnimationHelper(
      Duration duration,
      Matrix3D from,
      Matrix3D to,
      IterativeEquation<double> iterativeEquation )
      : this( duration, from, to )
    {
      _iterativeEquation = iterativeEquation;
    }

    Matrix3DAnimationHelper()
    {
    }

    #region DesiredFrameRate Property

    public int? DesiredFrameRate
    {
      get
      {
        return _desiredFrameRate;
      }
      set
      {
        _desiredFrameRate = value;
      }
    }

    int? _desiredFrameRate;

    #endregion

    #region Duration Property

    public Duration Duration
    {
      get
      {
        return _duration;
      }
      set
      {
        _duration = value;
      }
    }

    #endregion

    internal event EventHandler Completed;
    internal event AnimatedMatrix3DEventHandler AnimatedValueChanged;

    /// <summary>
    /// Retargets a running animation: the new start is the matrix last applied, and the clock
    /// progress at this moment is stored so later ticks measure progress from here.
    /// </summary>
    public void SetNewToValue( Matrix3D to )
    {
      // A target equal to the last one accepted here is ignored, so repeated calls with the same
      // matrix do not reset the start point.
      if( _hasPreviousMatrix && to == _previousMatrix )
        return;

      _previousMatrix = to;
      _hasPreviousMatrix = true;

      _to = to;
      _from = _currentValue;
      // Example: at clock progress 0.4 this stores 0.4, so a later tick at 0.7 yields a fraction
      // of 0.3 / 0.6 = 0.5 for the new segment.
      _pastProgress = _clock.CurrentProgress.Value;
      _progressMultiplier = _pastProgress < 1 ? 1.0 / ( 1.0 - _pastProgress ) : 1.0;

      _diffMatrix = GetDifferenceMatrix( _to, _from );
    }

    /// <summary>
    /// Each call creates a new clock from the current Duration and DesiredFrameRate, and the
    /// difference is recomputed so later changes to the endpoints take effect.
    /// </summary>
    public void Start()
    {
      _diffMatrix = GetDifferenceMatrix( _to, _from );

      ParallelTimeline timeline = new ParallelTimeline( null, _duration );
      // A null frame rate leaves the timeline at its default rate.
      timeline.SetValue( Timeline.DesiredFrameRateProperty, _desiredFrameRate );

      // Passing true makes the clock controllable, which provides the Controller used to begin and
      // stop it.
      _clock = timeline.CreateClock( true );
      _clock.CurrentTimeInvalidated += this.HandleClockCurrentTimeInvalidated;
      _clock.Completed += this.HandleClockCompleted;

      _clock.Controller.Begin();
    }

    /// <summary>
    /// Detaches both handlers before stopping, so no further tick or Completed event reaches this
    /// helper.
    /// </summary>
    public void Stop()
    {
      _clock.CurrentTimeInvalidated -= this.HandleClockCurrentTimeInvalidated;
      _clock.Completed -= this.HandleClockCompleted;

      _clock.Controller.Stop();
    }

    /// <summary>
    /// Element-wise matrix1 minus matrix2, including the offset row and M44; it is neither an
    /// inverse nor a product. For example, OffsetX 10 minus OffsetX 4 gives 6.
    /// </summary>
    static Matrix3D GetDifferenceMatrix( Matrix3D matrix1, Matrix3D matrix2 )
    {
      return new Matrix3D
      {
        M11 = matrix1.M11 - matrix2.M11,
        M12 = matrix1.M12 - matrix2.M12,
        M13 = matrix1.M13 - matrix2.M13,
        M14 = matrix1.M14 - matrix2.M14,

        M21 = matrix1.M21 - matrix2.M21,
        M22 = matrix1.M22 - matrix2.M22,
        M23 = matrix1.M23 - matrix2.M23,
        M24 = matrix1.M24 - matrix2.M24,

        M31 = matrix1.M31 - matrix2.M31,
        M32 = matrix1.M32 - matrix2.M32,
        M33 = matrix1.M33 - matrix2.M33,
        M34 = matrix1.M34 - matrix2.M34,

        OffsetX = matrix1.OffsetX - matrix2.OffsetX,
        OffsetY = matrix1.OffsetY - matrix2.OffsetY,
        OffsetZ = matrix1.OffsetZ - matrix2.OffsetZ,
        M44 = matrix1.M44 - matrix2.M44
      };
    }

	/// <summary>
	/// Last target accepted by SetNewToValue, kept per instance.
	/// </summary>
	private Matrix3D _previousMatrix = Matrix3D.Identity;
	private bool _hasPreviousMatrix;

    /// <summary>
    /// Computes from plus difference times fraction for every element: with from OffsetX 0,
    /// difference OffsetX 10 and fraction 0.25, OffsetX becomes 2.5. The result is also the start
    /// point for any retarget.
    /// </summary>
    void ApplyProgress( double currentProgress )
    {
      _lastAppliedProgress = currentProgress;

      // We call this an "interpolated" matrix because it is a new matrix
      // calculated from the current progress rather than one calculated
      // from the result of the internal animation value.
      Matrix3D interpolatedMatrix = new Matrix3D
      {
        M11 = _from.M11 + ( _diffMatrix.M11 * currentProgress ),
        M12 = _from.M12 + ( _diffMatrix.M12 * currentProgress ),
        M13 = _from.M13 + ( _diffMatrix.M13 * currentProgress ),
        M14 = _from.M14 + ( _diffMatrix.M14 * currentProgress ),

        M21 = _from.M21 + ( _diffMatrix.M21 * currentProgress ),
        M22 = _from.M22 + ( _diffMatrix.M22 * currentProgress ),
        M23 = _from.M23 + ( _diffMatrix.M23 * currentProgress ),
        M24 = _from.M24 + ( _diffMatrix.M24 * currentProgress ),

        M31 = _from.M31 + ( _diffMatrix.M31 * currentProgress ),
        M32 = _from.M32 + ( _diffMatrix.M32 * currentProgress ),
        M33 = _from.M33 + ( _diffMatrix.M33 * currentProgress ),
        M34 = _from.M34 + ( _diffMatrix.M34 * currentProgress ),

        OffsetX = _from.OffsetX + ( _diffMatrix.OffsetX * currentProgress ),
        OffsetY = _from.OffsetY + ( _diffMatrix.OffsetY * currentProgress ),
        OffsetZ = _from.OffsetZ + ( _diffMatrix.OffsetZ * currentProgress ),
        M44 = _from.M44 + ( _diffMatrix.M44 * currentProgress )
      };

      _currentValue = interpolatedMatrix;

      if( this.AnimatedValueChanged != null )
      {
        AnimatedMatrix3DChangedEventArgs eventArgs = new AnimatedMatrix3DChangedEventArgs( interpolatedMatrix );
        AnimatedValueChanged( this, eventArgs );
      }
    }

    /// <summary>
    /// If the last tick stopped short of 1, the end value is applied first, so listeners see the
    /// full target before Completed fires.
    /// </summary>
    void HandleClockCompleted( object sender, EventArgs e )
    {
      if( _lastAppliedProgress < 1 )
        ApplyProgress( 1 );

      if( this.Completed != null )
        this.Completed( this, new EventArgs() );

      _isCompleted = true;
    }

    void HandleClockCurrentTimeInvalidated( object sender, EventArgs e )
    {
      // Calculate the progress, normalized between 0 and 1 and relative to the last time the animated value was modified.

      double progress = ( _clock.CurrentProgress.Value - _pastProgress ) * _progressMultiplier;
      // With an equation, the fraction is passed as a TimeSpan in seconds, with bounds 0 and 1 and
      // a one-second span, and the returned value replaces the linear fraction.
      if( _iterativeEquation != null )
      {
        progress = _iterativeEquation.Evaluate( TimeSpan.FromSeconds( progress ), 0, 1, _oneSecond );
      }

      // Use the last progress we received from the ClockController and use that as the pivot to calculate
      // the interpolated matrix rather than the value found in the animation.
      ApplyProgress( progress );
    }
    /// <summary>
    /// Scales each tick's fraction so a retargeted segment spans 0 to 1; it is 1.0 until
    /// SetNewToValue runs.
    /// </summary>
    double _progressMultiplier = 1.0;

    /// <summary>
    /// Clock progress recorded at the last retarget; it stays zero until SetNewToValue runs.
    /// </summary>
    double _pastProgress;
    Matrix3D _currentValue;
    Matrix3D _diffMatrix;
    Matrix3D _from;
    /// <summary>
    /// Last fraction given to ApplyProgress, checked on completion to decide whether the end value
    /// still needs applying.
    /// </summary>
    double _lastAppliedProgress;
    bool _isCompleted;
    Matrix3D _to;
    Clock _clock;
    Duration _duration;
    IterativeEquation<double> _iterativeEquation;
  }
}
