/*
 * Runs ResXFileConverter against a fresh temporary folder that holds a Form1.resx naming an old
 * grid type. The constructor creates the folder and writes the resx, and Dispose deletes the
 * folder after each test, so every test starts from the same files. Each test writes a project
 * file in one of two formats and runs Convert. It then checks the resx text, the project text and
 * the status messages gathered from StatusChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ResourceUpdater;
using Xunit;

namespace ResourceUpdater.Tests
{
    public class ResXFileConverterTests : IDisposable
    {
        const string OldType = "Xceed.Grid.GridControl, Xceed.Grid, Version=3.0.100.0, Culture=neutral, PublicKeyToken=ba83ff368b7563c6";
        /// <summary>
        /// A new GUID per test instance gives each test its own folder, so tests never see each
        /// other's files.
        /// </summary>
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "resxconv" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every status string is kept in the order it was raised. The asserts check for exact
        /// whole strings with Assert.Contains.
        /// </summary>
        readonly List<string> m_status = new List<string>();

        public ResXFileConverterTests()
        {
            Directory.CreateDirectory(m_dir);
            File.WriteAllText(Path.Combine(m_dir, "Form1.resx"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><root><data name=\"grid1\" type=\"" + OldType + "\"><value>x</value></data></root>");
        }

        public void Dispose()
        {
            Directory.Delete(m_dir, true);
        }

        string WriteProject(string xml)
        {
            string fileName = Path.Combine(m_dir, "Sample.csproj");
            File.WriteAllText(fileName, xml);
            return fileName;
        }

        /// <summary>
        /// An MSBuild-style project with an old Xceed.Grid reference and Form1.resx as an embedded
        /// resource beside the project file. Both the reference and the resx are expected to
        /// change.
        /// </summary>
        const string VS2005Project = "<Project><ItemGroup><Reference Include=\"Xceed.Grid, Version=3.0.100.0, Culture=neutral\" /></ItemGroup>"
            + "<ItemGroup><EmbeddedResource Include=\"Form1.resx\" /></ItemGroup></Project>";

        /// <summary>
        /// The other project layout, which lists the resx as a File with BuildAction
        /// EmbeddedResource and has no reference entry. Only the resx is checked for it.
        /// </summary>
        const string VS2003Project = "<VisualStudioProject><CSHARP><Files><Include>"
            + "<File RelPath=\"Form1.resx\" BuildAction=\"EmbeddedResource\" /></Include></Files></CSHARP></VisualStudioProject>";

        // ConvertProject ends with a message box: close every open form as soon as the loop runs.
        void Convert(string projectFileName, bool simulate)
        {
            ResXFileConverter converter = new ResXFileConverter();
            converter.StatusChanged += (sender, e) => m_status.Add(e.Status);
            // A Windows Forms timer ticks only while a message loop runs, which here means while
            // the final message box is open.
            using (Timer closer = new Timer())
            {
                closer.Interval = 50;
                // ToArray copies the open forms first, because closing a form changes
                // Application.OpenForms during the loop.
                closer.Tick += (sender, e) => { foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Close(); };
                closer.Start();
                converter.ConvertProject(projectFileName, new[] { new ProductInfo("Grid", new[] { "Xceed.Grid" }, "3.5.200.0") }, simulate);
            }
        }

        string Resx
        {
            // The file is read again on each access, so the asserts see what the conversion left
            // on disk.
            get { return File.ReadAllText(Path.Combine(m_dir, "Form1.resx")); }
        }

        [Fact]
        public void ConvertUpdatesResxAndReferencesOfVS2005Project()
        {
            string project = WriteProject(VS2005Project);
            Convert(project, false);

            Assert.Contains("Version=3.5.200.0", Resx);
            Assert.Contains("Version=3.5.200.0", File.ReadAllText(project));
            Assert.Contains("Form1.resx, Updating ... Done", m_status);
        }

        [Fact]
        public void ConvertUpdatesResxOfVS2003Project()
        {
            Convert(WriteProject(VS2003Project), false);

            Assert.Contains("Version=3.5.200.0", Resx);
        }

        [Fact]
        public void SimulateReportsAndWritesNothing()
        {
            string project = WriteProject(VS2005Project);
            Convert(project, true);

            Assert.Contains("Version=3.0.100.0", Resx);
            // In simulate mode the project must come back exactly as written, character for
            // character.
            Assert.Equal(VS2005Project, File.ReadAllText(project));
            Assert.Contains("Form1.resx, To be updated", m_status);
        }

        [Fact]
        public void MissingResxIsReportedAsError()
        {
            File.Delete(Path.Combine(m_dir, "Form1.resx"));
            Convert(WriteProject(VS2005Project), false);

            Assert.Contains("Form1.resx, Error", m_status);
        }

        [Fact]
        public void UnknownProjectFormatConvertsNothing()
        {
            // A root that is neither known format raises no status at all and leaves the resx
            // unchanged.
            Convert(WriteProject("<Solution />"), false);

            Assert.Empty(m_status);
            Assert.Contains("Version=3.0.100.0", Resx);
        }

        [Fact]
        public void StatusListExtendsOrReplacesItsLastLine()
        {
            using (Form1 form = new Form1())
            {
                // Find searches nested controls too. Indexing [0] throws if no control has that
                // name.
                TextBox status = (TextBox)form.Controls.Find("txtConversionStatus", true)[0];
                // Traced from the expected text: a true flag adds a new line, and a false flag
                // replaces the last line. So Done replaces Updating, and Nothing to update
                // replaces Error. Each line is prefixed with a newline, which gives the leading
                // NewLine in the expected text.
                form.ResXFileConverter_StatusChanged(null, new StatusChangedEventArgs("App.csproj, Updating", true));
                form.ResXFileConverter_StatusChanged(null, new StatusChangedEventArgs("App.csproj, Updating ... Done", false));
                form.ResXFileConverter_StatusChanged(null, new StatusChangedEventArgs("Form1.resx, Error", true));
                form.ResXFileConverter_StatusChanged(null, new StatusChangedEventArgs("Other.resx, Nothing to update", false));

                Assert.Equal(Environment.NewLine + "App.csproj, Updating ... Done" + Environment.NewLine + "Other.resx, Nothing to update", status.Text);
            }
        }

        [Fact]
        public void GetVersionReadsTheVersionPart()
        {
            Assert.Equal("3.0.100.0", ResXFileConverter.GetVersion(OldType));
            // A type string without a Version part gives an empty string, not null.
            Assert.Equal(string.Empty, ResXFileConverter.GetVersion("Xceed.Grid"));
        }
    }
}
