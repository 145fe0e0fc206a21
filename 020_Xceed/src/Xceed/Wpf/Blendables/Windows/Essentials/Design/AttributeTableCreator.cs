/*
 * Builds the designer's attribute table by running a fixed sequence of per-control metadata
 * factories against one shared AttributeTableBuilder. Each factory subclass overrides members of
 * RegisterMetadataFactory to give a target type and, where needed, categorized properties, hidden
 * properties and a toolbox flag. The table getter walks the factories in order, lets each write
 * into the builder, and groups any property names a factory reports by that factory's target
 * assembly. The builder becomes a table only after every factory has run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Microsoft.Windows.Design.Metadata;

[assembly: ProvideMetadata( typeof( Xceed.Wpf.Blendables.Windows.Essentials.Design.AttributeTableCreator ) )]

namespace Xceed.Wpf.Blendables.Windows.Essentials.Design
{
	internal sealed class AttributeTableCreator : IProvideAttributeTable
	{
		/// <summary>
		/// The sequence is lazy and its order is the order in which factories write into the shared
		/// builder. A factory class that is not yielded here is never created, so none of its
		/// overrides are ever read.
		/// </summary>
		private IEnumerable<RegisterMetadataFactory> GetAttributeSetters()
		{
			yield return new Carousel3DMetadata();
			yield return new ChromelessWindowMetadata();
			yield return new DataTemplatedModelGeneratorMetadata();
			yield return new ElementSnapshotMetadata();
			yield return new ItemsContainer3DMetadata();
			yield return new Model3DGeneratorMetadata();
			yield return new NumericRangeObjectMapMetadata();
			yield return new NumericRangeToObjectConverterMetadata();
			yield return new PieMetadata();
			yield return new TimelinePanelMetadata();
			yield return new VisualBrushedModelGeneratorMetadata();
			yield return new ZoomboxMetadata();
			yield return new ZoomboxViewFinderDisplayMetadata();
			yield return new ZoomboxViewMetadata();
		}

		/// <summary>
		/// Implemented explicitly, so it is reachable only through an IProvideAttributeTable
		/// reference. Each read creates a new builder and runs every factory again.
		/// </summary>
		AttributeTable IProvideAttributeTable.AttributeTable
		{
			get
			{
				// The entry for Carousel3D's assembly is added up front with an empty list, so it
				// exists even when no factory reports names.
				var assemblyToIgnoredProperties = new Dictionary<Assembly, List<string>>();
				assemblyToIgnoredProperties.Add(typeof(Carousel3D).Assembly, new List<string>());

				var builder = new AttributeTableBuilder();
				foreach (var setter in this.GetAttributeSetters())
				{
					setter.SetAttributes(builder);
					IEnumerable<string> ignoredProperties;
					// A false return leaves the dictionary as it was; names are appended only on a
					// true return.
					if (setter.TryGetIgnoredProperties(out ignoredProperties))
					{
						List<string> ignoredPropertiesInAssembly;
						// A list is created the first time an assembly is seen, and later
						// factories for the same assembly append to that list. For example, two
						// factories in one assembly reporting "A" and then "B" give ["A", "B"];
						// AddRange keeps duplicates.
						if (!assemblyToIgnoredProperties.TryGetValue(setter.TargetAssembly, out ignoredPropertiesInAssembly))
						{
							ignoredPropertiesInAssembly = new List<string>();
							assemblyToIgnoredProperties.Add(setter.TargetAssembly, ignoredPropertiesInAssembly);
						}

						ignoredPropertiesInAssembly.AddRange(ignoredProperties);
					}
				}
				// Runs once, after every factory has written into the builder.
				return builder.CreateTable();
			}
		}
	}

	/// <summary>
	/// CategoryAttribute offers static Layout, Data, Appearance and Behavior categories but none
	/// for animation. This shared instance fills that gap, and ItemsContainer3DMetadata uses it for
	/// its eight animation properties.
	/// </summary>
	internal static class CustomCategoryAttribute
	{
		internal static readonly CategoryAttribute Animation = new CategoryAttribute("Animation");
	}

	internal sealed class DataTemplatedModelGeneratorMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof(DataTemplatedModelGenerator);
			}
		}

		protected override IEnumerable<CategorizedProperty> CategorizedProperties
		{
			get
			{
				// The template and the template selector are both placed under Layout, so they
				// appear next to each other.
				yield return new CategorizedProperty(CategoryAttribute.Layout, DataTemplatedModelGenerator.TemplateProperty);
				yield return new CategorizedProperty(CategoryAttribute.Layout, DataTemplatedModelGenerator.TemplateSelectorProperty);
			}
		}
	}

	internal sealed class ElementSnapshotMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof(ElementSnapshot);
			}
		}
		protected override IEnumerable<CategorizedProperty> CategorizedProperties
		{
			get
			{
				// Five properties are spread over four standard categories; the two snapshot
				// settings share Layout.
				yield return new CategorizedProperty(CategoryAttribute.Appearance, ElementSnapshot.ElementOverflowProperty);
				yield return new CategorizedProperty(CategoryAttribute.Behavior, ElementSnapshot.IsLiveProperty);
				yield return new CategorizedProperty(CategoryAttribute.Data, ElementSnapshot.ElementProperty);
				yield return new CategorizedProperty(CategoryAttribute.Layout, ElementSnapshot.SnapshotDPIProperty);
				yield return new CategorizedProperty(CategoryAttribute.Layout, ElementSnapshot.SnapshotRefreshIntervalProperty);
			}
		}
	}

	internal sealed class ItemsContainer3DMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof(ItemsContainer3D);
			}
		}
		protected override IEnumerable<CategorizedProperty> CategorizedProperties
		{
			get
			{
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, ItemsContainer3D.AddedItemAnimationDurationProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, ItemsContainer3D.AddedItemAnimationModeProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, ItemsContainer3D.AddedItemEnterFromLocationProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, ItemsContainer3D.PositionChangeAnimationDurationProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, ItemsContainer3D.PositionChangeAnimationModeProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, ItemsContainer3D.RemovedItemAnimationDurationProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, ItemsContainer3D.RemovedItemAnimationModeProperty);
				yield return new CategorizedProperty(CustomCategoryAttribute.Animation, ItemsContainer3D.RemovedItemExitToLocationProperty);
				yield return new CategorizedProperty(CategoryAttribute.Data, ItemsContainer3D.ItemsSourceProperty);
			}
		}
		/// <summary>
		/// "Items" is passed by name, while the other two use dependency property fields.
		/// HiddenProperty accepts both forms.
		/// </summary>
		protected override IEnumerable<HiddenProperty> HiddenProperties
		{
			get
			{
                yield return new HiddenProperty("Items");
                yield return new HiddenProperty(ItemsContainer3D.ItemModelGeneratorProperty);
                yield return new HiddenProperty(ItemsContainer3D.ShowLayoutIndicatorsProperty);
			}
		}
	}

	internal sealed class Model3DGeneratorMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof(Model3DGenerator);
			}
		}
		protected override IEnumerable<HiddenProperty> HiddenProperties
		{
			get
			{
				yield return new HiddenProperty(Model3DGenerator.Model3DProperty);
			}
		}
		/// <summary>
		/// Returns false for this type. NumericRangeObjectMapMetadata and
		/// NumericRangeToObjectConverterMetadata do the same. The other factories here do not
		/// override it.
		/// </summary>
		protected override bool IsToolboxBrowsable
		{
			get
			{
				return false;
			}
		}
	}

	internal sealed class NumericRangeObjectMapMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof(NumericRangeObjectMap);
			}
		}
		protected override IEnumerable<HiddenProperty> HiddenProperties
		{
			get
			{
				// All four of the map's dependency properties are hidden, so the type's properties
				// do not appear in the panel.
				yield return new HiddenProperty(NumericRangeObjectMap.FromProperty);
				yield return new HiddenProperty(NumericRangeObjectMap.RangeEndsProperty);
				yield return new HiddenProperty(NumericRangeObjectMap.ToProperty);
				yield return new HiddenProperty(NumericRangeObjectMap.ValueProperty);
			}
		}
		protected override bool IsToolboxBrowsable
		{
			get
			{
				return false;
			}
		}
	}

	internal sealed class NumericRangeToObjectConverterMetadata : RegisterMetadataFactory
	{
		protected override Type TargetType
		{
			get
			{
				return typeof(NumericRangeToObjectConverter);
			}
		}
		protected override IEnumerable<HiddenProperty> HiddenProperties
		{
			get
			{
				// The converter's collection is named by a string rather than a dependency
				// property field.
				yield return new HiddenProperty("RangeObjectMaps");
			}
		}
		protected override bool IsToolboxBrowsable
		{
			get
			{
				return false;
			}
		}
	}
}
