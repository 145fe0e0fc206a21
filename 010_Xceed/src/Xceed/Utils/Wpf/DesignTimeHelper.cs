/*
 * Turns a bundled XML help file into designer descriptions for types, properties and events,
 * registered through a shared AttributeTableBuilder. A caller passes a type and optionally
 * members, and the helper builds an ID of the form assembly~type~member. It looks that ID up in
 * the parsed XML, follows import entries to another member when no summary exists, and strips
 * link, macro and markup syntax. A DescriptionAttribute is added only when the cleaned text is
 * non-empty. Duplicate-entry warnings accumulate in the errorLog string that the description
 * methods pass by ref.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Windows.Design.Metadata;

namespace Xceed.Utils.Wpf
{
  internal class DesignTimeHelper
  {
    #region CONSTRUCTORS

    /// <summary>
    /// With no documentation loaded, ExtractHelpSummary returns empty text for every ID, so the
    /// description methods register nothing.
    /// </summary>
    public DesignTimeHelper( AttributeTableBuilder builder )
    {
      this.m_builder = builder;
    }

    public DesignTimeHelper( AttributeTableBuilder builder, Stream xmlDocumentation )
    {
      this.m_builder = builder;

      if( xmlDocumentation != null )
      {
        // Disposing the reader also closes the caller's stream, and the whole content must be one
        // well-formed XML element or Parse throws.
        using( StreamReader reader = new StreamReader( xmlDocumentation ) )
        {
          this.m_XMLDocumentation = XElement.Parse( reader.ReadToEnd() );
        }
      }
    }

    #endregion

    #region STATIC PUBLIC METHODS

    public static PropertyIdentifier GetPropertyIdentifierFromDependencyProperty( DependencyProperty dependencyProperty )
    {
      // Uses OwnerType rather than a target type, so for an attached property the identifier names
      // the class that registered it.
      return new PropertyIdentifier( dependencyProperty.OwnerType, dependencyProperty.Name );
    }

    #endregion

    #region public Methods

    public void SetClassDescriptionAttribute( ref string errorLog, Type targetType )
    {
      SetClassDescriptionAttribute( ref errorLog, targetType, true );
    }

    /// <summary>
    /// The class-level ID has no member part: type Ns.Widget in assembly Asm is looked up as
    /// "Asm~Ns.Widget".
    /// </summary>
    public void SetClassDescriptionAttribute( ref string errorLog, Type targetType, bool setPropertiesDescriptions )
    {
      string description = ExtractHelpSummary( ref errorLog, targetType.Assembly.GetName().Name + "~" + targetType.FullName );
      if( description.Length > 0 )
      {
        m_builder.AddCustomAttributes( targetType, new DescriptionAttribute( description ) );
      }

      if( setPropertiesDescriptions )
      {
        // Only public instance properties and events declared on the type itself are described,
        // and those marked Obsolete are skipped.
        foreach( PropertyInfo propertyInfo in targetType.GetProperties( BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public ) )
        {
          if( propertyInfo.GetCustomAttributes( typeof( ObsoleteAttribute ), true ).Length == 0 )
          {
            this.SetDescriptionAttribute( ref errorLog, targetType, propertyInfo.Name );
          }
        }

        foreach( EventInfo eventInfo in targetType.GetEvents( BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public ) )
        {
          if( eventInfo.GetCustomAttributes( typeof( ObsoleteAttribute ), true ).Length == 0 )
          {
            this.SetDescriptionAttribute( ref errorLog, targetType, eventInfo.Name );
          }
        }
      }
    }

    /// <summary>
    /// A member may be a name string or a DependencyProperty, and any other value gives an empty
    /// name and is skipped; "Click" on a type with a Click event becomes "Asm~Ns.Widget~Click_EV".
    /// </summary>
    public void SetDescriptionAttribute( ref string errorLog, Type targetType, params object[] members )
    {
      string baseID = targetType.Assembly.GetName().Name + "~" + targetType.FullName + "~";

      for( int i = 0; i < members.Length; i++ )
      {
        string member = DesignTimeHelper.GetMemberName( targetType, members[ i ] );
        if( member.Length > 0 )
        {
          string description = this.ExtractHelpSummary( ref errorLog, baseID + member );
          if( description.Length > 0 )
          {
            DesignTimeHelper.SetAttribute( m_builder, targetType, new DescriptionAttribute( description ), members[ i ] );
          }
        }
      }
    }

    #endregion

    #region STATIC PUBLIC METHODS

    /// <summary>
    /// One match is returned as is; among several, the first whose declaring type's simple name
    /// equals the type's name wins, otherwise null.
    /// </summary>
    public static MemberInfo GetMember( Type type, string memberName )
    {
      MemberInfo[] members = type.GetMember( memberName );

      if( ( members != null ) && ( members.Length > 0 ) )
      {
        int secondPass = -1;

        if( members.Length > 1 )
        {
          for( int i = 0; i < members.Length; i++ )
          {
            if( ( members[ i ].DeclaringType.Name == type.Name ) && ( secondPass < 0 ) )
              secondPass = i;
          }
        }
        else
        {
          secondPass = 0;
        }

        if( secondPass >= 0 )
          return ( members[ secondPass ] );
      }

      return null;
    }

    /// <summary>
    /// Strings are applied as member names and DependencyProperty values by their Name, while any
    /// other value, including null, is ignored; attributes always go on targetType.
    /// </summary>
    public static void SetAttribute( AttributeTableBuilder builder, Type targetType, Attribute attributeValue, params object[] members )
    {
      for( int i = 0; i < members.Length; i++ )
      {
        string targetMember = members[ i ] as string;
        if( targetMember == null )
        {
          DependencyProperty dependencyProperty = members[ i ] as DependencyProperty;
          if( dependencyProperty != null )
          {
            builder.AddCustomAttributes( targetType, dependencyProperty.Name, attributeValue );
          }
        }
        else
        {
          builder.AddCustomAttributes( targetType, targetMember, attributeValue );
        }
      }
    }

    #endregion

    #region PRIVATE METHODS

    private string ExtractHelpSummary( ref string errorLog, string memberName )
    {
      if( m_XMLDocumentation == null )
        return string.Empty;

      // Matches direct children named c whose eid equals the full ID and whose tid marks a summary
      // entry.
      var topics = from topic in m_XMLDocumentation.Elements( "c" )
                   where ( string )topic.Attribute( "eid" ) == memberName
                   && ( string )topic.Attribute( "tid" ) == "##SUMMARY"
                   select topic;

      Match match;
      string summary = string.Empty;

      if( topics.Count() > 0 )
      {
        // Duplicates are only reported; the first entry in document order is used.
        if( topics.Count() > 1 )
        {
          errorLog += "Warning: Found multiple entries for " + memberName + " documentation." + Environment.NewLine;
        }

        summary = topics.ElementAt( 0 ).Value;
      }
      else
      {
        topics = from topic in m_XMLDocumentation.Elements( "c" )
                 where ( string )topic.Attribute( "eid" ) == memberName
                 && ( string )topic.Attribute( "tid" ) == "##COMMENTS_FROM"
                 select topic;

        if( topics.Count() > 0 )
        {
          string importedMember = string.Empty;
          // Entry text must read Source="member", Filter="..."; a filter containing the summary
          // tag stops the scan, otherwise the last empty-filter entry seen is kept.
          for( int i = 0; i < topics.Count(); i++ )
          {
            match = m_contentImportSyntax.Match( topics.ElementAt( i ).Value );
            if( match.Success )
            {
              string tid = match.Result( "${Filter}" );
              if( ( tid == "" ) || ( tid.Contains( "##SUMMARY" ) ) )
              {
                importedMember = match.Result( "${MemberName}" );
                if( tid.Contains( "##SUMMARY" ) )
                  break;
              }
            }
          }

          if( importedMember.Length > 0 )
            return ( this.ExtractHelpSummary( ref errorLog, importedMember ) );
        }
      }

      if( summary.Length > 0 )
      {
        // Example: "%Emitter:T:Foo% returns $$null$$ <b>now</b>" becomes "Emitter returns a null
        // reference now".
        summary = summary.Replace( "&nbsp;", " " );
        summary = m_helpLink.Replace( summary, HelpLinkMatchEvaluator );
        summary = m_macro.Replace( summary, MacroMatchEvaluator );
        // Comments go before tags because the tag pattern would stop at the first > inside a
        // comment and leave its tail; none of these patterns span a line break.
        summary = m_htmlComment.Replace( summary, "" );
        summary = m_htmlTag.Replace( summary, "" );
      }

      return summary;
    }

    private static string HelpLinkMatchEvaluator( Match match )
    {
      return ( match.Result( "${Name}" ) );
    }

    private static string MacroMatchEvaluator( Match match )
    {
      string replacement = match.Result( "${MacroName}" );
      // The check ignores case, so $$NULL$$ also becomes the phrase, and any other macro yields
      // its bare name.
      if( replacement.ToLower() == "null" )
        return "a null reference";

      return ( replacement );
    }

    private static string GetMemberName( Type targetType, object memberDescription )
    {
      DependencyProperty memberAsDependencyProperty = memberDescription as DependencyProperty;
      string member = string.Empty;

      if( memberAsDependencyProperty == null )
      {
        if( memberDescription is string )
        {
          member = ( string )memberDescription;

          // Event names get the _EV suffix in their documentation ID, and GetEvent here finds only
          // public events.
          if( targetType.GetEvent( member ) != null )
          {
            member += "_EV";
          }
        }
      }
      else
      {
        member = memberAsDependencyProperty.Name;
      }

      return member;
    }

    #endregion

    #region PRIVATE MEMBERS

    AttributeTableBuilder m_builder = null;

    private XElement m_XMLDocumentation = null;
    /// <summary>
    /// Lazy patterns keep each match short, so two links or macros in one summary are replaced
    /// separately.
    /// </summary>
    private Regex m_helpLink = new Regex( "%(?<Name>.+?):.+?%", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    private Regex m_macro = new Regex( @"\$\$(?<MacroName>.+?)\$\$", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    private Regex m_htmlComment = new Regex( "<!--.+?-->", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    private Regex m_htmlTag = new Regex( "<.+?>", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    /// <summary>
    /// Anchored at the start of the entry text; Filter may be empty while Source needs at least one
    /// character.
    /// </summary>
    private Regex m_contentImportSyntax = new Regex( "^Source=\"(?<MemberName>.+?)\", Filter=\"(?<Filter>.*?)\"", RegexOptions.Compiled | RegexOptions.CultureInvariant );

    #endregion
  }
}
