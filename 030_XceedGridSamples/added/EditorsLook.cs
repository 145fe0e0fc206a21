namespace Xceed.Editors
{
  // GridReporting names the samples' common look (019 XceedUnifiedLook) under Xceed.Editors.
  public class XceedGroupBox : Xceed.Grid.Samples.XceedGroupBox { }
  public class XceedGridContainer : Xceed.Grid.Samples.XceedGridContainer { }
  public class XceedOptionsContainer : Xceed.Grid.Samples.XceedOptionsContainer { }
}
