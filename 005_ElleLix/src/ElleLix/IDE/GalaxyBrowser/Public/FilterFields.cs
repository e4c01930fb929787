using System;
using System.Xml;
using System.Xml.Serialization;

namespace ElleLix.IDE.GalaxyBrowser.Public
{
    #region FilterFields

	/// <remarks>
	/// Class used to persist values in the Filter tab.
	/// </remarks>
	public class FilterFields
	{
		/// <summary>
		/// Filter field used to filer by Tagname.
		/// </summary>
		[XmlElement(ElementName="TagName")]
		public string TagName;

		/// <summary>
		/// Filter field used to filer by Tagname Combo box.
		/// </summary>
		[XmlElement(ElementName="TagNameCombo")]
		public string TagNameCombo;

		/// <summary>
		/// Filter field used to filer by Hierarchical path.
		/// </summary>
		[XmlElement(ElementName="Hierarchical")]
		public string Hierarchical;

		/// <summary>
		/// Filter field used to filer by Hierarchical path Combo box selection.
		/// </summary>
		[XmlElement(ElementName="HierarchicalCombo")]
		public string HierarchicalCombo;

		/// <summary>
		/// Filter field used to filter by Area.
		/// </summary>
		[XmlElement(ElementName="Area")]
		public string Area;

		/// <summary>
		/// Filter field used to filter by Area combo box.
		/// </summary>
		[XmlElement(ElementName="AreaCombo")]
		public string AreaCombo;

		/// <summary>
		/// Filter field used to filer by Codebase.
		/// </summary>
		[XmlElement(ElementName="CodeBase")]
		public string CodeBase;

		/// <summary>
		/// Filter field used to filer by Codebase combo box.
		/// </summary>
		[XmlElement(ElementName="CodeBaseCombo")]
		public string CodeBaseCombo;

		/// <summary>
		/// Filter field used to filer by derived Template.
		/// </summary>
		[XmlElement(ElementName="DerivedTemplate")]
		public string DerivedTemplate;

		/// <summary>
		/// Filter field used to filer by derived Template combo box.
		/// </summary>
		[XmlElement(ElementName="DerivedTemplateCombo")]
		public string DerivedTemplateCombo;

		/// <summary>
		/// Filter field used to filer by Host.
		/// </summary>
		[XmlElement(ElementName="Host")]
		public string Host;

		/// <summary>
		/// Filter field used to filer by Host Combo box.
		/// </summary>
		[XmlElement(ElementName="HostCombo")]
		public string HostCombo;

		/// <summary>
		/// Filter field used to filer by Container.
		/// </summary>
		[XmlElement(ElementName="Container")]
		public string Container;

		/// <summary>
		/// Filter field used to filer by Container combo box.
		/// </summary>
		[XmlElement(ElementName="ContainerCombo")]
		public string ContainerCombo;

		/// <summary>
		/// Filter field used to filter by Attribute.
		/// </summary>
		[XmlElement(ElementName="Attribute")]
		public string Attribute;

		/// <summary>
		/// Filter field used to filter by Attribute combo box.
		/// </summary>
		[XmlElement(ElementName="AttributeCombo")]
		public string AttributeCombo;

		/// <summary>
		/// Filter field used to filter by Security Classification.
		/// </summary>
		[XmlElement(ElementName="SecurityClassification")]
		public string SecurityClassification;

		/// <summary>
		/// Filter field used to filter by Datatype.
		/// </summary>
		[XmlElement(ElementName="DataType")]
		public string[] DataType = new string[1];

        /// <summary>
        /// Filter field used to filter by Category.
        /// </summary>
        [XmlElement(ElementName = "Category")]
        public string[] Category = new string[1];

		/// <summary>
		/// Constructor for FilterFields.
		/// </summary>
		public FilterFields()
		{
			// Every string starts empty rather than null, so an unchanged filter tab serializes
			// elements with empty content.
			TagName = string.Empty;
			TagNameCombo = string.Empty;
			Hierarchical = string.Empty;
			HierarchicalCombo = string.Empty;
			Area = string.Empty;
			AreaCombo = string.Empty;
			CodeBase = string.Empty;
			CodeBaseCombo = string.Empty;
			DerivedTemplate = string.Empty;
			DerivedTemplateCombo = string.Empty;
			Host = string.Empty;
			HostCombo = string.Empty;
			Container = string.Empty;
			ContainerCombo = string.Empty;
			Attribute = string.Empty;
			AttributeCombo = string.Empty;
			// DataType is created with one slot at field initialization; this fills it, so it
			// holds one empty entry rather than none.
			DataType[0] = string.Empty;
			SecurityClassification = string.Empty;
            // Category likewise holds one empty entry; a deserialized list replaces the array and
            // may have any length.
            Category[0] = string.Empty;
		}

    }
    #endregion
}
