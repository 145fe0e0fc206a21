/*
 * Turns a bundled XML help file into designer DescriptionAttribute entries for a type, its
 * properties and its events. The stream constructor parses the documentation once.
 * SetClassDescriptionAttribute and SetDescriptionAttribute build lookup keys of the form
 * assembly~type or assembly~type~member. ExtractHelpSummary finds the matching summary, follows
 * content-import redirects and strips help markup, and SetAttribute registers the result on the
 * shared AttributeTableBuilder. Members may be named by string or by DependencyProperty
 * throughout, and the description methods read the parsed documentation, so they need an instance
 * built with a non-null stream.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using Microsoft.Windows.Design.Metadata;
using System.ComponentModel;
using System.Reflection;
using System.Xml.Linq;

namespace Xceed.Utils.Wpf
{
  /// <summary>
  /// Holds the builder that every registration goes to and the parsed documentation root that every
  /// lookup queries.
  /// </summary>
  internal class DesignTimeHelper
  {
    public DesignTimeHelper( AttributeTableBuilder builder )
    {
      // Leaves the documentation unset, so only members that don't call ExtractHelpSummary can be
      // used on this instance.
      m_builder = builder;
    }

    public DesignTimeHelper( AttributeTableBuilder builder, Stream xmlDocumentation )
    {
      m_builder = builder;

      if( xmlDocumentation != null )
      {
        // The whole stream is read as text and parsed into one root element; disposing the reader
        // also closes the caller's stream.
        using( var streamReader = new StreamReader( xmlDocumentation ) )
        {
          m_XMLDocumentation = XElement.Parse( streamReader.ReadToEnd() );
        }
      }
    }

    public static PropertyIdentifier GetPropertyIdentifierFromDependencyProperty( DependencyProperty dependencyProperty )
    {
      return new PropertyIdentifier( dependencyProperty.OwnerType, dependencyProperty.Name );
    }

    public void SetClassDescriptionAttribute( ref string errorLog, Type targetType )
    {
      this.SetClassDescriptionAttribute( ref errorLog, targetType, true );
    }

    public void SetClassDescriptionAttribute( ref string errorLog, Type targetType, bool setPropertiesDescriptions )
    {
      // Example: type N.Carousel in assembly A gives the key A~N.Carousel.
      string id = targetType.Assembly.GetName().Name + "~" + targetType.FullName;
      string summary = this.ExtractHelpSummary( ref errorLog, id );

      // An empty summary means no topic was found or it cleaned down to nothing, so no attribute
      // is added.
      if( summary.Length > 0 )
      {
        m_builder.AddCustomAttributes( targetType, new DescriptionAttribute( summary ) );
      }

      if( setPropertiesDescriptions )
      {
        // Only public instance members declared on this type itself are taken; inherited ones are
        // skipped.
        BindingFlags flags = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public;

        // Iterate through all properties of the target type and add
        // the neccessary attributes.
        PropertyInfo[] properties = targetType.GetProperties( flags );

        foreach( PropertyInfo property in properties )
        {
          // Members marked Obsolete, directly or through inheritance, get no description.
          if( property.GetCustomAttributes( typeof( ObsoleteAttribute ), true ).Length == 0 )
          {
            this.SetDescriptionAttribute( ref errorLog, targetType, property.Name );
          }
        }

        // Iterate through all events of the target type and add
        // the neccessary attributes.
        EventInfo[] events = targetType.GetEvents( flags );

        foreach( EventInfo event_ in events )
        {
          if( event_.GetCustomAttributes( typeof( ObsoleteAttribute ), true ).Length == 0 )
          {
            // Events also go by name; GetMemberName recognises them and appends _EV to the key.
            this.SetDescriptionAttribute( ref errorLog, targetType, event_.Name );
          }
        }
      }

    }

    public void SetDescriptionAttribute( ref string errorLog, Type targetType, params object[] members )
    {
      // Keys end with the member name; for an event Click on N.T in assembly A this gives
      // A~N.T~Click_EV.
      string assemblyTypeNamePart = targetType.Assembly.GetName().Name + "~" + targetType.FullName + "~";

      for( int i = 0; i < members.Length; i++ )
      {
        string memberName = DesignTimeHelper.GetMemberName( targetType, members[ i ] );

        // Members that are neither a string nor a DependencyProperty give an empty name and are
        // skipped.
        if( memberName.Length > 0 )
        {
          string summary = this.ExtractHelpSummary( ref errorLog, assemblyTypeNamePart + memberName );

          if( summary.Length > 0 )
          {
            // The original member object is passed on, so SetAttribute resolves it the same way
            // the key was built.
            DesignTimeHelper.SetAttribute( m_builder, targetType, new DescriptionAttribute( summary ), members[ i ] );
          }
        }
      }
    }

    public static MemberInfo GetMember( Type type, string memberName )
    {
      MemberInfo[] membersInfo = type.GetMember( memberName );

      if( ( membersInfo != null ) && ( membersInfo.Length > 0 ) )
      {
        int selectedMember = -1;

        // With one match it is returned; with several, such as overloads, the first whose
        // declaring type has the same short name as type wins, and null is returned if none does.
        if( membersInfo.Length > 1 )
        {
          for( int k = 0; k < membersInfo.Length; k++ )
          {
            if( membersInfo[ k ].DeclaringType.Name == type.Name )
            {
              if( selectedMember < 0 )
              {
                selectedMember = k;
              }
            }
          }
        }
        else
        {
          selectedMember = 0;
        }

        if( selectedMember >= 0 )
        {
          return membersInfo[ selectedMember ];
        }
      }

      // Also reached when the name matches no public member.
      return null;
    }

    public static void SetAttribute( AttributeTableBuilder builder, Type targetType, Attribute attributeValue, params object[] members )
    {
      for( int i = 0; i < members.Length; i++ )
      {
        // Strings are taken as member names and DependencyProperty values by their Name; any other
        // object is ignored, and the same attribute instance is added for every member.
        if( members[ i ] is string )
        {
          builder.AddCustomAttributes( targetType, (string)members[ i ], attributeValue );
        }
        else
        {
          DependencyProperty dp = ( members[ i ] as DependencyProperty );

          if( dp != null )
          {
            builder.AddCustomAttributes( targetType, dp.Name, attributeValue );
          }
        }
      }
    }

    /// <summary>
    /// Looks up the ##SUMMARY topic whose eid is memberName; if there is none, it follows a
    /// ##COMMENTS_FROM entry to another key and recurses. The queries are lazy, so each Count and
    /// ElementAt runs them over the documentation again.
    /// </summary>
    private string ExtractHelpSummary( ref string errorLog, string memberName )
    {
      if( m_XMLDocumentation == null )
        return string.Empty;

      // Find the memberName documentation
      IEnumerable<XElement> topics = from topic in m_XMLDocumentation.Elements( "c" )
                                     where ( string )topic.Attribute( "eid" ) == memberName && ( string )topic.Attribute( "tid" ) == "##SUMMARY"
                                     select topic;

      Match match;
      string summaryValue = string.Empty;

      // If the memberName documentation has been found
      if( topics.Count() > 0 )
      {
        // Duplicates are logged and the first one wins.
        if( topics.Count() > 1 )
        {
          errorLog += "Warning: Found multiple entries for " + memberName + " documentation." + Environment.NewLine;
        }

        summaryValue = topics.ElementAt( 0 ).Value;
      }
      else
      {
        // Memeber name description has not been found
        // Search for a content import expression
        IEnumerable<XElement> topicsComments = from topic in m_XMLDocumentation.Elements( "c" )
                                               where ( string )topic.Attribute( "eid" ) == memberName && ( string )topic.Attribute( "tid" ) == "##COMMENTS_FROM"
                                               select topic;

        if( topicsComments.Count() > 0 )
        {
          string value = string.Empty;

          // A later entry with an empty filter replaces an earlier one's source, while the first
          // entry whose filter names ##SUMMARY is kept and ends the loop; entries that don't match
          // the syntax are skipped.
          for( int i = 0; i < topicsComments.Count(); i++ )
          {
            // Extract the ##SUMMARY value from the Content Import expression
            match = m_contentImportSyntax.Match( topicsComments.ElementAt( i ).Value );

            // If the expression is valid and containes SUMMARY, extract the summary from its source
            if( match.Success )
            {
              // Extract the filter, if any
              string filter = match.Result( "${Filter}" );

              // There is no filter which means Content Import all , or
              // there is a filter that mentions ##SUMMARY
              if( ( filter == String.Empty ) || ( filter.Contains( "##SUMMARY" ) ) )
              {
                // Extract the source which will be something like T:XXX.XXX.XXX
                value = match.Result( "${MemberName}" );

                if( filter.Contains( "##SUMMARY" ) )
                {
                  // Obey to filter and consider only the first element.
                  break;
                }
              }
            }
          }

          // If a member name has been found extract its summary from the expression
          // sources.
          // If a value is extracted from the expression, continue with its content help.
          if( value.Length > 0 )
          {
            // The recursive call cleans its own result, so returning it directly keeps the cleanup
            // below from running twice.
            return this.ExtractHelpSummary( ref errorLog, value );
          }
        }
      } // end if

      // Order matters: comments go before tags because the tag pattern would otherwise stop at the
      // first > inside a comment. Example: %Carousel3D:T:X% accepts $$null$$ <b>here</b> becomes
      // Carousel3D accepts a null reference here.
      if( summaryValue.Length > 0 )
      {
        summaryValue = summaryValue.Replace( "&nbsp;", " " );
        summaryValue = m_helpLink.Replace( summaryValue, HelpLinkMatchEvaluator );
        summaryValue = m_macro.Replace( summaryValue, MacroMatchEvaluator );
        summaryValue = m_htmlComment.Replace( summaryValue, "" );
        summaryValue = m_htmlTag.Replace( summaryValue, "" );
      }

      return summaryValue;
    }

    private static string HelpLinkMatchEvaluator( Match match )
    {
      return match.Result( "${Name}" );
    }

    private static string MacroMatchEvaluator( Match match )
    {
      // The macro name is compared case-insensitively with null; any other name is kept as plain
      // text.
      if( match.Result( "${MacroName}" ).ToLower() == "null" )
      {
        return "a null reference";
      }
      else
      {
        return match.Result( "${MacroName}" );
      }
    }

    private static string GetMemberName( Type targetType, object memberDescription )
    {
      DependencyProperty dependencyProperty = ( memberDescription as DependencyProperty );
      string memberName = string.Empty;

      if( dependencyProperty == null )
      {
        if( memberDescription is string )
        {
          memberName = (string)memberDescription;

          // A name that matches a public event gets the _EV suffix, so event keys differ from
          // property keys.
          if( targetType.GetEvent( memberName ) != null )
          {
            memberName = memberName + "_EV";
          }
        }
      }
      else
      {
        memberName = dependencyProperty.Name;
      }

      return memberName;
    }

    /// <summary>
    /// Help links look like %Name:target%, and only the text before the first colon is kept. None
    /// of these patterns set Singleline, so markup spanning a line break is left in place.
    /// </summary>
    private readonly Regex m_helpLink = new Regex( @"%(?<Name>.+?):.+?%",
        RegexOptions.Compiled | RegexOptions.CultureInvariant );
    private readonly Regex m_macro = new Regex( @"\$\$(?<MacroName>.+?)\$\$",
        RegexOptions.Compiled | RegexOptions.CultureInvariant );
    private readonly Regex m_htmlComment = new Regex( @"<!--.+?-->",
        RegexOptions.Compiled | RegexOptions.CultureInvariant );
    private readonly Regex m_htmlTag = new Regex( @"<.+?>",
        RegexOptions.Compiled | RegexOptions.CultureInvariant );

    /// <summary>
    /// Anchored at the start of the entry; Source must be non-empty while Filter may be empty.
    /// </summary>
    private readonly Regex m_contentImportSyntax = new Regex( @"^Source=""(?<MemberName>.+?)"", Filter=""(?<Filter>.*?)""",
        RegexOptions.Compiled | RegexOptions.CultureInvariant );

    private AttributeTableBuilder m_builder;
    private XElement m_XMLDocumentation;
  }
}
