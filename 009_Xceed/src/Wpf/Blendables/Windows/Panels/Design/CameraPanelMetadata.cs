/*
 * Places every CameraPanel property it lists under the standard Layout category and exposes Depth,
 * Left and Top as attached properties to be set on child elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class CameraPanelMetadata : RegisterMetadataFactory
  {
    protected override Type TargetType
    {
      get
      {
        return typeof( CameraPanel );
      }
    }

    /// <summary>
    /// Depth, Left and Top appear here and again in CategorizedProperties, so the attached entries
    /// also carry the Layout category, while the camera position and ZScaleFactor are categorized
    /// only.
    /// </summary>
    protected override IEnumerable<DependencyProperty> AttachedProperties
    {
      get
      {
        yield return CameraPanel.DepthProperty;
        yield return CameraPanel.LeftProperty;
        yield return CameraPanel.TopProperty;
      }
    }

    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Layout, CameraPanel.CameraXProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, CameraPanel.CameraYProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, CameraPanel.CameraZProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, CameraPanel.DepthProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, CameraPanel.LeftProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, CameraPanel.TopProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, CameraPanel.ZScaleFactorProperty );
      }
    }
  }
}
