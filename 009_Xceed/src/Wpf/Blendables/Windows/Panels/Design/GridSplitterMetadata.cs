/*
 * Sorts six GridSplitter properties into two property-grid categories. DragIncrement,
 * KeyboardIncrement, ResizeBehavior and ShowsPreview go under Behavior, while PreviewStyle and
 * ResizeDirection go under Layout.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Extension = Xceed.Wpf.Blendables.Windows.Panels.Primitives;

namespace Xceed.Wpf.Blendables.Windows.Panels.Design
{
  internal sealed class GridSplitterMetadata : RegisterMetadataFactory
  {
    protected override System.Type TargetType
    {
      get
      {
        return typeof( GridSplitter );
      }
    }

    public GridSplitterMetadata()
    {
    }

    /// <summary>
    /// Entries are grouped by category in yield order, Behavior first. No hidden properties or
    /// toolbox setting are overridden, so those fall back to the base class.
    /// </summary>
    protected override IEnumerable<CategorizedProperty> CategorizedProperties
    {
      get
      {
        yield return new CategorizedProperty( CategoryAttribute.Behavior, GridSplitter.DragIncrementProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, GridSplitter.KeyboardIncrementProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, GridSplitter.ResizeBehaviorProperty );
        yield return new CategorizedProperty( CategoryAttribute.Behavior, GridSplitter.ShowsPreviewProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, GridSplitter.PreviewStyleProperty );
        yield return new CategorizedProperty( CategoryAttribute.Layout, GridSplitter.ResizeDirectionProperty );
      }
    }
  }
}
