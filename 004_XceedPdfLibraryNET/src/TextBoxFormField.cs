/*
 * Models a text-box form field whose value, default value and Multiline and RichText flags are
 * read from a field dictionary by Initialize. GetNumberFromGenericFlags and GetBaseFormFieldDict
 * write them back out. The setters for DefaultText, IsRichText, IsMultiline and the hiding Text
 * property each call SetIsDirty, so a change made through these properties marks the field for
 * rewriting. Initialize and the public constructor assign the backing fields directly and do not
 * mark the field dirty. GetTextToDisplay shortens Text to MaxLength when a maximum is set.
 */
using System;
using System.Collections.Generic;

namespace Xceed.PdfLibrary.NET
{
    public class TextBoxFormField : TextBoxBaseFormField
    {
        /// <summary>
        /// Stores the initial text straight into the inherited m_text field, so a newly built field
        /// is not marked dirty by its own value.
        /// </summary>
        public TextBoxFormField( string text, Rectangle bounds, TextStyle textStyle = null )
            : base( bounds, textStyle )
        {
            m_text = text;
        }

        /// <summary>
        /// Leaves the value, default value and flags at their defaults until Initialize fills them
        /// from the field dictionary.
        /// </summary>
        internal TextBoxFormField( Page parentPage )
            : base( parentPage )
        {
        }

        public string DefaultText
        {
            get
            {
                return m_defaultText;
            }
            set
            {
                m_defaultText = value;
                this.SetIsDirty( true );
            }
        }

        public bool IsRichText
        {
            get
            {
                return m_isRichText;
            }
            set
            {
                m_isRichText = value;
                this.SetIsDirty( true );
            }
        }

        public bool IsMultiline
        {
            get
            {
                return m_isMultiline;
            }
            set
            {
                m_isMultiline = value;
                this.SetIsDirty( true );
            }
        }

        /// <summary>
        /// Declared with new so that setting Text through this type also marks the field dirty.
        /// Code that holds a base-typed reference reaches the base setter instead and skips that
        /// call.
        /// </summary>
        public new string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
                this.SetIsDirty( true );
            }
        }

        /// <summary>
        /// Returns Text unchanged when no MaxLength is set or the text fits. For example, MaxLength
        /// 5 with Text "Hello world" yields "Hello".
        /// </summary>
        internal override string GetTextToDisplay()
        {
            if( !MaxLength.HasValue || ( MaxLength.Value >= Text.Length ) )
                return Text;

            return Text.Substring( 0, MaxLength.Value );
        }

        internal override void Initialize( IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict )
        {
            // The base initialization runs first. The V and DV entries read below only overwrite
            // values when those keys are present.
            base.Initialize( objectReference, dict );

            // String
            // An optional field value
            IToken valueEntry;
            if( dict.TryGetValue( NameToken.Value, out valueEntry ) )
                this.m_text = GetValueText( valueEntry );

            // String
            // An optional default field value
            IToken defaultValueEntry;
            if( dict.TryGetValue( NameToken.DefaultValue, out defaultValueEntry ) )
                m_defaultText = GetValueText( defaultValueEntry );

            // Flags default to 0, so a missing or non-numeric flag entry leaves both IsMultiline
            // and IsRichText false.
            uint fieldFlags = 0;
            IToken fieldEntry;
            if( dict.TryGetValue( NameToken.FieldFlag, out fieldEntry ) )
            {
                // Number
                // An optional flag integer
                NumberToken fieldFlagValue = fieldEntry as NumberToken;
                if( fieldFlagValue != null )
                    fieldFlags = ( uint )fieldFlagValue.Data;
            }

            TextBoxFormFieldFlags textBoxFormFieldFlags = ( TextBoxFormFieldFlags )fieldFlags;

            m_isMultiline = textBoxFormFieldFlags.HasFlag( TextBoxFormFieldFlags.Multiline );
            m_isRichText = textBoxFormFieldFlags.HasFlag( TextBoxFormFieldFlags.RichText );
        }


        /// <summary>
        /// Starts from the base class's generic flag bits and ORs in Multiline and RichText. A
        /// false property adds nothing, but it also does not clear a bit that the base value
        /// already carries.
        /// </summary>
        internal override uint GetNumberFromGenericFlags()
        {
            TextBoxFormFieldFlags textBoxFormFieldFlags = ( TextBoxFormFieldFlags )base.GetNumberFromGenericFlags();

            if( this.IsMultiline )
                textBoxFormFieldFlags |= TextBoxFormFieldFlags.Multiline;

            if( this.IsRichText )
                textBoxFormFieldFlags |= TextBoxFormFieldFlags.RichText;

            return ( uint )textBoxFormFieldFlags;
        }

        internal override Dictionary<NameToken, IToken> GetBaseFormFieldDict()
        {
            Dictionary<NameToken, IToken> dict = base.GetBaseFormFieldDict();

            // The value entry is always written, even when Text is empty, and it replaces any
            // value entry the base dictionary held. DefaultText is written only when it is
            // non-empty, so an empty default is left out of the output.
            dict[ NameToken.Value ] = new StringToken( this.Text );

            if( !string.IsNullOrEmpty( this.DefaultText ) )
            {
                dict[ NameToken.DefaultValue ] = new StringToken( this.DefaultText );
            }

            return dict;
        }

        private string m_defaultText;
        private bool m_isRichText;
        private bool m_isMultiline;

    }
}
