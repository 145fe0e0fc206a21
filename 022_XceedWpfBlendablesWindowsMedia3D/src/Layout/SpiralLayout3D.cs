/*
 * Places the items on a helix around the Z axis using translations only. Item i sits at the angle
 * StartAngle + i * AngularDistance degrees, at distance Radius from the axis, with a height of
 * Pitch times that angle in radians. RotationDirection swaps which of X and Y takes the cosine,
 * which changes the starting point and the direction of travel around the axis. CreateInstanceCore
 * lets the Freezable machinery make new copies of the layout.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout.Lines;

namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout
{
  public class SpiralLayout3D : Layout3D
  {
    /// <summary>
    /// The rise along Z per radian of angle, so one full turn climbs 2π * Pitch, about 6.283 units
    /// with the default of 1.
    /// </summary>
    public static readonly DependencyProperty PitchProperty =
      DependencyProperty.Register("Pitch", typeof(double), typeof(SpiralLayout3D),
                                  new UIPropertyMetadata(1.0));

    /// <summary>
    /// Degrees between consecutive items; the default of 10 puts 36 items on each full turn.
    /// </summary>
    public static readonly DependencyProperty AngularDistanceProperty =
      DependencyProperty.Register("AngularDistance", typeof(double), typeof(SpiralLayout3D),
                                  new PropertyMetadata(10.0));

    /// <summary>
    /// The distance from the Z axis to every item.
    /// </summary>
    public static readonly DependencyProperty RadiusProperty =
      DependencyProperty.Register("Radius", typeof(double), typeof(SpiralLayout3D),
                                  new PropertyMetadata(10.0));

    /// <summary>
    /// Clockwise puts the cosine on X and the sine on Y; any other value swaps them.
    /// </summary>
    public static readonly DependencyProperty RotationDirectionProperty =
      DependencyProperty.Register("RotationDirection", typeof(RotationDirection), typeof(SpiralLayout3D),
                                  new UIPropertyMetadata(RotationDirection.Clockwise));

    /// <summary>
    /// The angle of the first item, in degrees; a negative value gives negative Z positions.
    /// </summary>
    public static readonly DependencyProperty StartAngleProperty =
      DependencyProperty.Register("StartAngle", typeof(double), typeof(SpiralLayout3D),
                                  new UIPropertyMetadata(0.0));


    public double Pitch
    {
      get
      {
        return (double)this.GetValue(PitchProperty);
      }
      set
      {
        this.SetValue(PitchProperty, value);
      }
    }

    public double AngularDistance
    {
      get
      {
        return (double)this.GetValue(AngularDistanceProperty);
      }
      set
      {
        this.SetValue(AngularDistanceProperty, value);
      }
    }

    public double Radius
    {
      get
      {
        return (double)this.GetValue(RadiusProperty);
      }
      set
      {
        this.SetValue(RadiusProperty, value);
      }
    }

    public RotationDirection RotationDirection
    {
      get
      {
        return (RotationDirection)this.GetValue(RotationDirectionProperty);
      }
      set
      {
        this.SetValue(RotationDirectionProperty, value);
      }
    }

    public double StartAngle
    {
      get
      {
        return (double)this.GetValue(StartAngleProperty);
      }
      set
      {
        this.SetValue(StartAngleProperty, value);
      }
    }

    /// <summary>
    /// A null models argument throws ArgumentNullException, and an empty list returns an empty
    /// result.
    /// </summary>
    public override List<Transform3D> GetItemTransforms(IList models, IList dataItems)
    {
      if (models == null)
      {
        throw new ArgumentNullException("models");
      }

      List<Transform3D> transforms = new List<Transform3D>(models.Count);

      // A running angle in degrees, advanced by AngularDistance after each item.
      double tempStartAngle = this.StartAngle;
      for (int i = 0; i < models.Count; i++)
      {
        double startAngleInRad = MathUtils.DegreesToRadians(tempStartAngle);

        Vector3D helixPoint = new Vector3D();

        // With Radius 10, StartAngle 0 and AngularDistance 90, Clockwise gives (10,0,0),
        // (0,10,1.571) and (-10,0,3.142), while the other direction gives (0,10,0), (10,0,1.571)
        // and (0,-10,3.142).
        if (this.RotationDirection == RotationDirection.Clockwise)
        {
          helixPoint.X = this.Radius * Math.Cos(startAngleInRad);
          helixPoint.Y = this.Radius * Math.Sin(startAngleInRad);
        }
        else
        {
          helixPoint.Y = this.Radius * Math.Cos(startAngleInRad);
          helixPoint.X = this.Radius * Math.Sin(startAngleInRad);
        }

        // Z grows linearly with the unwrapped angle, so items keep rising past 360 degrees instead
        // of overlapping.
        helixPoint.Z = this.Pitch * startAngleInRad;
         
        TranslateTransform3D translateTransform = new TranslateTransform3D(helixPoint);
        transforms.Add(translateTransform);

        tempStartAngle = tempStartAngle + this.AngularDistance;
      }

      return transforms;
    }

    protected override System.Windows.Freezable CreateInstanceCore()
    {
      return new SpiralLayout3D();
    }
  }
}
