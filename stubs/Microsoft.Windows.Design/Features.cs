/*
 * Stand-in for Microsoft.Windows.Design.Features (Visual Studio / Blend designer framework):
 * feature providers, their connectors and the attributes that tie them to types.
 */
using System;

namespace Microsoft.Windows.Design.Features
{
  public abstract class FeatureProvider
  {
  }

  public class FeatureManager
  {
    public FeatureManager( EditingContext context )
    {
      this.Context = context;
    }

    public EditingContext Context { get; private set; }
  }

  public abstract class FeatureConnector<TFeatureProviderType> : IDisposable where TFeatureProviderType : FeatureProvider
  {
    protected FeatureConnector( FeatureManager manager )
    {
      if( manager == null )
        throw new ArgumentNullException( "manager" );

      this.Manager = manager;
    }

    protected FeatureManager Manager { get; private set; }

    protected EditingContext Context
    {
      get { return this.Manager.Context; }
    }

    public void Dispose()
    {
      this.Dispose( true );
    }

    protected virtual void Dispose( bool disposing )
    {
    }
  }

  [AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
  public sealed class FeatureAttribute : Attribute
  {
    public FeatureAttribute( Type featureProviderType )
    {
      this.FeatureProviderType = featureProviderType;
    }

    public Type FeatureProviderType { get; private set; }
  }

  [AttributeUsage( AttributeTargets.Class )]
  public sealed class FeatureConnectorAttribute : Attribute
  {
    public FeatureConnectorAttribute( Type featureConnectorType )
    {
      this.FeatureConnectorType = featureConnectorType;
    }

    public Type FeatureConnectorType { get; private set; }
  }
}
