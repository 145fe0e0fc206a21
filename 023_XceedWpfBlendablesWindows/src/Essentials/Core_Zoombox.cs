/*
 * Declares the view stack modes, the view-changed handler signature and the zoom targets that
 * zoombox controls share.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using Xceed.Wpf.Blendables.Windows.Media3D;

namespace Xceed.Wpf.Blendables.Windows.Essentials {
    /// <summary>
    /// Specifies how the zoombox view is affected by the zoombox's view stack.
    /// </summary>
    public enum ZoomboxViewStackMode {
        /// <summary>
        /// No explicit values are given, so Auto is 0 and is the default.
        /// </summary>
        Auto,
        Default,
        Disabled,
        Manual
    }

    public delegate void ZoomboxViewChangedEventHandler( object sender, ZoomboxViewChangedEventArgs e );

    /// <summary>
    /// Values start at 1, so default(ZoomboxZoomOn), which is 0, matches neither named member.
    /// </summary>
    public enum ZoomboxZoomOn {
        Content = 1,
        View = 2
    }
}
