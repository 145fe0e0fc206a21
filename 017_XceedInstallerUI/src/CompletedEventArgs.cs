/*
 * Event data saying whether a finished operation was cancelled; the flag is set once, at
 * construction.
 */
using System;

namespace Xceed.Installer.UI
{
  public class CompletedEventArgs : EventArgs
  {
    public CompletedEventArgs( bool cancelled )
    {
      this.Cancelled = cancelled;
    }

    public bool Cancelled { get; private set; }
  }
}
