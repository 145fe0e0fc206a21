/*
 * Holds the captions shown on the self-extractor's dialog buttons as plain string properties, each
 * starting with the text named in its DefaultValue attribute. Nothing here validates or formats a
 * caption; values are stored and returned exactly as set, including null or empty strings.
 */
using System.ComponentModel;
using System.Drawing.Design;

namespace Xceed.Wf.Zip.Sfx
{
/// <summary>
/// A plain object rather than a dependency-property activity, so it is edited as a nested value in
/// the designer. The DefaultValue attribute on each property tells the designer which captions were
/// changed and therefore need serializing.
/// </summary>
public class ButtonCaptionsConfiguration
  {
    [Description( "The caption of the Abort button." )]
    [DefaultValue( "Abort" )]
    public string Abort
    {
      get
      {
        return m_abortButton;
      }

      set
      {
        m_abortButton = value;
      }
    }

    [Description( "The caption of the Agree button." )]
    [DefaultValue( "Agree" )]
    public string Agree
    {
      get
      {
        return m_agreeButton;
      }

      set
      {
        m_agreeButton = value;
      }
    }

    [Description( "The caption of the Always Skip button." )]
    [DefaultValue( "Always Skip" )]
    public string AlwaysSkip
    {
      get
      {
        return m_alwaysSkipButton;
      }

      set
      {
        m_alwaysSkipButton = value;
      }
    }

    [Description( "The caption of the Cancel button." )]
    [DefaultValue( "Cancel" )]
    public string Cancel
    {
      get
      {
        return m_cancelButton;
      }

      set
      {
        m_cancelButton = value;
      }
    }

    [Description( "The caption of the Continue button." )]
    [DefaultValue( "Continue" )]
    public string Continue
    {
      get
      {
        return m_continueButton;
      }

      set
      {
        m_continueButton = value;
      }
    }

    [Description( "The caption of the Exit button." )]
    [DefaultValue( "Exit" )]
    public string Exit
    {
      get
      {
        return m_exitButton;
      }

      set
      {
        m_exitButton = value;
      }
    }

    [Description( "The caption of the No button." )]
    [DefaultValue( "No" )]
    public string No
    {
      get
      {
        return m_noButton;
      }

      set
      {
        m_noButton = value;
      }
    }

    /// <summary>
    /// The default caption is "Ok" in both the attribute and the field, whatever casing the
    /// description uses.
    /// </summary>
    [Description( "The caption of the OK button." )]
    [DefaultValue( "Ok" )]
    public string Ok
    {
      get
      {
        return m_okButton;
      }

      set
      {
        m_okButton = value;
      }
    }

    [Description( "The caption of the Overwrite All button." )]
    [DefaultValue( "Overwrite All" )]
    public string OverwriteAll
    {
      get
      {
        return m_overwriteAllButton;
      }

      set
      {
        m_overwriteAllButton = value;
      }
    }

    [Description( "The caption of the Overwrite None button." )]
    [DefaultValue( "Overwrite None" )]
    public string OverwriteNone
    {
      get
      {
        return m_overwriteNoneButton;
      }

      set
      {
        m_overwriteNoneButton = value;
      }
    }

    [Description( "The caption of the Refuse button." )]
    [DefaultValue( "Refuse" )]
    public string Refuse
    {
      get
      {
        return m_refuseButton;
      }

      set
      {
        m_refuseButton = value;
      }
    }

    [Description( "The caption of the Skip button." )]
    [DefaultValue( "Skip" )]
    public string Skip
    {
      get
      {
        return m_skipButton;
      }

      set
      {
        m_skipButton = value;
      }
    }

    /// <summary>
    /// Yes and No are independent strings; nothing here keeps related captions such as these
    /// consistent with each other.
    /// </summary>
    [Description( "The caption of the Yes button." )]
    [DefaultValue( "Yes" )]
    public string Yes
    {
      get
      {
        return m_yesButton;
      }

      set
      {
        m_yesButton = value;
      }
    }


    /// <summary>
    /// Returning an empty string keeps any text summary of this object blank wherever it is shown
    /// as a single value.
    /// </summary>
    public override string ToString()
    {
      return string.Empty;
    }


    /// <summary>
    /// Each initializer must equal the matching DefaultValue attribute; if the two drift apart, the
    /// designer treats an untouched caption as a change and writes it out.
    /// </summary>
    private string m_abortButton = "Abort";
    private string m_agreeButton = "Agree";
    private string m_alwaysSkipButton = "Always Skip";
    private string m_cancelButton = "Cancel";
    private string m_continueButton = "Continue";
    private string m_exitButton = "Exit";
    private string m_noButton = "No";
    private string m_okButton = "Ok";
    private string m_overwriteAllButton = "Overwrite All";
    private string m_overwriteNoneButton = "Overwrite None";
    private string m_refuseButton = "Refuse";
    private string m_skipButton = "Skip";
    private string m_yesButton = "Yes";
  }
}
