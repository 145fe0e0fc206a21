/*
 * Animates a Matrix3D from a start value to an end value over a Duration, driven by a WPF clock
 * instead of a property animation. Start builds a ParallelTimeline clock, and on each clock tick
 * ApplyProgress interpolates every matrix element linearly and raises AnimatedValueChanged. When
 * the clock completes, the end value is applied if it has not been reached, and then Completed is
 * raised. SetNewToValue retargets a running animation from its current value, rescaling the
 * remaining clock progress to 0..1.
 */
using System;
using System.Linq;
using System.Windows.Media.Media3D;
using System.Windows.Media.Animation;
using System.Windows;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
    internal sealed class Matrix3DAnimationHelper
    {
        public Matrix3DAnimationHelper(Duration duration, Matrix3D from, Matrix3D to)
        {
            _duration = duration;
            _from = from;
            _to = to;
        }

        #region private fields

        /// <summary>
        /// Passed to the timeline in Start; null leaves the default frame rate.
        /// </summary>
        private int? _desiredFrameRate;

        private Duration _duration;

        private Clock _clock;

        /// <summary>
        /// _pastProgress and _progressMultiplier map clock progress to local progress after a
        /// retarget. At their initial 0 and 1.0, local progress equals clock progress.
        /// </summary>
        private double _pastProgress;
        private Matrix3D _currentValue;
        private Matrix3D _diffMatrix;
        private Matrix3D _from;
        private double _lastAppliedProgress;
        private bool _isCompleted;
        private Matrix3D _to;

        private double _progressMultiplier = 1.0;

        #endregion

        #region public api

        public int? DesiredFrameRate
        {
            get
            {
                return this._desiredFrameRate;
            }

            set
            {
                this._desiredFrameRate = value;
            }
        }

        public Duration Duration
        {
            get
            {
                return this._duration;
            }

            set
            {
                this._duration = value;
            }
        }

        internal event EventHandler Completed;

        internal event AnimatedMatrix3DEventHandler AnimatedValueChanged;

        /// <summary>
        /// Needs a prior Start, since it reads _clock. Retargeting at clock progress 0.25 sets the
        /// multiplier to 1/0.75, so at clock progress 0.625 local progress is (0.625 - 0.25)/0.75 =
        /// 0.5, halfway from the current value to the new one.
        /// </summary>
        public void SetNewToValue( Matrix3D to )
        {
            _previousMatrix = to;
            this._to = to;
            this._from = this._currentValue;

            this._pastProgress = this._clock.CurrentProgress.Value;
            this._progressMultiplier = 1.0 / ( 1.0 - this._pastProgress );

            this._diffMatrix = GetDifferenceMatrix( this._to, this._from );
        }

        /// <summary>
        /// CreateClock(true) makes the clock controllable, and both Begin here and Stop below rely
        /// on that through Controller.
        /// </summary>
        public void Start()
        {
            _diffMatrix = GetDifferenceMatrix( this._to, this._from );

            ParallelTimeline tl = new ParallelTimeline( null, this._duration );
            tl.SetValue( Timeline.DesiredFrameRateProperty, this._desiredFrameRate );

            this._clock = tl.CreateClock( true );
            this._clock.CurrentTimeInvalidated += new EventHandler( HandleClockCurrentTimeInvalidated );
            this._clock.Completed += new EventHandler( HandleClockCompleted );

            this._clock.Controller.Begin();
        }

        /// <summary>
        /// Both handlers are detached before stopping, so neither AnimatedValueChanged nor
        /// Completed fires afterwards and a stopped animation never reports completion.
        /// </summary>
        public void Stop()
        {
            this._clock.CurrentTimeInvalidated -= new EventHandler( HandleClockCurrentTimeInvalidated );
            this._clock.Completed -= new EventHandler( HandleClockCompleted );

            this._clock.Controller.Stop();
        }
        #endregion

        #region private members

        static private Matrix3D _previousMatrix = Matrix3D.Identity;
        
        /// <summary>
        /// Element-wise matrix1 - matrix2, used as the per-unit-progress step from _from to _to.
        /// </summary>
        static private Matrix3D GetDifferenceMatrix( Matrix3D matrix1, Matrix3D matrix2 )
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
        /// Every element, including the offsets and M44, moves linearly: going from M11 = 1 to M11
        /// = -1, progress 0.5 gives 0. A rotation is therefore blended element by element, not by
        /// angle.
        /// </summary>
        private void ApplyProgress( double currentProgress )
        {
            this._lastAppliedProgress = currentProgress;
            Matrix3D matrix = new Matrix3D
            {
                M11 = this._from.M11 + ( this._diffMatrix.M11 * currentProgress ),
                M12 = this._from.M12 + ( this._diffMatrix.M12 * currentProgress ),
                M13 = this._from.M13 + ( this._diffMatrix.M13 * currentProgress ),
                M14 = this._from.M14 + ( this._diffMatrix.M14 * currentProgress ),

                M21 = this._from.M21 + ( this._diffMatrix.M21 * currentProgress ),
                M22 = this._from.M22 + ( this._diffMatrix.M22 * currentProgress ),
                M23 = this._from.M23 + ( this._diffMatrix.M23 * currentProgress ),
                M24 = this._from.M24 + ( this._diffMatrix.M24 * currentProgress ),

                M31 = this._from.M31 + ( this._diffMatrix.M31 * currentProgress ),
                M32 = this._from.M32 + ( this._diffMatrix.M32 * currentProgress ),
                M33 = this._from.M33 + ( this._diffMatrix.M33 * currentProgress ),
                M34 = this._from.M34 + ( this._diffMatrix.M34 * currentProgress ),

                OffsetX = this._from.OffsetX + ( this._diffMatrix.OffsetX * currentProgress ),
                OffsetY = this._from.OffsetY + ( this._diffMatrix.OffsetY * currentProgress ),
                OffsetZ = this._from.OffsetZ + ( this._diffMatrix.OffsetZ * currentProgress ),
                M44 = this._from.M44 + ( this._diffMatrix.M44 * currentProgress )
            };

            this._currentValue = matrix;

            if( this.AnimatedValueChanged != null )
            {
                AnimatedMatrix3DChangedEventArgs args = new AnimatedMatrix3DChangedEventArgs( matrix );
                this.AnimatedValueChanged( this, args );
            }
        }

        private void HandleClockCompleted( object sender, EventArgs e )
        {
            // This makes the final value land exactly on _to before Completed is raised, so a
            // listener such as ItemModelAnimationState writes the end matrix before it clears its
            // flags.
            if( this._lastAppliedProgress < 1 )
            {
                this.ApplyProgress( 1 );
            }

            if( this.Completed != null )
            {
                this.Completed( this, new EventArgs() );
            }

            this._isCompleted = true;
        }

        private void HandleClockCurrentTimeInvalidated( object sender, EventArgs e )
        {
            // Before any retarget, this is plain clock progress from 0 to 1.
            double localProgress = ( this._clock.CurrentProgress.Value - this._pastProgress ) * this._progressMultiplier;
            this.ApplyProgress( localProgress );
        }

        #endregion
    }
}
