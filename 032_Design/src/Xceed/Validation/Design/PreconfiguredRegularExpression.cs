/*
 * Holds a named regular expression pattern with example text. XmlSerializer writes the name,
 * pattern and example as XML attributes, and the parameterless constructor lets it create
 * instances. ToString joins the name and example for display.
 */
using System;
using System.Xml.Serialization;

namespace Xceed.Validation.Design
{
  [Serializable]
  internal class PreconfiguredRegularExpression
  {
		public PreconfiguredRegularExpression()
		{
		}

		public PreconfiguredRegularExpression(string regexName, string regex, string example)
		{
			m_regexName = regexName;
			m_regex     = regex;
			m_example   = example;
		}

    //Xml Properties

		[XmlAttribute()]
		public string RegexName
    {
      get
      {
        return m_regexName;
      }
      set
      {
				m_regexName = value;
      }
    }

    [XmlAttribute()]
		public string Regex
    {
      get
      {
        return m_regex;
      }
      set
      {
				m_regex = value;
      }
    }

    [XmlAttribute()]
		public string Example
    {
      get
      {
        return m_example;
      }
      set
      {
				m_example = value;
      }
    }

    public override string ToString()
    {
      // For example, name "Zip" with example "12345" gives "Zip ( 12345 ) ". A null part is
      // concatenated as empty.
      return m_regexName + " ( " + Example + " ) ";
    }

    #region Member Variables

    [XmlIgnore()]
    string m_regexName;
    [XmlIgnore()]
    string m_regex;
    [XmlIgnore()]
    string m_example;
    #endregion
  }
}
