/*
 * Rewrites assembly version numbers inside project files and their .resx resource files, so that
 * references to chosen assemblies name new versions. ConvertProject fills a static table from
 * assembly simple name to target version using the ProductInfo list. It then loads the project XML
 * and picks one of two converters by the root element's name; both pass the .resx items they find
 * to ConvertResX, which edits type strings, type-valued entries and binary-serialized values.
 * AssemblyResolver, ReplaceVersion's callers and the nested binder all read that one static table,
 * so it must be filled before any .resx is touched. Progress goes out through StatusChanged and
 * summaries through message boxes, while Abort sets a flag the loops poll after
 * Application.DoEvents; in simulate mode documents are edited in memory but never saved.
 */
using System;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace ResourceUpdater
{
    /// <summary>
    /// Carries one progress message for StatusChanged. Events flagged as new start an entry (a file
    /// name followed by a comma, or an indented error message), while the others repeat that
    /// entry's text with a result such as Done or Error appended.
    /// </summary>
    [Serializable]
    public class StatusChangedEventArgs : EventArgs
    {
        string m_status;    // Current status to be displayed
        /// <summary>
        /// True when the message begins a new entry; false when it restates the current entry with
        /// more text appended.
        /// </summary>
        bool m_newStatus;

        public StatusChangedEventArgs(string status, bool newStatus)
        {
            m_status = status;
            m_newStatus = newStatus;
        }

        public string Status
        {
            get
            {
                return m_status;
            }
        }

        public bool NewStatus
        {
            get
            {
                return m_newStatus;
            }
        }
    }
    public delegate void StatusChangedEventHandler(object sender, StatusChangedEventArgs e);


    /// <summary>
    /// Groups a set of assembly simple names with the one version they should all be moved to;
    /// ConvertProject reads only Assemblies and Version.
    /// </summary>
    [Serializable]
    public class ProductInfo
    {
        string m_description = string.Empty;
        string m_version = string.Empty;
        string[] m_assemblies = new string[0];

        public ProductInfo(string description, string[] assemblies, string version)
        {
            m_description = description;
            // The caller's array is stored by reference, so later changes to its elements show
            // through Assemblies.
            m_assemblies = assemblies;
            m_version = version;
        }

        /// <summary>
        /// Copies the three fields; the assembly array itself is shared with the template, not
        /// duplicated.
        /// </summary>
        public ProductInfo(ProductInfo template)
        {
            m_description = template.m_description;
            m_assemblies = template.m_assemblies;
            m_version = template.m_version;
        }

        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }

        public string Version
        {
            get
            {
                return m_version;
            }
            set
            {
                m_version = value;
            }
        }

        /// <summary>
        /// Each entry must be a plain simple name, because every lookup keys on the text before the
        /// first comma, trimmed.
        /// </summary>
        public string[] Assemblies
        {
            get
            {
                return m_assemblies;
            }
            set
            {
                m_assemblies = value;
            }
        }
    }

    /// <summary>
    /// Derives from MarshalByRefObject, so an instance can be called through a proxy from another
    /// application domain; the version table it works from is static and therefore shared by every
    /// instance in the domain.
    /// </summary>
    public class ResXFileConverter : MarshalByRefObject
    {
        #region [ Members ]
        /// <summary>
        /// Raised synchronously on the calling thread for each progress message; it stays null
        /// while no handler is attached, which OnStatusChanged checks.
        /// </summary>
        public event StatusChangedEventHandler StatusChanged = null;
        private static Hashtable m_loadedAssemblies = new Hashtable();
        /// <summary>
        /// Maps assembly simple name to target version string. It is static so the static
        /// AssemblyResolver and the nested binder, which have no converter instance, can read it;
        /// ConvertProject clears and refills it on every run.
        /// </summary>
        private static Hashtable m_newVersion = new Hashtable();
        /// <summary>
        /// Set by Abort and reset at the start of ConvertProject; the project loops check it after
        /// Application.DoEvents and turn it into an exception.
        /// </summary>
        private bool m_processAborted = false;
        #endregion

        #region [ Methods ]

        #region [ Static ]

        public static string AssemblyResolver(string oldAssemblyName)
        {
            int currentIndex = oldAssemblyName.IndexOf(",");
            // No comma means the whole string is taken as the simple name.
            if (currentIndex == -1)
                currentIndex = oldAssemblyName.Length;
            string AssemblyName = oldAssemblyName.Substring(0, currentIndex).Trim();
            string fixedPart = m_newVersion[AssemblyName] as string;
            if (null != fixedPart)
            {
                ReplaceVersion(ref oldAssemblyName, fixedPart);
            }
            return oldAssemblyName;
        }

        /// <summary>
        /// Used while deserializing binary resource values so that every type in the stream is
        /// looked up in the assembly version named by the table instead of the one recorded in the
        /// stream.
        /// </summary>
        private class DeserializationBinderToDesiredVersion : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type typeToBind = null;
                string newAssemblyName;
                newAssemblyName = AssemblyResolver(assemblyName);
                // Type.GetType returns null when it cannot find the type, and that null is handed
                // back to the formatter as is.
                typeToBind = Type.GetType(string.Format("{0}, {1}", typeName, newAssemblyName) );
                return typeToBind;
            }
        }

        /// <summary>
        /// Returns the first node whose upper-cased name equals nodeName, or null if none does.
        /// Callers must pass nodeName already in upper case; '#TEXT' matches a text node because
        /// its name is '#text'.
        /// </summary>
        public static XmlNode GetXmlNode(XmlNodeList xmlNodes, string nodeName)
        {
            foreach (XmlNode xmlNode in xmlNodes)
            {
                if (xmlNode.Name.ToUpper() == nodeName)
                    return xmlNode;
            }
            return null;
        }

        /// <summary>
        /// Same case-insensitive match as GetXmlNode, for attributes, with attributeName given in
        /// upper case; a null collection, which XmlNode.Attributes gives for non-element nodes,
        /// yields null.
        /// </summary>
        public static XmlAttribute GetXmlAttribute(XmlAttributeCollection xmlAttributes, string attributeName)
        {
            if (xmlAttributes == null)
            {
                return null;
            }

            foreach (XmlAttribute xmlAttribute in xmlAttributes)
            {
                if (xmlAttribute.Name.ToUpper() == attributeName)
                    return xmlAttribute;
            }

            return null;
        }

        public static string GetVersion(string typeName)
        {
            string versionSubString = "Version=";
            int currentIndex = typeName.IndexOf(versionSubString);
            // Only the spellings 'Version=' and 'version=' are recognised; the lower-case form is
            // tried only when the capitalised one is absent.
            if (currentIndex == -1)
            {
                versionSubString = "version=";
                currentIndex = typeName.IndexOf(versionSubString);
            }
            if (currentIndex != -1)
            {
                // endIndex is made to point at the last character of the value, either just before
                // the next comma or at the end of the string.
                int endIndex = typeName.IndexOf(",", currentIndex);
                if (endIndex == -1)
                    endIndex = typeName.Length - 1;
                else
                    endIndex = endIndex - 1;
                currentIndex = currentIndex + versionSubString.Length;
                return typeName.Substring(currentIndex, endIndex - currentIndex + 1);
            }
            // A string without a version token gives an empty string.
            return string.Empty;
        }
        #endregion

        public ResXFileConverter()
        {
        }

        /// <summary>
        /// Runs one conversion over a project file. The table is rebuilt before the try block, so
        /// an assembly name listed twice, in one product or across several, makes Hashtable.Add
        /// throw out of this method instead of being shown in a message box. Every later exception,
        /// including the abort exceptions the converters throw, is caught and shown as an error
        /// box.
        /// </summary>
        public void ConvertProject(string projectFileName, ProductInfo[] products, bool simulate)
        {
            // Clears state from any earlier run so a previous Abort or table does not carry over.
            m_processAborted = false;
            m_loadedAssemblies.Clear();
            m_newVersion.Clear();

            foreach (ProductInfo product in products)
            {
                foreach (string assemblyName in product.Assemblies)
                {
                    m_newVersion.Add(assemblyName, product.Version);
                }
            }

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external resources such as DTDs referenced by the project are not
            // fetched.
            xmlDoc.XmlResolver = null;
            try
            {
                string projectPath = Path.GetDirectoryName(projectFileName);
                xmlDoc.Load(projectFileName);
                bool rootWasFound = false;
                int i = 0;
                // Only top-level nodes are examined, so the XML declaration and comments before
                // the root are passed over; the loop stops at the first VisualStudioProject or
                // Project element.
                for (int j = xmlDoc.ChildNodes.Count; !rootWasFound && i < j; i++)
                {
                    XmlNode xmlNode = xmlDoc.ChildNodes[i];
                    if (xmlNode.Name.ToUpper().Equals("VISUALSTUDIOPROJECT"))
                    {
                        rootWasFound = true;
                        ConvertVS2003Project(projectFileName, projectPath, xmlNode, simulate);
                    }
                    else if (xmlNode.Name.ToUpper().Equals("PROJECT"))
                    {
                        rootWasFound = true;
                        ConvertVS2005Project(projectFileName, projectPath, xmlNode, simulate);
                    }
                }
                if (!rootWasFound)
                {
                    // Thrown inside the try, so it reaches the user through the same error box as
                    // a load failure.
                    throw new Exception("Invalid project file format : '" + projectFileName + "'");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error reading project file", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Walks every ItemGroup under the project root. Reference items get the version in their
        /// Include value rewritten in the in-memory document; any other item with an Include first
        /// closes out the pending reference work and then, if its path ends in .resx, goes to
        /// ConvertResX. A .resx failure is reported and counted without stopping the walk, while an
        /// abort throws out to ConvertProject before the summary box.
        /// </summary>
        public void ConvertVS2005Project(string projectFileName, string projectPath, XmlNode rootNode, bool simulate)
        {
            bool errorsFound = false;
            bool resxFound = false;
            bool isUpdated = false;
            string status = string.Empty;
            foreach (XmlNode itemGroupNode in rootNode.ChildNodes)
            {
                // Other children of the root are ignored.
                if (itemGroupNode.Name.ToUpper() == "ITEMGROUP")
                {
                    foreach (XmlNode xmlNode in itemGroupNode.ChildNodes)
                    {
                        // Non-element children have no attribute collection and are skipped.
                        if (xmlNode.Attributes != null)
                        {
                            XmlAttribute includeAttribute = GetXmlAttribute(xmlNode.Attributes, "INCLUDE");
                            if (includeAttribute != null)
                            {
                                if (xmlNode.Name.ToUpper() == "REFERENCE")
                                {
                                    string includeValue = includeAttribute.Value;
                                    string assemblyName = includeValue;
                                    int currentIndex = assemblyName.IndexOf(",");
                                    // The project file name opens a new status entry the first
                                    // time a reference is seen since status was last cleared, so
                                    // references that follow a .resx item start a fresh entry.
                                    if (status == string.Empty)
                                    {
                                        status = Path.GetFileName(projectFileName) + ", ";
                                        OnStatusChanged(new StatusChangedEventArgs(status, true));
                                    }
                                    if (currentIndex != 0)
                                    {
                                        if (currentIndex > 0)
                                            assemblyName = assemblyName.Substring(0, currentIndex);
                                        assemblyName = assemblyName.Trim();

                                        string fixedPart = m_newVersion[assemblyName] as string;
                                        if (null != fixedPart)
                                        {
                                            // 'Updating ... ' is appended to the entry only in a
                                            // real run; a simulation just records that something
                                            // would change.
                                            if (!isUpdated)
                                            {
                                                if (!simulate)
                                                {
                                                    status = status + "Updating ... ";
                                                    OnStatusChanged(new StatusChangedEventArgs(status, false));
                                                }
                                                isUpdated = true;
                                            }
                                            ReplaceVersion(ref includeValue, fixedPart);
                                            // Only the in-memory document changes here; it is
                                            // written to disk when the pending work is closed out.
                                            includeAttribute.Value = includeValue;
                                        }
                                    }
                                }
                                else
                                {
                                    // A non-reference item ends the current run of references:
                                    // pending edits are reported and, outside simulation, the
                                    // whole project document is saved now, so one project can be
                                    // saved several times in a pass.
                                    if (isUpdated)
                                    {
                                        if (simulate)
                                            OnStatusChanged(new StatusChangedEventArgs(status + "To be updated", false));
                                        else
                                        {
                                            OnStatusChanged(new StatusChangedEventArgs(status + "Done", false));
                                            rootNode.OwnerDocument.Save(projectFileName);
                                        }

                                        isUpdated = false;
                                    }
                                    else if (status != string.Empty)
                                        OnStatusChanged(new StatusChangedEventArgs(status + "Nothing to update", false));

                                    // Clearing status makes the next reference open a new project
                                    // entry.
                                    status = string.Empty;

                                    string fileName = includeAttribute.Value;
                                    if (fileName.ToUpper().EndsWith(".RESX"))
                                    {
                                        resxFound = true;
                                        string newStatus = fileName + ", ";
                                        OnStatusChanged(new StatusChangedEventArgs(newStatus, true));
                                        try
                                        {
                                            // The path is joined to the project directory with a
                                            // backslash, so the Include value is taken as relative
                                            // to the project.
                                            ConvertResX(projectPath + "\\" + fileName, newStatus, simulate);
                                        }
                                        catch (Exception ex)
                                        {
                                            // The failing file's entry ends with Error and its
                                            // message follows as an indented new entry; the walk
                                            // continues with the next item.
                                            errorsFound = true;
                                            OnStatusChanged(new StatusChangedEventArgs(newStatus + "Error", false));
                                            OnStatusChanged(new StatusChangedEventArgs("    " + ex.Message, true));
                                        }
                                    }

                                    // Pumps pending window messages so a UI call to Abort can run
                                    // mid-conversion; in this method that happens only after
                                    // non-reference items.
                                    Application.DoEvents();
                                    if (m_processAborted)
                                    {
                                        // The exception leaves the loops at once and skips the
                                        // summary boxes; ConvertProject catches it and shows its
                                        // message, and files already saved stay changed on disk.
                                        if (simulate)
                                            throw new Exception("Simulation aborted by user.");
                                        else
                                            throw new Exception("Update aborted by user.");
                                    }
                                }
                            }
                        }
                    }

                    // Closes out references at the end of an ItemGroup that no non-reference item
                    // followed, with the same report and save as above.
                    if (isUpdated)
                    {
                        if (simulate)
                            OnStatusChanged(new StatusChangedEventArgs(status + "To be updated", false));
                        else
                        {
                            OnStatusChanged(new StatusChangedEventArgs(status + "Done", false));
                            rootNode.OwnerDocument.Save(projectFileName);
                        }

                        isUpdated = false;
                    }
                    else if (status != string.Empty)
                        OnStatusChanged(new StatusChangedEventArgs(status + "Nothing to update", false));

                    status = string.Empty;
                }
            }

            // With no .resx items only this warning is shown, even if references were updated and
            // saved.
            if (!resxFound)
            {
                MessageBox.Show("No .resx files found in the project.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (errorsFound)
            {
                if (simulate)
                    MessageBox.Show("Simulation completed with some errors.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    MessageBox.Show("Update completed with some errors.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (simulate)
                MessageBox.Show("Simulation completed successfully.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show("Update completed successfully.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Handles the layout whose root has exactly one child element holding Files, then Include,
        /// then File entries. Only .resx files named by RelPath are converted and no references are
        /// edited; any other shape leaves fileGroupNode null, so the method ends with the no-.resx
        /// warning.
        /// </summary>
        public void ConvertVS2003Project(string projectFileName, string projectPath, XmlNode rootNode, bool simulate)
        {
            bool errorsFound = false;
            bool resxFound = false;
            XmlNode fileGroupNode = null;
            // A root with more than one child node, such as a comment beside the expected element,
            // does not match and nothing is converted.
            if (rootNode.ChildNodes.Count == 1)
            {
                XmlNode filesNode = GetXmlNode(rootNode.ChildNodes[0].ChildNodes, "FILES");
                if (filesNode != null)
                {
                    fileGroupNode = GetXmlNode(filesNode.ChildNodes, "INCLUDE");
                }
            }
            if (fileGroupNode != null)
            {
                foreach (XmlNode fileNode in fileGroupNode.ChildNodes)
                {
                    if (fileNode.Name.ToUpper() == "FILE")
                    {
                        if (fileNode.Attributes == null)
                        {
                            continue;
                        }

                        XmlAttribute fileNameAttribute = GetXmlAttribute(fileNode.Attributes, "RELPATH");
                        if (fileNameAttribute != null && fileNameAttribute.Value.ToUpper().EndsWith(".RESX"))
                        {
                            resxFound = true;
                            string status = fileNameAttribute.Value + ", ";
                            OnStatusChanged(new StatusChangedEventArgs(status, true));
                            try
                            {
                                // The RelPath value is joined to the project directory with a
                                // backslash, as in the other project format.
                                ConvertResX(projectPath + "\\" + fileNameAttribute.Value, status, simulate);
                            }
                            catch (Exception ex)
                            {
                                errorsFound = true;
                                OnStatusChanged(new StatusChangedEventArgs(status + "Error", false));
                                OnStatusChanged(new StatusChangedEventArgs("    " + ex.Message, true));
                            }
                        }
                    }

                    // Here the abort check runs after every child of the Include node, including
                    // children that are not File elements.
                    Application.DoEvents();
                    if (m_processAborted)
                    {
                        if (simulate)
                            throw new Exception("Simulation aborted by user.");
                        else
                            throw new Exception("Update aborted by user.");
                    }
                }
            }

            if (!resxFound)
            {
                MessageBox.Show("No .resx files found in the project.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            if (errorsFound)
            {
                if (simulate)
                    MessageBox.Show("Simulation completed with some errors.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                else
                    MessageBox.Show("Update completed with some errors.", "Warning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            else if (simulate)
                MessageBox.Show("Simulation completed successfully.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show("Update completed successfully.", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Only sets a flag; it takes effect at the next poll after Application.DoEvents, so a
        /// .resx already inside ConvertResX finishes first.
        /// </summary>
        public void Abort()
        {
            m_processAborted = true;
        }

        /// <summary>
        /// Raises StatusChanged on the caller's thread; a derived class can override this to
        /// intercept or reshape messages.
        /// </summary>
        protected virtual void OnStatusChanged(StatusChangedEventArgs e)
        {
            if (StatusChanged != null)
                StatusChanged(this, e);
        }
        #endregion

        #region [ Helper ]

        /// <summary>
        /// Lays base64 text out in indented lines. Characters outside '!'..'~', such as spaces and
        /// line breaks, are dropped; before the first kept character and after every 80 kept ones a
        /// line break and eight spaces are inserted, with a final line break. Example: a
        /// 200-character input becomes lines of 80, 80 and 40 characters. Empty input returns an
        /// empty string.
        /// </summary>
        static string SplitLine(string inputString)
        {
            int length = 0;
            if (inputString.Length == 0)
                return string.Empty;
            // Twice the input length covers the added breaks and indents.
            StringBuilder sb = new StringBuilder(inputString.Length * 2);
            foreach (char ch in inputString)
            {
                if (length % 80 == 0)
                {
                    sb.Append(Environment.NewLine);
                    sb.Append(' ', 8);
                }
                if (ch >= '!' && ch <= '~')
                {
                    sb.Append(ch);
                    length++;
                }
            }
            sb.Append(Environment.NewLine);
            return sb.ToString();
        }

        private static void ReplaceVersion(ref string typeName, string newVersion)
        {
            string versionSubString = "Version=";
            int currentIndex = typeName.IndexOf(versionSubString);
            if (currentIndex == -1)
            {
                versionSubString = "version=";
                currentIndex = typeName.IndexOf(versionSubString);
            }
            if (currentIndex != -1)
            {
                int endIndex = typeName.IndexOf(",", currentIndex);
                if (endIndex == -1)
                    endIndex = typeName.Length - 1;
                else
                    endIndex = endIndex - 1;
                string tail;
                // The tail starts at the comma after the value; when the value runs to the end of
                // the string there is no tail.
                if (endIndex != typeName.Length - 1)
                {
                    tail = typeName.Substring(endIndex + 1);
                }
                else
                    tail = string.Empty;
                // The token is written back in the spelling that was found.
                typeName = typeName.Substring(0, currentIndex) + versionSubString + newVersion + tail;
            }
        }

        /// <summary>
        /// Loads one .resx and changes assembly versions in three kinds of data entries, then
        /// reports once and, outside simulation, saves once. Entries with a type attribute have it
        /// edited; entries without one whose name starts with '&gt;&gt;' and ends with '.Type' have
        /// their text edited as a type string; other named entries with the binary base64 mime type
        /// are deserialized through the rebinding binder and serialized again. Load failures, a
        /// missing root and malformed base64 throw to the caller, which reports them.
        /// </summary>
        private void ConvertResX(string resxFileName, string status, bool simulate)
        {
            bool isUpdated = false;
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(resxFileName);

            // The root element is searched among the document's top-level nodes only.
            XmlNode rootNode = GetXmlNode(xmlDoc.ChildNodes, "ROOT");
            if (rootNode == null)
            {
                throw new Exception("Invalid .resx file format.");
            }

            foreach (XmlNode dataNode in rootNode.ChildNodes)
            {
                if (dataNode.Name.ToUpper().Equals("DATA"))
                {
                    XmlAttribute typeAttribute = GetXmlAttribute(dataNode.Attributes, "TYPE");
                    if (typeAttribute != null)
                    {
                        string typeName = typeAttribute.Value;
                        int currentIndex = typeName.IndexOf(",");
                        if (currentIndex != -1)
                        {
                            currentIndex++;
                            int lenght = typeName.IndexOf(",", currentIndex) - currentIndex;
                            if (lenght > 0)
                            {
                                string assemblyName = typeName.Substring(currentIndex, lenght).Trim();
                                string fixedPart = m_newVersion[assemblyName] as string;
                                if (null != fixedPart)
                                {
                                    if (!isUpdated)
                                    {
                                        if (!simulate)
                                        {
                                            // status is a local parameter, so this suffix stays
                                            // within this file's entry; it is added once, on the
                                            // first change in the file.
                                            status = status + "Updating ... ";
                                            OnStatusChanged(new StatusChangedEventArgs(status, false));
                                        }
                                        isUpdated = true;
                                    }
                                    ReplaceVersion(ref typeName, fixedPart);
                                    typeAttribute.Value = typeName;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Entries without a type attribute are checked by name first; the
                        // mime-type branch is reached only for named entries whose name does not
                        // match the '>>' and '.Type' pattern.
                        XmlAttribute nameAttribute = GetXmlAttribute(dataNode.Attributes, "NAME");
                        if (nameAttribute != null)
                        {
                            string nameValue = nameAttribute.Value;
                            if ((nameValue != null) && nameValue.StartsWith(">>") && nameValue.EndsWith(".Type"))
                            {
                                // The type string is the text child of the value element; a
                                // missing value element or text node leaves the entry unchanged.
                                XmlNode valueNode = GetXmlNode(dataNode.ChildNodes, "VALUE");
                                if (valueNode != null)
                                    valueNode = GetXmlNode(valueNode.ChildNodes, "#TEXT");

                                string typeValue = valueNode == null ? null : valueNode.Value;
                                if (typeValue != null)
                                {
                                    int currentIndex = typeValue.IndexOf(",");
                                    if (currentIndex != -1)
                                    {
                                        currentIndex++;
                                        // Same first-to-second-comma parsing as for the type
                                        // attribute above.
                                        int lenght = typeValue.IndexOf(",", currentIndex) - currentIndex;
                                        if (lenght > 0)
                                        {
                                            string assemblyName = typeValue.Substring(currentIndex, lenght).Trim();
                                            string fixedPart = m_newVersion[assemblyName] as string;
                                            if (null != fixedPart)
                                            {
                                                if (!isUpdated)
                                                {
                                                    if (!simulate)
                                                    {
                                                        status = status + "Updating ... ";
                                                        OnStatusChanged(new StatusChangedEventArgs(status, false));
                                                    }
                                                    isUpdated = true;
                                                }
                                                ReplaceVersion(ref typeValue, fixedPart);
                                                valueNode.Value = typeValue;
                                            }
                                        }
                                    }
                                }
                            }
                            else
                            {
                                XmlAttribute mimeTypeAttribute = GetXmlAttribute(dataNode.Attributes, "MIMETYPE");
                                if (mimeTypeAttribute != null)
                                {
                                    string mimeType = mimeTypeAttribute.Value;
                                    // Only this exact, case-sensitive mime type is handled;
                                    // entries with any other mime type are left alone.
                                    if (mimeType != null && mimeType == "application/x-microsoft.net.object.binary.base64")
                                    {
                                        XmlNode valueNode = GetXmlNode(dataNode.ChildNodes, "VALUE");
                                        if (valueNode != null)
                                            valueNode = GetXmlNode(valueNode.ChildNodes, "#TEXT");

                                        if (valueNode != null)
                                        {
                                            byte[] decodedBytes;

                                            // This call is outside the try below, so invalid
                                            // base64 throws out of ConvertResX and the whole file
                                            // is reported as an error with nothing saved.
                                            decodedBytes = Convert.FromBase64String(valueNode.Value);
                                            using (MemoryStream memStreamIn = new MemoryStream(decodedBytes, false))
                                            {
                                                bool isDeserialized = false;
                                                BinaryFormatter formatter = new BinaryFormatter();
                                                object obj = null;
                                                // The binder redirects each type in the stream to
                                                // the assembly version in the table before the type
                                                // is loaded.
                                                formatter.Binder = new DeserializationBinderToDesiredVersion();
                                                try
                                                {
                                                    // Any deserialization failure, such as a type that
                                                    // cannot be loaded, is swallowed and the entry keeps
                                                    // its original bytes.
                                                    obj = formatter.Deserialize(memStreamIn);
                                                    isDeserialized = true;
                                                }
                                                catch
                                                {
                                                }

                                                if (isDeserialized)
                                                {
                                                    // Only the assembly of the top-level object's type
                                                    // is checked against the table; nested members are
                                                    // rebound while reading but do not by themselves
                                                    // trigger a rewrite.
                                                    string assemblyName = obj.GetType().Assembly.GetName().Name;
                                                    if (m_newVersion[assemblyName] != null)
                                                    {
                                                        using (MemoryStream memory = new MemoryStream())
                                                        {
                                                            if (!isUpdated)
                                                            {
                                                                if (!simulate)
                                                                {
                                                                    status = status + "Updating ... ";
                                                                    OnStatusChanged(new StatusChangedEventArgs(status, false));
                                                                }
                                                                isUpdated = true;
                                                            }
                                                            // Serialize records the assembly identity of each
                                                            // object's runtime type, so the new bytes name the
                                                            // versions the binder loaded.
                                                            formatter.Serialize(memory, obj);
                                                            // The new base64 is wrapped into indented
                                                            // 80-character lines before it replaces the text.
                                                            valueNode.Value = SplitLine(Convert.ToBase64String(memory.ToArray()));
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // A file that gets through the loop receives exactly one closing message; a simulation
            // reports what would change and leaves the file on disk untouched.
            if (isUpdated)
            {
                if (simulate)
                    OnStatusChanged(new StatusChangedEventArgs(status + "To be updated", false));
                else
                {
                    OnStatusChanged(new StatusChangedEventArgs(status + "Done", false));
                    xmlDoc.Save(resxFileName);
                }
            }
            else
                OnStatusChanged(new StatusChangedEventArgs(status + "Nothing to update", false));
        }
        #endregion
    }
}
