/*
 * Declares the public enums, one delegate and one interface that carousel controls share. They
 * choose drop behavior, back materials, item animation, overlap handling, expanded or collapsed
 * state, data actions and pie slicing, and they describe item clicks and model generation. Nothing
 * here acts on the values. The enums with no explicit numbers count up from 0, so their first
 * member is the default value.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Xceed.Wpf.Blendables.Windows.Essentials {

  /// <summary>
  /// Handlers receive the sender and a Carousel3DItemClickedEventArgs describing the item that was
  /// clicked.
  /// </summary>
  public delegate void Carousel3DItemClickedEventHandler( object sender, Carousel3DItemClickedEventArgs e );

  /// <summary>
  /// Move is 0, so an uninitialized DropAction means Move.
  /// </summary>
  public enum DropAction {
    Move,
    Copy,
    Delete,
    Custom
  }

  /// <summary>
  /// Determines how an item model or model back material is created.
  /// </summary>
  public enum ItemModelBackMaterialKind {
    /// <summary>
    /// No back material.
    /// </summary>
    None,
    /// <summary>
    /// Use the front material as the back material.
    /// For example, if front material is green, the
    /// back material will be green.
    /// </summary>
    UseFrontMaterial,
    /// <summary>
    /// Use a different material, specified by the ItemModelBackMaterial property.
    /// </summary>
    SpecifyMaterial,
  }

  /// <summary>
  /// Determines how item animats are animated.
  /// </summary>
  public enum ItemAnimationMode {
    /// <summary>
    /// Items are never animated.
    /// </summary>
    NeverAnimate,
    /// <summary>
    /// Items are animated after the control is initialized.
    /// </summary>
    AnimateItemsAfterInitialize,
    /// <summary>
    /// Items are animated any time a change occurs.
    /// </summary>
    AnimateAllItems,
  }

  /// <summary>
  /// The returned model is typed as object, so a caller must cast it to the model type it expects.
  /// </summary>
  public interface IItemModelGenerator {
    /// <summary>
    /// Creates a model that represents the specified data item.
    /// </summary>
    /// <param name="item">The data item to create a model for.</param>
    object GetItemModel( object item );

    /// <summary>
    /// Raises an event when a new item model is required.
    /// </summary>
    event EventHandler RegenerationRequired;
  }

  /// <summary>
  /// Determines how multiple items might overlap in the user interface.
  /// </summary>
  public enum OverlapBehavior {
    /// <summary>
    /// Items are blended in 3D.
    /// </summary>
    Stack,
    /// <summary>
    /// Items are scaled down based on how much they overlap.
    /// </summary>
    Stretch,
    /// <summary>
    /// Items that cannot be shown without overlapping other items
    /// are hidden, as though they are collapsed.
    /// </summary>
    Hide,
    /// <summary>
    /// Items that overlap one another appear as they would in 3D.
    /// </summary>
    None,
  }

  /// <summary>
  /// Expanded is 0, so it is the default state of an unset field.
  /// </summary>
  public enum Carousel3DState {
    Expanded,
    Collapsed,
  }

  /// <summary>
  /// None is 0, so an unset DataAction means no action.
  /// </summary>
  public enum DataAction {
    /// <summary>
    /// No action.
    /// </summary>
    None,
    /// <summary>
    /// Add an item to the ItemsSource object.
    /// </summary>
    Add,
    /// <summary>
    /// Delete an item from the ItemsSource object.
    /// </summary>
    Delete,
    /// <summary>
    /// An action that is processed by the object's event(s).
    /// </summary>
    Custom
  }

  /// <summary>
  /// Manual is 0, so it is the default mode.
  /// </summary>
  public enum PieMode {
    /// <summary>
    /// PieStartAngle and PieEndAngle are static values.
    /// </summary>
    Manual,
    /// <summary>
    /// Generates pie slices that have the specified size.
    /// </summary>
    EndAngle,
    /// <summary>
    /// Generates pie slices that have an end angle relative to remaining space.
    /// </summary>
    Slice,
  }
}
