/*
 * A page's view of the document's form fields: the fields of PdfDocument.FormFields whose parent
 * page is this page, in the document's order. Adding initializes the field on the page (name,
 * parent page, object reference) and adds it to the document collection, which the page and the
 * document then write; removing takes it out of the document collection again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Xceed.PdfLibrary.NET
{
  public sealed class PageFormFieldCollection : IEnumerable<FormField>
  {
    private readonly Page m_page;

    internal PageFormFieldCollection( Page page )
    {
      if( page == null )
        throw new ArgumentNullException( "page" );

      m_page = page;
    }

    public int Count
    {
      get { return this.GetItems().Count; }
    }

    public FormField this[ int index ]
    {
      get
      {
        List<FormField> items = this.GetItems();
        if( index < 0 || index >= items.Count )
          throw new ArgumentOutOfRangeException( "index" );

        return items[ index ];
      }
    }

    public void Add( FormField formField )
    {
      if( formField == null )
        throw new ArgumentNullException( "formField" );

      formField.Initialize( m_page );
      m_page.Document.FormFields.AddInternal( formField );
    }

    public bool Remove( FormField formField )
    {
      if( formField == null || formField.GetParentPage() != m_page )
        return false;

      return m_page.Document.FormFields.RemoveInternal( formField );
    }

    public IEnumerator<FormField> GetEnumerator()
    {
      return this.GetItems().GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }

    /// <summary>
    /// Tells whether the document's lazily loaded form field collection exists; until then no
    /// field can have changed.
    /// </summary>
    internal bool IsFormFieldValueCreated()
    {
      return m_page.Document.IsFormFieldsValueCreated();
    }

    internal bool RemoveContent( Rectangle area, PartialElementHandling partialElementHandling )
    {
      // Empty or non-positive areas remove nothing and report no change.
      if( area.IsEmpty || ( area.Width <= 0 ) || ( area.Height <= 0 ) )
        return false;

      var elementsToRemove = this.Where( ( formField ) => Page.ShouldRemoveElement( formField.Bounds, area, partialElementHandling ) ).ToArray();

      bool modified = false;
      foreach( var elementToRemove in elementsToRemove )
        modified |= this.Remove( elementToRemove );

      return modified;
    }

    private List<FormField> GetItems()
    {
      return m_page.Document.FormFields.Where( ( formField ) => formField.GetParentPage() == m_page ).ToList();
    }
  }
}
