using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Xml.Schema;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Summary description for aaXmlValidator.
    /// </summary>
	public class aaXmlValidator : IDisposable
	{
        /// <summary>
        /// error message list
        /// </summary>
		private ArrayList m_errorList = new ArrayList();

        /// <summary>
        /// warning message list
        /// </summary>
		private ArrayList m_warningList = new ArrayList();

        /// <summary>
        /// constructor
        /// </summary>
		public aaXmlValidator()
		{
        }

        /// <summary>
        /// Validate the given xml file against the graphic schema and collect
        /// the errors and warnings so that they can be retrieved later.
        /// </summary>
        /// <param name="strFileName"></param>
        /// <returns>number of errors</returns>
        public int Validate(string strFileName)
        {
            try
            {
                // The schema lies in the product's bin folder (registry RootPath), or beside this
                // library when no such folder is registered.
                string strSchemaFile = Path.Combine(EllelixBinPath(), "aaGraphics.xsd");

                // do validation only if graphic schema file is available.
                if (!File.Exists(strSchemaFile))
                {
                    string strError = "Graphic schema file can't be found. " + strSchemaFile;
                    Logger.LogError(strError);
                    m_errorList.Add(strError);
                    // Errors accumulate across calls; the count returned includes earlier Validate
                    // runs unless the lists are cleared by Dispose.
                    return m_errorList.Count;
                }
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.ValidationType = ValidationType.Schema;
                // Without this flag schema warnings are not raised, so WarningList would stay
                // empty.
                settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                settings.ValidationEventHandler += new ValidationEventHandler(validator_ValidationEventHandler);                    
                // Symbols and displays are written in different namespaces; the schema is applied
                // to both. Content in other namespaces is not validated against it.
                foreach (string ns in new string[] { "http://www.graphics-vendor.example/Platform", "http://www.galleto.com/ElleLix" })
                {
                    XmlSchema schema;
                    using (XmlReader schemaReader = XmlReader.Create(strSchemaFile))
                        schema = XmlSchema.Read(schemaReader, null);
                    schema.TargetNamespace = ns;
                    settings.Schemas.Add(schema);
                }
                using (XmlReader reader = XmlReader.Create(strFileName, settings))
                {
                    // Validation happens as the reader advances, so the whole file must be read to
                    // report every error.
                    while (reader.Read())
                    {
                        // keep reading to do validation.
                    }
                }
            }
            catch ( Exception e )
            {
                //any schema error will be pass back as exception.
                string strException = e.ToString();
                // Read failures such as malformed XML or a missing file arrive here rather than
                // through the event handler, and count as one error.
                m_errorList.Add(strException);
                Logger.LogError(e.Message);
            }
            return m_errorList.Count;
        }

        /// <summary>
        /// get error message list
        /// </summary>
		public ArrayList ErrorList
		{
			get {return m_errorList;}
		}

        /// <summary>
        /// get warning message list
        /// </summary>
		public ArrayList WarningList
		{
			get {return m_warningList;}
		}

        /// <summary>
        /// Ellelix Bin path
        /// </summary>
        /// <returns></returns>
        string EllelixBinPath()
        {
            string ellelixBinPath = null;
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Ellelix\Framework");
            if (rk != null)
            {
                ellelixBinPath = rk.GetValue("RootPath") as string;
                rk.Close();
            }
            if (string.IsNullOrEmpty(ellelixBinPath))
                ellelixBinPath = Path.GetDirectoryName(new Uri(typeof(aaXmlValidator).Assembly.CodeBase).LocalPath);
            return ellelixBinPath;
        }

        /// <summary>
        /// Event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void validator_ValidationEventHandler(Object sender, ValidationEventArgs e)
        {
            // add error occured into each list.
            if (e.Severity == XmlSeverityType.Warning)
            {
                // Only the message text is kept; the line position in e.Exception is not stored.
                this.m_warningList.Add(e.Exception.Message);
                Logger.LogWarning(e.Exception.Message);
            }
            else
            {
                this.m_errorList.Add(e.Exception.Message);
                Logger.LogError(e.Exception.Message);
            }
        }
        #region IDisposable Members
        /// <summary>
        /// clear member collection to avoid memory leak.
        /// </summary>
        public void Dispose()
        {
            m_errorList.Clear();
            m_warningList.Clear();
        }
        #endregion
    }
}
