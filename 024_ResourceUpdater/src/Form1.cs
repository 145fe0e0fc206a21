/*
 * Implements a Windows Forms tool that reads a C# or VB project file, finds which entries of a
 * fixed product table the project references, and runs a converter that updates the project for
 * the DLL versions the user chooses. Choosing a file calls LoadProductsFromProject, which picks a
 * parser by the XML root element and adds a checkbox, a label and a version text box for each
 * matched product, one to each of three panels. Update and Simulate validate the entered versions,
 * then ConvertProject gathers the checked rows and passes them to a ResXFileConverter created in a
 * separate AppDomain. That converter's StatusChanged events feed the status box. Version lookups
 * also run in short-lived AppDomains that are unloaded afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using System.Runtime.Remoting;

namespace ResourceUpdater
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button btnQuit;
		private System.Windows.Forms.Button btnConvert;
        private System.Windows.Forms.TextBox txtConversionStatus;
        private System.Windows.Forms.Label lblResXFiles;
		private System.Windows.Forms.Button btnProjectFileName;
        private System.Windows.Forms.TextBox txtProjectFileName;
        private System.Windows.Forms.Panel pnlProject;
        private System.Windows.Forms.Panel pnlProducts;
        private System.Windows.Forms.Label lblNewVersionTitle;
        private System.Windows.Forms.Label lblProductTitle;
        /// <summary>
        /// pnlChkbox, pnlProduct and pnlNewVersion hold one row of controls per matched product.
        /// AddProduct fills all three together, so a product's checkbox, label and text box share
        /// the same index in their panel's Controls collection, and later code relies on that.
        /// </summary>
        private System.Windows.Forms.Panel pnlProduct;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.CheckBox chkBackup;
		private System.Windows.Forms.Label lblUpdate;
        private System.Windows.Forms.Panel pnlChkbox;
        private System.Windows.Forms.Button btnSimulate;
        private System.Windows.Forms.Panel pnlNewVersion;

        /// <summary>
        /// Table of known products, filled by the static constructor. The integer Tag on each
        /// generated checkbox and text box is an index into this array, and Assemblies[0] of an
        /// entry is the name used to probe installed versions.
        /// </summary>
        private static ProductInfo[] Products;
        /// <summary>
        /// Non-null only while ConvertProject is running. btnQuit_Click reads it to abort the
        /// conversion in progress.
        /// </summary>
        private ResXFileConverter m_resXFileConverter;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        /// <summary>
        /// True between the start and the finally block of an Update or Simulate run. While it is
        /// set, the Quit button (relabelled Abort) aborts the conversion instead of closing the
        /// form.
        /// </summary>
        private bool m_processing = false;

        //***********************************
        // Non-resource code

		public Form1()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit Dispose, not when called from a
			// finalizer.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
			this.pnlProject = new System.Windows.Forms.Panel();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnProjectFileName = new System.Windows.Forms.Button();
			this.txtProjectFileName = new System.Windows.Forms.TextBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.btnSimulate = new System.Windows.Forms.Button();
			this.chkBackup = new System.Windows.Forms.CheckBox();
			this.btnQuit = new System.Windows.Forms.Button();
			this.btnConvert = new System.Windows.Forms.Button();
			this.txtConversionStatus = new System.Windows.Forms.TextBox();
            this.lblResXFiles = new System.Windows.Forms.Label();
            this.pnlProducts = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblUpdate = new System.Windows.Forms.Label();
            this.pnlChkbox = new System.Windows.Forms.Panel();
            this.lblProductTitle = new System.Windows.Forms.Label();
            this.lblNewVersionTitle = new System.Windows.Forms.Label();
            this.pnlProduct = new System.Windows.Forms.Panel();
            this.pnlNewVersion = new System.Windows.Forms.Panel();
            this.pnlProject.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pnlProducts.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            //
            // pnlProject
            //
            this.pnlProject.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                     this.groupBox2});
            this.pnlProject.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlProject.Name = "pnlProject";
            this.pnlProject.Size = new System.Drawing.Size(552, 56);
            this.pnlProject.TabIndex = 0;
            //
            // groupBox2
            //
            this.groupBox2.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.btnProjectFileName,
                                                                                    this.txtProjectFileName});
            this.groupBox2.Location = new System.Drawing.Point(8, 8);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(536, 48);
            this.groupBox2.TabIndex = 100;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Select VS.NET project file";
            //
            // btnProjectFileName
            //
            this.btnProjectFileName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnProjectFileName.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnProjectFileName.Location = new System.Drawing.Point(456, 19);
            this.btnProjectFileName.Name = "btnProjectFileName";
            this.btnProjectFileName.Size = new System.Drawing.Size(72, 20);
            this.btnProjectFileName.TabIndex = 1;
            this.btnProjectFileName.Text = "Browse...";
            this.btnProjectFileName.Click += new System.EventHandler(this.btnProjectFileName_Click);
            //
            // txtProjectFileName
            //
            this.txtProjectFileName.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.txtProjectFileName.Location = new System.Drawing.Point(8, 16);
            this.txtProjectFileName.Name = "txtProjectFileName";
            this.txtProjectFileName.ReadOnly = true;
            this.txtProjectFileName.Size = new System.Drawing.Size(440, 21);
            this.txtProjectFileName.TabIndex = 0;
            this.txtProjectFileName.TabStop = false;
            this.txtProjectFileName.Text = "";
            //
            // panel2
            //
            this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.btnSimulate,
                                                                                 this.chkBackup,
                                                                                 this.btnQuit,
                                                                                 this.btnConvert,
                                                                                 this.txtConversionStatus,
                                                                                 this.lblResXFiles});
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(0, 128);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(552, 198);
            this.panel2.TabIndex = 2;
            //
            // btnSimulate
            //
            this.btnSimulate.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnSimulate.Enabled = false;
            this.btnSimulate.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnSimulate.Location = new System.Drawing.Point(288, 32);
            this.btnSimulate.Name = "btnSimulate";
            this.btnSimulate.Size = new System.Drawing.Size(80, 20);
            this.btnSimulate.TabIndex = 9;
            this.btnSimulate.Text = "&Simulate";
            this.btnSimulate.Click += new System.EventHandler(this.btnSimulate_Click);
            //
            // chkBackup
            //
            this.chkBackup.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.chkBackup.Location = new System.Drawing.Point(8, 6);
            this.chkBackup.Name = "chkBackup";
            this.chkBackup.Size = new System.Drawing.Size(360, 16);
            this.chkBackup.TabIndex = 0;
            this.chkBackup.Text = "I have made a backup copy of my entire project";
            this.chkBackup.CheckedChanged += new System.EventHandler(this.chkBackup_CheckedChanged);
            //
            // btnQuit
            //
            this.btnQuit.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnQuit.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnQuit.Location = new System.Drawing.Point(464, 32);
            this.btnQuit.Name = "btnQuit";
            this.btnQuit.Size = new System.Drawing.Size(80, 20);
            this.btnQuit.TabIndex = 2;
            this.btnQuit.Text = "&Quit";
            this.btnQuit.Click += new System.EventHandler(this.btnQuit_Click);
            //
            // btnConvert
            //
            this.btnConvert.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnConvert.Enabled = false;
            this.btnConvert.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.btnConvert.Location = new System.Drawing.Point(376, 32);
            this.btnConvert.Name = "btnConvert";
            this.btnConvert.Size = new System.Drawing.Size(80, 20);
            this.btnConvert.TabIndex = 1;
            this.btnConvert.Text = "&Update";
            this.btnConvert.Click += new System.EventHandler(this.btnConvert_Click);
            //
            // txtConversionStatus
            //
            this.txtConversionStatus.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.txtConversionStatus.Location = new System.Drawing.Point(8, 56);
            this.txtConversionStatus.Multiline = true;
            this.txtConversionStatus.Name = "txtConversionStatus";
            this.txtConversionStatus.ReadOnly = true;
            this.txtConversionStatus.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtConversionStatus.Size = new System.Drawing.Size(536, 134);
            this.txtConversionStatus.TabIndex = 3;
            this.txtConversionStatus.Text = "";
            this.txtConversionStatus.WordWrap = false;
            //
            // lblResXFiles
            //
            this.lblResXFiles.Location = new System.Drawing.Point(8, 40);
            this.lblResXFiles.Name = "lblResXFiles";
            this.lblResXFiles.Size = new System.Drawing.Size(128, 16);
            this.lblResXFiles.TabIndex = 8;
            this.lblResXFiles.Text = "Status :";
            //
            // pnlProducts
            //
            this.pnlProducts.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                      this.groupBox1});
            this.pnlProducts.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlProducts.Location = new System.Drawing.Point(0, 56);
            this.pnlProducts.Name = "pnlProducts";
            this.pnlProducts.Size = new System.Drawing.Size(552, 72);
            this.pnlProducts.TabIndex = 1;
            //
            // groupBox1
            //
            this.groupBox1.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.groupBox1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                    this.lblUpdate,
                                                                                    this.pnlChkbox,
                                                                                    this.lblProductTitle,
                                                                                    this.lblNewVersionTitle,
                                                                                    this.pnlProduct,
                                                                                    this.pnlNewVersion});
            this.groupBox1.Location = new System.Drawing.Point(8, 8);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(536, 56);
            this.groupBox1.TabIndex = 16;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Make desired changes to DLL versions";
            //
            // lblUpdate
            //
            this.lblUpdate.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblUpdate.Location = new System.Drawing.Point(8, 24);
            this.lblUpdate.Name = "lblUpdate";
            this.lblUpdate.Size = new System.Drawing.Size(48, 16);
            this.lblUpdate.TabIndex = 17;
            this.lblUpdate.Text = "Include";
            //
            // pnlChkbox
            //
            this.pnlChkbox.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.pnlChkbox.Location = new System.Drawing.Point(16, 43);
            this.pnlChkbox.Name = "pnlChkbox";
            this.pnlChkbox.Size = new System.Drawing.Size(24, 5);
            this.pnlChkbox.TabIndex = 2;
            //
            // lblProductTitle
            //
            this.lblProductTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblProductTitle.Location = new System.Drawing.Point(56, 24);
            this.lblProductTitle.Name = "lblProductTitle";
            this.lblProductTitle.Size = new System.Drawing.Size(248, 16);
            this.lblProductTitle.TabIndex = 14;
            this.lblProductTitle.Text = "Xceed product";
            //
            // lblNewVersionTitle
            //
            this.lblNewVersionTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Underline, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblNewVersionTitle.Location = new System.Drawing.Point(312, 24);
            this.lblNewVersionTitle.Name = "lblNewVersionTitle";
            this.lblNewVersionTitle.Size = new System.Drawing.Size(104, 16);
            this.lblNewVersionTitle.TabIndex = 15;
            this.lblNewVersionTitle.Text = "New DLL version";
            //
            // pnlProduct
            //
            this.pnlProduct.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.pnlProduct.Location = new System.Drawing.Point(56, 43);
            this.pnlProduct.Name = "pnlProduct";
            this.pnlProduct.Size = new System.Drawing.Size(256, 5);
            this.pnlProduct.TabIndex = 1;
            //
            // pnlNewVersion
            //
            this.pnlNewVersion.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
            this.pnlNewVersion.Location = new System.Drawing.Point(312, 43);
            this.pnlNewVersion.Name = "pnlNewVersion";
            this.pnlNewVersion.Size = new System.Drawing.Size(104, 5);
            this.pnlNewVersion.TabIndex = 3;
            //
            // Form1
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(552, 326);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.panel2,
                                                                          this.pnlProducts,
                                                                          this.pnlProject});
            this.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(560, 360);
            this.Name = "Form1";
            this.Text = "Xceed Ressource Updater for .NET";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.pnlProject.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.pnlProducts.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
       
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		private static void Main()
		{
            // Visual styles must be enabled before any form is created for them to take effect.
            Application.EnableVisualStyles();
            Application.Run(new Form1());
 		}

		private void Form1_Load(object sender, System.EventArgs e)
		{
		}

		private void btnProjectFileName_Click(object sender, System.EventArgs e)
		{
			// Open file dialog box
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.CheckFileExists = true;
			dlg.CheckPathExists = true;
			dlg.DefaultExt = "csproj";
		    // Starts the dialog on the previously chosen project, if any.
		    dlg.FileName = txtProjectFileName.Text;
			dlg.Filter = "All project files (*.csproj,*.vbproj)|*.csproj;*.vbproj|C# project files (*.csproj)|*.csproj|VB project files(*.vbproj)|*.vbproj|All files (*.*)|*.*";
			dlg.FilterIndex = 0;
			dlg.ValidateNames = true;
            dlg.Title = "Select project file";
			dlg.Multiselect = false;

			if (dlg.ShowDialog() == DialogResult.OK)
			{
                string projectFileName = dlg.FileName;

                // This call clears and rebuilds the product rows even if no product is found, so
                // the panels are emptied before the result is known.
                bool productFound = LoadProductsFromProject(projectFileName);

                if (productFound)
                {
                    // The path is stored only when at least one product matched. The conversion
                    // methods later read the project path back from this text box.
                    this.txtProjectFileName.Text = projectFileName;
                    UpdateConvertBtnState();
                }
                else
                {
                    MessageBox.Show("Project '" + projectFileName + "' does not contain any xceed component that need to be updated.", "Validation error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
			}						
		}

		private void btnQuit_Click(object sender, System.EventArgs e)
		{
            // While a conversion runs, this button is relabelled Abort and stops the converter
            // rather than closing the form.
            if(m_processing == true)
            {
                if(m_resXFileConverter != null)
                {
                    m_resXFileConverter.Abort();
                }
            }
            else
            {
                this.Close();
            }
		}

		private void btnConvert_Click(object sender, System.EventArgs e)
		{
            if(ValidateContent() == false)
            {
                return;
            }
            
            // Saves the current caption so the finally block can restore it after the button was
            // relabelled Abort.
            string strQuitText = this.btnQuit.Text;

			// Every input control is disabled for the run so the rows and the path cannot change
			// while ConvertProject reads them. Refresh repaints now, because the conversion runs
			// on this thread before control returns to the message loop.
			m_processing = true;
            this.chkBackup.Enabled = false;
			this.btnConvert.Enabled = false;
            this.btnSimulate.Enabled = false;
            this.txtProjectFileName.Enabled = false;
            this.btnProjectFileName.Enabled = false;
            this.pnlNewVersion.Enabled = false;
            this.pnlChkbox.Enabled = false;
            this.btnQuit.Text = "&Abort";
            this.Refresh();

            try
            {
                // The false argument requests a real update rather than a simulation.
                ConvertProject(this.txtProjectFileName.Text, false);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Error during conversion.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // The finally block restores the controls even when the conversion throws. The
                // Update and Simulate enabled states are then recomputed from the checkboxes
                // rather than simply turned back on.
                m_processing = false;
                this.btnQuit.Text = strQuitText;
                this.txtProjectFileName.Enabled = true;
                this.btnProjectFileName.Enabled = true;
                this.pnlNewVersion.Enabled = true;
                this.pnlChkbox.Enabled = true;
                this.chkBackup.Enabled = true;
                UpdateConvertBtnState();
            }
		}              

        private void btnSimulate_Click(object sender, System.EventArgs e)
        {
            if(ValidateContent() == false)
            {
                return;
            }

            // Unlike the Update handler, this path leaves the backup checkbox enabled, because a
            // simulation is allowed without it (see UpdateConvertBtnState).
            string strQuitText = this.btnQuit.Text;

            m_processing = true;            
            this.btnConvert.Enabled = false;
            this.btnSimulate.Enabled = false;
            this.txtProjectFileName.Enabled = false;
            this.btnProjectFileName.Enabled = false;
            this.pnlNewVersion.Enabled = false;
            this.pnlChkbox.Enabled = false;
            this.btnQuit.Text = "&Abort";
            this.Refresh();

            try
            {
                // The true argument runs the converter in simulation mode.
                ConvertProject(this.txtProjectFileName.Text, true);
            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message, "Error during conversion.", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                m_processing = false;
                this.btnQuit.Text = strQuitText;
                this.txtProjectFileName.Enabled = true;
                this.btnProjectFileName.Enabled = true;
                this.pnlNewVersion.Enabled = true;
                this.pnlChkbox.Enabled = true;
                UpdateConvertBtnState();
            }
        }

        private void chkBackup_CheckedChanged(object sender, System.EventArgs e)
        {
            // The backup checkbox gates only the Update button, so its state is re-evaluated
            // whenever the box changes.
            UpdateConvertBtnState();
        }

        // Delegate used to export current status to the parent
        public void ResXFileConverter_StatusChanged(object sender, StatusChangedEventArgs e)
        {            
            // A new status starts a new line. Any other status replaces the last line of the box,
            // so progress for one step can be rewritten in place.
            if(e.NewStatus == true)
            {
                int intLength = this.txtConversionStatus.Text.Length;

                this.txtConversionStatus.AppendText(Environment.NewLine);
                this.txtConversionStatus.AppendText(e.Status);
                // Places the caret at the start of the line just added and scrolls it into view.
                // For example, if the box held 40 characters, the caret goes to 40 plus the
                // newline length.
                this.txtConversionStatus.SelectionStart = intLength + Environment.NewLine.Length;
                this.txtConversionStatus.SelectionLength = 0;
                this.txtConversionStatus.ScrollToCaret();
            }
            else
            {
                string strConversionStatus = this.txtConversionStatus.Text;
                // Every new-status line is appended after a newline, so the last newline marks the
                // start of the line currently being updated.
                int intLastReturn = strConversionStatus.LastIndexOf(Environment.NewLine);

                if(intLastReturn == -1)
                {
                    intLastReturn = 0;
                }                

                // If the new text extends the current last line, only the missing tail is
                // appended. For example, a last line of "Copying a.resx" and a status of "Copying
                // a.resx... done" appends just "... done". Otherwise the whole last line is
                // replaced by rebuilding the text.
                if(e.Status.StartsWith(strConversionStatus.Substring(intLastReturn + Environment.NewLine.Length)) == true)
                {
                    // Length of the current last line. It is used to skip that prefix of e.Status.
                    int intLength = strConversionStatus.Length - intLastReturn - Environment.NewLine.Length;

                    this.txtConversionStatus.AppendText(e.Status.Substring(intLength));
                }
                else
                {
                    this.txtConversionStatus.Text = strConversionStatus.Substring(0, intLastReturn + Environment.NewLine.Length) + e.Status;
                }

                // Moves the caret to the start of the updated line and scrolls to it.
                this.txtConversionStatus.SelectionStart = intLastReturn + Environment.NewLine.Length;
                this.txtConversionStatus.SelectionLength = 0;
                this.txtConversionStatus.ScrollToCaret();
            }            
        }

		//***********************************
		// private methods

        private bool ValidateContent()
        {
            // Checks that a project was chosen, then checks each version text box in row order.
            // The first failing box gets focus, and the method stops at the first problem.
            if(this.txtProjectFileName.Text == string.Empty)
            {
                // Project file field must be filled
                MessageBox.Show("A project file must be entered.", "Required field", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            // Each control in pnlNewVersion is a TextBox created by AddProduct, so the cast in
            // foreach holds.
            foreach(TextBox textBox in this.pnlNewVersion.Controls)
            {
                string strVersion = textBox.Text;
                int intIndex;

                if(strVersion.Trim() == string.Empty)
                {
                    MessageBox.Show("A version must be entered.", "Required field", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBox.Focus();
                    return false;
                }

                // VersionIsValid shows its own error message, so none is shown here.
                if(VersionIsValid(strVersion) == false)
                {
                    textBox.Focus();
                    return false;
                }

                // The Tag maps the text box back to its Products entry. Only the product's first
                // assembly name is checked for the entered version.
                intIndex = (int)textBox.Tag;
                if(VersionIsInstalled(Products[intIndex].Assemblies[0], strVersion) == false)
                {
                    MessageBox.Show("Version '" + strVersion + "' of '" + Products[intIndex].Description + "' is not installed.", "Validation error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    textBox.Focus();
                    return false;
                }
            }
            return true;
        }

		private bool LoadProductsFromProject(string projectFileName)
		{
			XmlDocument rootNode = new XmlDocument();
			// A null resolver keeps Load from fetching any external DTDs or entities the project
			// file refers to.
			rootNode.XmlResolver = null;
			
			// Clears every existing row and the status before parsing, so a new file never merges
			// with the products of the previous one.
			this.txtConversionStatus.Clear();
			this.pnlProduct.Controls.Clear();
			this.pnlNewVersion.Controls.Clear();
			this.pnlChkbox.Controls.Clear();
			// Shrinks the form and the products panel by the current height of the row panel. This
			// undoes the growth that earlier AddProduct calls added, because that panel is
			// anchored to the bottom and grew with them.
			this.Height -= this.pnlProduct.Height;
			this.pnlProducts.Height -= this.pnlProduct.Height;

			try
			{
				string projectFilePath = Path.GetDirectoryName(projectFileName);				

				rootNode.Load(projectFileName);

				bool projectFound = false;
				// Scans the document's top-level nodes and stops at the first element named
				// VisualStudioProject or Project (compared case-insensitively). That element
				// decides which of the two reference layouts is parsed.
				for(int i = 0 ; ((! projectFound) && (i < rootNode.ChildNodes.Count)) ; i++)
				{
					XmlNode xmlNodeProject = rootNode.ChildNodes[i];

					if(xmlNodeProject.Name.ToUpper().Equals("VISUALSTUDIOPROJECT"))
					{
						projectFound = true;
						LoadProductsForVS2003Project(xmlNodeProject);
					}
					else if(xmlNodeProject.Name.ToUpper().Equals("PROJECT"))
					{
						projectFound = true;
						LoadProductsForVS2005Project(xmlNodeProject);
					}
				}

				if(! projectFound)
				{
					throw new Exception("Invalid project file format : '" + projectFileName + "'");
				}
			}
			catch(Exception ex)
			{
				// Load and format errors are shown here rather than thrown. Any rows added before
				// the error still count toward the result.
				MessageBox.Show(ex.Message, "Error reading project file", MessageBoxButtons.OK, MessageBoxIcon.Error);
			}

			// Success means at least one product row was added, whether or not an error occurred.
			return ! (this.pnlProduct.Controls.Count == 0);
		}

        private void LoadProductsForVS2003Project(XmlNode rootNode)
        {
            XmlNode projectReferences = null;

            // Handles the XML layout whose root has exactly one child element. The reference list
            // is read from that child's BUILD then REFERENCES nodes, and if either is missing, no
            // products are added.
            if(rootNode.ChildNodes.Count == 1)
            {
                // VS.NET project file
                XmlNode xmlNodeSettings = ResXFileConverter.GetXmlNode(rootNode.ChildNodes[0].ChildNodes, "BUILD");

                if(xmlNodeSettings != null)
                {
                    projectReferences = ResXFileConverter.GetXmlNode(xmlNodeSettings.ChildNodes, "REFERENCES");
                }
            }

            if(projectReferences != null)
            {
                foreach (XmlNode reference in projectReferences.ChildNodes)
                {
                    if ((reference.Name.ToUpper() == "REFERENCE") && (reference.Attributes != null))
                    {
                        // In this layout the attribute value is the assembly name alone, so only
                        // surrounding whitespace is trimmed.
                        XmlAttribute xmlAttrInclude = ResXFileConverter.GetXmlAttribute(reference.Attributes, "ASSEMBLYNAME");

                        if (xmlAttrInclude != null)
                        {
                            string searchAssembly = xmlAttrInclude.Value.Trim();

                            int foundProduct = 0;
                            bool productFound = false;
                            // The first product whose assembly list contains the name wins, and
                            // foundProduct keeps that index after the break.
                            for (foundProduct = 0; foundProduct < Products.Length; foundProduct++)
                            {
                                int foundAssembly = FindAssembly(Products[foundProduct].Assemblies, searchAssembly);
                                if (foundAssembly != -1)
                                {
                                    productFound = true;
                                    break;
                                }
                            }
                            if (productFound)
                            {
                                bool alreadyAdded = false;
                                // Skips a product that already has a row, because several of its
                                // assemblies may be referenced by the same project.
                                foreach (TextBox txtVersion in this.pnlNewVersion.Controls)
                                {
                                    if ((int)txtVersion.Tag == foundProduct)
                                    {
                                        alreadyAdded = true;
                                        break;
                                    }
                                }
                                if (!alreadyAdded)
                                {
                                    AddProduct(foundProduct);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the index of the first name that matches case-insensitively, or -1 when none
        /// matches or the array is empty.
        /// </summary>
        private int FindAssembly(string[] assemblies, string searchAssembly)
        {
            for (int index = 0; index < assemblies.Length; index++)
            {
                if (String.Compare(assemblies[index], searchAssembly, true) == 0)
                {
                    return index;
                }
            }
            return -1;
        }

        private void LoadProductsForVS2005Project(XmlNode rootNode)
        {
            // Handles the layout where references are Reference elements inside ItemGroup children
            // of the root, with the assembly named by the Include attribute.
            foreach(XmlNode itemGroup in rootNode.ChildNodes)
            {
                if(itemGroup.Name.ToUpper() == "ITEMGROUP")
                {
                    foreach(XmlNode reference in itemGroup.ChildNodes)
                    {
                        if((reference.Name.ToUpper() == "REFERENCE") && (reference.Attributes != null))
                        {
                            XmlAttribute xmlAttrInclude = ResXFileConverter.GetXmlAttribute(reference.Attributes, "INCLUDE");

                            if(xmlAttrInclude != null)
                            {
                                string searchAssembly = xmlAttrInclude.Value;

                                int commaIndex = searchAssembly.IndexOf(",");

                                // A leading comma would leave an empty name, so that reference is
                                // skipped.
                                if(commaIndex != 0)
                                {
                                    if(commaIndex > 0)
                                    {
                                        searchAssembly = searchAssembly.Substring(0, commaIndex);
                                    }

                                    searchAssembly = searchAssembly.Trim();

                                    int foundProduct = 0;
                                    bool productFound = false;
                                    for(foundProduct = 0 ; foundProduct < Products.Length ; foundProduct++)
                                    {
                                        int foundAssembly = FindAssembly(Products[foundProduct].Assemblies, searchAssembly);
                                        if(foundAssembly != -1)
                                        {
                                            productFound = true;
                                            break;
                                        }
                                    }

                                    if(productFound)
                                    {
                                        bool alreadyAdded = false;
                                        foreach(TextBox txtVersion in this.pnlNewVersion.Controls)
                                        {
                                            if((int)txtVersion.Tag == foundProduct)
                                            {
                                                alreadyAdded = true;
                                                break;
                                            }
                                        }
                                        if(! alreadyAdded)
                                        {
                                            AddProduct(foundProduct);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Appends one row for a product to the three row panels. Each row sits just below the
        /// current panel height, and the form and products panel then grow by the row's height. For
        /// example, with the row panels 5 high and a text box 21 high, the box goes at y=7 with its
        /// bottom at 28, the form grows by 28 - 5 + 2 = 25, and the anchored row panels become 30
        /// high, so the next row goes at y=32.
        /// </summary>
        private void AddProduct(int productID)
        {
            // Add new textbox for new version
            TextBox newText = new TextBox();
            newText.Tag = productID;
            // Pre-fills the newest installed version found for the product's first assembly.
            newText.Text = GetLastVersion(Products[productID].Assemblies[0]);
            newText.Parent = this.pnlNewVersion;
            newText.Width = 80;
            newText.Height = newText.PreferredHeight;
            newText.Location = new Point(0, (this.pnlNewVersion.Height + 2));
            newText.Visible = true;

            // Add checkbox
            CheckBox newCheck = new CheckBox();
            // New rows start included. The handler keeps the label and text box enabled state in
            // step with this checkbox.
            newCheck.Tag = productID;
            newCheck.Checked = true;
            newCheck.Parent = this.pnlChkbox;
            newCheck.Width = 16;
            newCheck.Height = newText.Height;
            // The checkbox and label reuse the text box's position so all three line up in their
            // panels. The label moves down 2 pixels.
            newCheck.Location = newText.Location;
            newCheck.Visible = true;
            newCheck.CheckStateChanged += new EventHandler(this.ChkUpdate_CheckStateChanged);

            // Add label for product
            Label newLabel = new Label();
            newLabel.Text = Products[productID].Description;
            newLabel.Parent = this.pnlProduct;
            newLabel.Width = this.pnlProduct.Width;
            newLabel.Height = newText.Height;
            newLabel.Location = newText.Location;
            newLabel.Top += 2;
            newLabel.Visible = true;

            // Adjust dialog box dimensions
            this.Height = this.Height + (newText.Bottom - this.pnlNewVersion.Height + 2);
            this.pnlProducts.Height = this.pnlProducts.Height + (newText.Bottom - this.pnlNewVersion.Height + 2);
        }

        private string GetLastVersion(String assemblyName)
        {
            // Builds an assembly display name with a neutral culture and a fixed public key token,
            // but no version.
            string fullAssemblyName = assemblyName + ", Culture=neutral, PublicKeyToken=ba83ff368b7563c6";

            // The lookup runs in a temporary AppDomain so that any assembly loaded while probing
            // can be released by unloading the domain. The finally block unloads it even if the
            // lookup throws.
            AppDomain loaderAppDomain = AppDomain.CreateDomain("XceedTempDomain");
            AssemblyLoader assemblyLoader = null;

            try
            {
                // Create an AssemblyLoader Object inside the new domain.
                ObjectHandle handle = loaderAppDomain.CreateInstance(System.Reflection.Assembly.GetAssembly(typeof(AssemblyLoader)).FullName, typeof(AssemblyLoader).FullName);
                // Obtain a reference for the AssemblyLoader object.
                assemblyLoader = handle.Unwrap() as AssemblyLoader;

                // Return the version of the most recent assembly.
                return assemblyLoader.GetLastVersion(fullAssemblyName);
            }
            finally
            {
                assemblyLoader = null;
                AppDomain.Unload(loaderAppDomain);
            }
        }

        private bool VersionIsInstalled(string assemblyName, string version)
        {
            // Same display name as in GetLastVersion, but with the requested version, so the check
            // targets that exact version.
            string fullAssemblyName = assemblyName + ", Version=" + version + ", Culture=neutral, PublicKeyToken=ba83ff368b7563c6";

            // Uses the same temporary-domain pattern as GetLastVersion, and the domain is unloaded
            // in the finally block whatever the result.
            AppDomain loaderAppDomain = AppDomain.CreateDomain("XceedTempDomain");
            AssemblyLoader assemblyLoader = null;

            try
            {
                // Create an AssemblyLoader Object inside the new domain.
                ObjectHandle handle = loaderAppDomain.CreateInstance(System.Reflection.Assembly.GetAssembly(typeof(AssemblyLoader)).FullName, typeof(AssemblyLoader).FullName);
                // Obtain a reference for the AssemblyLoader object.
                assemblyLoader = handle.Unwrap() as AssemblyLoader;

                // Return whether the requested version is installed.
                return assemblyLoader.VersionIsInstalled(fullAssemblyName);
            }
            finally
            {
                assemblyLoader = null;
                AppDomain.Unload(loaderAppDomain);
            }
        }

        private void ConvertProject(string projectFileName, bool simulate)
		{
            this.txtConversionStatus.Clear();

            // The row panels are parallel. The checkbox at an index belongs to the text box at the
            // same index, and that text box's Tag gives the Products entry.
            int nbProducts = this.pnlNewVersion.Controls.Count;

            ProductInfo[] productsToConvert = new ProductInfo[nbProducts];

            int nbProductsToConvert = 0;

            for(int index = 0 ; index < nbProducts ; index++)
            {
                // Read products where check is on
                if(((CheckBox)this.pnlChkbox.Controls[index]).Checked == true)
                {
                    // Copies the table entry through the ProductInfo constructor so the user's
                    // version is set on the copy rather than on the static Products entry.
                    productsToConvert[nbProductsToConvert] = new ProductInfo(Products[((int)this.pnlNewVersion.Controls[index].Tag)]);
                    productsToConvert[nbProductsToConvert].Version = this.pnlNewVersion.Controls[index].Text;
                    nbProductsToConvert++;
                }
            }

            // Trims the array to the checked rows. For example, with 3 rows and 2 checked, the
            // converter receives a 2-element array with no null entries.
            if(nbProductsToConvert != nbProducts)
            {
                // Some products were ignored, need to resize array

                ProductInfo[] tempArray = new ProductInfo[nbProductsToConvert];
                Array.Copy(productsToConvert, 0, tempArray, 0, nbProductsToConvert);
                productsToConvert = tempArray;
            }

            // The converter lives in its own AppDomain, and the form works with it through the
            // unwrapped handle. Its StatusChanged events reach ResXFileConverter_StatusChanged on
            // this form.
            AppDomain converterAppDomain = AppDomain.CreateDomain("XceedResXDomain");

            try
            {
                // Create a ResXFileConverter Object in new domain.
                ObjectHandle handle = converterAppDomain.CreateInstance(System.Reflection.Assembly.GetAssembly(typeof(ResXFileConverter)).FullName, typeof(ResXFileConverter).FullName);
                // Obtain a reference for the ResXFileConverter object.
                m_resXFileConverter = handle.Unwrap() as ResXFileConverter;

                m_resXFileConverter.StatusChanged += new StatusChangedEventHandler(ResXFileConverter_StatusChanged);

                m_resXFileConverter.ConvertProject(projectFileName, productsToConvert, simulate);
            }
            finally
            {
                // Unsubscribes before the domain is unloaded and clears the field so the Quit
                // button stops treating it as abortable. The domain is unloaded even when
                // ConvertProject throws.
                if(m_resXFileConverter != null)
                {
                    m_resXFileConverter.StatusChanged -= new StatusChangedEventHandler(ResXFileConverter_StatusChanged);
                    m_resXFileConverter = null;
                }

                AppDomain.Unload(converterAppDomain);
            }
		}

        private bool VersionIsValid(string version)
        {
            string errorMessage = string.Empty;

            try
            {
                Version checkVersion = new Version(version);
                if (checkVersion.Build == -1 || checkVersion.Major == -1 || checkVersion.Minor == -1 || checkVersion.Revision == -1)
                {
                    errorMessage = "All parts of the version must be specified.";
                }
            }
            catch (Exception v)
            {
                errorMessage = v.Message;
            }

            if(errorMessage == string.Empty)
            {
                return true;
            }
            else
            {
                // Builds the sample text from a real Version so it shows the expected four-part
                // format.
                MessageBox.Show("Invalid DLL version : " + errorMessage + "\n\n" + "Here is an example of what it should look like : " + new Version(2, 1, 100, 0).ToString(), "Validation error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        /// <summary>
        /// Simulate is enabled when at least one product row is checked. Update also requires the
        /// backup checkbox. With no rows, both stay disabled.
        /// </summary>
        private void UpdateConvertBtnState()
        {
            bool enabled = false;

            foreach(CheckBox check in this.pnlChkbox.Controls)
            {
                enabled = enabled || check.Checked;
            }

            this.btnSimulate.Enabled = enabled;
            enabled = enabled && this.chkBackup.Checked;
            this.btnConvert.Enabled = enabled;
        }

        private void ChkUpdate_CheckStateChanged(object sender, System.EventArgs e)
        {
            CheckBox checkBox = sender as CheckBox;
            // The checkbox's index in its panel locates the matching label and text box in the
            // parallel panels.
            int index = checkBox.Parent.Controls.IndexOf(checkBox);

            if (checkBox.Checked)
            {
                // Enable both product and version items
                this.pnlProduct.Controls[index].Enabled = true;
                this.pnlNewVersion.Controls[index].Enabled = true;
            }
            else
            {
                // Disable both product and version items
                this.pnlProduct.Controls[index].Enabled = false;
                this.pnlNewVersion.Controls[index].Enabled = false;
            }

            UpdateConvertBtnState();
        }

        /// <summary>
        /// Fills the product table once, before any form is created. Each entry holds a
        /// description, its assembly names (the first one is used for version probing) and an empty
        /// version that ConvertProject fills in on a copy.
        /// </summary>
        static Form1()
		{
			Products = new ProductInfo[8];
			Products[0] = new ProductInfo("Xceed Grid for .NET", new string[] {"Xceed.Grid", "Xceed.Grid.Design", "Xceed.Grid.UIStyle", "Xceed.Grid.Reporting"}, "");
			Products[1] = new ProductInfo("Xceed SmartUI for .NET", new string[] {"Xceed.SmartUI", "Xceed.SmartUI.Design", "Xceed.SmartUI.UIStyle", "Xceed.SmartUI.Controls"}, "");
			Products[2] = new ProductInfo("Xceed Chart for .NET", new string[] {"Xceed.Chart", "Xceed.Chart.Core", "Xceed.Chart.DataManipulation", "Xceed.Chart.GLCore", "Xceed.Chart.Server", "Xceed.Chart.Standard", "Xceed.Chart.Utilities"}, "");
            Products[3] = new ProductInfo("Xceed Chart for ASP.NET", new string[] { "Xceed.Chart", "Xceed.Chart.Core", "Xceed.Chart.DataManipulation", "Xceed.Chart.GLCore", "Xceed.Chart.Server", "Xceed.Chart.Standard", "Xceed.Chart.Utilities" }, "");
			Products[4] = new ProductInfo("Xceed Input Validator for .NET", new string[] {"Xceed.Validation", "Xceed.Validation.Design"}, "");
			Products[5] = new ProductInfo("Xceed Editors for .NET", new string[] {"Xceed.Editors", "Xceed.Editors.Design"}, "");
			Products[6] = new ProductInfo("Xceed UI for .NET", new string[] {"Xceed.UI"}, "");
            Products[7] = new ProductInfo("Xceed Pdf for .NET", new string[] { "Xceed.Pdf" }, "");
        }
    }
}
