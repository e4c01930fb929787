/*
 * Binds a set of typed scripts to one graphic element and runs them in response to mouse, keyboard
 * and startup events at runtime. The scripts live in a SortedList keyed by aaScriptType: the
 * SetScriptText overloads fill it, the binary and XML Save/Load pairs persist it, and
 * CompileClientScripts compiles each entry. At runtime, Startup registers the shortcut key, starts
 * each script and arms the startup timer. After that, the mouse and key handlers either execute a
 * script at once or arm one of five WinForms timers, whose Tick handlers execute the script held
 * in a matching m_Current field. A non-null m_Current field marks its trigger as armed and blocks
 * re-arming until a Stop method or the handler clears it, and Dispose stops and releases all
 * timers and scripts.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Collections;
using System.Windows.Forms;
using ElleLix.Diagnostics;
namespace ElleLix.Visualization.GraphicLibrary
{
  /// <summary>
  /// Action-script animation holding one aaScript per trigger type and dispatching input events to
  /// them; its finalizer only logs, so owners call Dispose to release the timers and scripts.
  /// </summary>
  internal class aaActionScript : aaAnimation
  {
    /// <summary>
    /// Interval in milliseconds between checks made by the startup timer; the OnStartup script runs
    /// on the first 500 ms tick on which all of its references report as updated.
    /// </summary>
    const int ON_START_DELAY_EXECUTION = 500;
    const string m_xmlElement_ShortcutKey = "ShortcutKey";

    internal const string NodeName = "ActionScript";
    internal const string m_xmlElementScript = "Script";
    const string m_xmlAttribute_Type = "Type";

    /// <summary>
    /// Script per trigger type, keyed by aaScriptType. Being a SortedList, it enumerates in
    /// ascending key order, which fixes the order of saving, compiling, startup and the description
    /// text. Adding a type that is already present throws ArgumentException, so every writer checks
    /// Contains or removes the entry first.
    /// </summary>
    protected SortedList m_scripttable;
    /// <summary>
    /// Button of the most recent mouse-up, recorded even while logic is not running; OnDoubleClick
    /// uses it to choose the double-click script, because its EventArgs carries no button.
    /// </summary>
    MouseButtons m_lastMouseUp;
    Timer m_TriggerWhileDownTimer;
    Timer m_MouseHoverTriggerTimer;
    Timer m_WhileMouseHoverTriggerTimer;
    Timer m_MouseLeaveTriggerTimer;
    Timer m_OnStartupTriggerTimer;
    /// <summary>
    /// While-down script currently repeated by m_TriggerWhileDownTimer; only one is held at a time,
    /// for all buttons and the key. Example: a left down arms WhilePrimaryDown, then a right down
    /// with a configured WhileSecondaryDown replaces it, and a later left up no longer matches and
    /// leaves the timer running.
    /// </summary>
    aaScript m_CurrentScriptTriggerType;
    aaScript m_CurrentMouseHoverTrigger;
    aaScript m_CurrentWhileMouseHoverTrigger;
    aaScript m_CurrentMouseLeaveTrigger;
    aaScript m_CurrentOnStartupTrigger;
    /// <summary>
    /// Trigger period in milliseconds of the last hover script that was armed or ran;
    /// MouseLeaveTimerEventHandler compares it with the leave script's period and then resets it to
    /// 0.
    /// </summary>
    int m_nMouseOverTriggerPeriod = 1000;
    aaGraphicContainer m_ParentContainer;
    bool m_isMouseOverElement = false;//Mouse is over element, either MOV or MOL for this script
    /// <summary>
    /// Copied from the parent container's shared ambient data at Startup; when true, a left
    /// mouse-up runs OnPrimaryUp only while the pointer is over this element and its container's
    /// selected element.
    /// </summary>
    bool m_OnlyExecuteMouseOverElement;
    /// <summary>
    /// Set true by MouseHoverTimerEventHandler once the hover script has run, and reset by the
    /// leave handler; it lets a timed leave that arrives before the hover script be put off.
    /// </summary>
    bool m_blnMouseOverTimerCalled = false;

    internal aaActionScript(aaGraphicElement graphicElement)
      : base(graphicElement)
    {
      // The table is filled before the timers exist; each timer's Tick handler is wired once here
      // and is unhooked only in Dispose.
      InitializeWithDefaultValues();
      m_lastMouseUp = MouseButtons.None;
      m_TriggerWhileDownTimer = new Timer();
      m_TriggerWhileDownTimer.Tick += new EventHandler(WhileDownTimerEventHandler);
      m_MouseHoverTriggerTimer = new Timer();
      m_MouseHoverTriggerTimer.Tick += new EventHandler(MouseHoverTimerEventHandler);
      m_WhileMouseHoverTriggerTimer = new Timer();
      m_WhileMouseHoverTriggerTimer.Tick += new EventHandler(WhileMouseHoverTimerEventHandler);
      m_MouseLeaveTriggerTimer = new Timer();
      m_MouseLeaveTriggerTimer.Tick += new EventHandler(MouseLeaveTimerEventHandler);
      m_OnStartupTriggerTimer = new Timer();
      m_OnStartupTriggerTimer.Tick += new EventHandler(OnStartupTimerEventHandler);

    }
    /// <summary>
    /// Builds a new table holding an empty script for each of 15 trigger types. OnStartup is not
    /// among them, so an OnStartup script exists only after SetScriptText or a load adds one. The
    /// old table reference is replaced without disposing its scripts, so
    /// ClearConfigurationAndResetDefaultValues disposes them before calling this.
    /// </summary>
    void InitializeWithDefaultValues()
    {
      m_scripttable = new SortedList();
      aaScript script;

      script = new aaScript(aaScriptType.OnCenterDown);
      m_scripttable.Add(aaScriptType.OnCenterDown, script);

      script = new aaScript(aaScriptType.OnCenterUp);
      m_scripttable.Add(aaScriptType.OnCenterUp, script);

      script = new aaScript(aaScriptType.OnMouseOver);
      m_scripttable.Add(aaScriptType.OnMouseOver, script);

      script = new aaScript(aaScriptType.OnPrimaryDown);
      m_scripttable.Add(aaScriptType.OnPrimaryDown, script);

      script = new aaScript(aaScriptType.OnPrimaryUp);
      m_scripttable.Add(aaScriptType.OnPrimaryUp, script);

      script = new aaScript(aaScriptType.OnSecondaryDown);
      m_scripttable.Add(aaScriptType.OnSecondaryDown, script);

      script = new aaScript(aaScriptType.OnSecondaryUp);
      m_scripttable.Add(aaScriptType.OnSecondaryUp, script);

      script = new aaScript(aaScriptType.PrimaryDoubleClick);
      m_scripttable.Add(aaScriptType.PrimaryDoubleClick, script);

      script = new aaScript(aaScriptType.SecondaryDoubleClick);
      m_scripttable.Add(aaScriptType.SecondaryDoubleClick, script);

      script = new aaScript(aaScriptType.WhileCenterDown);
      m_scripttable.Add(aaScriptType.WhileCenterDown, script);

      script = new aaScript(aaScriptType.WhilePrimaryDown);
      m_scripttable.Add(aaScriptType.WhilePrimaryDown, script);

      script = new aaScript(aaScriptType.WhileSecondaryDown);
      m_scripttable.Add(aaScriptType.WhileSecondaryDown, script);

      script = new aaScript(aaScriptType.OnMouseLeave);
      m_scripttable.Add(aaScriptType.OnMouseLeave, script);

      script = new aaScript(aaScriptType.CenterDoubleClick);
      m_scripttable.Add(aaScriptType.CenterDoubleClick, script);

      script = new aaScript(aaScriptType.WhileMouseOver);
      m_scripttable.Add(aaScriptType.WhileMouseOver, script);

    }
    /// <summary>
    /// Returns a fresh instance bound to the same graphic element; it holds the default empty
    /// scripts, not this instance's configuration.
    /// </summary>
    protected override aaAnimation CreateAnimation()
    {
      return new aaActionScript(m_graphicElement);
    }
    /// <summary>
    /// Runs only when Dispose was never called, because Dispose suppresses finalization; all it
    /// does is log that the object was not disposed.
    /// </summary>
    ~aaActionScript()
    {
      aaVisLogger.LogDisposeError(GetType());
    }

    /// <summary>
    /// Disposes every script, then, for each timer, stops it, unhooks its Tick handler and disposes
    /// it before nulling the field. The table is null afterwards, and Startup, the mouse handlers
    /// and CompileClientScripts enumerate or query it without a null check, so Dispose must be the
    /// last call on this instance.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();

      if (m_scripttable != null)
      {
        aaScript script;
        foreach (DictionaryEntry entry in m_scripttable)
        {
          script = (aaScript)(entry.Value);
          script.Dispose();
        }
        m_scripttable = null;
      }
      if (m_TriggerWhileDownTimer != null)
      {
        m_TriggerWhileDownTimer.Stop();
        m_TriggerWhileDownTimer.Tick -= new EventHandler(WhileDownTimerEventHandler);
        m_TriggerWhileDownTimer.Dispose();
        m_TriggerWhileDownTimer = null;
      }
      if (m_MouseHoverTriggerTimer != null)
      {
        m_MouseHoverTriggerTimer.Stop();
        m_MouseHoverTriggerTimer.Tick -= new EventHandler(MouseHoverTimerEventHandler);
        m_MouseHoverTriggerTimer.Dispose();
        m_MouseHoverTriggerTimer = null;
      }
      if (m_WhileMouseHoverTriggerTimer != null)
      {
        m_WhileMouseHoverTriggerTimer.Stop();
        m_WhileMouseHoverTriggerTimer.Tick -= new EventHandler(WhileMouseHoverTimerEventHandler);
        m_WhileMouseHoverTriggerTimer.Dispose();
        m_WhileMouseHoverTriggerTimer = null;
      }
      if (m_MouseLeaveTriggerTimer != null)
      {
        m_MouseLeaveTriggerTimer.Stop();
        m_MouseLeaveTriggerTimer.Tick -= new EventHandler(MouseLeaveTimerEventHandler);
        m_MouseLeaveTriggerTimer.Dispose();
        m_MouseLeaveTriggerTimer = null;
      }
      if (m_OnStartupTriggerTimer != null)
      {
        m_OnStartupTriggerTimer.Stop();
        m_OnStartupTriggerTimer.Tick -= new EventHandler(OnStartupTimerEventHandler);
        m_OnStartupTriggerTimer.Dispose();
        m_OnStartupTriggerTimer = null;
      }

      GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Returns the script for a type, or null when the type has no entry; the table itself must not
    /// be null.
    /// </summary>
    internal aaScript this[aaScriptType type]
    {
      get
      {
        if (m_scripttable.ContainsKey(type))
          return m_scripttable[type] as aaScript;
        else
          return null;
      }
    }
    /// <summary>
    /// Returns the live table rather than a copy, so changes made through it act on this animation
    /// directly.
    /// </summary>
    internal SortedList Scripts
    {
      get
      {
        return m_scripttable;
      }
    }

    public override bool SupportsMouseEvents
    {
      get
      {
        return true;
      }
    }
    public override bool SupportsKeyboardEvents
    {
      get
      {
        return true;
      }
    }
    public override bool SupportsMouseDownEvents
    {
      get
      {
        return true;
      }
    }
    /// <summary>
    /// Returns null; this animation has no expressions of its own, and its scripts are compiled
    /// through CompileClientScripts.
    /// </summary>
    public override aaExpression[] Expressions
    {
      get
      {
        return null;
      }
    }

    public override string DisplayName
    {
      get
      {
        return aaGraphicLibraryResource.GetString("ActionScriptsAnimation");
      }
    }

    public override aaAnimationType Type
    {
      get { return aaAnimationType.ActionScript; }
    }

    /// <summary>
    /// Disposes the current scripts, lets the base reset its own settings, then rebuilds the
    /// default table, which replaces the old reference.
    /// </summary>
    public override void ClearConfigurationAndResetDefaultValues()
    {
      if (m_scripttable != null)
      {
        aaScript script;
        foreach (DictionaryEntry entry in m_scripttable)
        {
          script = (aaScript)(entry.Value);
          script.Dispose();
        }
      }
      base.ClearConfigurationAndResetDefaultValues();
      InitializeWithDefaultValues();
    }

    /// <summary>
    /// Starts from the base description, then names each trigger whose script text is non-empty and
    /// states the shortcut key, using resource strings for the fixed wording.
    /// </summary>
    public override string DescriptionText
    {
      get
      {
        StringBuilder temp;
        string description;

        SortedList table = m_scripttable;

        description = base.DescriptionText + " ";

        if (table != null)
        {
          //Build a list of scripts that have been configured and only include those in the description.
          temp = new StringBuilder("");
          // Keys come in ascending enum order, so the listed names follow the aaScriptType order,
          // not the order in which the scripts were configured.
          foreach (aaScriptType key in table.Keys)
          {
            if (((aaScript)table[key]).ScriptText.Length > 0)
            {
              temp.Append(key.ToString());
              temp.Append(", ");
            }
          }
          
          // Each appended name adds a trailing comma and space, which are cut here. Example: with
          // OnPrimaryDown and OnPrimaryUp configured, the builder holds "OnPrimaryDown,
          // OnPrimaryUp, " and removing 2 characters leaves "OnPrimaryDown, OnPrimaryUp". With
          // nothing configured the builder is empty and the not-configured text is used.
          if (temp.Length > 1)
          {
            temp = temp.Remove(temp.Length - 2, 2);

            description = description + string.Format(aaGraphicLibraryResource.GetString("Animation.PushBtnAction"), temp) + ".";
          }
          else
          {
            description = description + aaGraphicLibraryResource.GetString("Animation.PushBtnAction1") + ".";
          }

          // The shortcut sentence is added only inside the table check; a null table yields just
          // the base description followed by a space.
          if (m_shortcutKey == Keys.None)
          {
            description = description + " " + aaGraphicLibraryResource.GetString("Animation.NoShortCutKey") + ".";
          }
          else
          {
            description = description + " " + aaGraphicLibraryResource.GetString("Animation.YesShortCutKey");
            description = description + " \"" + m_shortcutKey.ToString() + "\" " + aaGraphicLibraryResource.GetString("Animation.Keys") + ".";
          }
        }
        return description;
      }
    }
    
    /// <summary>
    /// Binary layout after the base section: shortcut key as Int32, script count as Int32, then
    /// each script in key order. LoadLatestVersion reads fields in this same order, so the two
    /// methods must change together.
    /// </summary>
    public override void Save(BinaryWriter w)
    {
      base.Save(w);

      // section "aaActionScriptAnimation"

      w.Write((int)m_shortcutKey);
      w.Write(m_scripttable.Count);
      aaScript script;
      foreach (DictionaryEntry de in m_scripttable)
      {
        script = (aaScript)(de.Value);
        script.Save(w);
      }
    }

    public override void Load(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
    {
      // Version 2 and later are read in full. Older versions go to LoadVersion1, which only logs:
      // the base data is not read, the stream is not advanced, and the table and shortcut stay
      // unchanged.
      if (graphicVersion >= 2)
      {
        LoadLatestVersion(r, graphicVersion, compiledBinaries);
      }
      else
      {
        LoadVersion1(r, graphicVersion);
      }
    }
    private void LoadLatestVersion(BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
    {
      base.Load(r, graphicVersion, compiledBinaries);

      m_shortcutKey = (Keys)r.ReadInt32();
      int number = r.ReadInt32();
      // The old scripts are disposed and the table is rebuilt only from the stored scripts, so
      // trigger types missing from the stream have no entry afterwards. Each script reads its own
      // type in Load and that type becomes its key; two stored scripts of the same type make Add
      // throw.
      ResetScriptTable();
      m_scripttable = new SortedList();
      for (int i = 0; i < number; i++)
      {
        aaScript script = new aaScript(aaScriptType.Unknown);
        script.Load(r, graphicVersion, compiledBinaries);
        m_scripttable.Add(script.ScriptType, script);
      }
    }
    /// <summary>
    /// Only logs an unsupported-version error; nothing is read from the stream.
    /// </summary>
    private void LoadVersion1(BinaryReader r, uint graphicVersion)
    {
      Logger.LogError(string.Format("Error: '{0}' failed for the following reason: version not supported", GetType().FullName));
    }
    /// <summary>
    /// Disposes every script and nulls the table; LoadLatestVersion assigns a new table right after
    /// calling this.
    /// </summary>
    private void ResetScriptTable()
    {
      if (m_scripttable != null)
      {
        aaScript script;
        foreach (DictionaryEntry de in m_scripttable)
        {
          script = (aaScript)(de.Value);
          script.Dispose();
        }
        m_scripttable = null;
      }
    }

    public override bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, bool ignoreConstants, aaCompiledData compiledData)
    {
      // Compiling this animation consists of compiling its scripts through CompileClientScripts.
      return CompileClientScripts(compiler, hostingElement, compiledData);
    }

    public override bool CompileClientScripts(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, aaCompiledData compiledData)
    {
      // m_hasErrors is reset, then OR-ed with each script's failure. One failing script therefore
      // marks the whole animation, while the remaining scripts are still compiled and their errors
      // collected.
      m_hasErrors = false;
      string errStr = string.Empty;

      bool nullScripts = true;

      aaScript script;
      foreach (DictionaryEntry entry in m_scripttable)
      {
        script = (aaScript)(entry.Value);
        m_hasErrors |= !script.Compile(compiler, hostingElement, compiledData, null, out errStr);
        // Messages are collected only when the caller supplied an error list, and an empty errStr
        // adds nothing; the failure flag is set either way.
        if (compiledData.Errors != null)
        {
          if (errStr.Length > 0)
          {
            compiledData.Errors.Add(FormatErrorMessage(errStr));
          }
        }
        if (script.ScriptText.Length > 0)
        {
          nullScripts = false;
        }
      }

      //check if the script animation is configured
      if (nullScripts)
      {
        // Reached when every script text is empty, or the table has no scripts. A not-configured
        // error naming the animation type is added, and the compile fails even if every script
        // compiled.
        if (compiledData.Errors != null)
        {
          string errMsg = string.Format(aaGraphicLibraryResource.GetString("Animation.NotConfigured"), Type.ToString());
          compiledData.Errors.Add(FormatErrorMessage(errMsg));
        }
        m_hasErrors = true;
        return false;
      }

      return !m_hasErrors;
    }

    /// <summary>
    /// Creates the table if needed, then updates the existing script for the type in place or adds
    /// a new one. Only the text changes, so settings such as references and trigger period keep
    /// their current values.
    /// </summary>
    internal void SetScriptText(aaScriptType ScriptType, string ScriptText)
    {

      if (m_scripttable == null)
      {
        m_scripttable = new SortedList();
      }

      if (m_scripttable.Contains(ScriptType))
      {
        aaScript script = m_scripttable[ScriptType] as aaScript;
        script.ScriptText = ScriptText;
      }
      else
      {
        aaScript script = new aaScript(ScriptType);
        script.ScriptText = ScriptText;
        m_scripttable.Add(ScriptType, script);
      }
    }
    /// <summary>
    /// Also replaces the script's reference list with the results of calling Clone on each entry.
    /// Every element of attributelist must be an aaDataSource, because any other object becomes
    /// null through the as cast and Clone then throws. A null list gives the script an empty
    /// reference list.
    /// </summary>
    internal void SetScriptText(aaScriptType ScriptType, string ScriptText, ArrayList attributelist)
    {

      if (m_scripttable == null)
      {
        m_scripttable = new SortedList();
      }
      //clone all the datasources 

      ArrayList datasourcelist = new ArrayList();

      if (attributelist != null)
      {
        for (int i = 0; i < attributelist.Count; i++)
        {
          aaDataSource datasource = attributelist[i] as aaDataSource;
          datasourcelist.Add(datasource.Clone());
        }

      }

      if (m_scripttable.Contains(ScriptType))
      {
        aaScript script = m_scripttable[ScriptType] as aaScript;
        script.ScriptText = ScriptText;
        script.SetReferenceList(datasourcelist);
      }
      else
      {
        aaScript script = new aaScript(ScriptType);
        script.ScriptText = ScriptText;
        script.SetReferenceList(datasourcelist);
        m_scripttable.Add(ScriptType, script);
      }
    }

    /// <summary>
    /// The period is in milliseconds and drives the timers. For hover and leave scripts, a value of
    /// 0 or less runs the script at once. For while-down and while-mouse-over scripts, such a value
    /// means the script is never repeated.
    /// </summary>
    internal void SetScriptText(aaScriptType ScriptType, string ScriptText, int TriggerPeriod)
    {

      if (m_scripttable == null)
      {
        m_scripttable = new SortedList();
      }

      if (m_scripttable.Contains(ScriptType))
      {
        aaScript script = m_scripttable[ScriptType] as aaScript;
        script.ScriptText = ScriptText;
        script.TriggerPeriod = TriggerPeriod;
      }
      else
      {
        aaScript script = new aaScript(ScriptType);
        script.ScriptText = ScriptText;
        script.TriggerPeriod = TriggerPeriod;
        m_scripttable.Add(ScriptType, script);
      }
    }
    /// <summary>
    /// Sets the text, cloned references, period and data timeout together; every element of
    /// attributelist must be an aaDataSource, as in the reference-list overload above.
    /// </summary>
    internal void SetScriptText(aaScriptType ScriptType, string ScriptText, int TriggerPeriod, int dataTimeout, ArrayList attributelist)
    {

      if (m_scripttable == null)
      {
        m_scripttable = new SortedList();
      }
      //clone all the datasources 

      ArrayList datasourcelist = new ArrayList();

      if (attributelist != null)
      {
        for (int i = 0; i < attributelist.Count; i++)
        {
          aaDataSource datasource = attributelist[i] as aaDataSource;
          datasourcelist.Add(datasource.Clone());
        }

      }

      if (m_scripttable.Contains(ScriptType))
      {
        aaScript script = m_scripttable[ScriptType] as aaScript;
        script.ScriptText = ScriptText;
        script.SetReferenceList(datasourcelist);
        script.TriggerPeriod = TriggerPeriod;
        script.DataTimeout = dataTimeout;
      }
      else
      {
        aaScript script = new aaScript(ScriptType);
        script.SetReferenceList(datasourcelist);
        script.ScriptText = ScriptText;
        script.TriggerPeriod = TriggerPeriod;
        script.DataTimeout = dataTimeout;
        m_scripttable.Add(ScriptType, script);
      }
    }

    /// <summary>
    /// Returns an empty string when the table is null or the type has no entry.
    /// </summary>
    internal string GetScriptText(aaScriptType ScriptType)
    {
      string ScriptText = "";

      if (m_scripttable != null)
      {
        if (m_scripttable.Contains(ScriptType))
        {
          aaScript script = (aaScript)m_scripttable[ScriptType];
          return script.ScriptText;
        }
      }
      return ScriptText;
    }

    internal SortedList GetAllScripts()
    {
      return m_scripttable;
    }
    /// <summary>
    /// Gathers references from each script, tagging them with this animation's display name; the
    /// table must not be null.
    /// </summary>
    internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList, aaGraphicElement OwningElement)
    {
      aaScript script;
      foreach (DictionaryEntry de in m_scripttable)
      {
        script = (aaScript)(de.Value);
        script.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, this.DisplayName);
      }
    }

    /// <summary>
    /// Does nothing when doc or nodeIn is null. When nodeIn is already an ActionScript element it
    /// is written into directly; otherwise a new ActionScript child is appended, so each save into
    /// the same parent adds another child.
    /// </summary>
    public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
    {
      if (doc == null || nodeIn == null)
      {
        return;
      }

      XmlNode templateNode = nodeIn;
      if (nodeIn.Name != aaActionScript.NodeName)
      {
        templateNode = nodeIn.AppendChild(doc.CreateElement(aaActionScript.NodeName));
      }

      //Call base class's save method
      base.Save(doc, templateNode, eFormat);

      // section "aaActionScriptAnimation" - only non localizable parameters
      if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
      {
        // The eFormat flags decide the content: scripts are written only with NonLocalizable, and
        // the shortcut only with LocalizableProperties, so a save with both flags writes both.
        if (m_scripttable != null)
        {
          aaScript script;
          foreach (DictionaryEntry de in m_scripttable)
          {
            script = (aaScript)(de.Value);
            //aaScript.Save() will create an XML element called "Script" aaActionScript.m_xmlElementScript
            script.Save(doc, templateNode, eFormat);
          }
        }
      }

      if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
      {
        //Shortcut key
        XmlElement shortcutKeyElement = doc.CreateElement(m_xmlElement_ShortcutKey);
        // Written as the Keys name, for example "A, Control" for Ctrl+A, which Load turns back
        // into a value with Enum.Parse.
        shortcutKeyElement.InnerText = m_shortcutKey.ToString();
        templateNode.AppendChild(shortcutKeyElement);
      }
    }

    public override void Load(XmlNode node, uint graphicVersion)
    {
      // XML with version 0 is ignored entirely; version 1 and later go through the same loader.
      if (graphicVersion >= 1)
        LoadLatestVersion(node, graphicVersion);
    }
    private void LoadLatestVersion(XmlNode node, uint graphicVersion)
    {
      if (node == null)
      {
        return;
      }

      base.Load(node, graphicVersion);

      XmlElement specificNode = null;

      // shortcut key
      specificNode = node.SelectSingleNode(m_xmlElement_ShortcutKey) as XmlElement;
      if (specificNode != null)
      {
        // Parsed case-insensitively, and an unknown name makes Enum.Parse throw; when the element
        // is missing, the current shortcut key stays.
        m_shortcutKey = (Keys)Enum.Parse(typeof(Keys), specificNode.InnerText, true);
      }

      // Script
      if (m_scripttable != null)
      {
        // Scripts are merged into the existing table, so only the types present in the XML are
        // replaced, each chosen by the Type attribute of its Script element. Nothing is loaded
        // when the table is null, as it is after Dispose.
        XmlNodeList nodeList = node.SelectNodes(aaActionScript.m_xmlElementScript);
        if (nodeList != null)
        {
          for (int k = 0; k < nodeList.Count; k++)
          {
            aaScript value = new aaScript(aaScriptType.Unknown);
            XmlNode typeTemp = null;
            typeTemp = nodeList[k].Attributes.GetNamedItem(aaActionScript.m_xmlAttribute_Type);
            // The Type attribute holds the script type as an integer. A missing attribute makes
            // this throw.
            aaScriptType scriptType = (aaScriptType)Int32.Parse(typeTemp.Value);
            value.Load(nodeList[k], graphicVersion);

            //Remove old script and add the newly loaded script
            aaScript oldScript = m_scripttable[scriptType] as aaScript;
            if (oldScript != null)
            {
              oldScript.Dispose();
            }
            m_scripttable.Remove(scriptType);
            m_scripttable.Add(scriptType, value);
          }
        }
      }
    }
    //Get the correct container that handles events. When a group is on the screen,
    //it needs to get the group
    aaGraphicContainer GetEventProcessingContainer(aaGraphicContainer container)//Get the container that handles events
    {
      // Walks up the OwningContainer chain from container and stops at the first container that
      // manages focus. Example: for an element in a group inside a window where only the window
      // manages focus, the window is returned. If no container in the chain manages focus, the
      // topmost one is returned, and a null input returns null. An exception is logged, and the
      // container reached so far is returned.
      aaGraphicContainer eventContainer = container;

      try
      {
        if ( null != eventContainer && !eventContainer.IsManageFocus)
        {
          while (null != eventContainer.OwningContainer)
          {
            eventContainer = eventContainer.OwningContainer;
        
            if (eventContainer.IsManageFocus)
              break;
          }
        }
      }
      catch (Exception ex)
      {
        Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
      }
      return eventContainer;
    }
    internal override void Startup
      (aaDataSubscriptionManager p_aaSubscriptionManager,
      aaGraphicContainer p_aaParentContainer,
      aaGraphicContainer p_aaOwningContainer,
      aaGraphicElement p_aaOwningElement,
      string p_owningObject)
    {
      // The container chosen here answers IsMouseOverSelectedElement in OnMouseUp.
      m_ParentContainer = GetEventProcessingContainer(p_aaOwningContainer);//Get the container that handles events
      if (m_ParentContainer == null)
      {
        //When the owning container is null (typically when the element is a parent container),
        //the parent container is used for event processing.
        m_ParentContainer = p_aaParentContainer;

      }

      // Only the OnKeyUp flag is read from the shared ambient data. Without a parent container or
      // its data, the flag keeps its earlier value, which is false for a new instance.
      if (p_aaParentContainer != null)
      {
        aaSharedAmbientData sharedAmbientData = p_aaParentContainer.SharedAmbientData;
        if (sharedAmbientData != null)
        {
          m_OnlyExecuteMouseOverElement = sharedAmbientData.MouseMustBeOnObjectForOnKeyUp;
        }
      }

      // The shortcut is registered only for an active animation with a key, and Shutdown removes
      // it under the same test, so IsActive and the key must not change between the two calls.
      if (IsActive && m_shortcutKey != Keys.None)
      {
        if (m_graphicElement != null)
        {
          m_graphicElement.AddShortcut(m_shortcutKey);
        }
      }

      aaScript script;
      foreach (DictionaryEntry de in m_scripttable)
      {
        script = (aaScript)(de.Value);
        script.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
      }

      // Armed after every script's Startup, so the startup timer's reference check runs against
      // scripts that have already been started.
      StartOnStartupTimer();
    }

    internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
    {
      if (IsActive && m_shortcutKey != Keys.None)
      {
        if (m_graphicElement != null)
        {
          m_graphicElement.RemoveShortcut(m_shortcutKey);
        }
      }

      aaScript script;
      foreach (DictionaryEntry de in m_scripttable)
      {
        script = (aaScript)(de.Value);
        script.Shutdown(p_aaSubscriptionManager, p_aaOwningElement);
      }
    }

    internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
    {
      // Show and hide are passed on to the scripts only while the animation is active.
      if (IsActive)
      {
        aaScript script;
        foreach (DictionaryEntry de in m_scripttable)
        {
          script = (aaScript)(de.Value);
          script.OnShow(p_aaSubscriptionManager);
        }
      }
    }
    internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
    {
      if (IsActive)
      {
        aaScript script;
        foreach (DictionaryEntry de in m_scripttable)
        {
          script = (aaScript)(de.Value);
          script.OnHide(p_aaSubscriptionManager);
        }
      }
    }

    internal override bool OnMouseHover(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
    {
      Logger.LogTrace("OnMouseLeave enter.");

      // Set before the logic check, so the pointer state is tracked even while logic is not
      // running and is correct once it starts.
      m_isMouseOverElement = true;
      // With logic stopped, nothing is armed and false is returned. Otherwise the hover script is
      // armed, or run at once for a period of 0, and the repeating while-over timer is started.
      if (ge != null && ge.SharedAmbientData != null && !ge.SharedAmbientData.LogicRunning)
      {
        return false;
      }

      if (m_scripttable.Contains(aaScriptType.OnMouseOver))
      {
        aaScript script = m_scripttable[aaScriptType.OnMouseOver] as aaScript;

        if (script != null && script.IsScriptConfigured)
        {
          StartMouseHoverTimer();
          Logger.LogTrace("OnMouseOver Execute script.");
        }
      }
      CheckAndStartWhileMouseHoverTimer();
      return true;
    }
    internal override bool OnMouseLeave(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
    {
      Logger.LogTrace("OnMouseLeave leave.");

      // Cleared before the logic check for the same reason as in OnMouseHover, so a release after
      // leaving does not count as over the element.
      m_isMouseOverElement = false;
      if (ge != null && ge.SharedAmbientData != null && !ge.SharedAmbientData.LogicRunning)
      {
        return false;
      }

      if (m_scripttable.Contains(aaScriptType.OnMouseLeave))
      {
        aaScript script = m_scripttable[aaScriptType.OnMouseLeave] as aaScript;

        if (script != null && script.IsScriptConfigured)
        {
          StartMouseLeaveTimer();
          Logger.LogTrace("OnMouseLeave Execute script.");
        }
      }
      StopWhileMouseHoverTimer();
      return true;
    }

    internal override bool OnDoubleClick(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, EventArgs e)
    {
      if (ge != null && ge.SharedAmbientData != null && !ge.SharedAmbientData.LogicRunning)
      {
        return false;
      }
      // The button used is the one from the most recent mouse-up. None, before any mouse-up, runs
      // nothing, and the result is true either way.
      if (m_lastMouseUp != MouseButtons.None)
      {
        switch (m_lastMouseUp)
        {
          case MouseButtons.Left:
            if (m_scripttable.Contains(aaScriptType.PrimaryDoubleClick))
            {
              aaScript script = m_scripttable[aaScriptType.PrimaryDoubleClick] as aaScript;

              if (script != null && script.IsScriptConfigured)
              {
                Execute(script);
                Logger.LogTrace("OnMouseDoubleClick left.");
              }
            }
            break;
          case MouseButtons.Right:
            if (m_scripttable.Contains(aaScriptType.SecondaryDoubleClick))
            {
              aaScript script = m_scripttable[aaScriptType.SecondaryDoubleClick] as aaScript;

              if (script != null && script.IsScriptConfigured)
              {
                Execute(script);
                Logger.LogTrace("OnMouseDouble right");
              }
            }
            break;
          case MouseButtons.Middle:
            if (m_scripttable.Contains(aaScriptType.CenterDoubleClick))
            {
              aaScript script = m_scripttable[aaScriptType.CenterDoubleClick] as aaScript;

              if (script != null && script.IsScriptConfigured)
              {
                Execute(script);
                Logger.LogTrace("OnMouseDoubleClick middle.");
              }
            }
            break;
        }
      }
      return true;
    }

    internal override bool OnMouseDown(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
    {
      if (ge != null && ge.SharedAmbientData != null && !ge.SharedAmbientData.LogicRunning)
      {
        return false;
      }
      // Each button runs its down script at once, then tries to arm its while-down repetition; any
      // other button runs nothing but still returns true.
      switch (e.Button)
      {
        case MouseButtons.Left:
          {
            if (m_scripttable.Contains(aaScriptType.OnPrimaryDown))
            {
              aaScript script = m_scripttable[aaScriptType.OnPrimaryDown] as aaScript;

              if (script != null && script.IsScriptConfigured)
              {
                Execute(script);
                Logger.LogTrace("OnMouseDown left.");
              }
            }
            CheckAndStartWhileDownTimer(aaScriptType.WhilePrimaryDown);
          }
          break;
        case MouseButtons.Right:
          {
            if (m_scripttable.Contains(aaScriptType.OnSecondaryDown))
            {
              aaScript script = m_scripttable[aaScriptType.OnSecondaryDown] as aaScript;

              if (script != null && script.IsScriptConfigured)
              {
                Execute(script);
                Logger.LogTrace("OnMouseDown right");
              }
            }
            CheckAndStartWhileDownTimer(aaScriptType.WhileSecondaryDown);
          }
          break;
        case MouseButtons.Middle:
          {
            if (m_scripttable.Contains(aaScriptType.OnCenterDown))
            {
              aaScript script = m_scripttable[aaScriptType.OnCenterDown] as aaScript;

              if (script != null && script.IsScriptConfigured)
              {
                Execute(script);
                Logger.LogTrace("OnMouseDown middle.");
              }
            }
            CheckAndStartWhileDownTimer(aaScriptType.WhileCenterDown);
          }
          break;
      }
      return true;
    }

    internal override bool OnMouseUp(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, MouseEventArgs e)
    {
      // Recorded before any check, so OnDoubleClick sees the button even when logic is stopped.
      m_lastMouseUp = e.Button;

      // With logic stopped, the while-down repetition for the released button is still stopped, so
      // a timer armed earlier does not keep running.
      if (ge != null && ge.SharedAmbientData != null && !ge.SharedAmbientData.LogicRunning)
      {
        switch (e.Button)
        {
          case MouseButtons.Left:
            StopWhileDownTimer(aaScriptType.WhilePrimaryDown);
            break;
          case MouseButtons.Right:
            StopWhileDownTimer(aaScriptType.WhileSecondaryDown);
            break;
          case MouseButtons.Middle:
            StopWhileDownTimer(aaScriptType.WhileCenterDown);
            break;
        }
        return false;
      }

      switch (e.Button)
      {
        case MouseButtons.Left:
          {
            StopWhileDownTimer(aaScriptType.WhilePrimaryDown);

            // The mouse-over tests apply to the left button only when
            // m_OnlyExecuteMouseOverElement is set. The repetition is stopped first, so it ends
            // even when the up script is skipped. Example: with the flag on, pressing on the
            // element, dragging off and releasing stops WhilePrimaryDown, does not run
            // OnPrimaryUp, and returns false.
            if (m_OnlyExecuteMouseOverElement)
            {
              if (m_ParentContainer == null)
              {
                return false;
              }
              if ((!m_isMouseOverElement)||  (!m_ParentContainer.IsMouseOverSelectedElement))
              {
                return false;
              }
            }
            if (m_scripttable.Contains(aaScriptType.OnPrimaryUp))
            {
              aaScript script = m_scripttable[aaScriptType.OnPrimaryUp] as aaScript;

              if (script != null && script.IsScriptConfigured)
              {
                Execute(script);
                 Logger.LogTrace("OnMouseUp left.");
              }
            }
          }
          break;
        case MouseButtons.Right:
          {
            // The right and middle buttons always require the pointer over this element and over
            // the container's selected element, whatever the flag; their repetition is stopped
            // afterwards in every case.
            if (m_isMouseOverElement && m_ParentContainer != null &&
              m_ParentContainer.IsMouseOverSelectedElement && m_scripttable.Contains(aaScriptType.OnSecondaryUp))
            {
              aaScript script = m_scripttable[aaScriptType.OnSecondaryUp] as aaScript;

              if (script != null && script.IsScriptConfigured)
              {
                Execute(script);
                Logger.LogTrace("OnMouseUp right.");
              }
            }
            StopWhileDownTimer(aaScriptType.WhileSecondaryDown);
          }
          break;
        case MouseButtons.Middle:
          {
            if (m_isMouseOverElement && m_ParentContainer != null &&
              m_ParentContainer.IsMouseOverSelectedElement && m_scripttable.Contains(aaScriptType.OnCenterUp))
            {
              aaScript script = m_scripttable[aaScriptType.OnCenterUp] as aaScript;

              if (script != null && script.IsScriptConfigured)
              {
                Execute(script);
                Logger.LogTrace("OnMouseup middle.");
              }
            }
            StopWhileDownTimer(aaScriptType.WhileCenterDown);
          }
          break;
      }

      return true;
    }

    internal override bool OnKeyDown(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, KeyEventArgs e)
    {
      if (ge != null && ge.SharedAmbientData != null && !ge.SharedAmbientData.LogicRunning)
      {
        return false;
      }
      // While any while-down script is repeating, including one started by the mouse, key downs
      // are refused with false and run nothing.
      if ( (m_CurrentScriptTriggerType != null))
      {
         return false;
      }
      bool boolHandledKeyboardEvent = false;
      // A key press acts as the primary button: OnPrimaryDown runs and WhilePrimaryDown is armed.
      // The event counts as handled if either happened, and only then is the element drawn
      // pressed.
      if (m_scripttable.Contains(aaScriptType.OnPrimaryDown))
      {
        aaScript script = m_scripttable[aaScriptType.OnPrimaryDown] as aaScript;

        if (script != null && script.IsScriptConfigured)
        {
          Execute(script);
          Logger.LogTrace("OnKeyDown execute script.");
          boolHandledKeyboardEvent = true;
        }
      }
      boolHandledKeyboardEvent |= CheckAndStartWhileDownTimer(aaScriptType.WhilePrimaryDown);
     
      if (boolHandledKeyboardEvent && (m_graphicElement != null))
      {
        // simulate push button look when animation handles the OnKeyDown event
        m_graphicElement.m_state = aaState.Down;
        m_graphicElement.Invalidate();
      }

      return boolHandledKeyboardEvent;
    }

    internal override bool OnKeyUp(aaGraphicContainer p_container, aaGraphicElement ge, Form parentForm, KeyEventArgs e)
    {

      if (ge != null && ge.SharedAmbientData != null && !ge.SharedAmbientData.LogicRunning)
      {
        return false;
      }

      // Key up runs OnPrimaryUp without the mouse-over tests used for the left button, stops
      // WhilePrimaryDown, redraws the element as released, and returns true whenever logic is
      // running.
      if (m_scripttable.Contains(aaScriptType.OnPrimaryUp))
      {
        aaScript script = m_scripttable[aaScriptType.OnPrimaryUp] as aaScript;

        if (script != null && script.IsScriptConfigured)
        {
          Execute(script);
          Logger.LogTrace("Execute OnkeyUp script.");
        }
      }

      StopWhileDownTimer(aaScriptType.WhilePrimaryDown);

      if (m_graphicElement != null)
      {
        // simulate push button look when animation handles the OnKeyUp event
        m_graphicElement.m_state = aaState.Up;
        m_graphicElement.Invalidate();
      
      }
      

      return true;
    }

    /// <summary>
    /// Null scripts are skipped, and any exception from a script is logged and swallowed, so a
    /// failing script does not propagate into the event handler or timer tick that called it.
    /// </summary>
    void Execute(aaScript script)
    {
      try
      {
        if (script != null)
        {
          script.execute();
        }
      }
      catch (Exception genException)
      {
        Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, genException.ToString()));
      }
    }

    /// <summary>
    /// Returns true if any script reports an error. In simple mode, single spaces stand in for the
    /// hierarchical name, owning object name and node name. If an exception occurs, it is logged
    /// and the flags gathered before it are returned.
    /// </summary>
    internal override bool GetStatus(ref aaErrorStatus p_aaErrorStatus, bool p_simple)
    {
      bool hasError = false;

      try
      {
        if (m_scripttable != null)
        {
          aaScript script;
          foreach (DictionaryEntry de in m_scripttable)
          {
            script = (aaScript)(de.Value);
            if (p_simple)
            {
              hasError |= script.GetStatus(ref p_aaErrorStatus, p_simple, " ", " ", " ");
            }
            else
            {
              hasError |= script.GetStatus(ref p_aaErrorStatus, p_simple,
                HierarchicalName, OwningObjectName, aaActionScript.NodeName);
            }
          }
        }
      }
      catch (Exception ex)
      {
        Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
      }

      return hasError;
    }

    internal void WhileDownTimerEventHandler(object sender, EventArgs e)
    {
      // Runs the held script on each tick, but only while it is one of the three while-down types;
      // StopWhileDownTimer clears it on release.
      if(m_CurrentScriptTriggerType != null)
      {
        if (m_CurrentScriptTriggerType.ScriptType == aaScriptType.WhilePrimaryDown ||
          m_CurrentScriptTriggerType.ScriptType == aaScriptType.WhileSecondaryDown ||
          m_CurrentScriptTriggerType.ScriptType == aaScriptType.WhileCenterDown)
        {
          Execute(m_CurrentScriptTriggerType);
        }
      }
    }

    internal void MouseHoverTimerEventHandler(object sender, EventArgs e)
    {
      if (m_MouseHoverTriggerTimer != null)
      {
        // A direct call from StartMouseHoverTimer passes nulls and has no running timer to stop; a
        // tick stops the timer, so the hover script runs once per arming.
        if (sender != null && e != null)
        {//this is occuring due to timer mechanism was used to invoke this event
          m_MouseHoverTriggerTimer.Stop();
        }
        // Records that the hover script ran and stores its period for the leave handler, then
        // clears the trigger so the next hover can arm again; the trigger must be non-null when
        // this runs.
        m_blnMouseOverTimerCalled = true;
        m_nMouseOverTriggerPeriod = m_CurrentMouseHoverTrigger.TriggerPeriod;
        Execute(m_CurrentMouseHoverTrigger);
        m_CurrentMouseHoverTrigger = null;
      }
    }

    internal void WhileMouseHoverTimerEventHandler(object sender, EventArgs e)
    {
      // Runs the while-over script on every tick until StopWhileMouseHoverTimer, called on leave,
      // stops the timer.
      if (m_WhileMouseHoverTriggerTimer != null)
      {
        Logger.LogTrace("execute whilemousehover script");
        Execute(m_CurrentWhileMouseHoverTrigger);
      }
    }

    internal void MouseLeaveTimerEventHandler(object sender, EventArgs e)
    {
      // A timed mouse-leave that fires before any hover script ran, while the stored hover period
      // still equals this script's period, is put off to the timer's next tick and resets the
      // hover bookkeeping. A leave without a period (a direct call) is never put off.
      if (sender != null && (m_blnMouseOverTimerCalled == false) && (m_nMouseOverTriggerPeriod == m_CurrentMouseLeaveTrigger.TriggerPeriod))
      {
        // Example: hover and leave both have period 1000 and the pointer leaves before the hover
        // tick. The first leave tick finds the flag false and 1000 equal to 1000, resets the
        // period to 0 and returns with the timer still running; the next tick fails the test and
        // runs the leave script.
        m_blnMouseOverTimerCalled = false;
        m_nMouseOverTriggerPeriod = 0;
        return;
      }

      if (m_MouseLeaveTriggerTimer != null)
      {
        if (sender != null && e != null)
        {//this is occuring due to timer mechanism was used to invoke this event
          m_MouseLeaveTriggerTimer.Stop();
        }
        Execute(m_CurrentMouseLeaveTrigger);
        m_CurrentMouseLeaveTrigger = null;
      }

      // Hover bookkeeping is reset after every completed leave, so the next hover and leave pair
      // starts from a clean state.
      m_blnMouseOverTimerCalled = false;
      m_nMouseOverTriggerPeriod = 0;
    }

    internal void OnStartupTimerEventHandler(object sender, EventArgs e)
    {
      // Retries every 500 ms until the startup script reports all its references updated, then
      // stops the timer and runs the script once; clearing the trigger lets a later
      // StartOnStartupTimer arm it again.
      if (m_OnStartupTriggerTimer != null && m_CurrentOnStartupTrigger.isAllReferencesUpdated())
      {
        m_OnStartupTriggerTimer.Stop();
        Logger.LogTrace("execute startup script");
        Execute(m_CurrentOnStartupTrigger);
        m_CurrentOnStartupTrigger = null;
      }

      // The script will execute once.
    }

    internal void StartOnStartupTimer()
    {
      if (m_CurrentOnStartupTrigger != null)
      {
        // Already started
        return;
      }
      // Arms only when a configured OnStartup entry exists; otherwise nothing happens, which
      // includes the default table, since it has no OnStartup entry.
      if (m_scripttable.Contains(aaScriptType.OnStartup))
      {
        aaScript genScript = m_scripttable[aaScriptType.OnStartup] as aaScript;
        if (null != m_OnStartupTriggerTimer && null != genScript && genScript.IsScriptConfigured)
        {
          // start the timer to retry on updates recieved for refrences used in the script
          m_CurrentOnStartupTrigger = genScript;
          m_OnStartupTriggerTimer.Interval = ON_START_DELAY_EXECUTION;
          m_OnStartupTriggerTimer.Start();
        }
      }
    }

    internal void StartMouseHoverTimer()
    {
      // A non-null trigger means a hover run is already pending, so repeated hover events do not
      // restart its timer.
      if (m_CurrentMouseHoverTrigger != null)
      {
        return;
      }
      if (m_scripttable.Contains(aaScriptType.OnMouseOver))
      {
        aaScript m_genScript = m_scripttable[aaScriptType.OnMouseOver] as aaScript;
        if (null != m_MouseHoverTriggerTimer && null != m_genScript && m_genScript.IsScriptConfigured)
        {
          m_CurrentMouseHoverTrigger = m_genScript;
          // A positive period delays the run by that many milliseconds and records the period for
          // the leave handler; 0 or less runs the script at once through the handler with null
          // arguments. Example: a period of 2000 runs the script two seconds after the hover.
          if (m_genScript.TriggerPeriod > 0)
          {
            m_MouseHoverTriggerTimer.Interval = m_genScript.TriggerPeriod;
            m_nMouseOverTriggerPeriod = m_genScript.TriggerPeriod;
            m_MouseHoverTriggerTimer.Start();
          }
          else
          {
            MouseHoverTimerEventHandler(null , null);
          }
        }
      }
    }

    internal void StartMouseLeaveTimer()
    {
      if (m_CurrentMouseLeaveTrigger != null)
      {
        return;
      }
      if (m_scripttable.Contains(aaScriptType.OnMouseLeave))
      {
        aaScript genScript = m_scripttable[aaScriptType.OnMouseLeave] as aaScript;
        if (null != m_MouseLeaveTriggerTimer && null != genScript && genScript.IsScriptConfigured)
        {
          m_CurrentMouseLeaveTrigger = genScript;
          // Same rule as for hover: a positive period delays the leave script; otherwise the
          // handler runs at once with a null sender, which skips the put-off check.
          if (genScript.TriggerPeriod > 0)
          {
            m_MouseLeaveTriggerTimer.Interval = genScript.TriggerPeriod;
            m_MouseLeaveTriggerTimer.Start();
          }
          else
          {
            MouseLeaveTimerEventHandler(null, null);
          }
        }
      }
    }

    internal void CheckAndStartWhileMouseHoverTimer()
    {
      if (m_CurrentWhileMouseHoverTrigger != null)
      {
        return;
      }
      if (m_scripttable.Contains(aaScriptType.WhileMouseOver))
      {
        aaScript whilescript = m_scripttable[aaScriptType.WhileMouseOver] as aaScript;
        // Only a configured script with a positive period is armed, and the stored trigger blocks
        // re-arming until StopWhileMouseHoverTimer clears it.
        if ( (m_MouseHoverTriggerTimer != null) && (null != whilescript) && (whilescript.TriggerPeriod > 0) && (whilescript.IsScriptConfigured) )
        {
          m_CurrentWhileMouseHoverTrigger = whilescript;
          m_WhileMouseHoverTriggerTimer.Interval = whilescript.TriggerPeriod;
          m_WhileMouseHoverTriggerTimer.Start();
        }
      }
    }

    internal void StopWhileMouseHoverTimer()
    {
      if ((m_CurrentWhileMouseHoverTrigger != null) && (m_WhileMouseHoverTriggerTimer != null))
      {
        m_WhileMouseHoverTriggerTimer.Stop();
        m_CurrentWhileMouseHoverTrigger = null;
      }
    }

    internal bool CheckAndStartWhileDownTimer(aaScriptType scripttype)
    {
      // Returns true only when the repetition was armed, which OnKeyDown uses to decide that the
      // key press was handled; arming replaces any trigger already held.
      if (m_scripttable != null && m_scripttable.Contains(scripttype))
      {
        aaScript downscript = m_scripttable[scripttype] as aaScript;
        if ((m_TriggerWhileDownTimer != null) && (null != downscript) && (downscript.IsScriptConfigured))
        {
            // WhileDown is only triggered when the trigger period is greater than zero.
            if (downscript.TriggerPeriod > 0)
            {
                m_CurrentScriptTriggerType = downscript;
                m_TriggerWhileDownTimer.Interval = downscript.TriggerPeriod;
                m_TriggerWhileDownTimer.Start();
                return true;
            }
         }
      }
        return false;
    }

    internal void StopWhileDownTimer(aaScriptType scripttype)
    {
      // Stops only when the held trigger is of the given type, so releasing one button does not
      // end a repetition started by another.
      if ((m_CurrentScriptTriggerType != null) && (m_CurrentScriptTriggerType.ScriptType == scripttype) && (m_TriggerWhileDownTimer != null))
      {
        m_TriggerWhileDownTimer.Stop();
        m_CurrentScriptTriggerType = null;
      }
    }
  }
}
