/*
 * Models a checkbox widget whose checked state is named by an export value. On load, Initialize
 * runs the shared field loading and then takes the export value from the first key that is not Off
 * in the normal appearance dictionary. On save, Write starts from the shared field dictionary,
 * points the value, appearance state and default value at either the export value or Off, adds the
 * caption, and writes the appearance and the field object. The dirty flag, set by the property
 * setter and cleared after writing, decides together with new-object status and full-rewrite
 * options whether anything is written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;


namespace Xceed.PdfLibrary.NET
{
  /// <summary>
  /// Represents a processed CheckBox form field (non-theoretical), with specified position, orientation, checked state and checked style. 
  /// </summary>
  public class CheckBoxFormField : BaseCheckBoxFormField
  {
    /// <summary>
    /// Name of the checked state; starts as the data of NameToken.Yes until a loaded appearance
    /// dictionary or the ExportValue setter replaces it.
    /// </summary>
    private string m_exportValue;

    #region constructor

    /// <summary>
    /// CheckBoxFormField constructor.
    /// </summary>
    /// <param name="isChecked">If true, the CheckBoxFormField will be checked.</param>
    /// <param name="bounds">The rectangle that bounds the shape of the CheckBoxFormField.</param>
    public CheckBoxFormField( bool isChecked, Rectangle bounds )
      : base( isChecked, bounds )
    {
      m_exportValue = NameToken.Yes.Data;
    }
    #endregion

    #region Addition 2016-05-13
    /// <summary>
    /// CheckBoxFormField internal constructor
    /// </summary>
    /// <param name="parentPage">The parent page.</param>
    internal CheckBoxFormField( Page parentPage )
      : base( parentPage )
    {
      m_exportValue = NameToken.Yes.Data;
    }
    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the export value of a CheckBoxFormField. PDF 1.5. Not to be confused with Alternative Name and Mapping Name.
    /// </summary>
    public string ExportValue
    {
      get
      {
        return m_exportValue;
      }
      set
      {
        // Only non-empty values without spaces are accepted, since Write turns this string into a
        // NameToken used as the on-state name.
        if( string.IsNullOrEmpty( value ) )
          throw new InvalidDataException( "CheckBoxFormField's ExportValue must not be null or empty." );

        if( value.Contains( " " ) )
          throw new InvalidDataException( "CheckBoxFormField's ExportValue must not contain spaces." );

        m_exportValue = value;
        SetIsDirty( true );
      }
    }
    #endregion

    #region Overridden Methods

    internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
    {
      base.Initialize( objectReference, dict );

      IToken appearanceToken;
      if( dict.TryGetValue( NameToken.Appearance, out appearanceToken ) )
      {
        DictionaryToken appearanceDict = appearanceToken as DictionaryToken;
        if( appearanceDict != null )
        {
          IToken normalToken;
          if( appearanceDict.Data.TryGetValue( NameToken.Normal, out normalToken ) )
          {
            DictionaryToken normalDict = normalToken as DictionaryToken;
            if( normalDict != null )
            {
              // Appearance states are keyed by state name, so any key other than Off is taken as
              // the checked state; for example /N << /Off ... /On ... >> gives an export value of
              // "On". When only Off is present the default pair comes back and the current export
              // value is kept.
              KeyValuePair<NameToken, IToken> checkedDictItem = normalDict.Data.FirstOrDefault( item => !item.Key.Equals( NameToken.Off ) );
              if( !checkedDictItem.Equals( default( KeyValuePair<NameToken, IToken> ) ) )
              {
                m_exportValue = normalDict.Data.FirstOrDefault( item => !item.Key.Equals( NameToken.Off ) ).Key.Data;
              }
            }
          }
        }
      }
    }

    internal override IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
    {
      List<ObjectToken> objectTokenList = new List<ObjectToken>();
      bool isNew = GetParentPage().Document.IsNewObject( ObjectReference );
      bool isDirty = this.IsDirty();
      // A loaded, unchanged field is skipped unless the save options ask for a full rewrite; in
      // that case the returned list is empty.
      bool needsWriting = isNew || isDirty || saveOptions.FullRewrite();

      //check permissions
      if( isNew || isDirty )
      {
        GetParentPage(). Document.EnsurePermission( Permissions.ModifyAnnotations, "Add or modify form fields" );
        GetParentPage(). Document.EnsurePermission( Permissions.FillFormFields, "Fill form fields" );
      }

      if( needsWriting )
      {
        Dictionary<NameToken, IToken> dictionaryToken = this.GetBaseFormFieldDict();
        // The standard profile drops the default appearance entry that GetBaseFormFieldDict adds
        // when a text style is set.
        if( saveOptions.HasStandardProfile() )
          dictionaryToken.Remove( NameToken.DefaultAppearance );

        NameToken exportValueAsName = new NameToken( this.ExportValue );

        dictionaryToken[NameToken.FieldType] = NameToken.ButtonType;
        // Value and appearance state hold the same name, so the displayed state matches the value;
        // unchecked fields use Off for both.
        dictionaryToken[NameToken.Value] = IsChecked ? exportValueAsName : (IToken)NameToken.Off;
        dictionaryToken[NameToken.AppearanceState] = IsChecked ? exportValueAsName : (IToken)NameToken.Off;
        dictionaryToken[NameToken.DefaultValue] = IsCheckedByDefault ? exportValueAsName : (IToken)NameToken.Off;

        // Reuses the appearance characteristics dictionary the base dictionary created for
        // rotation or fill color, or adds a new one, so the caption lands in the written
        // dictionary.
        DictionaryToken appearanceCharacteristicsDict = GetOrCreateAppearanceDict( dictionaryToken );
        appearanceCharacteristicsDict.Data[NameToken.Caption] = new StringToken( GetStringFromCheckedStyle( CheckedStyle ) );

        // Appearance objects are written first and their tokens kept in the returned list before
        // the field object itself.
        objectTokenList.AddRange( this.WritePreRenderAppearance( stream, dictionaryToken, exportValueAsName, saveOptions, false ) );

        AddTaggedPdfObjectReference( dictionaryToken, saveOptions );

        objectTokenList.Add( WriterHelper.WriteCleanObjectToken( stream, GetParentPage().Document, ObjectReference, new DictionaryToken( dictionaryToken ), saveOptions ) );

        // Clearing the flag lets the next incremental save skip this field until a setter marks it
        // again.
        SetIsDirty( false );
      }

      return objectTokenList;
    }

    #endregion
  }
}
