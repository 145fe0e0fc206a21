/*
 * Editable copy of one grid column for the configuration dialog. DataGridConfigurationData copies
 * every public writable property declared here from the column model item of the same name, and
 * writes back the non-null ones that changed, so each property is nullable: null means "leave the
 * model's value alone".
 */
using System.ComponentModel;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public class ColumnItem : INotifyPropertyChanged
  {
    public object FieldName
    {
      get
      {
        return m_fieldName;
      }
      set
      {
        m_fieldName = value;
        this.OnPropertyChanged( "FieldName" );
      }
    }

    public object Title
    {
      get
      {
        return m_title;
      }
      set
      {
        m_title = value;
        this.OnPropertyChanged( "Title" );
      }
    }

    public bool? Visible
    {
      get
      {
        return m_visible;
      }
      set
      {
        m_visible = value;
        this.OnPropertyChanged( "Visible" );
      }
    }

    public bool? ReadOnly
    {
      get
      {
        return m_readOnly;
      }
      set
      {
        m_readOnly = value;
        this.OnPropertyChanged( "ReadOnly" );
      }
    }

    /// <summary>
    /// The field name exactly as held, not converted to text; it is compared with the model
    /// column's own FieldName value to match items to model columns.
    /// </summary>
    public object GetRawFieldName()
    {
      return m_fieldName;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    private object m_fieldName;
    private object m_title;
    private bool? m_visible;
    private bool? m_readOnly;
  }
}
