/*
 * Models a group of radio-button options as one button field whose kids are the options. The
 * options collection raises CollectionChanged, and the handler re-runs Initialize with the parent
 * page, so replacing or editing the list reapplies styling and the selection rule; Init attaches
 * that handler and runs in every constructor. On load, Initialize(objectReference, dict) reads the
 * field-flag number, and Initialize(page) passes the group's text style, fill and border to
 * options still at their defaults, then fixes the selection. On save, Write emits each option,
 * then the group dictionary listing them as Kids, and clears the dirty marks.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
    /// <summary>
    /// Represents a radio button group form field.
    /// </summary>
    public class RadioButtonGroupFormField : FormField
    {
        /// <summary>
        /// Holds the unison flag: Initialize(objectReference, dict) reads it from the field-flag
        /// number and GetNumberFromGenericFlags writes it back.
        /// </summary>
        private bool m_hasRadioButtonsInUnison;
        /// <summary>
        /// Not null after construction, since the Options setter rejects null; the
        /// CollectionChanged handler stays attached to whichever collection this holds.
        /// </summary>
        private RadioButtonFormFieldCollection m_options;

        /// <summary>
        /// Initializes a new instance of the <see cref="RadioButtonGroupFormField" /> class.
        /// </summary>
        public RadioButtonGroupFormField() : base(parentPage: null)
        {
            m_options = new RadioButtonFormFieldCollection();
            Init();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadioButtonGroupFormField" /> class with the specified options.
        /// </summary>
        /// <param name="radioButtons">The radio buttons.</param>
        public RadioButtonGroupFormField( IList<RadioButtonFormField> radioButtons)  : base(parentPage : null)
        {
            m_options = new RadioButtonFormFieldCollection( radioButtons );
            Init();
        }

        /// <summary>
        /// Builds a group from kids parsed under a field; if any kid is not a RadioButtonFormField,
        /// InvalidDataException is thrown before anything is changed.
        /// </summary>
        internal RadioButtonGroupFormField( Page parentPage, List<FormField> kidFormFields ) : base( parentPage )
        {
            if( kidFormFields.Any( kid => !( kid is RadioButtonFormField ) ) )
            {
                throw new InvalidDataException( "RadioButtonGroupFormField must contains only RadioButtonFormFields." );
            }

            this.SetParentPage( parentPage );
            // Each kid gets this group as its parent before the collection is built from them.
            for( int i = 0; i < kidFormFields.Count; i++ )
            {
                kidFormFields[i].SetParent( this );
            }

            m_options = new RadioButtonFormFieldCollection( kidFormFields.Cast<RadioButtonFormField>().ToList() );
            Init();
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has radio buttons in unison.
        /// </summary>
        /// <value><c>true</c> if this instance has radio buttons in unison; otherwise, <c>false</c>.</value>
        public bool HasRadioButtonsInUnison
        {
            get
            {
                return m_hasRadioButtonsInUnison;
            }
            set
            {
                m_hasRadioButtonsInUnison = value;
                // Marking the group dirty makes Write emit the group dictionary again with the new
                // flag bit.
                this.SetIsDirty( true );
            }
        }

        /// <summary>
        /// Gets or sets the radio button options.
        /// </summary>
        /// <value>The radio buttons.</value>
        public RadioButtonFormFieldCollection Options
        {
            get
            {
                return m_options;
            }
            set
            {
                if( value == null )
                {
                    throw new InvalidDataException( "RadioButtonGroupFormField must contains Options." );
                }

                // The handler is detached from the old collection so that later changes to it no
                // longer reset this group, then attached to the new one.
                m_options.CollectionChanged -= new System.EventHandler<System.EventArgs>( this.Options_CollectionChanged );
                m_options = value;
                m_options.CollectionChanged += new System.EventHandler<System.EventArgs>( this.Options_CollectionChanged );
                // Reset reinitializes only when a parent page exists; a group that is not yet on a
                // page keeps its options as given.
                this.Reset();
                this.SetIsDirty( true );
            }
        }      

        #region Internal Methods

        /// <summary>
        /// Only the read-only and required bits are loaded here; the unison bit is read in
        /// Initialize(objectReference, dict).
        /// </summary>
        internal override void LoadFormFieldFlags( IDictionary<NameToken, IToken> dict )
        {
            var flags = (ButtonFormFieldFlags)GetGenericFlags( dict );
            this.SetIsReadonly( flags.HasFlag( ButtonFormFieldFlags.ReadOnly ));
            this.SetIsRequired( flags.HasFlag( ButtonFormFieldFlags.Required ) );
            
        }

        internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
        {
            base.Initialize( objectReference, dict );
            // Stays 0 when the field-flag entry is missing or is not a number, which leaves the
            // unison flag false.
            uint foundFlags = 0;

            IToken token;
            NumberToken tokenNumber;
            if( dict.TryGetValue( NameToken.FieldFlag, out token ) )
            {
                tokenNumber = token as NumberToken;
                if( tokenNumber != null )
                    foundFlags = (uint)tokenNumber.Data;                
            }
            var flags = (ButtonFormFieldFlags)foundFlags;
            m_hasRadioButtonsInUnison = flags.HasFlag( ButtonFormFieldFlags.RadiosInUnison );

          
        }

        internal override void Initialize( Page page )
        {
            base.Initialize( page );
            // An option inherits the group's value only where it is still at a default: a text
            // style equal to the document default, a fill that is null or the default fill, or a
            // border or border colour that is null or the checkbox default colour; options with
            // their own styling keep it.
            var defaultTextStyle = FormField.GetDefaultTextStyle( page.Document );
            foreach( var option in Options )
            {
                option.SetParent( this );
				option.Initialize( page );

                if( option.TextStyle.Equals( defaultTextStyle ) )
                    option.TextStyle = this.TextStyle;

                if( option.FillColor == null || option.FillColor == FormField.DefaultFillColor )
                    option.FillColor = this.FillColor;

                if( option.Border == null || option.Border.Color == null || option.Border.Color == BaseCheckBoxFormField.DefaultBorderColor )
                {
                    option.Border = this.Border;
                }

            }

            // The selection is fixed after the loop, so every option has already been parented and
            // initialized.
            this.SetInitialSelectedOption();
        }

        /// <summary>
        /// Builds the field-flag number from the read-only and required bits when they are set, the
        /// radio-button bit always, and the unison bit when enabled.
        /// </summary>
        internal override uint GetNumberFromGenericFlags()
        {
            var flags = (ButtonFormFieldFlags)0;
            if( IsReadOnly )
                flags |= ButtonFormFieldFlags.ReadOnly;
            if( IsRequired )
                flags |= ButtonFormFieldFlags.Required;
            flags |= ButtonFormFieldFlags.RadioButton;
            if( HasRadioButtonsInUnison )
                flags |= ButtonFormFieldFlags.RadiosInUnison;
            return (uint)flags;
        }

        internal override bool IsDirty()
        {
            // The group counts as changed if its own state, the collection or any single option
            // changed.
            return base.IsDirty() || Options.IsDirty() || Options.Any( x => x.IsDirty() );
        }

        internal override IList<ObjectToken> Write( Stream stream, SaveOptions saveOptions )
        {
            var result = new List<ObjectToken>();

            var isNew = this.GetParentPage().Document.IsNewObject( this.ObjectReference );
            // Unlike IsDirty, this ignores each option's own dirty state; every option is passed
            // to its own Write in the loop below either way.
            var isDirty = base.IsDirty() || Options.IsDirty();
            // A full rewrite forces the group dictionary out even when nothing changed, but the
            // permission checks run only for new or changed fields.
            var changesToWrite = isNew || isDirty || saveOptions.FullRewrite();

            if( isNew || isDirty )
            {
                this.GetParentPage().Document.EnsurePermission( Permissions.ModifyAnnotations, "Add or modify form fields" );
                this.GetParentPage().Document.EnsurePermission( Permissions.FillFormFields, "Fill form fields" );
            }

            // Options are written before the group dictionary, so their tokens come first in the
            // result.
            for( int i = 0; i < Options.Count; i++ )
            {
                result.AddRange( this.Options[i].Write( stream, saveOptions ) );
            }

            if( changesToWrite )
            {
                var dict = this.GetBaseFormFieldDict();

                // With a standard save profile, the default-appearance entry is dropped from the
                // dictionary.
                if( saveOptions.HasStandardProfile() )
                {
                    dict.Remove( NameToken.DefaultAppearance );
                }

                dict[NameToken.FieldType] = NameToken.ButtonType;
                                               
                // Kids holds each option's object reference in collection order.
                var kidIndirectObjectTokens = new IndirectObjectReferenceToken[this.Options.Count];
                for( var i = 0; i < Options.Count; i++ )
                   kidIndirectObjectTokens[i] = new IndirectObjectReferenceToken( this.Options[i].ObjectReference );

                dict[NameToken.Kids] = new ArrayToken( kidIndirectObjectTokens );

                this.AddTaggedPdfObjectReference( dict, saveOptions );

                var sT = WriterHelper.WriteCleanObjectToken( stream, this.GetParentPage().Document, this.ObjectReference, new DictionaryToken( dict ), saveOptions );
                result.Add( sT );
                // Dirty marks are cleared only after the dictionary is written; when nothing
                // needed writing, they stay as they were.
                foreach( var option in Options )
                    option.SetIsDirty( false );

                this.SetIsDirty( false );
            }
            return result;
        }

        /// <summary>
        /// Gathers only the options' reference tokens, in option order; the group's own reference
        /// is not added.
        /// </summary>
        internal override List<IndirectObjectReferenceToken> GetObjectReferenceTokens()
        {
            var result = new List<IndirectObjectReferenceToken>();
            foreach( var option in Options )
            {

                result.AddRange( option.GetObjectReferenceTokens() );
            }
            return result;
        }
        #endregion

        #region Private Methods

        private void Init()
        {
          
            m_options.CollectionChanged += new System.EventHandler<System.EventArgs>( this.Options_CollectionChanged );
            // Options whose border colour is null or the checkbox default receive this
            // black-bordered border in Initialize(page).
            this.Border.Color = Color.Black;
        }

        /// <summary>
        /// Leaves a non-empty group with exactly one checked option. If none is checked, the first
        /// is selected; if several are, only the last stays checked, so options A, B and C with A
        /// and C checked end with only C checked. An empty group is left as it is.
        /// </summary>
        private void SetInitialSelectedOption()
        {
            if( this.Options.Count > 0 )
            {
                var selectedOptions = ( from option in Options where option.IsChecked select option ).ToList();
                if( selectedOptions.Count == 0 )
                {
                    //Select first by default
                    this.Options.First().IsChecked = true;
                }
                else
                {
                    if( selectedOptions.Count > 1 )
                    {
                        //Keep the last one checked
                        var lastOption = selectedOptions.Last();

                        selectedOptions.ForEach( option => option.IsChecked = false );

                        lastOption.IsChecked = true;
                    }
                }
            }
        }

        private void Reset()
        {
            
            var page = this.GetParentPage();

            if( page != null )
            {
                this.Initialize( page );
            }
        }

        /// <summary>
        /// Any change to the collection runs Reset, so new buttons are parented and styled and the
        /// selection rule is applied again.
        /// </summary>
        private void Options_CollectionChanged( object sender, System.EventArgs e )
        {
            this.Reset();
        }
        #endregion Private Methods
    }
    
}
