/*
 * Loads a document's form fields into a collection keyed by name and keeps a parallel list of
 * names that sets index and enumeration order, which is the order in which fields are added. On
 * load, the constructor reads the catalog's form dictionary and InitFormFields resolves its Fields
 * array. For each top-level reference, GetFormField recursively builds the kids first, merging
 * inheritable parent entries into each kid, then finds the page and lets CreateFormField pick the
 * concrete class from the field type and flags. The collection subscribes to each field's
 * NameChanged event so that renames rekey both structures. Write saves every field and rebuilds
 * the form dictionary only when membership, resources or the save options require it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
namespace Xceed.PdfLibrary.NET
{
    public class FormFieldCollection<T> : IEnumerable<T> where T : FormField
    {
        /// <summary>
        /// Maps a field name to its field. Every key here also appears once in
        /// m_orderedFormFieldNames, and AddCore, RemoveCore, ClearCore and OnFieldNameChanged
        /// update both together so the two stay in step.
        /// </summary>
        private IDictionary<string, T> m_formFields;
        /// <summary>
        /// Names in insertion order. The integer indexer and GetEnumerator read fields through this
        /// list, so its order is the public order of the collection.
        /// </summary>
        private List<string> m_orderedFormFieldNames;
        /// <summary>
        /// Set when fields are added, removed or cleared, and reset by Write after it rewrites the
        /// form dictionary. Changes inside a field are not tracked here; IsAnyFormFieldDirty
        /// reports those.
        /// </summary>
        private bool m_isDirty;
        private readonly PdfDocument m_pdfDocument;
        /// <summary>
        /// Reference of the form dictionary object. It is null when the catalog has none, and Write
        /// then allocates one on the first rewrite and reuses it afterwards.
        /// </summary>
        private IndirectObjectReference m_objReference;

        internal FormFieldCollection(PdfDocument pdfDoc)
        {
            if (pdfDoc == null)
                throw new ArgumentNullException("pdfDoc");
            m_pdfDocument = pdfDoc;
            m_objReference = pdfDoc.Catalog.FormFieldsObjReference;
            // InitFormFields reads m_pdfDocument, so the field must be assigned before this call.
            InitFormFields(pdfDoc.Catalog.FormFieldsDictionary, pdfDoc.Pages);
        }

        /// <summary>
        /// Builds a collection from given fields instead of from a document, so m_pdfDocument stays
        /// null here. A null sequence yields an empty collection, and a repeated name makes AddCore
        /// throw.
        /// </summary>
        internal FormFieldCollection(IEnumerable<T> newFormFields)
        {
            m_formFields = new Dictionary<string, T>();
            m_orderedFormFieldNames = new List<string>();
            if (newFormFields == null)
                return;
            foreach (T newFormField in newFormFields)
                AddCore(newFormField);
        }

        public int Count
        {
            get
            {
                return m_formFields.Count;
            }
        }

        /// <summary>
        /// The index is a position in insertion order. With 3 fields, index 3 fails the first check
        /// and -1 fails the second; 0 to 2 resolve the name from the list and then the field from
        /// the dictionary.
        /// </summary>
        public T this[int formFieldId]
        {
            get
            {
                if (formFieldId >= Count)
                    throw new ArgumentOutOfRangeException("You are trying to get formField index " + formFieldId.ToString() + " from a FormFieldCollection containing " + Count.ToString() + " Form Fields.");
                if (formFieldId < 0)
                    throw new ArgumentOutOfRangeException("You are trying to get formField index " + formFieldId.ToString() + ". The index must be greater than or equal to 0.");
                return m_formFields[m_orderedFormFieldNames[formFieldId]];
            }
        }

        /// <summary>
        /// An unknown name throws InvalidDataException instead of returning a default value. A null
        /// name makes Dictionary.TryGetValue throw ArgumentNullException.
        /// </summary>
        public T this[string formFieldName]
        {
            get
            {
                T obj;
                if (!m_formFields.TryGetValue(formFieldName, out obj))
                    throw new InvalidDataException(formFieldName + " is not a valid name for formFields.");
                return obj;
            }
        }

        internal void AddInternal(T formField)
        {
            AddCore(formField);
            // Marking the collection dirty makes the next Write rebuild the Fields array with the
            // new member.
            m_isDirty = true;
        }

        internal bool RemoveInternal(T formField)
        {
            bool flag = RemoveCore(formField);
            // The collection is marked dirty only when a field was actually removed, so removing
            // an absent field does not force a rewrite.
            if (flag)
                m_isDirty = true;
            return flag;
        }

        internal void ClearInternal()
        {
            // Clearing an already empty collection leaves the dirty flag untouched.
            if (Count <= 0)
                return;
            ClearCore();
            m_isDirty = true;
        }

        /// <summary>
        /// Returns the object tokens written by every field, followed by the rewritten form
        /// dictionary when a rewrite is needed.
        /// </summary>
        internal IList<ObjectToken> Write(Stream stream, SaveOptions saveOptions)
        {
            List<ObjectToken> objectTokenList = new List<ObjectToken>();
            foreach (T obj in this)
                objectTokenList.AddRange(obj.Write(stream, saveOptions));
            // The form dictionary is rewritten when the membership changed, when any field reports
            // new resources, or when the save options ask for a full rewrite.
            if (m_isDirty || m_formFields.Any<KeyValuePair<string, T>>((Func<KeyValuePair<string, T>, bool>)(kvp => kvp.Value.HasNewResources)) || saveOptions.FullRewrite())
            {
                // Copies the catalog's top-level entries so that unrelated keys survive the
                // rewrite. Nested tokens, such as an existing Fields array or DR dictionary, are
                // the same objects, so the edits below change them in place.
                IDictionary<NameToken, IToken> data1 = (IDictionary<NameToken, IToken>)new Dictionary<NameToken, IToken>((IDictionary<NameToken, IToken>)(this.m_pdfDocument.Catalog.FormFieldsDictionary ?? (IDictionary<NameToken, IToken>)new Dictionary<NameToken, IToken>()));
                IToken token;
                // A missing Fields entry, or one that is not a direct array, is replaced with a
                // new empty array.
                if (!data1.TryGetValue(NameToken.Fields, out token) || !(token is ArrayToken))
                {
                    token = (IToken)new ArrayToken((IList<IToken>)new List<IToken>());
                    data1[NameToken.Fields] = token;
                }
                ArrayToken arrayToken = token as ArrayToken;
                // The array is emptied and refilled from the current order. When the collection is
                // empty, the Fields key is dropped from the dictionary instead.
                arrayToken.Data.Clear();
                if (this.Count == 0)
                    data1.Remove(NameToken.Fields);
                foreach (T formField in this)
                    arrayToken.Data.Add((IToken)new IndirectObjectReferenceToken(formField.ObjectReference));
                IToken token1;
                // Ensures a DR dictionary with a Font sub-dictionary exists so that field fonts
                // can be registered below.
                if (!data1.TryGetValue(NameToken.DefaultResources, out token1) || !(token1 is DictionaryToken))
                {
                    token1 = (IToken)new DictionaryToken((IDictionary<NameToken, IToken>)new Dictionary<NameToken, IToken>());
                    data1[NameToken.DefaultResources] = token1;
                }
                DictionaryToken dictionaryToken = token1 as DictionaryToken;
                IToken token2;
                if (!dictionaryToken.Data.TryGetValue(NameToken.Font, out token2) || !(token2 is DictionaryToken))
                {
                    token2 = (IToken)new DictionaryToken((IDictionary<NameToken, IToken>)new Dictionary<NameToken, IToken>());
                    dictionaryToken.Data[NameToken.Font] = token2;
                }
                DictionaryToken data2 = token2 as DictionaryToken;
                // Each field with a text style registers its effective font under the mapping name
                // from its page. The first field to use a name wins, and the ContainsKey check
                // avoids a duplicate-key exception for later fields that share it.
                foreach (T field in this)
                {
                    if (field.TextStyle != null)
                    {
                        Font effectiveFont = saveOptions.GetEffectiveFont(field.TextStyle.Font);
                        if (saveOptions.PdfWriteCleanupOptions.ShouldWriteFont(effectiveFont))
                        {
                            NameToken index = new NameToken(field.GetParentPage().GetFontPdfMappingName(effectiveFont));
                            IndirectObjectReferenceToken referenceToken = new IndirectObjectReferenceToken(effectiveFont.ObjectReference);
                            if (!data2.Data.ContainsKey(index))
                                data2.Data.Add(index, (IToken)referenceToken);
                        }
                    }
                }
                if (m_objReference == null)
                    m_objReference = m_pdfDocument.GetNewIndirectObjectReference();
                // The rebuilt dictionary is written as its own indirect object under
                // m_objReference.
                ObjectToken objectToken = WriterHelper.WriteCleanObjectToken(stream, m_pdfDocument, m_objReference, (IToken)new DictionaryToken(data1), saveOptions);
                objectTokenList.Add(objectToken);
                // Both flags are reset so that the next save skips this rewrite unless something
                // changes again. ToList is used here to reach List.ForEach.
                m_isDirty = false;
                m_formFields.ToList<KeyValuePair<string, T>>().ForEach((Action<KeyValuePair<string, T>>)(f => f.Value.HasNewResources = false));
            }
            return (IList<ObjectToken>)objectTokenList;
        }

        /// <summary>
        /// Validates the field, then checks that it is a T; any other field type throws
        /// ArgumentException. A duplicate name makes Dictionary.Add throw before the name list
        /// changes, so both structures stay consistent. The NameChanged subscription lets later
        /// renames rekey the field.
        /// </summary>
        internal void AddCore(FormField newFormField)
        {
            if (newFormField == null)
                throw new InvalidOperationException("Can't add a null formField.");
            if (string.IsNullOrEmpty(newFormField.Name))
                throw new InvalidOperationException("Can't add a formField which doesn't have a name.");
            T obj = newFormField as T;
            if ((object)obj != null)
            {
                m_formFields.Add(obj.Name, obj);
                m_orderedFormFieldNames.Add(newFormField.Name);
                newFormField.NameChanged += new EventHandler<NameChangedEventArgs>(OnFieldNameChanged);
            }
            else
                throw new ArgumentException("Invalid field type: expected " + typeof(T).Name + ", got " + newFormField.GetType().Name);
        }

        /// <summary>
        /// Removal works by name: the dictionary and list entries for formField.Name are dropped.
        /// The event handler is detached only when the dictionary actually held that name.
        /// </summary>
        internal bool RemoveCore(FormField formField)
        {
            if (formField == null)
                throw new InvalidOperationException("Can't remove a null formField.");
            if (string.IsNullOrEmpty(formField.Name))
                throw new InvalidOperationException("Can't remove a formField which doesn't have a name.");
            bool flag = false;
            T obj = formField as T;
            if ((object)obj != null)
            {
                flag = m_formFields.Remove(obj.Name);
                m_orderedFormFieldNames.Remove(formField.Name);
                if (flag)
                    formField.NameChanged -= new EventHandler<NameChangedEventArgs>(OnFieldNameChanged);
            }
            else
                throw new ArgumentException("Invalid field type: expected " + typeof(T).Name + ", got " + formField.GetType().Name);
            return flag;
        }

        internal void ClearCore()
        {
            // Handlers are detached before clearing so that fields which are no longer members
            // cannot rekey this collection later.
            foreach (KeyValuePair<string, T> keyValuePair in (IEnumerable<KeyValuePair<string, T>>)m_formFields)
                keyValuePair.Value.NameChanged -= new EventHandler<NameChangedEventArgs>(OnFieldNameChanged);
            m_formFields.Clear();
            m_orderedFormFieldNames.Clear();
        }

        internal bool IsDirty()
        {
            return m_isDirty;
        }

        /// <summary>
        /// Reports changes inside any single field, as opposed to the collection-level changes
        /// tracked by m_isDirty.
        /// </summary>
        internal bool IsAnyFormFieldDirty()
        {
            return m_formFields.Any<KeyValuePair<string, T>>((Func<KeyValuePair<string, T>, bool>)(kvp => kvp.Value.IsDirty()));
        }

        /// <summary>
        /// Entry point for a top-level field; it starts the recursion with an empty set of ancestor
        /// references.
        /// </summary>
        private static FormField GetFormField(PdfDocument pdfDoc, IndirectObjectReference formFieldObjectReference, IDictionary<NameToken, IToken> formFieldDictionary, IDictionary<NameToken, IToken> defaultResourcesDictionary, PageCollection pageCollection)
        {
            return FormFieldCollection<T>.GetFormField(pdfDoc, formFieldObjectReference, formFieldDictionary, defaultResourcesDictionary, pageCollection, new HashSet<IndirectObjectReference>());
        }

        /// <summary>
        /// Builds a field and, recursively, its kids. ancestors holds the references on the current
        /// path only. For example, if A lists B and B lists A, adding A a second time fails and
        /// throws. The reference is removed after the kids are built, so the same object reached
        /// from two separate branches is accepted.
        /// </summary>
        private static FormField GetFormField(PdfDocument pdfDoc, IndirectObjectReference formFieldObjectReference, IDictionary<NameToken, IToken> formFieldDictionary, IDictionary<NameToken, IToken> defaultResourcesDictionary, PageCollection pageCollection, HashSet<IndirectObjectReference> ancestors)
        {
            if (pdfDoc == null)
                throw new ArgumentNullException("pdfDoc");
            if (formFieldDictionary == null)
                throw new ArgumentNullException("formFieldDictionary");
            if (pageCollection == null)
                throw new ArgumentNullException("pageCollection");
            if (!ancestors.Add(formFieldObjectReference))
                throw new InvalidDataException("Form field with reference " + (object)formFieldObjectReference + " is listed among its own kids.");
            List<FormField> formFields = (List<FormField>)null;
            IToken token;
            if (formFieldDictionary.TryGetValue(NameToken.Kids, out token))
            {
                ArrayToken arrayToken = token as ArrayToken;
                if (arrayToken != null)
                {
                    formFields = new List<FormField>();
                    foreach (IToken token1 in arrayToken.Data)
                    {
                        IndirectObjectReferenceToken reference = token1 as IndirectObjectReferenceToken;
                        if (reference == null)
                            throw new InvalidDataException("Form kid should be an indirect object reference.");
                        ObjectToken indirectObject = pdfDoc.ObjectFinder.GetIndirectObject(reference.Data);
                        if (indirectObject == null)
                            throw new InvalidDataException("Form kid with reference " + (object)reference.Data + " can't be found.");
                        DictionaryToken dictionaryToken = indirectObject.Data as DictionaryToken;
                        if (dictionaryToken == null)
                            throw new InvalidDataException("Form kid object should be a DictionaryToken.");
                        // The kid's dictionary is merged with the parent's inheritable entries,
                        // and the kid's own values win. The parent dictionary is itself already
                        // merged, so inherited entries carry down through any depth.
                        IDictionary<NameToken, IToken> dict = FormFieldCollection<T>.MergeDictionaries(formFieldDictionary, dictionaryToken.Data);
                        FormField formField = FormFieldCollection<T>.GetFormField(pdfDoc, reference.Data, dict, defaultResourcesDictionary, pageCollection, ancestors);
                        formFields.Add(formField);
                    }
                }
            }
            ancestors.Remove(formFieldObjectReference);
            // Kids are built before this point, so a parent with no page of its own can take the
            // page of its first kid. A field with neither a page nor kids falls back to the first
            // page of the document; LINQ First throws when the page collection is empty.
            Page parentPage = FormFieldCollection<T>.GetFormFieldPage(formFieldDictionary, formFieldObjectReference, pageCollection);
            if (parentPage == null)
                parentPage = formFields == null || formFields.Count <= 0 ? pageCollection.First<Page>() : formFields.First<FormField>().GetParentPage();
            // The default resources are registered against the page chosen above.
            pdfDoc.ResourceRepository.AddResources(defaultResourcesDictionary, parentPage.ObjectReference);
            // The concrete class is chosen first, and then Initialize reads the merged dictionary
            // into it.
            FormField formField1 = FormFieldCollection<T>.CreateFormField(formFields, parentPage, formFieldDictionary);
            formField1.Initialize(formFieldObjectReference, formFieldDictionary);
            return formField1;
        }

        /// <summary>
        /// A P entry that is an indirect reference must resolve to a page, otherwise this throws.
        /// Without one, the page is looked up by the field's own reference, and GetFormField
        /// handles a null result.
        /// </summary>
        private static Page GetFormFieldPage(IDictionary<NameToken, IToken> dict, IndirectObjectReference formFieldObjectReference, PageCollection pageCollection)
        {
            if (dict == null)
                throw new ArgumentNullException("dict");
            if (formFieldObjectReference == (IndirectObjectReference)null)
                throw new ArgumentNullException("formFieldObjectReference");
            if (pageCollection == null)
                throw new ArgumentNullException("pageCollection");
            IToken token;
            if (dict.TryGetValue(NameToken.PageFormField, out token))
            {
                IndirectObjectReferenceToken pageFormReference = token as IndirectObjectReferenceToken;
                if (pageFormReference != null)
                {
                    Page page = pageCollection.GetPageFromFormPageReference(pageFormReference.Data);
                    if (page == null)
                        throw new InvalidDataException("Can't find a Page where this form field is used.");
                    return page;
                }
            }
            return pageCollection.GetPageForFormReference(formFieldObjectReference);
        }

        /// <summary>
        /// Chooses the class from the FT name, which must be present. For Btn, the push-button flag
        /// is tested first, so a field with both flags becomes a push button; a radio field with
        /// kids becomes a group, one without kids becomes a single option, and any other Btn field
        /// becomes a check box. For Tx, the formatting script is tested for date/time before
        /// number. For Ch, the Combo flag selects a combo box over a list box. Any other type
        /// throws NotSupportedException.
        /// </summary>
        private static FormField CreateFormField(List<FormField> kidFormFields, Page parentPage, IDictionary<NameToken, IToken> dict)
        {
            if (dict == null)
                throw new ArgumentNullException("dict");
            IToken token1;
            NameToken nameToken;
            if (!dict.TryGetValue(NameToken.FieldType, out token1) || (nameToken = token1 as NameToken) == null)
                throw new InvalidDataException("Can't find Field Type in form Dictionary.");
            string data = nameToken.Data;
            if (data != null)
            {
                switch (data)
                {
                    case "Btn":
                        ButtonFormFieldFlags buttonFormFieldFlags = (ButtonFormFieldFlags)(int)FormField.GetGenericFlags(dict);
                        if (((Enum)buttonFormFieldFlags).HasFlag((Enum)ButtonFormFieldFlags.PushButton))
                        {
                            return (FormField)new PushButtonFormField(parentPage);
                        }
                        if (((Enum)buttonFormFieldFlags).HasFlag((Enum)ButtonFormFieldFlags.RadioButton))
                            return kidFormFields != null ? (FormField)new RadioButtonGroupFormField(parentPage, kidFormFields) : (FormField)new RadioButtonFormField(parentPage);
                        return (FormField)new CheckBoxFormField(parentPage);
                    case "Tx":
                        string scriptForKey = DateTimeFormField.GetAdditionalActionsFormattingJavascript(parentPage.Document, dict);
                        if (scriptForKey != null)
                        {
                            if (DateTimeFormField.IsDateTimeFormField(scriptForKey))
                                return (FormField)new DateTimeFormField(parentPage);
                            if (NumberFormField.IsNumberFormField(scriptForKey))
                                return (FormField)new NumberFormField(parentPage);
                        }
                        return (FormField)new TextBoxFormField(parentPage);
                    case "Ch":
                        return ((Enum)(ListFormFieldFlags)(int)FormField.GetGenericFlags(dict)).HasFlag((Enum)ListFormFieldFlags.Combo) ? (FormField)new ComboBoxFormField(parentPage) : (FormField)new ListBoxFormField(parentPage);
                    case "Sig":
                        return (FormField)new SignatureFormField(parentPage);
                }
            }
            throw new NotSupportedException("Form type is not supported.");
        }

        /// <summary>
        /// Starts from a copy of the kid and adds only the inheritable parent keys the kid lacks.
        /// For a parent {A:1, B:2} and a kid {B:3}, the result has B:3 and gains A:1 only if A is
        /// inheritable. Neither input is modified.
        /// </summary>
        private static IDictionary<NameToken, IToken> MergeDictionaries(IDictionary<NameToken, IToken> formFieldDict, IDictionary<NameToken, IToken> kidDict)
        {
            if (formFieldDict == null)
                throw new ArgumentNullException("formFieldDict");
            if (kidDict == null)
                throw new ArgumentNullException("kidDict");
            Dictionary<NameToken, IToken> dictionary = new Dictionary<NameToken, IToken>((IDictionary<NameToken, IToken>)kidDict);
            foreach (KeyValuePair<NameToken, IToken> keyValuePair in (IEnumerable<KeyValuePair<NameToken, IToken>>)formFieldDict)
            {
                if (ScannerHelper.IsInheritableFormFieldDictEntry(keyValuePair.Key) && !dictionary.ContainsKey(keyValuePair.Key))
                    dictionary.Add(keyValuePair.Key, keyValuePair.Value);
            }
            return (IDictionary<NameToken, IToken>)dictionary;
        }

        /// <summary>
        /// Starts with empty structures, so a document without a form dictionary yields an empty
        /// collection. Fields may be a direct array or a reference to one; a missing or malformed
        /// value throws. A DR entry that is not a dictionary is treated as absent. Fields are added
        /// in array order, so indexes follow that order.
        /// </summary>
        private void InitFormFields(IDictionary<NameToken, IToken> formFieldCollectionDictionary, PageCollection pageCollection)
        {
            m_formFields = (IDictionary<string, T>)new Dictionary<string, T>();
            m_orderedFormFieldNames = new List<string>();
            if (formFieldCollectionDictionary == null)
                return;
            IList<IToken> fieldTokens = (IList<IToken>)null;
            IToken token1;
            if (formFieldCollectionDictionary.TryGetValue(NameToken.Fields, out token1))
            {
                IndirectObjectReferenceToken referenceToken = token1 as IndirectObjectReferenceToken;
                if (referenceToken != null)
                {
                    ArrayToken arrayToken = this.m_pdfDocument.ObjectFinder.GetIndirectObject(referenceToken.Data)?.Data as ArrayToken;
                    if (arrayToken == null)
                        throw new InvalidDataException("Can't find Fields in FormFields dictionary.");
                    fieldTokens = arrayToken.Data;
                }
                else
                {
                    ArrayToken arrayToken = token1 as ArrayToken;
                    if (arrayToken == null)
                        throw new InvalidDataException("Can't find Fields in FormFields dictionary.");
                    fieldTokens = arrayToken.Data;
                }
            }
            else
                throw new InvalidDataException("Can't find Fields in FormFields dictionary.");
            DictionaryToken dictionaryToken = (DictionaryToken)null;
            IToken token2;
            if (formFieldCollectionDictionary.TryGetValue(NameToken.DefaultResources, out token2))
                dictionaryToken = token2 as DictionaryToken;
            // Every entry must be an indirect reference to a dictionary, otherwise loading stops
            // with InvalidDataException.
            foreach (IToken token3 in (IEnumerable<IToken>)fieldTokens)
            {
                IndirectObjectReferenceToken reference = token3 as IndirectObjectReferenceToken;
                if (reference == null)
                    throw new InvalidDataException("form should be an indirect object reference.");
                DictionaryToken dictionaryToken1 = this.m_pdfDocument.ObjectFinder.GetIndirectObject(reference.Data)?.Data as DictionaryToken;
                if (dictionaryToken1 == null)
                    throw new InvalidDataException("formFieldObjectToken must be a DictionaryToken.");
                FormField formField = FormFieldCollection<T>.GetFormField(this.m_pdfDocument, reference.Data, dictionaryToken1.Data, dictionaryToken?.Data, pageCollection);
                this.AddCore(formField);
            }
        }

        /// <summary>
        /// Rekeys a renamed field. Senders that are not a T, and old names this collection does not
        /// hold, are ignored. The list entry is replaced in place, so the field keeps its index;
        /// for example, names [a, b, c] with b renamed to x become [a, x, c].
        /// </summary>
        private void OnFieldNameChanged(object sender, NameChangedEventArgs e)
        {
            T obj = sender as T;
            if ((object)obj == null)
                return;
            if (e.NewName == null)
                throw new InvalidOperationException("FormField name can't be set to null.");
            if (!m_formFields.ContainsKey(e.OldName))
                return;
            if (e.NewName != e.OldName && m_formFields.ContainsKey(e.NewName))
                throw new InvalidOperationException("A formField named " + e.NewName + " already exists.");
            m_formFields.Remove(e.OldName);
            m_formFields[e.NewName] = obj;
            int index = m_orderedFormFieldNames.IndexOf(e.OldName);
            m_orderedFormFieldNames[index] = e.NewName;
        }

        /// <summary>
        /// Yields fields in list order. Changing the collection during enumeration makes the list
        /// enumerator throw.
        /// </summary>
        public IEnumerator<T> GetEnumerator()
        {
            foreach (string formFieldName in m_orderedFormFieldNames)
                yield return m_formFields[formFieldName];
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return (IEnumerator)this.GetEnumerator();
        }
    }
}
