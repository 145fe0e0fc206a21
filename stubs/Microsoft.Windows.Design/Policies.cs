/*
 * Stand-in for Microsoft.Windows.Design.Policies and Services (Visual Studio / Blend designer
 * framework): item policies deciding which model items features apply to, and the model service
 * that finds items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Windows.Design.Model;

namespace Microsoft.Windows.Design.Policies
{
  public abstract class ItemPolicy
  {
    public EditingContext Context { get; private set; }

    public abstract IEnumerable<ModelItem> PolicyItems { get; }

    public event EventHandler<PolicyItemsChangedEventArgs> PolicyItemsChanged;

    public void Activate( EditingContext context )
    {
      this.Context = context;
      this.OnActivated();
    }

    public void Deactivate()
    {
      this.OnDeactivated();
    }

    protected virtual void OnActivated()
    {
    }

    protected virtual void OnDeactivated()
    {
    }

    protected void OnPolicyItemsChanged( PolicyItemsChangedEventArgs e )
    {
      if( this.PolicyItemsChanged != null )
        this.PolicyItemsChanged( this, e );
    }
  }

  public class PolicyItemsChangedEventArgs : EventArgs
  {
    public PolicyItemsChangedEventArgs( ItemPolicy policy, IEnumerable<ModelItem> itemsAdded, IEnumerable<ModelItem> itemsRemoved )
    {
      this.Policy = policy;
      this.ItemsAdded = itemsAdded;
      this.ItemsRemoved = itemsRemoved;
    }

    public ItemPolicy Policy { get; private set; }

    public IEnumerable<ModelItem> ItemsAdded { get; private set; }

    public IEnumerable<ModelItem> ItemsRemoved { get; private set; }
  }

  [AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
  public sealed class UsesItemPolicyAttribute : Attribute
  {
    public UsesItemPolicyAttribute( Type itemPolicyType )
    {
      this.ItemPolicyType = itemPolicyType;
    }

    public Type ItemPolicyType { get; private set; }
  }
}

namespace Microsoft.Windows.Design.Services
{
  public abstract class ModelService
  {
    public abstract ModelItem Root { get; }

    public abstract IEnumerable<ModelItem> Find( ModelItem startingItem, Type type );
  }
}

namespace Microsoft.Windows.Design.Extensibility
{
  public interface IRegisterMetadata
  {
    void Register();
  }
}
