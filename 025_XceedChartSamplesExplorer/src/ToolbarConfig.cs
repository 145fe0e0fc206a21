namespace Xceed.Chart.Samples.Explorer
{
	// a class holding the configuration of the toolbar buttons.
	// each page can override the default configuration.
	class ToolbarConfig
	{
		/// <summary>
		/// Each flag decides whether its toolbar buttons are shown on a page.
		/// </summary>
		internal bool bLoadAndEdit; // New, Open, Edit
		internal bool bActiveChart; // Copy to Active Chart
		internal bool bSaveAndExport; // Save, Export
		internal bool bChangeDevice; // Rendering device
		internal bool bResizeChart; // Resize chart
		internal bool bResizeMargins; // Resize margins
		internal bool bBackgroundAndFrame; // Chart background & frame
		internal bool bInterctivity; // Interactivity
		/// <summary>
		/// Only matters for 3D charts.
		/// </summary>
		internal bool bCameraAndLights; // Camera and lights (3D charts)

		/// <summary>
		/// Pages start from these defaults and override single flags afterwards.
		/// </summary>
		internal ToolbarConfig()
		{
			// the default is for all buttons to be displayed, 
			// except LoadAndEdit and ActiveChart
			bLoadAndEdit = false;
			// Copy to Active Chart is hidden by default, together with New, Open and Edit.
			bActiveChart = false;
			bSaveAndExport = true;
			bChangeDevice = true;
			bResizeChart = true;
			bResizeMargins = true;
			bBackgroundAndFrame = true;
			bInterctivity = true;
			bCameraAndLights = true;
		}
	}
}
