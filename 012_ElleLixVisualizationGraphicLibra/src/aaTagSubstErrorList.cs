/*
 * Gathers tag-substitution errors grouped by graphic element name and renders them as one
 * localized text block. Add files each animation name with a copy of its error messages under the
 * element's entry, creating the entry on first use. Because a SortedList holds them,
 * getFormatMessage lists elements in key order, separated by a dashed line.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using ElleLix.Visualization.GraphicLibraryPublic;

using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
	public class aaTagSubstErrorList : IDisposable
	{
		/// <summary>
		/// Key is the element name; value is an ArrayList of aaTagSubstErrorStruct, one per Add
		/// call for that element.
		/// </summary>
		private SortedList m_ErrorList;
		public aaTagSubstErrorList()
		{
			m_ErrorList = new SortedList();
		}
		/// <summary>
		/// Destructor called when the garbage collector calls Finalize
		/// </summary>
		~aaTagSubstErrorList()
		{
			aaVisLogger.LogDisposeError(this.GetType());
		}

		/// <summary>
		/// Clear the Sorted List
		/// </summary>
		public void Dispose()
		{
			// Only the contents are cleared; the list itself stays usable for later Add calls.
			if (m_ErrorList != null) m_ErrorList.Clear();
			GC.SuppressFinalize(this);
		}

		
		/// <summary>
		/// Format the error message
		/// </summary>
		/// <returns>String message</returns>
		public string getFormatMessage()
		{
			string message = String.Empty;
			if (m_ErrorList != null && m_ErrorList.Count > 0)
			{
				for (int i = 0; i < m_ErrorList.Count; i++)
				{
					// The separator goes between elements, not before the first one.
					if (i > 0)
					{
						message += "----------------------------------------------------------\n";
					}
					string GraphicElementName = m_ErrorList.GetKey(i).ToString();
					if (GraphicElementName != null)
					{
						message += aaGraphicLibraryResource.GetString("TagSubstitution.ElementName") + " : " + GraphicElementName + "\n";
						ArrayList AnimationList = m_ErrorList.GetByIndex(i) as ArrayList;
						if (AnimationList != null)
						{
							for (int j = 0; j < AnimationList.Count; j++)
							{
								aaTagSubstErrorStruct errorStruct = (aaTagSubstErrorStruct) AnimationList[j];
                                message += aaGraphicLibraryResource.GetString("TagSubstitution.AnimationName") + " : " + errorStruct.AnimationName + "\n";
                                message += aaGraphicLibraryResource.GetString("TagSubstitution.Error") + ":\n";
								for (int k = 0; k < errorStruct.Errorlist.Count; k++)
								{	
									// The as cast gives null for a non-string entry, which adds
									// nothing to the message.
									message += errorStruct.Errorlist[k] as string;
									message += "\n";
								}
								message += "\n";
							}
						}
					}
				}
			}
			return message;
		}


		/// <summary>
		/// Add a GraphicElementName, AnimationName, and error list message to the list
		/// </summary>
		/// <param name="GraphicElementName">Graphc Element name</param>
		/// <param name="AnimationName">Animation Name or Attribute</param>
		/// <param name="errorlist">Error message list</param>
		/// <returns>true if succeeds, false if fails</returns>
		public bool Add( string GraphicElementName, string AnimationName, IList errorlist )
		{
			try
			{
				if ( m_ErrorList != null )
				{
					// A known element gets another animation entry appended; a new element gets a
					// fresh list holding this one entry.
					if ( m_ErrorList.Contains( GraphicElementName ) )
					{
						ArrayList AnimationList = m_ErrorList[GraphicElementName] as ArrayList;
						aaTagSubstErrorStruct errorStruct = new aaTagSubstErrorStruct();
						ArrayList errorList = new ArrayList();
						// The caller's messages are copied, so later changes to that list do not
						// alter what is stored.
						for (int i=0; i<errorlist.Count;i++)
							errorList.Add( errorlist[i] );
						errorStruct.AnimationName = AnimationName;
						errorStruct.Errorlist = errorList;
						AnimationList.Add(errorStruct );
					}
					else
					{
						aaTagSubstErrorStruct errorStruct = new aaTagSubstErrorStruct();
						ArrayList errorList = new ArrayList();
						ArrayList AnimationList = new ArrayList();
						for (int i=0; i<errorlist.Count;i++)
							errorList.Add( errorlist[i] );
						errorStruct.AnimationName = AnimationName;
						errorStruct.Errorlist = errorList;
						AnimationList.Add( errorStruct );
						m_ErrorList.Add( GraphicElementName, AnimationList );
					}
				}
				return true;
			}
			catch (Exception e)
			{
                // A null element name or a null error list throws here, so Add logs it and returns
                // false.
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, e.ToString()));
				return false;
			}
		}
	}
}
