/*
 * Maps each theme color type to one color entry, filled through Add and read through the indexer.
 */
using System.Collections.Generic;

namespace Xceed.Wpf.DataGrid.Workbooks
{
  internal class WorkbookThemeColors
	{
    private Dictionary<ThemeColorType, WorkbookThemeColor> m_themeColors;

    internal WorkbookThemeColors()
		{
      m_themeColors = new Dictionary<ThemeColorType, WorkbookThemeColor>();
		}

    public WorkbookThemeColor this[ ThemeColorType themeColorType ]
		{
      get
			{
        WorkbookThemeColor result;
        if( m_themeColors.TryGetValue( themeColorType, out result ) == true )
				{
          return result;
				}

        // A missing type is treated as bad workbook data instead of returning null, so every type
        // looked up must have been added first.
        throw new System.IO.InvalidDataException( "Can't find themeColorType in current Workbook.Theme." );
			}
		}

    internal void Add( ThemeColorType themeColorType, System.Drawing.Color color )
		{
      // Dictionary.Add throws on a repeated key, so each theme color type can be added only once.
      m_themeColors.Add( themeColorType, new WorkbookThemeColor( themeColorType, color ) );
		}
	}
}
