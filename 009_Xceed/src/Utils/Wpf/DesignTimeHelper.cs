/*
 * Adds DescriptionAttribute entries to an AttributeTableBuilder, taking their text from an XML
 * help file of "c" elements keyed by "eid" and "tid" attributes. SetClassDescriptionAttribute
 * builds the type's id as assembly name, "~" and full type name. By default it then passes each
 * declared public, non-obsolete instance property and event to SetDescriptionAttribute, which
 * appends "~" and the member name, adding "_EV" for events. ExtractHelpSummary looks up each id,
 * following COMMENTS_FROM imports, and strips markup before SetAttribute registers the text. That
 * lookup reads m_XMLDocumentation, which only the stream constructor sets.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ComponentModel;
using System.Xml.Linq;
using System.Windows;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.Features;
using System.Text.RegularExpressions;

namespace Xceed.Utils.Wpf
{
	internal class DesignTimeHelper
	{
    /// <summary>
    /// Uses OwnerType, the class that registered the property, together with its Name.
    /// </summary>
    public static PropertyIdentifier GetPropertyIdentifierFromDependencyProperty( DependencyProperty dependencyProperty )
    {
      return new PropertyIdentifier( dependencyProperty.OwnerType, dependencyProperty.Name );
    }

    /// <summary>
    /// m_builder receives every attribute added here; m_XMLDocumentation stays null when no stream
    /// is supplied.
    /// </summary>
    AttributeTableBuilder m_builder;
    XElement m_XMLDocumentation;

		public DesignTimeHelper( AttributeTableBuilder builder )
		{
			m_builder = builder;
		}

    public DesignTimeHelper( AttributeTableBuilder builder, Stream xmlDocumentation )
    {
      m_builder = builder;

      if( xmlDocumentation != null )
      {
        // The whole stream is parsed as a single root element, and disposing the reader also
        // closes the stream.
        using( StreamReader r = new StreamReader( xmlDocumentation ) )
        {
          string fileContent = r.ReadToEnd();
          m_XMLDocumentation = XElement.Parse( fileContent );
        }
      }
    }

    public void SetClassDescriptionAttribute(ref string errorLog, Type targetType)
    {
      this.SetClassDescriptionAttribute(ref errorLog, targetType, true);
    }

    public void SetClassDescriptionAttribute(ref string errorLog, Type targetType, bool setPropertiesDescriptions)
    {
      // For a type N.T in assembly A the id is "A~N.T".
      string elementId = targetType.Assembly.GetName().Name + "~" + targetType.FullName;
      string description = this.ExtractHelpSummary(ref errorLog, elementId);
      
      // An empty summary adds no attribute.
      if (description.Length > 0)
      {
        m_builder.AddCustomAttributes(targetType, new DescriptionAttribute(description));
      }

      if (!setPropertiesDescriptions)
      {
        return;
      }

      // DeclaredOnly skips inherited members, so only members declared by targetType itself get
      // descriptions.
      PropertyInfo[] properties = targetType.GetProperties(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
      foreach (PropertyInfo property in properties)
      {
        if (property.GetCustomAttributes(typeof(ObsoleteAttribute), true).Length == 0)
        {
          this.SetDescriptionAttribute(ref errorLog, targetType, property.Name);
        }
      }

      EventInfo[] events = targetType.GetEvents(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance);
      foreach (EventInfo anEvent in events)
      {
        if (anEvent.GetCustomAttributes(typeof(ObsoleteAttribute), true).Length == 0)
        {
          this.SetDescriptionAttribute(ref errorLog, targetType, anEvent.Name);
        }
      }
    }

    public void SetDescriptionAttribute( ref string errorLog, Type targetType, params object[] members )
    {
      // Ends with "~" so that a member name completes the id, as in "A~N.T~Width".
      string elementIdBase = targetType.Assembly.GetName().Name + "~" + targetType.FullName + "~";      

      foreach( object member in members )
      {
        string memberName = GetMemberName( targetType, member );
        if( memberName.Length > 0 )
        {
          string elementId = elementIdBase + memberName;

          string description = ExtractHelpSummary( ref errorLog, elementId );
          if( description.Length > 0 )
          {
            SetAttribute( m_builder, targetType, new DescriptionAttribute( description ), member );
          }
        }
      }
    }

    /// <summary>
    /// A single match is returned directly. With several matches, the first whose declaring type
    /// has the same simple Name is taken; if none does, null is returned.
    /// </summary>
    public static MemberInfo GetMember( Type type, string memberName )
    {
      MemberInfo[] members = type.GetMember( memberName );

      if( ( members != null ) && ( members.Length > 0 ) )
      {
        int index = -1;

        if( members.Length > 1 )
        {
          for( int i = 0; i < members.Length; i++ )
          {
            if( ( members[ i ].DeclaringType.Name == type.Name ) && ( index < 0 ) )
            {
              index = i;
            }
          }
        }
        else
        {
          index = 0;
        }

        if( index >= 0 )
        {
          return members[ index ];
        }
      }

      return null;
    }

    /// <summary>
    /// Strings are used as member names as given and DependencyProperty values by their Name; any
    /// other object is ignored.
    /// </summary>
    public static void SetAttribute( AttributeTableBuilder builder, Type targetType, Attribute attributeValue, params object[] members )
    {
      foreach( object member in members )
      {
        String memberName = member as String;
        if( memberName == null )
        {
          DependencyProperty dp = member as DependencyProperty;
          if( dp != null )
          {
            builder.AddCustomAttributes( targetType, dp.Name, attributeValue );
          }
        }
        else
        {
          builder.AddCustomAttributes( targetType, memberName, attributeValue );
        }
      }
    }

    /// <summary>
    /// Keeps only the text before the first colon, so "%Width:Xyz%" becomes "Width"; the lazy
    /// quantifiers stop at the first ":" and the next "%".
    /// </summary>
    Regex m_helpLink = new Regex( "%(?<Name>.+?):.+?%", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    Regex m_macro = new Regex( @"\$\$(?<MacroName>.+?)\$\$", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    Regex m_htmlComment = new Regex( @"<!--.+?-->", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    Regex m_htmlTag = new Regex( @"<.+?>", RegexOptions.Compiled | RegexOptions.CultureInvariant );
    /// <summary>
    /// Anchored at the start of the element value; Filter may be empty, and MemberName becomes the
    /// id to import from.
    /// </summary>
    Regex m_contentImportSyntax = new Regex( "^Source=\"(?<MemberName>.+?)\", Filter=\"(?<Filter>.*?)\"", RegexOptions.Compiled | RegexOptions.CultureInvariant );

    /// <summary>
    /// memberName is a full element id of the form "Assembly~Type" or "Assembly~Type~Member".
    /// </summary>
    string ExtractHelpSummary( ref string errorLog, string memberName )
    {
      if( m_XMLDocumentation == null )
      {
        return string.Empty;
      }

      // get the summary element value from the class element Element ID
      var valueElements = from topic in m_XMLDocumentation.Elements( "c" )
                  where ( string )topic.Attribute( "eid" ) == memberName && ( string )topic.Attribute( "tid" ) == "##SUMMARY"
                  select topic;

      Match match;
      string result = string.Empty;

      // Count re-runs the query on each call; on duplicates a warning is logged and the first
      // element is used.
      if( valueElements.Count<XElement>() > 0 )
      {
        if( valueElements.Count<XElement>() > 1 )
        {
          errorLog += "Warning: Found multiple entries for " + memberName + " documentation." + Environment.NewLine;
        }

        // Value joins the text of every descendant node.
        result = valueElements.ElementAt( 0 ).Value;
      }

      else // no summary on this element. Can be a field imported from another element's summary. Check for a ##COMMENTS_FROM tid
      {
        valueElements = from topic in m_XMLDocumentation.Elements( "c" )
                        where ( string )topic.Attribute( "eid" ) == memberName && ( string )topic.Attribute( "tid" ) == "##COMMENTS_FROM"
                        select topic;

        if( valueElements.Count<XElement>() > 0 )
        {
          string importedFrom = string.Empty;

          // An import whose filter is empty is recorded, and a later one overwrites it. An import
          // whose filter contains ##SUMMARY wins and ends the loop: an empty filter from X
          // followed by ##SUMMARY from Y gives Y.
          for( int i = 0; i < valueElements.Count<XElement>(); i++ )
          {
            match = m_contentImportSyntax.Match( valueElements.ElementAt( i ).Value );

            if( match.Success )
            {
              string contentType = match.Result( "${Filter}" );

              if( contentType == "" || contentType.Contains( "##SUMMARY" ) )
              {
                importedFrom = match.Result( "${MemberName}" );

                if( contentType.Contains( "##SUMMARY" ) )
                {
                  // ##SUMMARY content takes precedence over other content. escape the loop
                  break;
                }
              }
            }
          }

          // The imported summary is returned as-is from the recursive call, which has already
          // cleaned it; with no usable import, result stays empty.
          if( importedFrom.Length > 0 )
          {
            // recursively get content
            return ExtractHelpSummary( ref errorLog, importedFrom );
          }
        }
      }

      if( result.Length > 0 )
      {
        // remove any non-breaking spaces and HTML comments and tags. Also, substitute all macros found and keep only the text from help links.
        result = result.Replace( "&nbsp;", " " );
        // Links are rewritten before tags are stripped, which keeps each link's name as plain
        // text.
        result = m_helpLink.Replace( result, HelpLinkMatchEvaluator );
        result = m_macro.Replace( result, MacroMatchEvaluator );
        // HTML comments are removed before tags because the tag pattern would stop at the first
        // ">" inside a comment, so "<!--a>b-->" would leave "b-->".
        result = m_htmlComment.Replace( result, "" );
        result = m_htmlTag.Replace( result, "" );
      }

      return result;
    }

    static string HelpLinkMatchEvaluator( Match match )
    {
      return match.Result( "${Name}" );
    }

    static string MacroMatchEvaluator( Match match )
    {
      // Matches $$null$$ in any letter case; other macros are replaced by their bare name.
      if( match.Result( "${MacroName}" ).ToLower() == "null" )
      {
        return "a null reference";
      }
      return match.Result( "${MacroName}" );
    }

    /// <summary>
    /// A string naming a public event gets "_EV" appended; a DependencyProperty yields its Name;
    /// any other object yields an empty string, which callers skip.
    /// </summary>
    static string GetMemberName( Type targetType, object memberDescription )
    {
      DependencyProperty dp = memberDescription as DependencyProperty;
      string memberName = string.Empty;

      if( dp == null )
      {
        if( memberDescription is string )
        {
          memberName = (string)memberDescription;

          if( targetType.GetEvent( memberName ) != null )
          {
            memberName += "_EV";
          }
        }
      }
      else
      {
        memberName = dp.Name;
      }
	

      return memberName;
    }
  }
}
