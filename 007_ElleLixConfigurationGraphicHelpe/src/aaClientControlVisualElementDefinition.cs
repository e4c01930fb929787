/*
 * Holds a client control's assembly name, type name, vendor name and error message, and converts
 * them to and from a versioned byte array. Save writes an Int32 class version followed by the four
 * strings in BinaryWriter's length-prefixed encoding. Load reads the version and fills the fields
 * only when it is 1. Failures in either direction are logged as warnings rather than thrown.
 */
using System;
using System.IO;

namespace ElleLix.Configuration.GraphicHelper
{
    public class aaClientControlVisualElementDefinition
    {
        #region aaClientControlVisualElementDefinition
        
        const int m_classVersion = 1;
        
        string m_assemblyName;
        string m_controlTypeName;
        string m_vendorName;

        string m_errorMessage = string.Empty;

        public aaClientControlVisualElementDefinition(string assemblyName, string typeName, string vendorName, string errorMessage)
        {
            m_assemblyName = assemblyName;
            m_controlTypeName = typeName;
            m_vendorName = vendorName;
            m_errorMessage = errorMessage;
        }

        /// <summary>
        /// Fields start empty so that any field Load does not reach holds an empty string instead
        /// of null.
        /// </summary>
        public aaClientControlVisualElementDefinition(byte[] clientControlVisualElementDefinition)
        {
            m_assemblyName = string.Empty;
            m_controlTypeName = string.Empty;
            m_vendorName = string.Empty;
            m_errorMessage = string.Empty;
            Load(clientControlVisualElementDefinition);
        }

        public string AssemblyName
        {
            get { return m_assemblyName; }
        }

        public string ControlTypeName
        {
            get { return m_controlTypeName; }
        }

        public string VendorName
        {
            get { return m_vendorName; }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
        }

        #region Methods

        public void Save(out byte[] veDefinitionBytes)
        {
            // Stays null when serialization throws, for example because a field is null, which
            // BinaryWriter.Write(string) rejects.
            veDefinitionBytes = null;
            
            MemoryStream stream = new MemoryStream();
            BinaryWriter serializer = new BinaryWriter(stream);
            try
            {
                Save(serializer);

                if (stream.CanRead)
                {
                    veDefinitionBytes = stream.ToArray();
                }
            }
            catch (Exception ex)
            {
                Diagnostics.Logger.LogWarning("aaClientControlVisualElementDefinition.Save failed. " + ex.Message);
            }
            finally
            {
                serializer.Close();
            }
        }

        public void Load(byte[] veDefinitionBytes)
        {
            // Arrays of zero or one byte are ignored; a two- or three-byte array passes this test,
            // but the Int32 read then fails and is logged.
            if (veDefinitionBytes == null || veDefinitionBytes.Length < 2)
            {
                return;
            }

            MemoryStream stream = new MemoryStream(veDefinitionBytes);
            BinaryReader deserializer = new BinaryReader(stream);
            try
            {
                Load(deserializer);
            }
            catch (Exception ex)
            {
                Diagnostics.Logger.LogWarning("aaClientControlVisualElementDefinition.Load failed. " + ex.Message);
            }
            finally
            {
                deserializer.Close();
            }
        }

        public virtual void Save(BinaryWriter w)
        {
            // Layout example: version 1 takes 4 bytes, then an assembly name of "Ctl.dll" takes a
            // length byte of 7 plus 7 bytes, and each later string follows the same pattern.
            w.Write(m_classVersion);
            w.Write(m_assemblyName);
            w.Write(m_controlTypeName);
            w.Write(m_vendorName);
            w.Write(m_errorMessage);
        }

        public virtual void Load(BinaryReader r)
        {
            int version = r.ReadInt32();
            // An unrecognized version leaves all fields unchanged, with no warning.
            switch (version)
            {
                case 1:
                    LoadLatestVersion(r);
                    break;
            }
        }
        private void LoadLatestVersion(BinaryReader r)
        {            
            m_assemblyName = r.ReadString();
            m_controlTypeName = r.ReadString();
            m_vendorName = r.ReadString();
            m_errorMessage = r.ReadString();
        }

        #endregion

        #endregion
    }

}
