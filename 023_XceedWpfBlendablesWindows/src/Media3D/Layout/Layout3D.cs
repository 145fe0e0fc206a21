/*
 * Defines the abstract base that 3D layouts derive from. A subclass returns one Transform3D per
 * item model from GetItemTransforms, given the models and their matching data items, and calls
 * RaiseLayoutChanged to notify listeners of the LayoutChanged event. Unit vectors for the six axis
 * directions are shared as static fields for subclasses to use. Two optional hooks exist:
 * GetLayoutIndicators, which the base leaves as null, and TransferAttachedProperties, which the
 * base only checks for null arguments.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Xceed.Wpf.Blendables.Windows.Media3D;
using Xceed.Wpf.Blendables.Windows.Media3D.Layout;
namespace Xceed.Wpf.Blendables.Windows.Media3D.Layout {
  /// <summary>
  /// Base class for 3D layouts.
  /// </summary>
  internal abstract class Layout3D : Animatable {
    /// <summary>
    /// Unit vectors along each axis direction, built once and shared by every layout; Vector3D is a
    /// struct, so reading a field hands out a copy.
    /// </summary>
    internal static readonly Vector3D _positiveXAxis = new Vector3D(1.0, 0.0, 0.0);
    internal static readonly Vector3D _positiveYAxis = new Vector3D(0.0, 1.0, 0.0);
    internal static readonly Vector3D _positiveZAxis = new Vector3D(0.0, 0.0, 1.0);
    internal static readonly Vector3D _negativeXAxis = new Vector3D(-1.0, 0.0, 0.0);
    internal static readonly Vector3D _negativeYAxis = new Vector3D(0.0, -1.0, 0.0);
    internal static readonly Vector3D _negativeZAxis = new Vector3D(0.0, 0.0, -1.0);

    /// <summary>
    /// Deriving from Animatable makes each concrete layout a Freezable, so a subclass must also
    /// implement CreateInstanceCore.
    /// </summary>
    protected Layout3D() {
    }

    /// <summary>
    /// Occurs when the layout is changed.
    /// </summary>
    public event EventHandler LayoutChanged;

    /// <summary>
    /// Raises the <see cref="LayoutChanged"/> event.
    /// </summary>
    protected void RaiseLayoutChanged() {
      // With no subscribers the event field is null, and invoking it would throw a
      // NullReferenceException.
      if( LayoutChanged != null ) {
        LayoutChanged( this, new EventArgs() );
      }
    }

    /// <summary>
    /// Gets a list of Transform3D objects that represents the position of
    /// each item in 3D space relative to its own center.
    /// </summary>
    /// <param name="models">
    /// A list of models that represent the items to position.
    /// </param>
    /// <param name="dataItems">
    /// A list of data items that correspond to the list of models.
    /// </param>
    /// <returns>A list of transforms that are positioned relative to each item.</returns>
    public abstract List<Transform3D> GetItemTransforms( IList models, IList dataItems );

    /// <summary>
    /// Gets an instance of ModelVisual3D that represents some indicators
    /// that describe the layout to the user. The base implementation
    /// returns null.
    /// </summary>
    public virtual ModelVisual3D GetLayoutIndicators() {
      // A null result means the layout supplies no indicator visual.
      return null;
    }

    /// <summary>
    /// Transfers attached properties, if any, from one object to another.
    /// </summary>
    internal virtual void TransferAttachedProperties( DependencyObject propertySource, DependencyObject propertyTarget ) {
      // The base copies nothing and only rejects null arguments, so an override that calls base
      // keeps both checks.
      if( propertySource == null )
        throw new ArgumentNullException( "propertySource" );
      if( propertyTarget == null )
        throw new ArgumentNullException( "propertyTarget" );
    }
  }
}
