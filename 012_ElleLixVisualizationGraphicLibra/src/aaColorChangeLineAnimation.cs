/*
 * Extends a color-change animation so it also drives the line pattern and line weight of a graphic
 * element. Discrete mode keeps one pattern and weight for the true state and one for the false
 * state. Analog mode keeps parallel per-breakpoint arrays, where index i of each array belongs to
 * the same breakpoint. Each value has a use-default flag; UpdateDefaults copies the element's
 * current line pattern and weight into every flagged value, and the binary Load calls it after
 * reading. Save and Load handle base data first, then this class's fields, in binary or XML, and
 * Apply writes the chosen values into the element's line style data.
 */
using System;
using System.IO;
using System.Xml;

namespace ElleLix.Visualization.GraphicLibrary
{
    /// <summary>
    /// Represents an animation which changes the color of a graphic element.
    /// </summary>
    internal class aaColorChangeLineAnimation : aaColorChangeAnimation
    {
        #region Private Members

        // Node name
        internal const string NodeName = "LineChangeColor";

        // Node elements
        // Node elements to support new (version 31) properties
        private const string m_xmlElement_TrueLineWeight = "TrueLineWeight";
        /// <summary>
        /// The discrete element names are written by the XML Save only when eFormat includes
        /// LocalizableProperties, and each is read back as optional by the XML load.
        /// </summary>
        private const string m_xmlElement_TrueLineWeightUseDefault = "TrueLineWeightUseDefault";
        private const string m_xmlElement_TrueLinePattern = "TrueLinePattern";
        private const string m_xmlElement_TrueLinePatternUseDefault = "TrueLinePatternUseDefault";
        private const string m_xmlElement_FalseLineWeight = "FalseLineWeight";
        private const string m_xmlElement_FalseLineWeightUseDefault = "FalseLineWeightUseDefault";
        private const string m_xmlElement_FalseLinePattern = "FalseLinePattern";
        private const string m_xmlElement_FalseLinePatternUseDefault = "FalseLinePatternUseDefault";

        /// <summary>
        /// Analog XML containers. Each one holds one child element per array entry, named by the
        /// single-entry constants below, in array order.
        /// </summary>
        private const string m_xmlElement_BreakPointLineWeights = "BreakPointLineWeights";
        private const string m_xmlElement_BreakPointLineWeightsUseDefault = "BreakPointLineWeightsUseDefault";
        private const string m_xmlElement_BreakPointLinePatterns = "BreakPointLinePatterns";
        private const string m_xmlElement_BreakPointLinePatternsUseDefault = "BreakPointLinePatternsUseDefault";
        /// <summary>
        /// Child element names used inside the four breakpoint containers. The XML load counts only
        /// children with these exact names.
        /// </summary>
        private const string m_xmlElement_LineWeight = "LineWeight";
        private const string m_xmlElement_LinePattern = "LinePattern";
        private const string m_xmlElement_UseDefaultLineWeight = "UseDefaultLineWeight";
        private const string m_xmlElement_UseDefaultLinePattern = "UseDefaultLinePattern";

        /// <summary>
        /// The pattern corresponding to the analog breakpoints
        /// </summary>
        protected aaLinePattern[] m_breakpointLinePatterns;

        /// <summary>
        /// The line weight corresponding to the analog breakpoints
        /// </summary>
        protected int[] m_breakpointLineWeights;

        /// <summary>
        /// Indicates if the breakpoint corresponding to a breakpoint's pattern is the default pattern
        /// </summary>
        protected bool[] m_breakpointLinePatternsUseDefault;

        /// <summary>
        /// Indicates if the breakpoint corresponding to a breakpoint's line weight is the default line weight
        /// </summary>
        protected bool[] m_breakpointLineWeightsUseDefault;

        /// <summary>
        /// The default line pattern
        /// </summary>
        protected aaLinePattern m_defaultLinePattern;

        /// <summary>
        /// The default line weight
        /// </summary>
        protected int m_defaultLineWeight;

        /// <summary>
        /// The pattern corresponding to a true condition in discrete mode
        /// </summary>
        protected aaLinePattern m_trueLinePattern;

        /// <summary>
        /// The line weight corresponding to a true condition in discrete mode
        /// </summary>
        protected int m_trueLineWeight;

        /// <summary>
        /// The pattern corresponding to a false condition in discrete mode
        /// </summary>
        protected aaLinePattern m_falseLinePattern;

        /// <summary>
        /// The line weight corresponding to a false in discrete mode
        /// </summary>
        protected int m_falseLineWeight;

        /// <summary>
        /// Indicates if the true pattern is the default pattern in discrete mode
        /// </summary>
        protected bool m_trueLinePatternUseDefault;

        /// <summary>
        /// Indicates if the false pattern is the default pattern in discrete mode
        /// </summary>
        protected bool m_falseLinePatternUseDefault;

        /// <summary>
        /// Indicates if the true line weight is the default line weight in discrete mode
        /// </summary>
        protected bool m_trueLineWeightUseDefault;

        /// <summary>
        /// Indicates if the false line weights is the default line weight in discrete mode
        /// </summary>
        protected bool m_falseLineWeightUseDefault;

        /// <summary>
        /// Line color should be same as default color?
        /// </summary>
        internal bool m_useDefaultLineColor;

        /// <summary>
        /// Line pattern should be same as default pattern?
        /// </summary>
        internal bool m_useDefaultLinePattern;

        /// <summary>
        /// Line weight should be same as default line weight?
        /// </summary>
        internal bool m_useDefaultLineWeight;

        #endregion

        /// <summary>
        /// Initializes a new instance of the aaColorChangeLineAnimation class.
        /// </summary>
        /// <param name="graphicElement">The graphic element this animation is associated with.</param>
        /// <param name="initializeDefaultValues">True to initialize the default values.</param>
        internal aaColorChangeLineAnimation(aaGraphicElement graphicElement, bool initializeDefaultValues)
            : base(graphicElement, initializeDefaultValues)
        {
            // Runs after the base constructor, so the m_breakpointCount used to size the arrays is
            // whatever value the base class holds at this point.
            SetDefaultValues(initializeDefaultValues);
        }

        /// <summary>
        /// Set default values
        /// </summary>
        /// <param name="initializeDefaultValues"></param>
        protected void SetDefaultValues(bool initializeDefaultValues)
        {
            // When false, the four breakpoint arrays are not touched and stay null on a fresh
            // instance. They must then be assigned by SetBreakPointsAndColors or a Load before
            // Apply indexes them in analog mode.
            if (initializeDefaultValues)
            {
                // Create breakpoints 
                m_breakpointLinePatterns = new aaLinePattern[m_breakpointCount];
                // Every breakpoint starts as a solid line. All four arrays are sized by
                // m_breakpointCount so that index i refers to the same breakpoint in each.
                for (int i = 0; i < m_breakpointCount; i++)
                {
                    m_breakpointLinePatterns[i] = aaLinePattern.Solid;
                    m_breakpointLinePatterns[i] = aaLinePattern.Solid;
                }

                // Every breakpoint starts with a line weight of 1, matching the discrete defaults
                // below.
                m_breakpointLineWeights = new int[m_breakpointCount];
                for (int i = 0; i < m_breakpointCount; i++)
                {
                    m_breakpointLineWeights[i] = 1;
                }

                // Flags start false, so the explicit weight of 1 is kept and UpdateDefaults does
                // not overwrite it with the element's own weight.
                m_breakpointLineWeightsUseDefault = new bool[m_breakpointCount];
                for (int i = 0; i < m_breakpointCount; i++)
                {
                    m_breakpointLineWeightsUseDefault[i] = false;
                }

                // Flags start false, so the explicit solid pattern is kept rather than replaced by
                // the element's default pattern in UpdateDefaults.
                m_breakpointLinePatternsUseDefault = new bool[m_breakpointCount];
                for (int i = 0; i < m_breakpointCount; i++)
                {
                    m_breakpointLinePatternsUseDefault[i] = false;
                }
            }

            // Discrete values are reset whatever the flag is, so even a copy made with false
            // starts with solid lines of weight 1 for both states and no use-default flags.
            m_trueLineWeight = 1;
            m_trueLinePattern = aaLinePattern.Solid;
            m_trueLinePatternUseDefault = false;
            m_trueLineWeightUseDefault = false;

            m_falseLineWeight = 1;
            m_falseLinePattern = aaLinePattern.Solid;
            m_falseLinePatternUseDefault = false;
            m_falseLineWeightUseDefault = false;
        }

        /// <summary>
        /// Creates an animation object with the same properties, but without any expressions or source.
        /// </summary>
        protected override aaAnimation CreateAnimation()
        {
            // Passing false skips allocating the breakpoint arrays, so the copy's analog arrays
            // stay null until something assigns them.
            return new aaColorChangeLineAnimation(m_graphicElement, false);
        }

        /// <summary>
        /// Dispose resources
        /// </summary>
        ~aaColorChangeLineAnimation()
        {
            // The finalizer only reports the type through aaVisLogger; it releases nothing itself.
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// Dispose the resources
        /// </summary>
        public override void Dispose()
        {
            // Base resources are released first, then this class drops its four breakpoint array
            // references.
            base.Dispose();
            InternalDispose();
        }

        /// <summary>
        /// Internal dispose method
        /// </summary>
        private void InternalDispose()
        {
            // Only clears references, leaving all four arrays null.
            // ClearConfigurationAndResetDefaultValues relies on this by rebuilding them right
            // after calling it.
            if (m_breakpointLineWeights != null)
            {
                m_breakpointLineWeights = null;
            }

            if (m_breakpointLinePatterns != null)
            {
                m_breakpointLinePatterns = null;
            }

            if (m_breakpointLineWeightsUseDefault != null)
            {
                m_breakpointLineWeightsUseDefault = null;
            }

            if (m_breakpointLinePatternsUseDefault != null)
            {
                m_breakpointLinePatternsUseDefault = null;
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets and sets the default line pattern
        /// </summary>
        internal aaLinePattern DefaultLinePattern
        {
            // Plain field access with no modified marking. UpdateDefaults overwrites this from the
            // element's line style whenever that style is present.
            get { return m_defaultLinePattern; }
            set { m_defaultLinePattern = value; }
        }


        /// <summary>
        ///  Gets and sets the default line weight.
        /// </summary>
        internal int DefaultLineWeight
        {
            // Same as the pattern: UpdateDefaults replaces this with the element's current line
            // weight when a line style exists.
            get { return m_defaultLineWeight; }
            set { m_defaultLineWeight = value; }
        }

        /// <summary>
        /// Gets the user-friendly name of this type of animation.
        /// </summary>
        public override string DisplayName
        {
            // The text comes from the library's resource table under the key ColorLineAnimation.
            get { return aaGraphicLibraryResource.GetString("ColorLineAnimation"); }
        }

        /// <summary>
        /// Gets the type of animation.
        /// </summary>
        public override aaAnimationType Type
        {
            // Identifies this animation as the line variant of the color change animation.
            get { return aaAnimationType.LineChangeColor; }
        }

        /// <summary>
        /// Gets and sets if the true pattern use the default pattern
        /// </summary>
        internal bool TrueLinePatternUseDefault
        {
            // Setting the flag alone changes nothing visible; the default pattern is copied in at
            // the next UpdateDefaults call in discrete mode.
            get { return m_trueLinePatternUseDefault; }
            set { m_trueLinePatternUseDefault = value; }
        }

        /// <summary>
        /// Gets and sets if the false pattern use the default pattern
        /// </summary>
        internal bool FalseLinePatternUseDefault
        {
            get { return m_falseLinePatternUseDefault; }
            set { m_falseLinePatternUseDefault = value; }
        }

        /// <summary>
        /// Gets and sets if the true line weight use the default line weight
        /// </summary>
        internal bool TrueLineWeightUseDefault
        {
            // These flag setters do not mark the container modified, unlike the four value setters
            // below.
            get { return m_trueLineWeightUseDefault; }
            set { m_trueLineWeightUseDefault = value; }
        }

        /// <summary>
        /// Gets and sets if the false pattern use the default line weight
        /// </summary>
        internal bool FalseLineWeightUseDefault
        {
            get { return m_falseLineWeightUseDefault; }
            set { m_falseLineWeightUseDefault = value; }
        }

        /// <summary>
        /// Gets if the breakpoint styles use default styles with the corresponding index.
        /// </summary>
        internal bool[] BreakpointStylesUseDefault
        {
            // Returns the live array, not a copy, so a caller that changes entries changes this
            // animation's pattern flags directly.
            get { return m_breakpointLinePatternsUseDefault; }
        }

        /// <summary>
        /// Gets if the breakpoint styles use default styles with the corresponding index.
        /// </summary>
        internal bool[] BreakpointLineWeightsUseDefault
        {
            // Live array reference; entries set to true are overwritten with the default weight in
            // the analog pass of UpdateDefaults.
            get { return m_breakpointLineWeightsUseDefault; }
        }

        /// <summary>
        /// Get breakpoint line weights.
        /// </summary>
        internal int[] BreakpointLineWeights
        {
            // Live array reference; may be null after Dispose or before any breakpoints are
            // assigned.
            get { return m_breakpointLineWeights; }
        }

        /// <summary>
        /// Gets the breakpoint fill styles.
        /// </summary>
        internal aaLinePattern[] BreakpointLinePatterns
        {
            // Live array reference; entry i is the pattern Apply uses when the analog value
            // selects breakpoint i.
            get
            {
                return m_breakpointLinePatterns;
            }
        }

        /// <summary>
        /// Get and sets the true line weight
        /// </summary>
        internal int TrueLineWeight
        {
            get { return m_trueLineWeight; }
            set
            {
                // The owning container is marked modified before the value is stored. The
                // null-conditional skips the marking when the element or its container is missing,
                // and the value is still stored.
                if (m_graphicElement?.m_container != null)
                {
                    m_graphicElement.m_container.IsModified = true;
                }

                m_trueLineWeight = value;
            }
        }

        /// <summary>
        /// Get and set the false line weight
        /// </summary>
        internal int FalseLineWeight
        {
            // Same pattern as TrueLineWeight: marks the container modified when one exists, then
            // stores the value.
            get { return m_falseLineWeight; }
            set
            {
                if (m_graphicElement?.m_container != null)
                {
                    m_graphicElement.m_container.IsModified = true;
                }

                m_falseLineWeight = value;
            }
        }
        /// <summary>
        /// Get and sets the true line patterns
        /// </summary>
        internal aaLinePattern TrueLinePattern
        {
            // Marks the container modified when one exists, then stores the pattern used for the
            // true state.
            get { return m_trueLinePattern; }
            set
            {
                if (m_graphicElement?.m_container != null)
                {
                    m_graphicElement.m_container.IsModified = true;
                }

                m_trueLinePattern = value;
            }
        }

        /// <summary>
        /// Get and sets the false line pattern
        /// </summary>
        internal aaLinePattern FalseLinePattern
        {
            // Marks the container modified when one exists, then stores the pattern used for the
            // false state.
            get { return m_falseLinePattern; }
            set
            {
                if (m_graphicElement?.m_container != null)
                {
                    m_graphicElement.m_container.IsModified = true;
                }

                m_falseLinePattern = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Clears the animation configuration.
        /// </summary>
        public override void ClearConfigurationAndResetDefaultValues()
        {
            // The base reset runs first, then the arrays are dropped and rebuilt at whatever
            // m_breakpointCount the base now holds. This keeps all four arrays the same length
            // with solid, weight 1, non-default entries.
            base.ClearConfigurationAndResetDefaultValues();
            InternalDispose();
            SetDefaultValues(true);
        }

        /// <summary>
        /// Updates the default line style
        /// </summary>
        internal override void UpdateDefaults()
        {
            // The base defaults are refreshed first, then this class caches the element's line
            // pattern and weight and pushes them into every value whose use-default flag is set.
            base.UpdateDefaults();

            // A null line style keeps the previously cached default pattern and weight.
            aaLineStyleData lineStyle = m_graphicElement.m_lineStyleData;
            if (lineStyle != null)
            {
                // These cached defaults are also what Apply uses in analog mode when no breakpoint
                // index was found.
                m_defaultLinePattern = lineStyle.LinePattern;
                m_defaultLineWeight = lineStyle.LineWeight;
            }

            // Discrete mode touches only the true and false values; any other mode goes to the
            // breakpoint branch below.
            if (m_colorChangeType == aaColorChangeType.Discrete)
            {
                if (m_trueLineWeightUseDefault)
                {
                    // Example: with the flag set and an element weight of 3, the true weight
                    // becomes 3 even if it was saved as 1.
                    m_trueLineWeight = m_defaultLineWeight;
                }

                if (m_falseLineWeightUseDefault)
                {
                    m_falseLineWeight = m_defaultLineWeight;
                }

                // Pattern flags are independent of weight flags, so a state can follow the default
                // pattern while keeping its own weight.
                if (m_trueLinePatternUseDefault)
                {
                    m_trueLinePattern = m_defaultLinePattern;
                }

                if (m_falseLinePatternUseDefault)
                {
                    m_falseLinePattern = m_defaultLinePattern;
                }
            }
            // Handle Analog case
            else if (m_breakpointLinePatternsUseDefault != null && m_breakpointLinePatternsUseDefault.Length == m_breakpointCount
                && m_breakpointLineWeightsUseDefault != null && m_breakpointLineWeightsUseDefault.Length == m_breakpointCount
                && m_breakpointLinePatterns != null && m_breakpointLinePatterns.Length == m_breakpointCount)
            {
                // Runs only when the pattern array and both flag arrays have exactly
                // m_breakpointCount entries. Example: with 3 breakpoints, pattern flags [true,
                // false, false] and element pattern P, only entry 0 becomes P and entries 1 and 2
                // keep their own patterns.
                for (int i = 0; i < m_breakpointCount; i++)
                {
                    if (m_breakpointLinePatternsUseDefault[i])
                    {
                        m_breakpointLinePatterns[i] = m_defaultLinePattern;
                    }

                    // Weight flags are checked separately, so one breakpoint can take the default
                    // weight while keeping its own pattern.
                    if (m_breakpointLineWeightsUseDefault[i])
                    {
                        m_breakpointLineWeights[i] = m_defaultLineWeight;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the breakpoint values
        /// </summary>
        /// <param name="breakpointCount"></param>
        /// <param name="breakpointExpressions"></param>
        /// <param name="breakpointColors"></param>
        /// <param name="breakpointOperators"></param>
        /// <param name="breakpointLinePatterns"></param>
        /// <param name="breakpointLineWeights"></param>
        /// <param name="breakpointColorsUseDefault"></param>
        /// <param name="breakpointStylesUseDefault"></param>
        /// <param name="breakpointLineWeightsUseDefault"></param>
        internal void SetBreakPointsAndColors(
            int breakpointCount,
            aaExpression[] breakpointExpressions,
            aaFillStyle[] breakpointColors,
            aaBreakpointOperator[] breakpointOperators,
            aaLinePattern[] breakpointLinePatterns,
            int[] breakpointLineWeights,
            bool[] breakpointColorsUseDefault,
            bool[] breakpointStylesUseDefault,
            bool[] breakpointLineWeightsUseDefault)
        {
            // The base overload stores the count, expressions, colors, operators and color flags;
            // this overload then replaces the four line arrays.
            SetBreakPointsAndColors(breakpointCount, breakpointExpressions, breakpointColors, breakpointOperators, breakpointColorsUseDefault);

            m_breakpointLinePatterns = null;
            m_breakpointLineWeights = null;
            m_breakpointLinePatternsUseDefault = null;
            m_breakpointLineWeightsUseDefault = null;

            // The arrays are stored by reference, not copied, so the caller's arrays become this
            // animation's state. UpdateDefaults walks them only if their lengths match
            // breakpointCount.
            m_breakpointLinePatterns = breakpointLinePatterns;
            m_breakpointLineWeights = breakpointLineWeights;
            m_breakpointLinePatternsUseDefault = breakpointStylesUseDefault;
            m_breakpointLineWeightsUseDefault = breakpointLineWeightsUseDefault;

        }

        #endregion

        /// <summary>
        /// Gets the current style of the graphic element.
        /// </summary>
        protected override aaFillStyle GetElementStyle()
        {
            // The color the base class works with is this element's line color; null is returned
            // when there is no element or no line style.
            if (m_graphicElement != null && m_graphicElement.m_lineStyleData != null)
            {
                return m_graphicElement.m_lineStyleData.LineColor;
            }
            else
            {
                return null;
            }
        }

        #region LoadSave

        /// <summary>
        /// Saves the data to a stream.
        /// </summary>
        /// <param name="w">The <see cref="System.IO.BinaryWriter">BinaryWriter</see> to save data to.</param>
        public override void Save(BinaryWriter w)
        {
            // Base data is written first, so a reader must consume base data before these fields.
            // The layout here is what LoadLatestVersion reads for version 31 and later.
            base.Save(w);

            // Discrete mode writes four Int32 values and four Booleans: true pattern, true weight,
            // false pattern, false weight, then the true and false pattern flags and the true and
            // false weight flags.
            if (m_colorChangeType == aaColorChangeType.Discrete)
            {
                // Patterns are written as their Int32 enum value, which the binary load casts
                // straight back.
                w.Write((Int32)m_trueLinePattern);
                w.Write(m_trueLineWeight);
                w.Write((Int32)m_falseLinePattern);
                w.Write(m_falseLineWeight);
                w.Write(m_trueLinePatternUseDefault);
                w.Write(m_falseLinePatternUseDefault);
                w.Write(m_trueLineWeightUseDefault);
                w.Write(m_falseLineWeightUseDefault);
            }
            else if (m_colorChangeType == aaColorChangeType.Analog)
            {

                // Each array is written as an Int32 count followed by its entries, and a null
                // array is written as count 0. Example: 3 breakpoints take 4+12 bytes of patterns,
                // 4+3 of pattern flags, 4+12 of weights and 4+3 of weight flags, 46 bytes in all.
                Int32 linePatternCount = 0;
                Int32 linePatternDefaultCount = 0;
                Int32 lineWeightCount = 0;
                Int32 lineWeightDefaultCount = 0;

                if (m_breakpointLinePatterns != null)
                {
                    linePatternCount = m_breakpointLinePatterns.Length;
                }

                // The count comes from the array's own length, not m_breakpointCount, so the four
                // counts can differ.
                w.Write(linePatternCount);
                for (int i = 0; i < linePatternCount; i++)
                {
                    w.Write((Int32)m_breakpointLinePatterns[i]);
                }

                // Pattern flags follow the patterns, matching the read order in LoadLatestVersion.
                if (m_breakpointLinePatternsUseDefault != null)
                {
                    linePatternDefaultCount = m_breakpointLinePatternsUseDefault.Length;
                }

                w.Write(linePatternDefaultCount);
                for (int i = 0; i < linePatternDefaultCount; i++)
                {
                    w.Write(m_breakpointLinePatternsUseDefault[i]);
                }

                // Weights come third; a modes that is neither discrete nor analog writes no line
                // data at all.
                if (m_breakpointLineWeights != null)
                {
                    lineWeightCount = m_breakpointLineWeights.Length;
                }

                w.Write(lineWeightCount);
                for (int i = 0; i < lineWeightCount; i++)
                {
                    w.Write(m_breakpointLineWeights[i]);
                }

                // Weight flags come last, each written as a single byte Boolean.
                if (m_breakpointLineWeightsUseDefault != null)
                {
                    lineWeightDefaultCount = m_breakpointLineWeightsUseDefault.Length;
                }

                w.Write(lineWeightDefaultCount);
                for (int i = 0; i < lineWeightDefaultCount; i++)
                {
                    w.Write(m_breakpointLineWeightsUseDefault[i]);
                }
            }
        }

        /// <summary>
        /// Loads this object's properties from a graphic element stream.
        /// </summary>
        /// <param name="r">The <see cref="System.IO.BinaryReader">BinaryReader</see> to
        /// load data from.</param>
        /// <param name="graphicVersion">The graphic version</param>
        /// <param name="compiledBinaries">The compiled binaries</param>
        /// <remarks>If an error occurs reading data from the stream, this method will throw an
        /// exception.</remarks>
        public override void Load(BinaryReader r, UInt32 graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            // Version 31 and later carry the line pattern and weight data. Versions 2 to 30 hold
            // only base data, and older streams have an extra leading Int32.
            if (graphicVersion >= 31)
            {
                LoadLatestVersion(r, graphicVersion, compiledBinaries);
            }
            else if (graphicVersion >= 2)
            {
                // For versions before 31 this class's line fields keep their current values, and
                // UpdateDefaults below then applies any use-default flags.
                LoadVersion2(r, graphicVersion);
            }
            else
            {
                // Covers version 0 and 1 streams, which start with one extra Int32 before the base
                // data.
                LoadVersion1(r, graphicVersion);
            }

            // Line style may have changed
            this.UpdateDefaults();
        }

        /// <summary>
        /// Loads the latest version of the graphic file
        /// </summary>
        /// <param name="r"></param>
        /// <param name="graphicVersion"></param>
        /// <param name="compiledBinaries"></param>
        internal void LoadLatestVersion(BinaryReader r, UInt32 graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            // m_colorChangeType is tested after the base load, so which block is read depends on
            // the mode in effect once base data has been read.
            base.Load(r, graphicVersion, compiledBinaries);
            if (m_colorChangeType == aaColorChangeType.Discrete)
            {
                // The order must match Save exactly, since the stream has no field markers and a
                // mismatch would shift every later read.
                m_trueLinePattern = (aaLinePattern)r.ReadInt32();
                m_trueLineWeight = r.ReadInt32();
                m_falseLinePattern = (aaLinePattern)r.ReadInt32();
                m_falseLineWeight = r.ReadInt32();
                m_trueLinePatternUseDefault = r.ReadBoolean();
                m_falseLinePatternUseDefault = r.ReadBoolean();
                m_trueLineWeightUseDefault = r.ReadBoolean();
                m_falseLineWeightUseDefault = r.ReadBoolean();
            }
            else if (m_colorChangeType == aaColorChangeType.Analog)
            {
                // Analog line data is always read, to match Save, which writes the four counts
                // even when they are zero.
                // Each array is read as an Int32 count followed by that many entries. The
                // order is patterns, pattern flags, weights, weight flags, matching Save. A
                // count of 0 gives an empty array, and a negative count throws.
                Int32 styleCount = 0;
                styleCount = r.ReadInt32();
                // A count read as 0 leaves an empty array, which makes UpdateDefaults skip its
                // analog pass unless m_breakpointCount is also 0.
                m_breakpointLinePatterns = new aaLinePattern[styleCount];
                for (int i = 0; i < styleCount; i++)
                {
                    m_breakpointLinePatterns[i] = (aaLinePattern)r.ReadInt32();
                }

                // Each count is read separately, so the four arrays can end up with different
                // lengths from each other and from m_breakpointCount.
                styleCount = r.ReadInt32();
                m_breakpointLinePatternsUseDefault = new Boolean[styleCount];
                for (int i = 0; i < styleCount; i++)
                {
                    m_breakpointLinePatternsUseDefault[i] = r.ReadBoolean();
                }

                // Weights are read as raw Int32 values with no range check.
                styleCount = r.ReadInt32();
                m_breakpointLineWeights = new int[styleCount];
                for (int i = 0; i < styleCount; i++)
                {
                    m_breakpointLineWeights[i] = r.ReadInt32();
                }

                // Weight flags are read last, one byte-sized Boolean per entry.
                styleCount = r.ReadInt32();
                m_breakpointLineWeightsUseDefault = new bool[styleCount];
                for (int i = 0; i < styleCount; i++)
                {
                    m_breakpointLineWeightsUseDefault[i] = r.ReadBoolean();
                }
            }
        }

        /// <summary>
        /// Loads version2 graphic file
        /// </summary>
        /// <param name="r"></param>
        /// <param name="graphicVersion"></param>
        internal void LoadVersion2(BinaryReader r, UInt32 graphicVersion)
        {
            // Streams from version 2 to 30 hold only base data; null is passed on for the compiled
            // binaries.
            base.Load(r, graphicVersion, null);
        }

        /// <summary>
        /// Load data
        /// </summary>
        /// <param name="r"></param>
        /// <param name="graphicVersion"></param>
        internal void LoadVersion1(BinaryReader r, UInt32 graphicVersion)
        {
            // skip over old condition combination
            Int32 junk = r.ReadInt32();
            // The leading Int32 has already been read and discarded above, so the base load starts
            // at the right position.
            base.Load(r, graphicVersion, null);
        }

        /// <summary>
        /// Save XML data
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="nodeIn"></param>
        /// <param name="eFormat"></param>
        public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
        {
            // Nothing is written unless both a document and a parent node are given.
            if (doc == null || nodeIn == null)
            {
                return;
            }

            XmlNode baseNode = nodeIn;
            // A node already named LineChangeColor is written into directly; any other node gets a
            // new LineChangeColor child, so each call on a parent adds another child.
            if (nodeIn.Name != NodeName)
            {
                baseNode = nodeIn.AppendChild(doc.CreateElement(NodeName));
            }

            // The base data goes into the same node, before any line elements.
            base.Save(doc, baseNode, eFormat);

            XmlElement elem;


            if (m_colorChangeType == aaColorChangeType.Discrete)
            {

                // Line data is written only when LocalizableProperties is set in eFormat;
                // otherwise only the base data is emitted.
                if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
                {
                    elem = doc.CreateElement(m_xmlElement_TrueLineWeight);
                    // Values use ToString: weights as integers, flags as True or False, patterns
                    // as enum names. The XML load reads these back with Int32.Parse, Boolean.Parse
                    // and case-insensitive Enum.Parse.
                    elem.InnerText = m_trueLineWeight.ToString();
                    baseNode.AppendChild(elem);

                    elem = doc.CreateElement(m_xmlElement_TrueLineWeightUseDefault);
                    elem.InnerText = m_trueLineWeightUseDefault.ToString();
                    baseNode.AppendChild(elem);

                    elem = doc.CreateElement(m_xmlElement_TrueLinePattern);
                    elem.InnerText = m_trueLinePattern.ToString();
                    baseNode.AppendChild(elem);

                    elem = doc.CreateElement(m_xmlElement_TrueLinePatternUseDefault);
                    elem.InnerText = m_trueLinePatternUseDefault.ToString();
                    baseNode.AppendChild(elem);

                    elem = doc.CreateElement(m_xmlElement_FalseLineWeight);
                    elem.InnerText = m_falseLineWeight.ToString();
                    baseNode.AppendChild(elem);

                    elem = doc.CreateElement(m_xmlElement_FalseLineWeightUseDefault);
                    elem.InnerText = m_falseLineWeightUseDefault.ToString();
                    baseNode.AppendChild(elem);

                    elem = doc.CreateElement(m_xmlElement_FalseLinePattern);
                    elem.InnerText = m_falseLinePattern.ToString();
                    baseNode.AppendChild(elem);

                    elem = doc.CreateElement(m_xmlElement_FalseLinePatternUseDefault);
                    elem.InnerText = m_falseLinePatternUseDefault.ToString();
                    baseNode.AppendChild(elem);

                }
            }
            else if (m_breakpointCount > 0)
            {
                // Analog data is written only when there is at least one breakpoint. The
                // containers are written in the order weights, weight flags, patterns, pattern
                // flags.
                if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
                {
                    XmlElement styleContainerElement = doc.CreateElement(m_xmlElement_BreakPointLineWeights);
                    baseNode.AppendChild(styleContainerElement);
                    // The loop count is the array's own length, not m_breakpointCount, so each
                    // container holds exactly as many children as its array has entries.
                    int insertIndex = m_breakpointLineWeights.Length;
                    for (int index = 0; index < insertIndex; index++)
                    {
                        XmlElement styleElement = doc.CreateElement(m_xmlElement_LineWeight);
                        // Example: weights [1, 4] give two LineWeight children with text 1 and 4.
                        styleElement.InnerText = m_breakpointLineWeights[index].ToString();
                        styleContainerElement.AppendChild(styleElement);
                    }
                }

                if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
                {
                    XmlElement lineWeightDefaultContainerElement = doc.CreateElement(m_xmlElement_BreakPointLineWeightsUseDefault);
                    baseNode.AppendChild(lineWeightDefaultContainerElement);
                    // Each flag is written as True or False, one UseDefaultLineWeight child per
                    // breakpoint.
                    int insertIndex = m_breakpointLineWeightsUseDefault.Length;
                    for (int index = 0; index < insertIndex; index++)
                    {
                        XmlElement styleElement = doc.CreateElement(m_xmlElement_UseDefaultLineWeight);
                        styleElement.InnerText = m_breakpointLineWeightsUseDefault[index].ToString();
                        lineWeightDefaultContainerElement.AppendChild(styleElement);
                    }
                }

                if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
                {
                    XmlElement styleContainerElement = doc.CreateElement(m_xmlElement_BreakPointLinePatterns);
                    baseNode.AppendChild(styleContainerElement);
                    // Patterns are written by enum name, so the XML load accepts them back by
                    // name.
                    int insertIndex = m_breakpointLinePatterns.Length;
                    for (int index = 0; index < insertIndex; index++)
                    {
                        XmlElement styleElement = doc.CreateElement(m_xmlElement_LinePattern);
                        styleElement.InnerText = m_breakpointLinePatterns[index].ToString();
                        styleContainerElement.AppendChild(styleElement);
                    }
                }

                if ((eFormat & aaXMLFormat.LocalizableProperties) != 0)
                {
                    XmlElement patternDefaultContainerElement = doc.CreateElement(m_xmlElement_BreakPointLinePatternsUseDefault);
                    baseNode.AppendChild(patternDefaultContainerElement);
                    // Pattern flags container written last; each child holds True or False.
                    int insertIndex = m_breakpointLinePatternsUseDefault.Length;
                    for (int index = 0; index < insertIndex; index++)
                    {
                        XmlElement styleElement = doc.CreateElement(m_xmlElement_UseDefaultLinePattern);
                        styleElement.InnerText = m_breakpointLinePatternsUseDefault[index].ToString();
                        patternDefaultContainerElement.AppendChild(styleElement);
                    }
                }
            }
        }

        /// <summary>
        /// Load Latest XML version
        /// </summary>
        /// <param name="node"></param>
        /// <param name="graphicVersion"></param>
        public override void Load(XmlNode node, UInt32 graphicVersion)
        {
            // Any version from 1 up takes the same path, and version 0 leaves the object
            // unchanged. Unlike the binary Load, this path does not call UpdateDefaults
            // afterwards.
            if (graphicVersion >= 1)
            {
                LoadLatestVersion(node, graphicVersion);
            }
        }

        /// <summary>
        /// Load XML data
        /// </summary>
        /// <param name="node"></param>
        /// <param name="graphicVersion"></param>
        private void LoadLatestVersion(XmlNode node, UInt32 graphicVersion)
        {
            // A null node returns before the base load, so nothing changes.
            if (node == null)
            {
                return;
            }

            // Base data is read first, so m_colorChangeType is tested using the mode that the base
            // load leaves in effect.
            base.Load(node, graphicVersion);

            XmlElement element;
            if (m_colorChangeType == aaColorChangeType.Discrete)
            {
                // Each element is optional: a missing one keeps the current value, while text that
                // does not parse throws from Parse.
                element = node.SelectSingleNode(m_xmlElement_TrueLineWeight) as XmlElement;
                if (element != null)
                {
                    // Parsed with Int32.Parse, the counterpart of the ToString used in the XML
                    // Save.
                    m_trueLineWeight = Int32.Parse(element.InnerText);
                }

                element = node.SelectSingleNode(m_xmlElement_TrueLineWeightUseDefault) as XmlElement;
                if (element != null)
                {
                    // Boolean.Parse accepts True and False in any letter case, matching what Save
                    // writes.
                    m_trueLineWeightUseDefault = Boolean.Parse(element.InnerText);
                }

                element = node.SelectSingleNode(m_xmlElement_TrueLinePattern) as XmlElement;
                if (element != null)
                {
                    // Enum names match case-insensitively, and Enum.Parse also accepts a numeric
                    // string.
                    m_trueLinePattern = (aaLinePattern)System.Enum.Parse(typeof(aaLinePattern), element.InnerText, true);
                }

                element = node.SelectSingleNode(m_xmlElement_TrueLinePatternUseDefault) as XmlElement;
                if (element != null)
                {
                    m_trueLinePatternUseDefault = Boolean.Parse(element.InnerText);
                }


                element = node.SelectSingleNode(m_xmlElement_FalseLineWeight) as XmlElement;
                if (element != null)
                {
                    // The false-state values are read in the same pattern as the true-state ones,
                    // each element optional.
                    m_falseLineWeight = Int32.Parse(element.InnerText);
                }

                element = node.SelectSingleNode(m_xmlElement_FalseLineWeightUseDefault) as XmlElement;
                if (element != null)
                {
                    m_falseLineWeightUseDefault = Boolean.Parse(element.InnerText);
                }

                element = node.SelectSingleNode(m_xmlElement_FalseLinePattern) as XmlElement;
                if (element != null)
                {
                    m_falseLinePattern = (aaLinePattern)System.Enum.Parse(typeof(aaLinePattern), element.InnerText, true);
                }

                element = node.SelectSingleNode(m_xmlElement_FalseLinePatternUseDefault) as XmlElement;
                if (element != null)
                {
                    m_falseLinePatternUseDefault = Boolean.Parse(element.InnerText);
                }
            }
            else
            {
                // Other modes read the four optional containers. A container that is present
                // replaces its array with one sized by its child count, while a missing container
                // keeps the existing array.
                XmlElement styleContainerElement = node.SelectSingleNode(m_xmlElement_BreakPointLineWeights) as XmlElement;
                if (styleContainerElement != null)
                {
                    XmlNodeList pointList = styleContainerElement.SelectNodes(m_xmlElement_LineWeight);
                    // Example: a container with 2 LineWeight children gives a 2-entry array, and
                    // an empty container gives an empty array.
                    int insertIndex = pointList.Count;
                    m_breakpointLineWeights = new int[insertIndex];
                    for (int index = 0; index < insertIndex; index++)
                    {
                        // Only children named LineWeight are counted, because SelectNodes matches
                        // by name; other children are ignored.
                        m_breakpointLineWeights[index] = Int32.Parse(pointList.Item(index).InnerText);
                    }
                }

                XmlElement lineWeightDefaultContainerElement = node.SelectSingleNode(m_xmlElement_BreakPointLineWeightsUseDefault) as XmlElement;
                if (lineWeightDefaultContainerElement != null)
                {
                    XmlNodeList pointList = lineWeightDefaultContainerElement.SelectNodes(m_xmlElement_UseDefaultLineWeight);
                    int insertIndex = pointList.Count;
                    // The new array's length comes from the XML alone and is not checked against
                    // m_breakpointCount.
                    m_breakpointLineWeightsUseDefault = new Boolean[insertIndex];
                    for (int index = 0; index < insertIndex; index++)
                    {
                        m_breakpointLineWeightsUseDefault[index] = Boolean.Parse(pointList.Item(index).InnerText);
                    }
                }

                XmlElement patternContainerElement = node.SelectSingleNode(m_xmlElement_BreakPointLinePatterns) as XmlElement;
                if (patternContainerElement != null)
                {
                    XmlNodeList pointList = patternContainerElement.SelectNodes(m_xmlElement_LinePattern);
                    int insertIndex = pointList.Count;
                    // Patterns are parsed by name, case-insensitively, the same way as the
                    // discrete patterns.
                    m_breakpointLinePatterns = new aaLinePattern[insertIndex];
                    for (int index = 0; index < insertIndex; index++)
                    {
                        m_breakpointLinePatterns[index] =
                            (aaLinePattern)System.Enum.Parse(typeof(aaLinePattern), pointList.Item(index).InnerText, true);
                    }
                }

                XmlElement patternDefaultContainerElement = node.SelectSingleNode(m_xmlElement_BreakPointLinePatternsUseDefault) as XmlElement;
                if (patternDefaultContainerElement != null)
                {
                    XmlNodeList pointList = patternDefaultContainerElement.SelectNodes(m_xmlElement_UseDefaultLinePattern);
                    int insertIndex = pointList.Count;
                    // Pattern flags are read last here, but container order in the XML does not
                    // matter because each is looked up by name.
                    m_breakpointLinePatternsUseDefault = new Boolean[insertIndex];
                    for (int index = 0; index < insertIndex; index++)
                    {
                        m_breakpointLinePatternsUseDefault[index] = Boolean.Parse(pointList.Item(index).InnerText);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Apply fill color modification
        /// </summary>
        public override void Apply()
        {
            // Copy the fill styles
            aaFillStyle lineColor = null;
            // These are kept when no branch assigns: weight 0, a solid pattern and a null color. A
            // null color means groups get only weight and pattern, and single elements get
            // nothing.
            int lineWeight = 0;
            aaLinePattern linePattern = aaLinePattern.Solid;

            // Discrete mode chooses by m_bBoolData; when m_qualityOk is false the values above are
            // kept.
            if (m_colorChangeType == aaColorChangeType.Discrete)
            {
                if (m_qualityOk)
                {
                    if (!m_bBoolData)
                    {
                        // Only groups refresh the use-default flags from the false-state settings;
                        // for single elements the flags keep the values they already had.
                        if (m_groupElement != null)
                        {
                            m_useDefaultLineColor = m_falseColorUseDefault;
                            m_useDefaultLinePattern = m_falseLinePatternUseDefault;
                            m_useDefaultLineWeight = m_falseLineWeightUseDefault;
                        }

                        // When the color is not defaulted, the false color is cloned, or black is
                        // used if none is set. A defaulted color leaves lineColor null, so the
                        // element keeps its own color.
                        if (m_useDefaultLineColor == false)
                        {
                            if (m_falseColor != null)
                            {
                                lineColor = m_falseColor.Clone();
                            }
                            else
                            {
                                lineColor = new aaFillStyle(aaColor.Black);
                            }
                        }

                        // Weight and pattern are taken even when their flags are set; in that case
                        // these fields hold whatever UpdateDefaults last copied in.
                        lineWeight = m_falseLineWeight;
                        linePattern = m_falseLinePattern;
                    }
                    else
                    {
                        // The true branch mirrors the false one, using the true-state flags and
                        // values.
                        if (m_groupElement != null)
                        {
                            m_useDefaultLineColor = m_trueColorUseDefault;
                            m_useDefaultLinePattern = m_trueLinePatternUseDefault;
                            m_useDefaultLineWeight = m_trueLineWeightUseDefault;
                        }

                        if (m_useDefaultLineColor == false)
                        {
                            if (m_trueColor != null)
                            {
                                lineColor = m_trueColor.Clone();
                            }
                            else
                            {
                                // White is the fallback for the true state, black for the false
                                // state.
                                lineColor = new aaFillStyle(aaColor.White);
                            }
                        }

                        lineWeight = m_trueLineWeight;
                        linePattern = m_trueLinePattern;
                    }
                }
            }
            else if (m_colorChangeType == aaColorChangeType.Analog && m_qualityOk)
            {
                // A non-negative m_foundIndex selects the entry at that index in every breakpoint
                // array; a negative value falls through to the defaults.
                if (m_foundIndex >= 0)
                {
                    // Update appropriate values
                    if (m_groupElement != null)
                    {
                        // Only groups take the per-breakpoint flags; single elements keep their
                        // earlier flag values.
                        m_useDefaultLineColor = m_breakpointColorsUseDefault[m_foundIndex];
                        m_useDefaultLinePattern = m_breakpointLinePatternsUseDefault[m_foundIndex];
                        m_useDefaultLineWeight = m_breakpointLineWeightsUseDefault[m_foundIndex];
                    }

                    // Unlike the discrete branch, the breakpoint color is cloned regardless of
                    // m_useDefaultLineColor, so the full line style is replaced below.
                    lineColor = m_breakpointColors[m_foundIndex].Clone();
                    lineWeight = m_breakpointLineWeights[m_foundIndex];
                    linePattern = m_breakpointLinePatterns[m_foundIndex];
                }
                else
                {
                    // Need to use default line style
                    // Default line may have changed due to instance edit
                    if (m_groupElement != null)
                    {
                        // Forcing all three flags true for groups keeps lineColor null below, so
                        // only weight and pattern are pushed.
                        m_useDefaultLineColor = true;
                        m_useDefaultLinePattern = true;
                        m_useDefaultLineWeight = true;
                    }

                    // For a single element the fallback color depends on m_useDefaultLineColor as
                    // left by earlier calls; it is the default fill clone, or black if none
                    // exists.
                    if (m_useDefaultLineColor == false)
                    {
                        if (m_defaultFillStyle != null)
                        {
                            lineColor = m_defaultFillStyle.Clone();
                        }
                        else
                        {
                            lineColor = new aaFillStyle(aaColor.Black);
                        }
                    }

                    // These are the values cached by UpdateDefaults from the element's line style.
                    lineWeight = m_defaultLineWeight;
                    linePattern = m_defaultLinePattern;
                }
            }

            // Assign to element
            if (m_groupElement != null)
            {
                // Groups write into the line style data of m_graphicElement, then push it to the
                // children and invalidate for redraw.
                aaLineStyleData styleData = m_graphicElement.m_lineStyleData;
                if (styleData != null)
                {
                    if (lineColor != null)
                    {
                        // The clone is disposed once the new line style has been built from it.
                        styleData.LineStyle = new aaLineStyle(linePattern, lineWeight, lineColor);
                        lineColor.Dispose();
                        lineColor = null;
                    }
                    else
                    {
                        // Without a color, only weight and pattern change and the current line
                        // color is kept.
                        styleData.LineWeight = lineWeight;
                        styleData.LinePattern = linePattern;
                    }
                }
                // Runs whether or not line style data exists, so children are refreshed and the
                // group is redrawn on every group Apply.
                m_groupElement.UpdateGroupLineStyleOnChildren();
                m_groupElement.Invalidate();
            }
            else
            {
                // A single element changes only when a color was chosen, and then weight, pattern
                // and color are set together.
                aaLineStyleData styleData = m_graphicElement.m_lineStyleData;
                // Assign individual value.
                if (styleData != null)
                {
                    if (lineColor != null)
                    {
                        styleData.LineStyle = new aaLineStyle(linePattern, lineWeight, lineColor);
                    }
                }

                // The clone is disposed whether or not line style data existed to receive it.
                if (lineColor != null)
                {
                    lineColor.Dispose();
                    lineColor = null;
                }
            }
        }
    }
}
