/*
 * Holds the self-extractor's dialog messages as a fixed-size list of strings addressed by the
 * DialogMessages enumeration, whose integer value is the position in the list. The default
 * constructor loads DefaultDialogMessages in order, and the copy constructor passes the template
 * to NotifyListBase. Reads and writes go through NotifyListBase's List* helpers, whose hooks raise
 * Changed, so edits to any message can be tracked.
 */
using System;

namespace Xceed.Zip.Sfx
{
  public class DialogMessageList : NotifyListBase
  {
    internal DialogMessageList() : base()
    {
      // Initialize the default dialog messages.
      foreach( string dialogMessage in DefaultDialogMessages )
      {
        // Position i receives the default text for (DialogMessages)i. There is no public add on
        // this class, so InternalAdd is the only way to fill it.
        base.InternalAdd( dialogMessage );
      }
    }

    internal DialogMessageList( DialogMessageList template ) : base( template )
    {
    }

    public bool Contains( string value )
    {
      return base.ListContains( value );
    }

    public DialogMessages IndexOf( string value )
    {
      return ( DialogMessages )base.ListIndexOf( value );
    }

    public string this[DialogMessages index]
    {
      get
      {
        return ( string )base.ListGetItem( ( int )index );
      }

      set
      {
        base.ListSetItem( ( int )index, value );
      }
    }

    public void Clear()
    {
      // Fixed-size list ; only call the indexer this[] to reset the contents of the list.
      for( int i = 0; i < base.Count; i++ )
      {
        // The count stays at 13; each message becomes an empty string rather than being removed,
        // so every DialogMessages value still indexes an entry.
        this[( DialogMessages )i] = string.Empty;
      }
    }

    public override bool IsFixedSize
    {
      get
      {
        return true;
      }
    }

    public override bool IsReadOnly
    {
      get
      {
        return false;
      }
    }

    protected override void OnValidate( object value )
    {
      base.OnValidate( value );

      // A null value also fails this test, so only real strings, including empty ones, are
      // accepted.
      if( !( value is string ) )
        throw new System.ArgumentException( "Only string types can be added to a DialogMessageList.", "value" );
    }

    /// <summary>
    /// Position i is the default text for (DialogMessages)i, so the empty fifth entry keeps the
    /// later messages on their enum positions. Tokens such as &lt;ErrorNumber&gt;,
    /// &lt;DestinationFolder&gt;, &lt;DiskNumber&gt; and &lt;DestinationFile&gt; are the same
    /// strings as the public constants in Variables.
    /// </summary>
    private static readonly string[] DefaultDialogMessages = new string[] {
                "All files were successfully unzipped.",
                "An error occured while unzipping. One or more files were not succesfully unzipped. The error code is <ErrorNumber>.",
                "Unable to create folder '<DestinationFolder>'.",
                "Welcome to the Xceed Zip Self-Extractor. This program will unzip some files onto your system.",
                "",
                "Select the folder where you want to unzip the files to.",
                "A password is required for file:",
                "This self-extracting zip file is part of a multidisk zip file. Please insert the last disk of the set.",
                "Please insert disk #<DiskNumber>.",
                "Are you sure you want to abort the unzipping process?",
                "Folder '<DestinationFolder>' does not exist. Do you want to create it?",
                "The file '<DestinationFile>' already exists. Do you want to overwrite it?",
                "Unzipping file:"
                };
  }
}
