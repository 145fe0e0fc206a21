/*
 * Builds designer Description attributes from an XML help file and registers them, along with
 * other attributes, in an AttributeTableBuilder. The help file is parsed once, in the constructor.
 * Each description call turns a type or member into a key of the form assembly~type~member and
 * looks up that key's summary topic in the parsed XML. When no summary exists, it follows
 * content-import redirects, then strips help links, macros and HTML and hands the text to the
 * builder. Warnings about duplicate topics are added to a caller-supplied log string, passed by
 * reference through every call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Windows.Design.Metadata;
using System.Linq;

namespace Xceed.Utils.Wpf
{
	internal class DesignTimeHelper
	{
		#region Statics

		/// <summary>
		/// Uses the type that registered the property, not any other type that shares it, together
		/// with the property's name.
		/// </summary>
		public static PropertyIdentifier GetPropertyIdentifierFromDependencyProperty(DependencyProperty dependencyProperty)
		{
			return new PropertyIdentifier(dependencyProperty.OwnerType, dependencyProperty.Name);
		}

		#endregion

		#region Fields

		private AttributeTableBuilder m_builder;
		/// <summary>
		/// Stays null when no stream is given, and ExtractHelpSummary reads it without a check, so
		/// the description methods need a helper built with a non-null stream.
		/// </summary>
		private XElement m_XMLDocumentation;

		/// <summary>
		/// Matches a help link written as %Name:target% and keeps only Name, so
		/// %Carousel3D:SomeTopic% becomes Carousel3D.
		/// </summary>
		private Regex m_helpLink = new Regex("%(?<Name>.+?):.+?%", RegexOptions.CultureInvariant | RegexOptions.Compiled);
		/// <summary>
		/// Matches text wrapped in double dollar signs; MacroMatchEvaluator decides the
		/// replacement.
		/// </summary>
		private Regex m_macro = new Regex(@"\$\$(?<MacroName>.+?)\$\$", RegexOptions.CultureInvariant | RegexOptions.Compiled);
		private Regex m_htmlComment = new Regex("<!--.+?-->", RegexOptions.CultureInvariant | RegexOptions.Compiled);
		private Regex m_htmlTag = new Regex("<.+?>", RegexOptions.CultureInvariant | RegexOptions.Compiled);
		/// <summary>
		/// Parses a content-import topic such as Source="A~B.C~D", Filter="##SUMMARY" into the key
		/// to borrow from and an optional filter; it must appear at the start of the text.
		/// </summary>
		private Regex m_contentImportSyntax = new Regex("^Source=\"(?<MemberName>.+?)\", Filter=\"(?<Filter>.*?)\"", RegexOptions.CultureInvariant | RegexOptions.Compiled);

		#endregion

		public DesignTimeHelper(AttributeTableBuilder builder)
		{
			m_builder = builder;
		}

		public DesignTimeHelper(AttributeTableBuilder builder, Stream xmlDocumentation)
		{
			m_builder = builder;

			if(xmlDocumentation != null)
			{
				// The whole text is read and parsed at once, and disposing the StreamReader also
				// closes the caller's stream.
				using(StreamReader sr = new StreamReader(xmlDocumentation))
				{
					m_XMLDocumentation = XElement.Parse(sr.ReadToEnd());
				}
			}
		}

		#region PUBLIC API

		public void SetClassDescriptionAttribute(ref string errorLog, Type targetType)
		{
			this.SetClassDescriptionAttribute(ref errorLog, targetType, true);
		}

		public void SetClassDescriptionAttribute(ref string errorLog, Type targetType, bool setPropertiesDescriptions)
		{
			if(targetType == null)
				return;

			// Help key: simple assembly name, a tilde, then the full type name, so type Foo.Bar in
			// assembly Foo gives Foo~Foo.Bar.
			string memberName = targetType.Assembly.GetName().Name + "~" + targetType.FullName;

			string description = ExtractHelpSummary(ref errorLog, memberName);

			// An empty result means no topic was found, so no attribute is added.
			if(description.Length > 0)
				m_builder.AddCustomAttributes(targetType, new DescriptionAttribute(description));

			// Apply Description attribute to every public properties (only if the property is not flagged as Obsolete)
			if(setPropertiesDescriptions)
			{
				// DeclaredOnly skips inherited properties and events, so only members declared on
				// targetType get descriptions from this call.
				foreach(System.Reflection.PropertyInfo propertyInfo in targetType.GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if(propertyInfo.GetCustomAttributes(typeof(ObsoleteAttribute), true).Length == 0)
						this.SetDescriptionAttribute(ref errorLog, targetType, propertyInfo.Name);
				}

				// Apply Description attribute to every public events (only if the event is not flagged as Obsolete)
				foreach(System.Reflection.EventInfo eventInfo in targetType.GetEvents(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly))
				{
					// Events are passed by name, so GetMemberName adds the _EV suffix for them.
					if(eventInfo.GetCustomAttributes(typeof(ObsoleteAttribute), true).Length == 0)
						this.SetDescriptionAttribute(ref errorLog, targetType, eventInfo.Name);
				}
			}
		}

		/// <summary>
		/// Members may be name strings or DependencyProperty objects; any other object yields an
		/// empty name and is skipped. Keys extend the type key, for example Foo~Foo.Bar~Width.
		/// </summary>
		public void SetDescriptionAttribute(ref string errorLog, Type targetType, params object[] members)
		{
			if(targetType == null)
				return;

			string baseMemberName = targetType.Assembly.GetName().Name + "~" + targetType.FullName + "~";

			for(int i = 0; i < members.Length; i++)
			{
				string memberName = GetMemberName(targetType, members[i]);

				if(memberName.Length > 0)
				{
					string description = ExtractHelpSummary(ref errorLog, baseMemberName + memberName);

					// The attribute goes on the member of targetType, even for a dependency
					// property registered by another type.
					if(description.Length > 0)
						SetAttribute(m_builder, targetType, new DescriptionAttribute(description), members[i]);
				}
			}
		}

		/// <summary>
		/// Returns the only public member with this name. When several share it, it returns the
		/// first whose declaring type's simple name equals type's. It returns null when none match
		/// or the name is absent.
		/// </summary>
		public static System.Reflection.MemberInfo GetMember(Type type, string memberName)
		{
			System.Reflection.MemberInfo[] propertyMemberInfo = type.GetMember(memberName);

			if(propertyMemberInfo != null && propertyMemberInfo.Length > 0)
			{
				int found = -1;

				if(propertyMemberInfo.Length > 1)
				{
					for(int i = 0; i < propertyMemberInfo.Length; i++)
					{
						// Compares simple names only, so a declaring type with the same name in
						// another namespace also matches.
						if(propertyMemberInfo[i].DeclaringType.Name == type.Name)
						{
							if(found < 0)
								found = i;
						}
					}
				}
				else
					found = 0;

				if(found >= 0)
					return propertyMemberInfo[found];
			}

			return null;
		}

		/// <summary>
		/// Strings name the member directly and dependency properties supply their Name; other
		/// objects are ignored without error.
		/// </summary>
		public static void SetAttribute(AttributeTableBuilder builder, Type targetType, Attribute attributeValue, params object[] members)
		{
			for(int i = 0; i < members.Length; i++)
			{
				var memberName = members[i] as string;
				if(memberName == null)
				{
					var dp = members[i] as DependencyProperty;
					if(dp != null)
						builder.AddCustomAttributes(targetType, dp.Name, attributeValue);
				}
				else
				{
					builder.AddCustomAttributes(targetType, memberName, attributeValue);
				}
			}
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Returns the cleaned summary for a help key, or an empty string when none is found
		/// directly or through an import.
		/// </summary>
		private String ExtractHelpSummary(ref string errorLog, string memberName)
		{
			if(m_XMLDocumentation == null)
				return string.Empty;

			// A topic is a c element whose eid equals the key and whose tid marks it as the
			// summary.
			IEnumerable<XElement> topics = m_XMLDocumentation.Elements("c").Where(topic => ((string)topic.Attribute("eid") == memberName) && ((string)topic.Attribute("tid") == "##SUMMARY"));
			Match match;
			string description = String.Empty;

			if(topics.Count() > 0)
			{
				if(topics.Count() > 1)
				{
					// Duplicates are not fatal: the warning goes to the log and the first entry
					// wins.
					errorLog += "Warning: Found multiple entries for " + memberName + " documentation." + Environment.NewLine;
				}

				description = topics.ElementAt(0).Value;
			}
			else
			{
				// Extract the member description from another member if we found a "Content Import" statement.
				topics = m_XMLDocumentation.Elements("c").Where(topic => ((string)topic.Attribute("eid") == memberName) && ((string)topic.Attribute("tid") == "##COMMENTS_FROM"));

				if(topics.Count() > 0)
				{
					string sourceMemberName = string.Empty;

					// An entry with an empty filter is taken but may be replaced by a later match.
					// An entry whose filter contains ##SUMMARY is taken and ends the loop. For
					// example, Filter="" for A followed by Filter="##SUMMARY" for B gives B.
					for(Int32 i = 0; i < topics.Count(); i++)
					{
						match = m_contentImportSyntax.Match(topics.ElementAt(i).Value);

						if(match.Success)
						{
							string filter = match.Result("${Filter}");

							if((filter == "") || (filter.Contains("##SUMMARY") == true))
							{
								sourceMemberName = match.Result("${MemberName}");

								if(filter.Contains("##SUMMARY") == true)
									break;
							}
						}
					}

					// The recursive call already cleans its text, so its result is returned
					// without a second pass.
					if(sourceMemberName.Length > 0)
						return ExtractHelpSummary(ref errorLog, sourceMemberName);
				}
			}

			// Comments are removed before tags because the lazy tag pattern stops at the first >,
			// so <!-- a > b --> would leave b --> behind. Worked result: Gets $$null$$ for
			// <b>empty</b> becomes Gets a null reference for empty.
			if(description.Length > 0)
			{
				description = description.Replace("&nbsp;", " ");
				// Remove all Help links from the text
				description = m_helpLink.Replace(description, HelpLinkMatchEvaluator);
				// Replace all macros with appropriate text (only "null" at the moment)
				description = m_macro.Replace(description, MacroMatchEvaluator);
				// Remove all HTML comments from the text
				description = m_htmlComment.Replace(description, "");
				// Remove all HTML tags from the text
				description = m_htmlTag.Replace(description, "");
			}

			return description;
		}

		private static string HelpLinkMatchEvaluator(Match match)
		{
			return match.Result("${Name}");
		}

		private static string MacroMatchEvaluator(Match match)
		{
			// The comparison ignores case, so $$NULL$$ also becomes a null reference; any other
			// macro is replaced by its bare name.
			if(match.Result("${MacroName}").ToLower() == "null")
				return "a null reference";

			return match.Result("${MacroName}");
		}

		/// <summary>
		/// A DependencyProperty gives its Name, a string is used as is, and anything else gives an
		/// empty string.
		/// </summary>
		private static string GetMemberName(Type targetType, object memberDescription)
		{
			DependencyProperty dependencyProperty = memberDescription as DependencyProperty;
			string memberName = string.Empty;

			if(dependencyProperty == null)
			{
				if(memberDescription is string)
				{
					// A name matching a public event of targetType, declared or inherited, gets
					// _EV, so Click becomes Click_EV.
					memberName = (string)memberDescription;

					//Routed events end with "_EV" in the help (.chm) file
					if(targetType.GetEvent(memberName) != null)
						memberName += "_EV";
				}
			}
			else
			{
				memberName = dependencyProperty.Name;
			}

			return memberName;
		}


		#endregion
	}
}
