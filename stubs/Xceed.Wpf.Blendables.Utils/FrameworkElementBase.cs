/*
 * STAND-IN for the maker's Blendables element base (Xceed.Wpf.Blendables.Utils.FrameworkElementBase), not among
 * the parts: the FrameworkElement its callers (ElementSnapshot) derive from; they use only FrameworkElement members.
 */
using System.Windows;

namespace Xceed.Wpf.Blendables.Utils
{
  public abstract class FrameworkElementBase : FrameworkElement
  {
  }
}
