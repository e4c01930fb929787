using System;
using System.Xml;
using System.Collections.Generic;
using ElleLix.Diagnostics;
using ElleLix.Visualization.GraphicLibrary.Common;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// This class loads default data provider configurations or retrieves
    /// galaxy specific or user specific data provider configurations.
    /// </summary>
    internal class aaDataProviderConfigurationLoader : aaDisposable
    {
        #region Internal Members

        /// <summary>
        /// Default constructor for the aaDataProviderConfigurationLoader class.
        /// </summary>
        internal aaDataProviderConfigurationLoader()
        { 
        }
        #endregion

        #region aaDisposable Members

        /// <summary>
        /// Dispose method for this class.
        /// </summary>
        /// <remarks>
        /// This is a C# standard dispose pattern - see msdn.microsoft.com
        /// </remarks>
        public override void Dispose()
        {
            base.Dispose();
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Requests the configuration for the data providers and loads the
        /// configuration from either the encrypted user configuration, the
        /// encrypted xml configuration (for galaxy specific configuration)
        /// or loads the default configuration in case there is no configuration
        /// retrieved.
        /// </summary>
        /// <param name="p_encryptedString">Encrypted string retrieved from 
        /// the aaUserSettings object</param>
        /// <returns>List of DataProviderConfiguration objects</returns>
        internal List<aaDataProviderConfiguration> GetConfiguredDataProviders(
            string p_encryptedString)
        {
            List<aaDataProviderConfiguration> configuration = null;

            // Check for a stored encrypted configuration...
            if ((p_encryptedString != null) && (p_encryptedString != String.Empty))
            {
                // The decrypted text is handed on as is; an empty or unparsable result makes the
                // next call return null.
                string decryptedString = aaCryptoService.Decrypt(p_encryptedString);
                configuration = this.GetDataProviderConfiguration(
                                   decryptedString);
            }
            
            // if user configuration could not be retrieved, get our default
            // configuration...
            if (configuration == null)
            {
                configuration = this.GetDefaultDataProviderConfiguration();
            }

            return configuration;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Loads our default data provider configuration, AppEngine and InTouch
        /// data providers.
        /// </summary>
        /// <returns>List of DataProviderConfiguration objects</returns>
        private List<aaDataProviderConfiguration> GetDefaultDataProviderConfiguration()
        {
            Logger.LogInfo(
                    "Loading default data provider configuration as Data Providers are not configured.");

            // Capacity matches the two providers added below.
            List<aaDataProviderConfiguration> coreDataProviders =
                    new List<aaDataProviderConfiguration>(2);

            // Our default set of data providers consists of MxSDataProvider and
            // the InTouchDataProvider

            // First is our default namespace, AppEngine, which has an empty
            // namespace character
            coreDataProviders.Add(
                new aaDataProviderConfiguration(
                        String.Empty,
                        "ElleLix.Visualization.DataProviders.aaMxDataProvider",
                        "ElleLix.Visualization.MxDataProvider"));

            // The InTouch namespace is "intouch:"
            coreDataProviders.Add(
                new aaDataProviderConfiguration(
                        "intouch:",
                        "ElleLix.Visualization.DataProviders.aaInTouchDataProvider",
                        "ElleLix.Visualization.InTouchDataProvider"));

            return coreDataProviders;
        }

        /// <summary>
        /// Retrieves data provider configuration from an XML string.
        /// </summary>
        /// <param name="p_xmlString">Decrypted xml string.</param>
        /// <returns>List of DataProviderConfiguration objects</returns>
        private List<aaDataProviderConfiguration> GetDataProviderConfiguration(
            string p_xmlString)
        {
            List<aaDataProviderConfiguration> retVal = null;

            if (p_xmlString != String.Empty)
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    // Clearing the resolver stops the parser from fetching external DTDs or
                    // entities referenced in the decrypted text.
                    doc.XmlResolver = null;
                    doc.LoadXml(p_xmlString);
                    XmlNode rootNode = doc.DocumentElement;
                    XmlNodeList propertyNodeList = 
                        rootNode.SelectNodes("//DataProvider");
                    int count = propertyNodeList.Count;

                    // With no DataProvider elements the result stays null rather than an empty
                    // list, which also triggers the default configuration.
                    if (count > 0)
                    {
                        retVal = new List<aaDataProviderConfiguration>(count);
                        foreach (XmlNode node in propertyNodeList)
                        {
                            XmlAttributeCollection attributeCollection = node.Attributes;
                            // Attributes are read by position, not by name: first namespace,
                            // second assembly, third type. Reordering them in the stored XML swaps
                            // the fields, and fewer than three throws, which the catch below turns
                            // into a null result.
                            string nameSpace = attributeCollection[0].Value;
                            string assembly = attributeCollection[1].Value;
                            string type = attributeCollection[2].Value;

                            retVal.Add(new aaDataProviderConfiguration(nameSpace, 
                                                                       type, 
                                                                       assembly));
                        }
                    }
                }
                catch (SystemException exc)
                {
                    Logger.LogError(String.Format(
                        "Error: '{0}' failed for the following reason: '{1}'",
                        this.GetType().FullName,
                        exc.ToString()));
                }
            }

            return retVal;       
        }
        #endregion
    }
}
