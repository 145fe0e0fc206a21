/*
 * Applies a data binding to a property of a model object. SetPropertyValue first rejects a
 * configuration that has both ElementName and Source set. It then builds a Binding on
 * PropertyPath, picks the binding's source, attaches Converter, and sets the binding on the
 * inherited Property. The source is chosen in order: ElementName, then Source, then the item
 * passed in by the caller.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Xceed.Wpf.Blendables.Windows.Media3D.StringResources;

namespace Xceed.Wpf.Blendables.Windows.Media3D
{
	public class BindingPropertySource : PropertySource
	{
		internal override void SetPropertyValue( DependencyObject model, object sourceItem )
		{
			ValidatePropertySourceValues();

			Binding binding = new Binding( this.PropertyPath );

			if( _elementName != null )
			{
				binding.ElementName = this.ElementName;
			}
			else if( this.Source != null )
			{
				binding.Source = this.Source;
			}
			else
			{
				// With neither ElementName nor Source set, the binding reads from the caller's
				// item; for example, PropertyPath "Name" binds to sourceItem.Name.
				binding.Source = sourceItem;
			}

			binding.Converter = this.Converter;

			BindingOperations.SetBinding( model, this.Property, binding );
		}

		private void ValidatePropertySourceValues()
		{
			// The check runs on every SetPropertyValue call, so the exception surfaces when the
			// binding is applied rather than when the properties are set.
			if( _elementName != null && _source != null )
			{
				throw new ArgumentException( ExMsg.GetMessage( "ElementAndSourceCannotBothBeSet" ) );
			}
		}

		#region Converter Property

		public IValueConverter Converter
		{
			get
			{
				return _converter;
			}
			set
			{
				_converter = value;
			}
		}

		private IValueConverter _converter;

		#endregion

		#region PropertyPath Property

		public string PropertyPath
		{
			get
			{
				return _propertyPath;
			}
			set
			{
				_propertyPath = value;
			}
		}

		private string _propertyPath;

		#endregion

		#region ElementName Property

		public string ElementName
		{
			get
			{
				return _elementName;
			}
			set
			{
				_elementName = value;
			}
		}

		private string _elementName;

		#endregion

		#region Source Property

		public object Source
		{
			get
			{
				return _source;
			}
			set
			{
				_source = value;
			}
		}

		private object _source;

		#endregion
	}
}
