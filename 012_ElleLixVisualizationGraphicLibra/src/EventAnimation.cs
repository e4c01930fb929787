/*
 * Lets script be attached to the public instance events of a control hosted by an embedded client
 * element, and also provides undo units for element ordering, graphic attributes and flip/rotate
 * transforms. ControlEventInfo reflects the control type into ObjectEvent entries, sorted by name,
 * each with ObjectEventParam descriptors taken from the event delegate's Invoke signature.
 * aaEventAnimation owns that list. It compiles the non-empty scripts with a parameter name to Type
 * map, and it persists events to binary (only scripted events) or XML. On load it copies stored
 * events onto the reflected ones by name. At Startup it creates a ControlEventHandler for each
 * scripted event when the hosted object is a Control. The undo commands each capture the current
 * state before applying the stored state, and they register that capture with the undo manager as
 * the inverse command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ElleLix.Diagnostics;
using ElleLix.Scripting;
using System.Xml;
using System.Collections;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Describes one parameter of an event delegate: its type and assembly names, the resolved Type
    /// when one could be loaded, the reflected name, and the name the script uses for it.
    /// </summary>
    internal class ObjectEventParam
    {
        //Serialization node names
        private const string AssemblyNodeName   = "AssemblyName";
        /// <summary>
        /// Child element names used by the XML form, which is read back by name lookup rather than
        /// by position.
        /// </summary>
        private const string OriginalNodeName   = "OriginalName";
        private const string OverrideNodeName   = "OverrideName";
        private const string TypeNodeName       = "TypeName";
        internal const string NodeName          = "EventParameter";

        /// <summary>
        /// The name from reflection, kept so ResetToDefault can restore the script-visible name
        /// after a rename.
        /// </summary>
        private string m_originalName;
        /// <summary>
        /// Internal so ObjectEvent.Read can preset it from the live control type before the binary
        /// Read runs; Read only takes the stored assembly name while this is still empty.
        /// </summary>
        internal string m_assemblyName = string.Empty;
        private string m_typeName;
        /// <summary>
        /// Resolved parameter Type; stays null after an XML Read or a failed assembly or type load,
        /// and GetParameterType hands it to the compiler map as is.
        /// </summary>
        private Type m_paramType;
        private string m_overrideName;
        /// <summary>
        /// Used by the loaders: every string starts empty and the Type null until Read or CopyFrom
        /// fills them.
        /// </summary>
        public ObjectEventParam()
        {
            m_originalName = String.Empty;
            m_typeName = String.Empty;
            m_overrideName = String.Empty;
            m_paramType = null;
            m_assemblyName = string.Empty;
        }

        /// <summary>
        /// Built from reflection, so paramType must be non-null; the assembly full name and type
        /// full name are kept so the persisted forms can reload the same Type.
        /// </summary>
        public ObjectEventParam(Type paramType, string name)
        {
            m_originalName = name;
            m_paramType = paramType;
            m_assemblyName = paramType.Assembly.FullName;
            m_typeName = paramType.FullName;
            m_overrideName = name;
        }

        /// <summary>
        /// Returns the full type name string, not a System.Type; use GetParameterType or ParamType
        /// for the Type itself.
        /// </summary>
        public string Type
        {
            get { return m_typeName; }
        }

        /// <summary>
        /// The override name; changing it renames the argument both in the compiler map and in the
        /// name array passed to the runtime handler.
        /// </summary>
        public string Name
        {
            get { return m_overrideName; }
            set { m_overrideName = value; }
        }

        internal Type ParamType
        {
            get
            {
                return m_paramType;
            }
        }

        /// <summary>
        /// Reloads the Type only when the assembly or type name differs, compared
        /// case-insensitively with the current culture, or when no Type is resolved yet. Example: a
        /// configured param with System.EventArgs already resolved, copied from a stored one with
        /// the same names in another letter case, keeps its Type and skips Assembly.Load. The two
        /// names are copied in every case.
        /// </summary>
        public void CopyFrom(ObjectEventParam oeFrom)
        {
            if (CultureInfo.CurrentCulture.CompareInfo.Compare(m_assemblyName, oeFrom.m_assemblyName, CompareOptions.IgnoreCase) != 0 ||
                CultureInfo.CurrentCulture.CompareInfo.Compare(m_typeName, oeFrom.m_typeName, CompareOptions.IgnoreCase) != 0 ||
                m_paramType == null)
            {
                // Cleared before the load so that a failed load leaves null rather than a Type
                // that belongs to the previous names.
                m_paramType = null;
                m_assemblyName = oeFrom.m_assemblyName;
                m_typeName = oeFrom.m_typeName;
                try
                {
                    // A load failure is logged and swallowed; Assembly.GetType returns null
                    // instead of throwing when the type name is not found in a loaded assembly.
                    Assembly Assembly = Assembly.Load(m_assemblyName);
                    m_paramType = Assembly.GetType(m_typeName);
                    Assembly = null;
                }
                catch (Exception e)
                {
                    Logger.LogInfo("Unable to load client control. Message : " + e.Message);
                    Logger.LogTrace(e.StackTrace);
                }
            }
            m_originalName = oeFrom.m_originalName;
            m_overrideName = oeFrom.m_overrideName;

        }
        public override string ToString()
        {
            // Two spaces separate the type name from the override name, e.g. "System.EventArgs
            // e".
            return m_typeName + "  " + m_overrideName;
        }
        /// <summary>
        /// Only the name is restored; the type information is left as it is.
        /// </summary>
        internal void ResetToDefault()
        {
            Name = m_originalName;
        }
        public Type GetParameterType()
        {
            return ParamType;
        }
        /// <summary>
        /// Field order here (type, assembly, original, override) is the exact order
        /// Read(BinaryReader) consumes; changing one side breaks existing streams.
        /// </summary>
        public void Write(BinaryWriter w)
        {
            w.Write(m_typeName);
            w.Write(m_assemblyName);
            w.Write(m_originalName);
            w.Write(m_overrideName);
        }
        /// <summary>
        /// Writes one EventParameter element with four text children under nodeIn; no Type is
        /// stored, only names.
        /// </summary>
        public void Write(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            XmlElement nodeEventParam = doc.CreateElement(NodeName);

            XmlElement node = doc.CreateElement(AssemblyNodeName);
            node.InnerText = m_assemblyName;
            nodeEventParam.AppendChild(node);

            node = doc.CreateElement(OriginalNodeName);
            node.InnerText = m_originalName;
            nodeEventParam.AppendChild(node);

            node = doc.CreateElement(OverrideNodeName);
            node.InnerText = m_overrideName;
            nodeEventParam.AppendChild(node);

            node = doc.CreateElement(TypeNodeName);
            node.InnerText = m_typeName;
            nodeEventParam.AppendChild(node);

            nodeIn.AppendChild(nodeEventParam);
        }
        public void Read(BinaryReader r, uint graphicVersion)
        {
            
            m_typeName = r.ReadString();
            // The stored assembly name is always read so the stream stays positioned for the two
            // name strings that follow, even when it is then ignored.
            string strAssemblyName = r.ReadString();

            if (m_assemblyName == string.Empty )
            {
                //Use the stored assembly name only when it is not already known from the configured control.
                m_assemblyName = strAssemblyName;
            }
            

             // After the default constructor the Type is null, so a load is tried whenever some
             // assembly name is known, whether preset from the control or just read from the
             // stream.
             if (m_paramType == null && m_assemblyName != string.Empty) //If the assembly name is known, the type can already be determined
            {
                try
                {
                    Assembly Assembly = Assembly.Load(m_assemblyName);
                    m_paramType = Assembly.GetType(m_typeName);
                    Assembly = null;
                }
                catch (Exception e)
                {
                    Logger.LogInfo("Unable to load client control. Message : " + e.Message);
                    Logger.LogTrace(e.StackTrace);
                }
            }
            // Names come last, matching Write; they are assigned even when the type load failed.
            m_originalName = r.ReadString();
            m_overrideName = r.ReadString();
        }

        /// <summary>
        /// Fills only the four strings and never resolves a Type; each of the four child elements
        /// is expected to be present, since InnerText is read without a null check.
        /// </summary>
        public void Read(XmlNode node, uint graphicVersion)
        {
            XmlNode node1 = null;
            node1 = node.SelectSingleNode(AssemblyNodeName);
            m_assemblyName = node1.InnerText;
            node1 = node.SelectSingleNode(OriginalNodeName);
            m_originalName = node1.InnerText;
            node1 = node.SelectSingleNode(OverrideNodeName);
            m_overrideName = node1.InnerText;
            node1 = node.SelectSingleNode(TypeNodeName);
            m_typeName = node1.InnerText;
        }
    }

    /// <summary>
    /// One event of the control: its name, the ordered delegate parameters, the attached script and
    /// the runtime handler created at Startup.
    /// </summary>
    internal class ObjectEvent : IDisposable
    {
        internal const string NodeName = "ObjectEvent";
        private const string NameNodeName = "Name";
        
        /// <summary>
        /// Parameter order follows the delegate's Invoke signature; compile and Startup both
        /// iterate it in this order.
        /// </summary>
        private BindingList<ObjectEventParam> m_params;
        private string m_name;
        private aaScript m_script;
        //runtime event handler
        private ElleLix.Scripting.ControlEventHandler m_ceh;

        /// <summary>
        /// Set by aaEventAnimation before a binary Read to the ControlEventInfo's own name lookup,
        /// so stored parameters can take their assembly names from the live control's event.
        /// </summary>
        internal SortedList<string, ObjectEvent> m_eventsList;
        /// <summary>
        /// Empty event used by the loaders; the script starts with an unknown script type and no
        /// parameters.
        /// </summary>
        public ObjectEvent()
        {
            m_name = string.Empty;
            m_params = new BindingList<ObjectEventParam>();
            m_script = new aaScript(aaScriptType.Unknown);
			m_ceh = null;
        }

        /// <summary>
        /// Builds parameters from the delegate's Invoke method. Example: a standard EventHandler
        /// event gives two entries, "sender" of System.Object and "e" of System.EventArgs, in that
        /// order.
        /// </summary>
        public ObjectEvent(EventInfo ei)
        {
            m_name = ei.Name;
            Type t = ei.EventHandlerType;
            // Only delegate types carry an Invoke method, so a null here means the handler type is
            // not a delegate.
            MethodInfo mInfo = t.GetMethod("Invoke");
            if (mInfo == null)
                throw new ApplicationException("Not a delegate.");

            ParameterInfo[] p_Info = mInfo.GetParameters();
            m_params = new BindingList<ObjectEventParam>();
            if (p_Info.Length > 0)
            {
                for (int i = 0; i < p_Info.Length; i++)
                {
                    ObjectEventParam o = new ObjectEventParam(p_Info[i].ParameterType, p_Info[i].Name);
                    m_params.Add(o);
                }
            }
            m_script = new aaScript(aaScriptType.Unknown);
        }

        /// <summary>
        /// Drops the handler reference, empties the parameter list and disposes the script. When
        /// m_eventsList was assigned from ControlEventInfo during binary loading, Clear empties
        /// that same shared instance.
        /// </summary>
        public void Dispose()
        {
            //Release the runtime handler
            m_ceh = null;

            if (m_params != null)
            {
                m_params.Clear();
                m_params = null;
            }
            if (m_eventsList != null)
            {
                m_eventsList.Clear();
                m_eventsList = null;
            }
            if (m_script != null)
            {
                m_script.Dispose();
            }
            m_script = null;
            if (m_eventsList != null)
            {
                m_eventsList.Clear();
                m_eventsList = null;
            }
        }
        /// <summary>
        /// Returns the live list, so callers that add or remove entries change this event's
        /// parameters directly.
        /// </summary>
        public BindingList<ObjectEventParam> ObjectEventParams
        {
            get { return m_params; }
        }
        // Readonly since a .net model requires a fixed list of event params. To support variable event params an override on the  
        // BindingList<ObjectEventParam> add could be implemented.
        public string Name
        {
            get { return m_name; }
        }
        
        /// <summary>
        /// Reads and writes go straight through to the aaScript; persistence and runtime decisions
        /// all test ScriptText.Length to tell whether an event is scripted.
        /// </summary>
        public string ScriptText
        {
            get { return m_script.ScriptText; }
            set { m_script.ScriptText = value; }
        }
        public aaScript Script
        {
            get { return m_script; }
        }
        // A runtime event handler
        public ElleLix.Scripting.ControlEventHandler Handler
        {
            get { return m_ceh; }
            set  { m_ceh = value;}
        }
        /// <summary>
        /// Clears the script text and restores every parameter to its reflected name; parameter
        /// types and the handler are kept.
        /// </summary>
        public void ResetToDefaults()
        {
            m_script.ScriptText = string.Empty;
            ScriptText = string.Empty;
            //reset the parameters to the original names
            for (int i = 0; i < m_params.Count; i++)
            {
                m_params[i].ResetToDefault();
            }
        }

        //=====================================================================
        // Persistence helpers
        //=====================================================================
        public void Write(BinaryWriter w)
        {
            //Write out the event name:
            w.Write(m_name);

            //Write out the script in this event:
            m_script.Save(w);

            //Write out the event params:
            w.Write(m_params.Count);
            // Binary layout: name, script, parameter count, then each parameter;
            // Read(BinaryReader) relies on the count written just before this loop.
            foreach (ObjectEventParam oep in m_params)
            {
                oep.Write(w);
            }

        }
        /// <summary>
        /// Unlike the binary form no count is written; Read(XmlNode) finds the parameters by
        /// selecting every EventParameter child of this ObjectEvent element.
        /// </summary>
        public void Write(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            XmlElement nodeEvent = doc.CreateElement(NodeName);

            XmlElement node = doc.CreateElement(NameNodeName);
            node.InnerText = m_name;
            nodeEvent.AppendChild(node);

            m_script.Save(doc, nodeEvent, eFormat);

            //Write out the event params:
            foreach (ObjectEventParam oep in m_params)
            {
                oep.Write(doc, nodeEvent, eFormat);
            }
            //At last append the entire object:
            nodeIn.AppendChild(nodeEvent);
        }

        /// <summary>
        /// Mirrors Write(BinaryWriter): name, script, count, then parameters, with the name read
        /// first so the reflected event can be looked up.
        /// </summary>
        public void Read(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            //First the name, since this is how we match up to objects elsewhere
            m_name = r.ReadString();

            //Read the associated aaScript for this event:
            m_script.Load(r, graphicVersion, compiledBinaries);

            //Now read how many elements we have in this object:
            int nElements = r.ReadInt32();
            //If one was configured on this graphic element get it to extract the assembly name information from there

            ObjectEvent o = null;
            // o stays null when no lookup list was assigned or the stored event name no longer
            // exists on the control, and then the stored assembly names are used.
            if (m_eventsList != null)
                m_eventsList.TryGetValue(m_name, out o);
            for (int i = 0; i < nElements; i++)
            {
                ObjectEventParam ep = new ObjectEventParam();
                if (o != null)
                {
                    // Takes the assembly from the reflected parameter at the same index, so the
                    // reflected event must have at least nElements parameters with resolved Types.
                    ep.m_assemblyName = o.ObjectEventParams[i].ParamType.Assembly.FullName;
                }
                ep.Read(r, graphicVersion);
                m_params.Add(ep);
            }
        }
        /// <summary>
        /// A null node leaves the event unchanged; a missing Name child keeps the current name.
        /// </summary>
        public void Read(XmlNode node, uint graphicVersion)
        {
            if (node == null)
            {
                return;
            }

            XmlNode nameNode = node.SelectSingleNode(NameNodeName);
            if (nameNode != null)
            {
                m_name = nameNode.InnerText;
            }

            nameNode = node.SelectSingleNode("Script");
            // The script loader receives the whole event node and finds its own child inside it.
            m_script.Load(node, graphicVersion);

            // Parameters are appended in document order, which must match the delegate order for
            // the positional CopyFrom later.
            XmlNodeList nodes = node.SelectNodes(ObjectEventParam.NodeName);
            if (nodes != null)
            {
                foreach (XmlNode n in nodes)
                {
                    ObjectEventParam oep = new ObjectEventParam();
                    oep.Read(n, graphicVersion);
                    m_params.Add(oep);
                }
            }
        }
        /// <summary>
        /// Takes over the source's script instead of copying it. The source's m_script is set to
        /// null, so the source must not be used or have ScriptText read afterwards. Stored
        /// parameters are copied onto the existing ones by position; extra ones are shared.
        /// </summary>
        public void CopyFrom(ObjectEvent oe)
        {
            // Example for parameters: with 3 here and 2 in the source, the loop trims one, then
            // both remaining are updated in place; with 3 here and 4 in the source, three are
            // updated and the fourth source object is appended.
            m_name = oe.Name;
            // The current script is disposed before the source's is adopted, so exactly one
            // ObjectEvent holds each aaScript afterwards.
            m_script.Dispose();
            m_script = null;
            m_script = oe.m_script;
            oe.m_script = null;
            while (m_params.Count > oe.m_params.Count)
            {
                m_params.RemoveAt(m_params.Count - 1);
            }
            for (int i = 0; i < oe.m_params.Count; i++)
            {
                if (i < m_params.Count)
                    m_params[i].CopyFrom(oe.m_params[i]);
                else
                    m_params.Add(oe.m_params[i]);
            }
        }
        public override string ToString()
        {
            return m_name;
        }
    }

    /// <summary>
    /// Reflects a control type's public instance events into two views: a name-keyed SortedList for
    /// lookups and a BindingList in key order for iteration and UI binding.
    /// </summary>
    internal class ControlEventInfo : IDisposable
    {
        private Type m_objectType;
        private BindingList<ObjectEvent> m_events;
        /// <summary>
        /// Shared by reference with ObjectEvent instances during binary loading; Clear and Reset
        /// replace it, so a stale reference keeps pointing at the discarded list.
        /// </summary>
        internal SortedList<string, ObjectEvent> m_eventsList;
        /// <summary>
        /// A null type leaves both collections null, so ObjectEvents returns null and each caller
        /// has to check it.
        /// </summary>
        public ControlEventInfo(Type oType)
        {
            m_objectType = oType;
            m_events = null;
            if (oType == null)
                return;
            Reset();
        }
        public void Dispose()
        {
            Clear();
            m_objectType = null;
        }
        /// <summary>
        /// Disposes every event and sets both collections to null; Reset is what rebuilds them.
        /// </summary>
        public void Clear()
        {
            if (m_eventsList != null)
            {
                m_eventsList.Clear();
                m_eventsList = null;
            }
            if (m_events != null)
            {
                foreach (ObjectEvent oe in m_events)
                {
                    oe.Dispose();
                }
                m_events.Clear();
                m_events = null;
            }
        }
        public Type ObjectType
        {
            get { return m_objectType; }
        }
        public BindingList<ObjectEvent> ObjectEvents
        {
            get { return m_events; }
        }
        /// <summary>
        /// Returns the first index after start whose event has script, or -1. Example: scripts on
        /// events 2 and 5 give GetNext(-1)=2, GetNext(2)=5 and GetNext(5)=-1.
        /// </summary>
        private int GetNext(int start)
        {
            int iNext = -1;
            if (m_events != null)
            {
                for (int i = start + 1; i < m_events.Count; i++)
                {
                    if (m_events[i].ScriptText.Length > 0)
                    {
                        iNext = i;
                        break;
                    }
                }
            }
            return iNext;
        }
        /// <summary>
        /// Mirror of GetNext scanning downwards; with scripts on 2 and 5, GetPrev(5)=2 and
        /// GetPrev(2)=-1.
        /// </summary>
        private int GetPrev(int start)
        {
            int iPrev = -1;
            if (m_events != null)
            {
                for (int i = start - 1; i >= 0; i--)
                {
                    if (m_events[i].ScriptText.Length > 0)
                    {
                        iPrev = i;
                        break;
                    }
                }
            }
            return iPrev;
        }
        public int NextOverridden(int start)
        {
            return GetNext(start);
        }
        public int PrevOverridden(int start)
        {
            return GetPrev(start);
        }
        /// <summary>
        /// Both neighbours of start in one call, each -1 when none exists.
        /// </summary>
        public void GetNextPrevIndexes(int start, out int prevIndex, out int nextIndex)
        {
            prevIndex = GetPrev(start);
            nextIndex = GetNext(start);
        }
        /// <summary>
        /// Discards all existing events, scripts included, and reflects the type again; every
        /// ObjectEvent built here starts with empty script.
        /// </summary>
        internal void Reset()
        {
            Clear();
            if (m_objectType != null)
            {
                EventInfo[] eis = m_objectType.GetEvents(BindingFlags.Public | BindingFlags.Instance);
                // SortedList.Add throws on a duplicate key, so each reflected event name has to be
                // distinct.
                m_eventsList = new SortedList<string, ObjectEvent>(eis.Length);

                //Build the client event info 
                for (int i = 0; i < eis.Length; i++)
                {
                    ObjectEvent oe = new ObjectEvent(eis[i]);
                    m_eventsList.Add(oe.Name, oe);
                }

                //Make the list bindable
                m_events = new BindingList<ObjectEvent>();
                // Copying in SortedList key order makes ObjectEvents alphabetical by name rather
                // than in reflection order, and the index-based navigation above follows that
                // order.
                for (int i = 0; i < m_eventsList.Count; i++)
                {
                    ObjectEvent oe = m_eventsList[m_eventsList.Keys[i]];
                    m_events.Add(oe);
                }
            }
        }
    }

    /// <summary>
    /// Animation that runs client scripts on the hosted control's events; most members dereference
    /// m_cei without a null check, so it must exist between construction and DisposeControlEvents.
    /// </summary>
    internal class aaEventAnimation : aaAnimation
    {
        internal const string sEventAnimationNodeName = "EventAnimation";

        //Owning all the events in the control
        private ControlEventInfo m_cei;

        //Intermediates used to load persisted VGS
        private Dictionary<string, ObjectEvent> m_dictEvents;        

        /// <summary>
        /// The event list is built from the element's control type at construction time, so the
        /// element must already know its inner control type.
        /// </summary>
        public aaEventAnimation(aaGraphicElement graphicElement)
            : base(graphicElement)
        {
            InitControlEvents();
        }

        /// <summary>
        /// Also starts a fresh, empty m_dictEvents, which binary loading then fills.
        /// </summary>
        private void InitControlEvents()
        {
            // Create the events
            BuildEventList();
            m_dictEvents = new Dictionary<string, ObjectEvent>();
        }

        /// <summary>
        /// Produces a new instance for the same element with freshly reflected events; no scripts
        /// are copied here.
        /// </summary>
        protected override aaAnimation CreateAnimation()
        {
            return new aaEventAnimation(m_graphicElement);
        }

        public override void Dispose()
        {
            DisposeControlEvents();
            base.Dispose();
        }

        /// <summary>
        /// Disposes the configured events and the loaded intermediates, leaving both fields null;
        /// only binary loading rebuilds them, via InitControlEvents.
        /// </summary>
        internal void DisposeControlEvents()
        {
            if (m_cei != null)
            {
                m_cei.Dispose();
                m_cei = null;
            }
            if (m_dictEvents != null)
            {
                ObjectEvent o;
                foreach (KeyValuePair<string, ObjectEvent> pair in m_dictEvents)
                {
                    o = pair.Value;
                    o.Dispose();
                }
                m_dictEvents.Clear();
                m_dictEvents = null;
            }
        }

        /// <summary>
        /// Logs a dispose error with the runtime type whenever the finalizer runs.
        /// </summary>
        ~aaEventAnimation()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// Only an embedded client control supplies a hosted object; for any other element this is
        /// null and Startup creates no handlers.
        /// </summary>
        private object BindingContext
        {
            get
            {
                if (m_graphicElement is aaEmbeddedClientControl)
                {
                    return ((aaEmbeddedClientControl)m_graphicElement).InnerControl;
                }
                return null;
            }
        }

        private Type ControlType
        {
            get
            {
                if (m_graphicElement is aaEmbeddedClientControl)
                {
                    return ((aaEmbeddedClientControl)m_graphicElement).InnerControlType;
                }
                return null;
            }
        }

        /// <summary>
        /// Non-embedded elements get a ControlEventInfo built with a null type, whose ObjectEvents
        /// is null, so every event loop in this class is skipped.
        /// </summary>
        private void BuildEventList()
        {
            Type type = ControlType;
            if (type != null)
            {
                if (m_cei != null)
                    m_cei = null;
                m_cei = new ControlEventInfo(type);
                return;
            }
            m_cei = new ControlEventInfo(null);
        }

        //=====================================================================
        //  Properties
        //=====================================================================
        public override string DisplayName
        {
            get
            {
                return aaGraphicLibraryResource.GetString("ClientControlEventAnimation");
            }
        }
        public override aaAnimationType Type
        {
            get
            {
                return aaAnimationType.Events;
            }
        }

        /// <summary>
        /// Walks the scripted events with NextOverridden from -1; the first match adds the resource
        /// prefix, and later ones add ", name". Example: scripts on Click and Leave give base text
        /// + " " + prefix + "Click, Leave". With no scripted event only a trailing space is added.
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                string retVal = base.DescriptionText + " ";
                int start = -1;
                int i = 0;
                while (i != -1)
                {
                    i = m_cei.NextOverridden(start);
                    if (i != -1)
                    {
                        if (start == -1)
                        {
                            retVal += aaGraphicLibraryResource.GetString("EventAnimation.Description");
                            retVal += m_cei.ObjectEvents[i].Name;
                        }
                        else
                        {
                            retVal += ", " + m_cei.ObjectEvents[i].Name;
                        }
                        start = i;
                    }
                }
                return retVal;
                
            }
        }
        /// <summary>
        /// Event animations carry scripts only, no expressions, so null is returned.
        /// </summary>
        public override aaExpression[] Expressions
        {
            get
            {
                return null;
            }
        }

        internal ControlEventInfo EventInfo
        {
            get
            {
                return m_cei;
            }
        }
        //=====================================================================
        // Reset Animation
        //=====================================================================
        public override void ClearConfigurationAndResetDefaultValues()
        {
            base.ClearConfigurationAndResetDefaultValues();
            m_cei.Reset();
        }
        public override bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, bool ignoreConstants,  aaCompiledData compiledData)
        {
            return this.CompileClientScripts(compiler, hostingElement, compiledData);
        }
        /// <summary>
        /// Compiles each scripted event with its parameters, and returns true only when every
        /// compile succeeded. Events without script have their error string cleared so a stale
        /// compile error is not kept.
        /// </summary>
        public override bool CompileClientScripts(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, aaCompiledData compiledData)
        {
            m_hasErrors = false;

            string sErr = string.Empty;

            if (m_cei.ObjectEvents != null)
            {
                foreach (ObjectEvent oe in m_cei.ObjectEvents)
                {
                    if (oe.ScriptText.Length > 0)
                    {
                        // Build up the name type array to inform the compiler of the
                        // arguments to the script:
                        Dictionary<string, Type> dictParamNameType = null;

                        if (oe.ObjectEventParams.Count > 0)
                        {
                            // Case-insensitive keys: two parameters whose override names differ
                            // only by letter case make Add throw ArgumentException.
                            dictParamNameType = new Dictionary<string, Type>(StringComparer.InvariantCultureIgnoreCase);
                            foreach (ObjectEventParam oep in oe.ObjectEventParams)
                            {
                                dictParamNameType.Add(oep.Name, oep.GetParameterType());
                            }
                        }
                        // Errors are ORed over all events, so one failure makes the whole
                        // animation report errors even when later events compile.
                        m_hasErrors |= !oe.Script.Compile(compiler, hostingElement, compiledData, dictParamNameType, out sErr);

                        // A message is added only when the caller supplied an error list and the
                        // compiler returned non-empty text.
                        if (compiledData.Errors != null && sErr.Length > 0)
                        {
                            compiledData.Errors.Add(FormatErrorMessage(sErr));
                        }
                    }
                    else  // Must be okay to save a compile error 
                    {
                        oe.Script.ErrorString = string.Empty;
                    }
                }
            }

            return !m_hasErrors;
        }
        /// <summary>
        /// Unlike compile and runtime, references are gathered from every event, including those
        /// with empty script.
        /// </summary>
        internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList, aaGraphicElement OwningElement)
        {
            if (m_cei.ObjectEvents == null)
                return;
           
            foreach (ObjectEvent oe in m_cei.ObjectEvents)
            {
                oe.Script.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, DisplayName);
            }
        }
        //=====================================================================
        // Persistence
        //=====================================================================
        public override void Save(System.IO.BinaryWriter w)
        {
            //Save common animation peoperties (like enabled):
            base.Save(w);
            //Save member variables that are specific to event animation:
            //Save the events:
            List<ObjectEvent> overridenEvents = new List<ObjectEvent>();
            ObjectEvent o;
            // When the control type gave no events, the stored events still held in m_dictEvents
            // from a binary load are saved instead, so their scripts survive a load and save
            // without the control type.
            if (m_cei.ObjectEvents != null)
            {
                foreach (ObjectEvent oe in m_cei.ObjectEvents)
                {
                    //If the event has script save it:
                    if (oe.ScriptText.Length > 0)
                    {
                        overridenEvents.Add(oe);
                    }
                }
            }
            else
            {
                foreach (KeyValuePair<string, ObjectEvent> pair in m_dictEvents)
                {
                    o = pair.Value;
                    //If the event has script save it:
                    if (o.ScriptText.Length > 0)
                    {
                        overridenEvents.Add(o);
                    }
                }
            }
            // Only scripted events are written, preceded by their count, which
            // LoadLatestVersion(BinaryReader) reads first.
            w.Write(overridenEvents.Count);
            foreach (ObjectEvent oe in overridenEvents)
            {
                oe.Write(w);
            }
            overridenEvents.Clear();
            overridenEvents = null;
        }

        /// <summary>
        /// A null document or node writes nothing; when nodeIn is already an EventAnimation element
        /// the data goes into it, otherwise a new one is appended.
        /// </summary>
        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            if (doc == null || nodeIn == null)
            {
                return;
            }
            XmlNode nodeAnimation = nodeIn;

            // If we are being written directly from a Choose, we need to write the *Animation node.
            // If we are being written from Animations, we need to write it as Choice
            if (nodeIn.Name != sEventAnimationNodeName)
                nodeAnimation = nodeIn.AppendChild(doc.CreateElement(sEventAnimationNodeName));

            //Save common animation peoperties (like enabled):
            base.Save(doc, nodeAnimation, eFormat);

            // Event data is written only when the format includes NonLocalizable, and then every
            // reflected event is written, scripted or not; there is no m_dictEvents fallback in
            // XML.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                //Save member variables that are specific to event animation:
                //Save the events:
                if (m_cei.ObjectEvents != null)
                {
                    foreach (ObjectEvent oe in m_cei.ObjectEvents)
                    {
                        //Save the events regardless of whether they have any script or not
                        oe.Write(doc, nodeAnimation, eFormat);
                    }
                }
            }
        }
        /// <summary>
        /// Base properties are read before the event data, matching the order of
        /// Save(BinaryWriter).
        /// </summary>
        public override void Load(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            //Read common animation peoperties (like enabled):
            base.Load(r, graphicVersion, compiledBinaries);
            //Read member variables that are specific to event animation:
            LoadLatestVersion(r, graphicVersion, compiledBinaries);
        }
        public override void Load(XmlNode node, uint graphicVersion)
        {
            base.Load(node, graphicVersion);
            LoadLatestVersion(node, graphicVersion);
        }
        /// <summary>
        /// Copies each stored event onto the reflected event of the same name and stops once every
        /// stored entry has matched. Stored names with no reflected event are ignored. Example: 2
        /// stored and 10 reflected stops right after the second match. An empty dictionary stops
        /// after checking the first event.
        /// </summary>
        private void LoadLatestVersionShared(Dictionary<string, ObjectEvent> dictEvents)
        {
            //Fill up the overridden events:
            int iFound = 0;

            // Need to replace the default events with the stored ones (that have 
            // overriden script and param names). Get the count of overriden
            // events upfront to avoid a lookup for each event...
            int iCount = dictEvents.Count;

            // Look through all the possible events:
            if (m_cei.ObjectEvents != null)
            {
                ObjectEvent oe;
                foreach (ObjectEvent oe2 in m_cei.ObjectEvents)
                {
                    if (dictEvents.TryGetValue(oe2.Name, out oe))
                    {
                        // CopyFrom takes over the stored event's script, so the dictionary entry
                        // is left with a null script.
                        oe2.CopyFrom(oe);
                        iFound++;
                    }
                    if (iFound == iCount) // Since it was found exit loop
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Recreates the event list if DisposeControlEvents ran; m_dictEvents is not cleared, so
        /// stored events accumulate across loads and ContainsKey keeps the first one for each name.
        /// </summary>
        private void LoadLatestVersion(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            if (m_cei == null) 
            { 
                InitControlEvents(); 
            }
            int iEvents = r.ReadInt32();
            if (iEvents > 0)
            {
                //Read the stored events:
                for (int i = 0; i < iEvents; i++)
                {
                    ObjectEvent oe = new ObjectEvent();
                    // EventInfo here is this class's property returning m_cei, not
                    // System.Reflection.EventInfo; its list is null when no control type was
                    // found.
                    oe.m_eventsList = this.EventInfo.m_eventsList;
                    oe.Read(r, graphicVersion, compiledBinaries);
                    if (!m_dictEvents.ContainsKey(oe.Name))
                        m_dictEvents.Add(oe.Name, oe);
                }
                LoadLatestVersionShared(m_dictEvents);
            }
        }

        /// <summary>
        /// Uses a local dictionary rather than m_dictEvents and does not recreate m_cei; two stored
        /// events with the same name make Add throw.
        /// </summary>
        private void LoadLatestVersion(XmlNode node, uint graphicVersion)
        {

              if (node == null)
          {
              return;
          }

            XmlNodeList nodes = node.SelectNodes("ObjectEvent");

            //Read the stored events:
            Dictionary<string, ObjectEvent> dictEvent = new Dictionary<string, ObjectEvent>();
            if (nodes != null)
            {
                foreach (XmlNode nodeEvent in nodes)
                {
                    ObjectEvent oe = new ObjectEvent();
                    oe.Read(nodeEvent, graphicVersion);
                    dictEvent.Add(oe.Name, oe);
                }

                //Fill up the overridden events:
                LoadLatestVersionShared(dictEvent);
            }
        }

        /// <summary>
        /// Base startup runs first; then, only for an active animation, each scripted event's
        /// script is started and a handler is created once for it. Script timeout defaults to 5000
        /// unless the owning container's shared ambient data supplies one.
        /// </summary>
        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer, aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
        {
            base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
            if (IsActive && m_cei.ObjectEvents != null)
            {
                int iScriptTimeout = 5000;
                aaSharedAmbientData aaSADataTimeout;
                if (p_aaOwningContainer != null)
                {
                    aaSADataTimeout = p_aaOwningContainer.SharedAmbientData;
                    if (aaSADataTimeout != null)
                        iScriptTimeout = (int)aaSADataTimeout.m_lScriptTimeOut;
                }
                foreach (ObjectEvent oe in m_cei.ObjectEvents)
                {
                    if (oe.ScriptText.Length > 0)
                    {
                        oe.Script.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
                        // Init the handlers:
                        Control cBinding = BindingContext as Control;
                        if (cBinding != null)
                        {
                            // The param names array, used by the Scripting event handler object
                            string[] sParamNames = new string[oe.ObjectEventParams.Count];
                            // Handler argument names are the override names in delegate order, the
                            // same names the compiler map used.
                            for (int j = 0; j < oe.ObjectEventParams.Count; j++)
                            {
                                sParamNames[j] = oe.ObjectEventParams[j].Name;
                            }
                            IClientScript iClient = oe.Script.m_ClientScript;
                            IReferenceManagerRuntime iRefMgr = oe.Script as IReferenceManagerRuntime;
                            if (oe.Handler == null)
                            {
                                oe.Handler = new ElleLix.Scripting.ControlEventHandler(cBinding, oe.Name, sParamNames, iRefMgr, iClient, iScriptTimeout);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scripts are shut down before the base, the reverse of Startup; the handler reference is
        /// kept for the next Startup.
        /// </summary>
        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
        {
            if (IsActive && m_cei.ObjectEvents != null)
            {
                foreach (ObjectEvent oe in m_cei.ObjectEvents)
                {
                    if (oe.ScriptText.Length > 0)
                    {
                        oe.Script.Shutdown(p_aaSubscriptionManager, p_aaOwningElement);
                    }
                }
            }
            base.Shutdown(p_aaSubscriptionManager, p_aaOwningElement);
        }

        /// <summary>
        /// Base is shown first here, while OnHide hides the base last, keeping the two calls
        /// symmetric.
        /// </summary>
        internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            base.OnShow(p_aaSubscriptionManager);
            if (IsActive && m_cei.ObjectEvents != null)
            {
                foreach (ObjectEvent oe in m_cei.ObjectEvents)
                {
                    if (oe.ScriptText.Length > 0)
                    {
                        oe.Script.OnShow(p_aaSubscriptionManager);
                    }
                }
            }
        }

        internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            if (IsActive && m_cei.ObjectEvents != null)
            {
                foreach (ObjectEvent oe in m_cei.ObjectEvents)
                {
                    //optimization to not script that doesn't exist because each of these
                    // calls will go through and all of the objects to see if there is a script...
                    if (oe.ScriptText.Length > 0)
                    {
                        oe.Script.OnHide(p_aaSubscriptionManager);
                    }
                }
            }
            base.OnHide(p_aaSubscriptionManager);
        }

        /// <summary>
        /// ORs each scripted event's status into the result; simple mode passes single spaces in
        /// place of the element names. Any exception is logged and the value gathered so far is
        /// returned.
        /// </summary>
        internal override bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple)
        {
            bool bHasError = false;
            try
            {
                if (m_cei.ObjectEvents != null)
                {
                    foreach (ObjectEvent aM1 in m_cei.ObjectEvents)
                    {
                        if (aM1.ScriptText.Length > 0)  // don't include empty scripts, even if something had to 
                        {                               //be compiled somewhere
                            if (p_simple)
                            {
                                bHasError |= aM1.Script.GetStatus(ref p_aaErrorStatus, p_simple, " ", " ", " ");
                            }
                            else
                            {
                                bHasError |= aM1.Script.GetStatus(ref p_aaErrorStatus, p_simple,
                                    HierarchicalName,
                                    OwningObjectName,
                                    DisplayName);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                //report any exceptions out
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'",
                    GetType().FullName, ex.ToString()));
            }
            return bHasError;
        }
    }

    /// <summary>
    /// Undo unit that moves elements back to the container indices recorded when it was
    /// constructed.
    /// </summary>
    internal class aaOrderCommand : aaBaseUndoUnit
    {
        private ICollection m_elementList;
        /// <summary>
        /// Keyed by the index each element had at construction, ascending, which drives the insert
        /// order in Do.
        /// </summary>
        private SortedList<int, aaGraphicElement> m_sortedElements;
        private aaGraphicContainer m_owningContainer;
        internal aaOrderCommand(ICollection elements, aaGraphicContainer graphicContainer, string description)
            : base(description)
        {
            m_owningContainer = graphicContainer;
            // Elements that are null or not in the container are skipped; the same element listed
            // twice hits a duplicate key, the ArgumentException is dropped and the first entry
            // stays.
            if (m_owningContainer != null && elements != null && elements.Count > 0)
            {
                m_sortedElements = new SortedList<int, aaGraphicElement>();
                int iOldIndex;
                foreach (aaGraphicElement elem in elements)
                {
                    if (elem != null)
                    {
                        iOldIndex = m_owningContainer.IndexOf(elem);
                        if (iOldIndex >= 0)
                        {
                            try
                            {
                                m_sortedElements.Add(iOldIndex, elem);
                            }
                            catch(System.ArgumentException)
                            {
                                // This exception is intentionally 
                                // dropped because we are adding an ordered
                                // collection
                            }
                        }
                    }
                }
            }
            // Kept as given, so the inverse command and ZorderElements see the caller's original
            // collection.
            m_elementList = elements;
        }

        /// <summary>
        /// With no container or no recorded elements nothing happens; otherwise a new command built
        /// from the same elements records their current indices as the inverse before anything
        /// moves.
        /// </summary>
        public override bool Do(aaUndoManager pUndoManager)
        {
            if (m_owningContainer == null || m_sortedElements == null || m_sortedElements.Count < 1)
                return true;
            // Create and record the undo object
            if (pUndoManager != null)
            {
                aaOrderCommand undoUnit = new aaOrderCommand(m_elementList, m_owningContainer, m_description);
                // This is a local object so must dispose if not used
                if (!pUndoManager.Add(undoUnit))
                {
                    // The undo manager did not take the inverse, so it is disposed here.
                    undoUnit.Dispose();
                }
            }
            // As we move things it will get more confusing to remember the old order unless we 
            // remove the elements first and then insert them in the correct place
            foreach (aaGraphicElement elem in m_sortedElements.Values)
            {
                // Removing every element first means each insert index below is measured against
                // the final list, not against positions shifted by earlier moves.
                if (elem != null)
                {
                    m_owningContainer.RemoveElementFromList(elem);
                    elem.Invalidate(); // Support removing selection handles for any selected element
                }
            }
            //Now insert the elements back at the desired index
            foreach (KeyValuePair<int, aaGraphicElement> pair in m_sortedElements)
            {
                // Ascending insertion restores positions. Example: elements recorded at 1 and 4
                // now sitting at 3 and 0 are removed, then inserted at 1 and at 4, and the second
                // insert counts the first.
                m_owningContainer.InsertElementToList(pair.Key, pair.Value);
            }
            // But wait there's more ...
            // To avoid the double graphic repaint on a reversal operation, "redo" graphics order so that 
            // we won't tigger multiple repaints in visplayer.
            m_owningContainer.ZorderElements(m_elementList);
            return true;
        }
    }

    /// <summary>
    /// Undo operation for setting of graphic attributes
    /// </summary>
    public class aaGraphicAttributeCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// Snapshot of the element's attribute manager, null when the element had none; owned by
        /// this command until Do hands it to the element.
        /// </summary>
        private aaGraphicElement m_graphicElement;
        private aaGraphicAttributeManager m_graphicAttributes;
        private string m_actionDescription;
        /// <summary>
        /// Constructor of aaGraphicAttributeCommand class
        /// </summary>
        /// <param name="graphicElement">graphic element that is subject for the undo command</param>
        /// <param name="description">description text for the undo command</param>
        public aaGraphicAttributeCommand(aaGraphicElement graphicElement, string description)
            : base(description)
        {
            // A null element is rejected at construction, so Do can rely on having an element
            // until Dispose clears it.
            if (graphicElement == null)
            {
                throw new ArgumentException("graphicElement cannot be null");
            }
            m_graphicElement = graphicElement;
            // The clone is taken now, so later edits to the element do not change what this
            // command restores.
            if (m_graphicElement.HasGraphicAttributeMgr)
            {
                m_graphicAttributes = m_graphicElement.GraphicAttributeMgr.Clone();
            }
            m_actionDescription = description;
        }

        ~aaGraphicAttributeCommand()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// Free up memory
        /// </summary>
        public override void Dispose()
        {
            // Disposes the snapshot only if Do has not already given it to the element.
            m_graphicElement = null;
            if (m_graphicAttributes != null)
            {
                m_graphicAttributes.Dispose();
                m_graphicAttributes = null;
            }
            base.Dispose();
        }
        #region IUndoUnit Members
        /// <summary>
        /// Performs the undo operation for setting of graphic attributes
        /// </summary>
        /// <param name="pUndoManager">undo manager that is handling the undo unit</param>
        /// <returns>true if there is no error, false otherwise</returns>
        public override bool Do(aaUndoManager pUndoManager)
        {
            // The inverse command is built first because its constructor clones the current
            // attributes, which the next line replaces. pUndoManager has to be non-null, because
            // Add is called on it here without a check.
            if (m_graphicElement != null)
            {
                aaGraphicAttributeCommand graphicAttributeCmd = new aaGraphicAttributeCommand(m_graphicElement, m_actionDescription);
                m_graphicElement.GraphicAttributeMgr = m_graphicAttributes;
                // We set m_graphicAttributes to null because it is now owned by m_graphicElement
                m_graphicElement.UpdateGraphicAttributeProperties();
                // Ownership passed to the element, so Dispose must not dispose it; a second Do
                // would assign null.
                m_graphicAttributes = null;
                
                if(graphicAttributeCmd != null)
                {
                    if (!pUndoManager.Add(graphicAttributeCmd))
                    {
                        graphicAttributeCmd.Dispose();
                    }

                    graphicAttributeCmd = null;
                }
            }
            return true;
        }
        #endregion
    }

    //==========================================================================
    // aaFlipRotateCommand
    //==========================================================================
    internal class aaFlipRotateCommand : aaBaseUndoUnit
    {
        /// <summary>
        /// One entry for each element, holding the transform matrix elements to apply on Do, or
        /// null for an element that had no transform.
        /// </summary>
        private aaElementTransformData[] m_elementData;
        private ICollection m_components;
        private ArrayList m_values;
        /// <summary>
        /// True when built from parallel component and value lists; then the inverse is built from
        /// m_values instead of by re-reading the elements.
        /// </summary>
        private bool m_isValuesOn;
        private string m_flipRotateDescription;

        /// <summary>
        /// Captures each element's current rotate/flip matrix elements; an empty or null collection
        /// leaves m_elementData null.
        /// </summary>
        internal aaFlipRotateCommand (ICollection components, string description) : base (description)
        {
            if ((components == null) || (components.Count < 1))
            {
                m_flipRotateDescription = description;
                m_components = components;
                m_isValuesOn = false;
                return;
            }
            m_flipRotateDescription = description;
            m_components = components;
            m_isValuesOn = false;
            m_elementData = new aaElementTransformData[components.Count];
            
            int i = 0;
            foreach (aaGraphicElement elem in components)
            {
                m_elementData[i].Element = elem;
                Matrix transformMatrix = elem.RotateFlipTransform;
                if (transformMatrix != null)
                {
                    m_elementData[i].OriginalTransform = transformMatrix.Elements;
                }
                else
                {
                    m_elementData[i].OriginalTransform = null;
                }
                i++;
            }
        }

        /// <summary>
        /// values[i] is the float array for components[i]; null lists or lists of different length
        /// leave everything but the description unset. Both lists are cloned, shallowly.
        /// </summary>
        public aaFlipRotateCommand (ArrayList components, ArrayList values, string description) : base (description)
        {
            if ((components == null) || (values == null) 
                || (components.Count < 1) ||
                (components.Count != values.Count))
            {
                m_flipRotateDescription = description;
                return;
            }
            m_flipRotateDescription = description;
            // Clone so that nothing outside this class can modify out copy and it is a shallow copy
            m_components = components.Clone() as ICollection;
            m_values = values.Clone() as ArrayList;

            m_isValuesOn = true;
            m_elementData = new aaElementTransformData[components.Count];
            int i = 0;
            foreach (aaGraphicElement elem in components)
            {
                m_elementData[i].Element = elem;
                m_elementData[i].OriginalTransform = values[i] as float[];
                i++;
            }
        }

        public override void Dispose()
        {
            m_components = null;
            m_values = null;
            m_elementData = null;
            base.Dispose ();
        }
        ~aaFlipRotateCommand()
        {
            aaVisLogger.LogDisposeError(GetType());
        }
        /// <summary>
        /// All work happens inside the undo manager check, so with a null manager no transform is
        /// restored.
        /// </summary>
        public override bool Do (aaUndoManager pUndoManager)
        {
            const bool success = true;
            if (pUndoManager != null)
            {
                aaFlipRotateCommand flipRotateCmd = null;
                // Collection mode: a new command reads the elements' transforms now, before the
                // swap, and becomes the inverse.
                if (!m_isValuesOn)
                {
                    if (m_components != null && m_components.Count > 0)
                    {
                        flipRotateCmd = new aaFlipRotateCommand(m_components, m_flipRotateDescription);
                    }
                }
                else
                {
                    // Values mode: m_values is rebuilt during the swap from the pre-swap
                    // transforms and then used to build the inverse.
                    m_values.Clear();
                }

                // Swap step: the current matrix is read, the stored one applied, and the old
                // current kept, so running Do twice toggles between the two states.
                for (int i = 0; i < m_elementData.Length; i++)
                {
                    float[] values = m_elementData[i].Element.RotateFlipTransformElements;
                    m_elementData[i].Element.SetRotateFlipTransform(m_elementData[i].OriginalTransform);
                    m_elementData[i].OriginalTransform = values;
                    if (m_isValuesOn)
                    {
                        m_values.Add (values);
                    }
                }
                
                if (m_isValuesOn)
                {
                    if (flipRotateCmd != null)
                    {
                        flipRotateCmd.Dispose();
                        flipRotateCmd = null;
                    }
                    if (m_components != null && m_components.Count > 0 && m_values != null)
                    {
                        // The components came from ArrayList.Clone in the values constructor, so
                        // this cast yields an ArrayList.
                        flipRotateCmd = new aaFlipRotateCommand (m_components as ArrayList, 
                            m_values, m_flipRotateDescription);
                    }
                }

                if (flipRotateCmd != null)
                {
                    // An inverse that the undo manager does not take is disposed here.
                    if (!pUndoManager.Add(flipRotateCmd))
                    {
                        flipRotateCmd.Dispose();
                    }

                    flipRotateCmd = null;
                }
            }
            return success;
        }
    }
}
