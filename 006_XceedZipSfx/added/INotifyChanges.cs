/*
 * The change-notification contract that the Sfx items and lists implement explicitly (missing
 * from the part): one Changed event raised after every edit.
 */
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo( "Xceed.Zip.SfxPrefix" )]
[assembly: InternalsVisibleTo( "Xceed.Zip.Tests" )]

namespace Xceed.Zip.Sfx
{
  public delegate void ChangedEventHandler( object sender, EventArgs e );

  public interface INotifyChanges
  {
    event ChangedEventHandler Changed;
  }
}
