namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
	public class aaListItem
	{
		/// <summary>
		/// Set through the property it is never null, but it stays null until first set, because
		/// the constructor does not assign it.
		/// </summary>
		private string	m_strCustomCaption;	// A custom caption given by the extender.
		private string	m_strCaption;	// caption corresponding to the current item
		private object	m_objValue;		// value corresponding to the current item
		private int m_itemId;

		public aaListItem(string caption, object value, int id)
		{
			// Caption is never null; a null caption becomes an empty string.
			m_strCaption =	caption != null ? caption : string.Empty;
			m_objValue	 =	value;
			m_itemId	 =	id;
		}// Constructor()

		/// <summary>
		/// Only drops the value reference. This class does not implement IDisposable.
		/// </summary>
		public void Dispose()
		{
			m_objValue	= null;
		}
		public string Caption
		{
			get { return m_strCaption; }
			set { m_strCaption = value != null ? value : string.Empty; }
		}
		public object Value
		{
			get { return m_objValue; }
			set { m_objValue = value; }
		}
		public int Id
		{
			get { return m_itemId; }
			set { m_itemId = value; }
		}

		public string CustomCaption
		{
			get { return m_strCustomCaption; }
			set { m_strCustomCaption = value != null ? value : string.Empty; }
		}
	}
} // namespace ElleLix.Visualization.GraphicLibrary.CommonControls
