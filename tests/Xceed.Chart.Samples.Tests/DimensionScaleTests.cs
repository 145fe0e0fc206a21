/*
 * Exercises the DimensionScaleUC sample without showing it. Load sets its chart field, then
 * invokes the private load handler by reflection so the chart is built as the sample builds it.
 * The tests change a private check box or combo found with Field, and check the chart's axes and
 * series. The control's change handlers run synchronously.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Xceed.Chart.Core;
using Xceed.Chart.Samples.Explorer.Axes.Scaling;
using Xunit;

namespace Xceed.Chart.Samples.Tests
{
  public class DimensionScaleTests
  {
    static T Field<T>( object o, string name )
    {
      // Reads a private instance field by name. A wrong name makes GetField return null, so the
      // call throws.
      return ( T )o.GetType().GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( o );
    }

    static DimensionScaleUC Load( ChartControl chartControl )
    {
      DimensionScaleUC sample = new DimensionScaleUC();
      // Must be set before the load handler runs, since the handler builds its series into this
      // chart.
      sample.m_ChartControl = chartControl;
      typeof( DimensionScaleUC ).GetMethod( "DimensionScaleUC_Load", BindingFlags.NonPublic | BindingFlags.Instance ).Invoke( sample, new object[] { sample, EventArgs.Empty } );
      return sample;
    }

    [Fact]
    public void CheckingBottomInverted_InvertsThePrimaryXRuler()
    {
      ChartControl chartControl = new ChartControl();
      DimensionScaleUC sample = Load( chartControl );
      Axis primaryX = chartControl.Charts[ 0 ].Axis( StandardAxis.PrimaryX );
      Assert.False( primaryX.Ruler.Inverted );

      Field<CheckBox>( sample, "BottomInverted" ).Checked = true;

      Assert.True( primaryX.Ruler.Inverted );
      // The depth ruler stays as it was, so the check box affects only the primary X axis.
      Assert.False( chartControl.Charts[ 0 ].Axis( StandardAxis.Depth ).Ruler.Inverted );
    }

    [Fact]
    public void ChoosingArea_ReplacesTheThreeBarSeries()
    {
      ChartControl chartControl = new ChartControl();
      DimensionScaleUC sample = Load( chartControl );
      Assert.All( chartControl.Charts[ 0 ].Series, s => Assert.IsType<BarSeries>( s ) );

      Field<ComboBox>( sample, "SeriesTypeCombo" ).SelectedIndex = 1;

      Assert.Equal( 3, chartControl.Charts[ 0 ].Series.Count );
      Assert.All( chartControl.Charts[ 0 ].Series, s => Assert.IsType<AreaSeries>( s ) );
      // The rebuilt third series keeps the name Series 3 and holds 5 values.
      Assert.Equal( "Series 3", chartControl.Charts[ 0 ].Series[ 2 ].Name );
      Assert.Equal( 5, chartControl.Charts[ 0 ].Series[ 2 ].Values.Count );
    }
  }
}
