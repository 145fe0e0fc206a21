/*
 * Describes file system items in failure messages by their runtime type name, whether they exist,
 * whether they are a file, folder or other item, and their full name. Registering it adds it to
 * the library's formatters, so it applies wherever an item appears as a message argument.
 */
using FluentAssertions.Formatting;

namespace Xceed.FileSystem.FluentAssertions
{
  public class FileSystemItemValueFormatter : IValueFormatter
  {
    public static void Register()
    {
      Formatter.AddFormatter( new FileSystemItemValueFormatter() );
    }

    public bool CanHandle( object value ) => value is FileSystemItem;

    public void Format( object value, FormattedObjectGraph formattedGraph, FormattingContext context, FormatChild formatChild )
    {
      FileSystemItem fileSystemItem = (FileSystemItem)value;

      var fileSystemItemType = fileSystemItem.GetType();

      var existence = fileSystemItem.Exists ? " existing" : " non-existing";
      var itemType = " item";

      if( fileSystemItem is AbstractFile )
      {
        itemType = " file";
      }

      if( fileSystemItem is AbstractFolder )
      {
        itemType = " folder";
      }

      // Example: a type named Foo for an existing file with full name /a.txt gives "Foo
      // representing existing file '/a.txt'".
      var description =
        fileSystemItemType.Name +
        " representing" + existence + itemType +
        " '" + fileSystemItem.FullName + "'";

      if( context.UseLineBreaks )
      {
        formattedGraph.AddLine( description );
      }
      else
      {
        formattedGraph.AddFragment( description );
      }
    }
  }
}
