/*
 * STAND-IN for the maker's Xceed.Zip.Sfx.XceedSfxPrefix: the self-extractor settings held in 006's
 * lists (kept in its own assembly, as Xceed.FileSystem.Zip is below 006). WriteTo puts the
 * self-extractor module in front of the archive, then the settings as "name=value" text lines; the
 * maker's binary settings format is not reproduced.
 */
using System.IO;
using System.Text;
using Xceed.FileSystem;

namespace Xceed.Zip.Sfx
{
  public class XceedSfxPrefix : SfxPrefix
  {
    public XceedSfxPrefix( AbstractFile sourceModule )
    {
      m_sourceModule = sourceModule;
    }

    public ButtonCaptionList ButtonCaptions { get; } = new ButtonCaptionList();
    public DialogMessageList DialogMessages { get; } = new DialogMessageList();
    public DialogStringList DialogStrings { get; } = new DialogStringList();
    public StringList DllsToRegister { get; } = new StringList();
    public StringList ExecuteAfter { get; } = new StringList();
    public FileCopyList FilesToCopy { get; } = new FileCopyList();
    public ExtensionAssociationList ExtensionsToAssociate { get; } = new ExtensionAssociationList();
    public ProgramGroup ProgramGroup { get; } = new ProgramGroup( string.Empty );
    public RegistryKeyList RegistryKeys { get; } = new RegistryKeyList();
    public string DefaultDestinationFolder { get; set; } = string.Empty;

    public override void WriteTo( Stream stream )
    {
      using( Stream module = m_sourceModule.OpenRead() )
        module.CopyTo( stream );

      var text = new StringBuilder();
      text.Append( "DefaultDestinationFolder=" ).Append( this.DefaultDestinationFolder ).Append( '\n' );
      for( int i = 0; i < this.ButtonCaptions.Count; i++ )
        text.Append( ( Buttons )i ).Append( '=' ).Append( this.ButtonCaptions[ ( Buttons )i ] ).Append( '\n' );
      for( int i = 0; i < this.DialogMessages.Count; i++ )
        text.Append( ( DialogMessages )i ).Append( '=' ).Append( this.DialogMessages[ ( DialogMessages )i ] ).Append( '\n' );
      for( int i = 0; i < this.DialogStrings.Count; i++ )
        text.Append( ( DialogStrings )i ).Append( '=' ).Append( this.DialogStrings[ ( DialogStrings )i ] ).Append( '\n' );
      foreach( string dll in this.DllsToRegister )
        text.Append( "DllToRegister=" ).Append( dll ).Append( '\n' );
      foreach( string program in this.ExecuteAfter )
        text.Append( "ExecuteAfter=" ).Append( program ).Append( '\n' );
      foreach( FileCopy copy in this.FilesToCopy )
        text.Append( "FileCopy=" ).Append( copy.SourceFileName ).Append( '|' ).Append( copy.DestinationFileName ).Append( '\n' );
      foreach( ExtensionAssociation association in this.ExtensionsToAssociate )
        text.Append( "ExtensionAssociation=" ).Append( association.Extension ).Append( '|' ).Append( association.Application ).Append( '|' ).Append( association.Description ).Append( '\n' );
      text.Append( "ProgramGroup=" ).Append( this.ProgramGroup.Title ).Append( '\n' );
      foreach( ProgramGroupItem item in this.ProgramGroup.Items )
        text.Append( "ProgramGroupItem=" ).Append( item.Description ).Append( '|' ).Append( item.FileToOpen ).Append( '\n' );
      foreach( RegistryKey key in this.RegistryKeys )
        text.Append( "RegistryKey=" ).Append( key.KeyName ).Append( '|' ).Append( key.ValueName ).Append( '|' ).Append( key.Value ).Append( '\n' );

      byte[] bytes = Encoding.UTF8.GetBytes( text.ToString() );
      stream.Write( bytes, 0, bytes.Length );
    }

    private AbstractFile m_sourceModule;
  }
}
