/*
 * Produces the designer's attribute table by running a fixed list of per-type metadata factories
 * against one shared AttributeTableBuilder. Each factory adds its attributes in list order, and
 * the table is created only after all of them have run.
 */
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Windows.Design.Metadata;

[assembly: ProvideMetadata( typeof( Xceed.Wpf.Blendables.Windows.Media3D.Design.AttributeTableCreator ) )]

namespace Xceed.Wpf.Blendables.Windows.Media3D.Design
{
	internal sealed class AttributeTableCreator : IProvideAttributeTable
	{
		/// <summary>
		/// Builds a fresh builder and table on every read, repeating all factory work.
		/// </summary>
		AttributeTable IProvideAttributeTable.AttributeTable
		{
			get
			{
				var ignoredProperties = new Dictionary<Assembly, List<string>>();

				ignoredProperties.Add(typeof(Carousel3D).Assembly, new List<string>());

				var attributeTableBuilder = new AttributeTableBuilder();

				// Every factory writes into the same builder, so one factory's attributes sit
				// alongside another's for the same type.
				foreach(RegisterMetadataFactory factory in this.GetAttributeSetters())
				{
					factory.SetAttributes(attributeTableBuilder);

					IEnumerable<string> ignored;
					if(factory.TryGetIgnoredProperties(out ignored))
					{
						List<string> ignoredList;
						if(!ignoredProperties.TryGetValue(factory.TargetAssembly, out ignoredList))
						{
							ignoredList = new List<string>();
							ignoredProperties.Add(factory.TargetAssembly, ignoredList);
						}

						ignoredList.AddRange(ignored);
					}
				}

				return attributeTableBuilder.CreateTable();
			}
		}

		/// <summary>
		/// Registering metadata for another type means adding its factory here. The iterator is
		/// lazy, so each factory is created only when the loop reaches it.
		/// </summary>
		private IEnumerable<RegisterMetadataFactory> GetAttributeSetters()
		{
			yield return new BindingPropertySourceMetadata();
			yield return new Carousel3DMetadata();
			yield return new Column3DDefinitionMetadata();
			yield return new DataTemplatedViewport2DVisual3DGeneratorMetadata();
			yield return new DataTemplatedVisual3DGeneratorMetadata();
			yield return new EllipseLayout3DMetadata();
			yield return new GridLayout3DMetadata();
			yield return new ItemsControl3DMetadata();
			yield return new Grid3DLengthMetadata();
			yield return new Layer3DDefinitionMetadata();
			yield return new PlaneModelGeneratorMetadata();
			yield return new PropertySourceMetadata();
			yield return new Row3DDefinitionMetadata();
			yield return new SpiralLayout3DMetadata();
			yield return new StackLayout3DMetadata();
			yield return new ValuePropertySourceMetadata();
			yield return new Viewport2DVisual3DGeneratorMetadata();
			yield return new VisualBrushedVisual3DGeneratorMetadata();
		}
	}
}
