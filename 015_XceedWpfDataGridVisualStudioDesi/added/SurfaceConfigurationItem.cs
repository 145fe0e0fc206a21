/*
 * One surface configuration of a multi-surface view, as the configuration dialog edits it: the
 * view property holding it and the surface configuration type chosen for it. Choosing another
 * type marks the item modified; SurfaceConfigurationsManager writes modified items back.
 */
using System;
using System.ComponentModel;

namespace Xceed.Wpf.DataGrid.VisualStudio.Design
{
  public class SurfaceConfigurationItem : INotifyPropertyChanged
  {
    public SurfaceConfigurationItem( string propertyName, Type surfaceConfigurationType )
    {
      m_propertyName = propertyName;
      m_surfaceConfigurationType = surfaceConfigurationType;
    }

    public string PropertyName
    {
      get
      {
        return m_propertyName;
      }
    }

    public Type SurfaceConfigurationType
    {
      get
      {
        return m_surfaceConfigurationType;
      }
      set
      {
        if( m_surfaceConfigurationType == value )
          return;

        m_surfaceConfigurationType = value;
        m_isModified = true;
        this.OnPropertyChanged( "SurfaceConfigurationType" );
        this.OnPropertyChanged( "IsModified" );
      }
    }

    public bool IsModified
    {
      get
      {
        return m_isModified;
      }
    }

    internal void AcceptChanges()
    {
      m_isModified = false;
      this.OnPropertyChanged( "IsModified" );
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged( string propertyName )
    {
      if( this.PropertyChanged != null )
        this.PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
    }

    private string m_propertyName;
    private Type m_surfaceConfigurationType;
    private bool m_isModified;
  }
}
