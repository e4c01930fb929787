/*
 * Holds a tree of named, typed string values and writes or reads it in two formats: binary through
 * BinaryWriter and BinaryReader, and line-based text through StringWriter and StringReader. Each
 * node writes its four strings, then the child, item and key lists in that order. Each list is
 * written as a count followed by its nodes, recursively, and the load methods must read in exactly
 * the same order. Loading appends to the existing lists, so loading into a new node gives a copy
 * of the saved tree.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Resources;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.MessageExchange;

namespace ElleLix.Visualization.GraphicLibrary
{
	// A serializable tree of property data
	[Serializable]
	internal class PropertyData
	{
		internal string m_Name = string.Empty;
		internal string m_Value = string.Empty;
		internal string m_Type = string.Empty;
		internal string m_Assembly = string.Empty;
		internal ArrayList m_Children = new ArrayList();
		internal ArrayList m_Items = new ArrayList();
		internal ArrayList m_Keys = new ArrayList();

		internal void Save(System.IO.BinaryWriter writer)
		{
			writer.Write(m_Name);
			writer.Write(m_Value);
			writer.Write(m_Type);
			writer.Write(m_Assembly);
			SavePropertyDataList(writer, m_Children);
			SavePropertyDataList(writer, m_Items);
			SavePropertyDataList(writer, m_Keys);
		}

		private void SavePropertyDataList(System.IO.BinaryWriter writer, ArrayList lstData)
		{
			// The count comes first so LoadPropertyDataList knows how many nodes to read back
			// before the next list starts.
			writer.Write(lstData.Count);
			foreach (PropertyData data in lstData)
				data.Save(writer);
		}

		/// <summary>
		/// Lists are appended to, not cleared, so loading into a node that already has children
		/// keeps the old ones in front of the loaded ones.
		/// </summary>
		internal void Load(System.IO.BinaryReader reader)
		{
			m_Name = reader.ReadString();
			m_Value = reader.ReadString();
			m_Type = reader.ReadString();
			m_Assembly = reader.ReadString();
			LoadPropertyDataList(reader, m_Children);
			LoadPropertyDataList(reader, m_Items);
			LoadPropertyDataList(reader, m_Keys);
		}

		private void LoadPropertyDataList(System.IO.BinaryReader reader, ArrayList lstData)
		{
			int count = reader.ReadInt32();
			for (int i = 0; i < count; ++i)
			{
				PropertyData aData = new PropertyData();
				aData.Load(reader);
				lstData.Add(aData);
			}
		}

		internal void Save(System.IO.StringWriter writer)
		{
			writer.WriteLine(m_Name);
			writer.WriteLine(m_Value);
			writer.WriteLine(m_Type);
			writer.WriteLine(m_Assembly);
			SavePropertyDataList(writer, m_Children);
			SavePropertyDataList(writer, m_Items);
			SavePropertyDataList(writer, m_Keys);
		}

		private void SavePropertyDataList(System.IO.StringWriter writer, ArrayList lstData)
		{
			writer.WriteLine(lstData.Count.ToString());
			foreach (PropertyData data in lstData)
				data.Save(writer);
		}

		internal void Load(System.IO.StringReader reader)
		{
			m_Name = reader.ReadLine();
			m_Value = reader.ReadLine();
			m_Type = reader.ReadLine();
			m_Assembly = reader.ReadLine();
			LoadPropertyDataList(reader, m_Children);
			LoadPropertyDataList(reader, m_Items);
			LoadPropertyDataList(reader, m_Keys);
		}

		private void LoadPropertyDataList(System.IO.StringReader reader, ArrayList lstData)
		{
			// If the text ends early, ReadLine returns null and int.Parse throws, as it also does
			// for a line that is not a number.
			int count = int.Parse(reader.ReadLine());
			for (int i = 0; i < count; ++i)
			{
				PropertyData aData = new PropertyData();
				aData.Load(reader);
				lstData.Add(aData);
			}
		}

		/// <summary>
		/// Counts this node plus every node below it in all three lists; for example, a node with
		/// two children, one of which has one item, gives 1 + 2 + 1 = 4.
		/// </summary>
		internal int DataCount
		{
			get
			{
				int count = 1;
				ArrayList lst = new ArrayList();
				lst.AddRange(m_Children);
				lst.AddRange(m_Items);
				lst.AddRange(m_Keys);
				foreach (PropertyData data in lst)
					count += data.DataCount;
				return count;
			}
		}

		internal void Dump(int indent)
		{
			// One tab per depth level, so the log shows the nesting; keys are logged before items,
			// unlike the save order.
			string spaces = new string('\t', indent);
			Diagnostics.Logger.LogInfo(string.Format(@"{0}{1},{2},{3},{4}", spaces, m_Name, m_Type, m_Assembly, m_Value));
			foreach (PropertyData data in m_Children)
				data.Dump(indent + 1);
			foreach (PropertyData data in m_Keys)
				data.Dump(indent + 1);
			foreach (PropertyData data in m_Items)
				data.Dump(indent + 1);
		}
	}
} // namespace ElleLix.Visualization.GraphicLibrary
