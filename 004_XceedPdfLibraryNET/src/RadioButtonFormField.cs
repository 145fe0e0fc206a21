/*
 * Represents one radio option, identified by the export value ButtonChoice and drawn in the circle
 * style. Initialize takes that value from the first non-Off key of the normal appearance, and
 * GetInitialIsChecked derives the checked state from V and AS. Write refuses an option without a
 * parent group, fills ButtonChoice from the name when it is empty, and writes AS, V and the
 * appearance under that choice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace Xceed.PdfLibrary.NET
{
    public class RadioButtonFormField : BaseCheckBoxFormField
    {
        /// <summary>
        /// Export value. It is null after the page constructor until Initialize or Write fills it
        /// in.
        /// </summary>
        private string m_buttonChoice;

        public RadioButtonFormField(string buttonChoice, Rectangle bounds)
          : base(false, bounds)
        {
            this.m_buttonChoice = buttonChoice;
            this.m_checkedStyle = CheckBoxFormFieldStyle.Circle;
        }

        internal RadioButtonFormField(Page parentPage)
          : base(parentPage)
        {
            this.m_checkedStyle = CheckBoxFormFieldStyle.Circle;
        }

        public string ButtonChoice
        {
            get
            {
                return this.m_buttonChoice;
            }
            set
            {
                // The value is written as a name token, so spaces are rejected. A null or empty
                // value is accepted and is replaced in Write.
                if (!string.IsNullOrEmpty(value) && value.Contains(" "))
                    throw new InvalidDataException("A RadioButtonFormField's ButtonChoice must not contain spaces.");
                this.m_buttonChoice = value;
                this.SetIsDirty(true);
            }
        }

        public override string ToString()
        {
            return this.Name + "(" + this.ButtonChoice + ") : " + this.GetType().Name;
        }

        internal override void Initialize(IndirectObjectReference objectReference, IDictionary<NameToken, IToken> dict)
        {
            base.Initialize(objectReference, dict);
            IToken appearanceToken;
            if (!dict.TryGetValue(NameToken.Appearance, out appearanceToken))
                return;
            DictionaryToken appearanceDictionary = appearanceToken as DictionaryToken;
            IToken normalToken;
            if (appearanceDictionary == null || !appearanceDictionary.Data.TryGetValue(NameToken.Normal, out normalToken))
                return;
            if (!(normalToken is DictionaryToken normalAppearances))
                return;
            // Takes the first appearance state other than Off in the dictionary's enumeration
            // order. A default pair means none was found, and the choice is left unchanged.
            KeyValuePair<NameToken, IToken> keyValuePair = normalAppearances.Data.FirstOrDefault<KeyValuePair<NameToken, IToken>>(item => !item.Key.Equals(NameToken.Off));
            if (keyValuePair.Equals(new KeyValuePair<NameToken, IToken>()))
                return;
            this.m_buttonChoice = keyValuePair.Key.Data;
        }

        internal override bool GetInitialIsChecked(IDictionary<NameToken, IToken> dict)
        {
            IToken token;
            IToken appearanceState;
            // The option counts as checked only when both V and AS are names and V is not Off.
            if (dict.TryGetValue(NameToken.Value, out token) && token is NameToken nameToken && dict.TryGetValue(NameToken.AppearanceState, out appearanceState) && appearanceState is NameToken)
                return !nameToken.Equals(NameToken.Off);
            return false;
        }

        internal override IList<ObjectToken> Write(Stream stream, SaveOptions saveOptions)
        {
            if (Parent == null)
                throw new InvalidDataException("A RadioButtonFormField must be an option from a RadioButtonGroupFormField.");
            List<ObjectToken> objectTokenList = new List<ObjectToken>();
            bool isNewObject = this.GetParentPage().Document.IsNewObject(this.ObjectReference);
            bool isDirty = this.IsDirty();
            // The field is written when it is new, dirty or part of a full rewrite. Permissions
            // are checked only for new or dirty fields.
            bool shouldWrite = isNewObject | isDirty || saveOptions.FullRewrite();
            if (isNewObject | isDirty)
            {
                this.GetParentPage().Document.EnsurePermission(Permissions.ModifyAnnotations, "Add or modify form fields");
                this.GetParentPage().Document.EnsurePermission(Permissions.FillFormFields, "Fill form fields");
            }
            if (shouldWrite)
            {
                Dictionary<NameToken, IToken> baseFormFieldDict = this.GetBaseFormFieldDict();
                if (saveOptions.HasStandardProfile())
                    baseFormFieldDict.Remove(NameToken.DefaultAppearance);
                // Flags and the field name are dropped, so the option's dictionary carries
                // neither.
                baseFormFieldDict.Remove(NameToken.FieldFlag);
                baseFormFieldDict.Remove(NameToken.FieldName);
                if (string.IsNullOrEmpty(this.ButtonChoice))
                    this.ButtonChoice = this.Name.Replace(" ", "");
                // AS and V both hold the choice when the option is checked, and both hold Off
                // otherwise.
                baseFormFieldDict[NameToken.AppearanceState] = this.IsChecked ? new NameToken(this.ButtonChoice) : NameToken.Off;
                baseFormFieldDict[NameToken.Value] = this.IsChecked ? new NameToken(this.ButtonChoice) : NameToken.Off;
                objectTokenList.AddRange(this.WritePreRenderAppearance(stream, baseFormFieldDict, new NameToken(this.ButtonChoice), saveOptions, true));
                this.AddTaggedPdfObjectReference(baseFormFieldDict, saveOptions);
                ObjectToken objectToken = WriterHelper.WriteCleanObjectToken(stream, this.GetParentPage().Document, this.ObjectReference, new DictionaryToken(baseFormFieldDict), saveOptions);
                objectTokenList.Add(objectToken);
                this.SetIsDirty(false);
            }
            return objectTokenList;
        }
    }
}
