/*
 * Holds the configuration and runtime state of an animation that moves a graphic element. It is
 * built from five owned expressions: a driving value, the two range ends that value is read
 * against, and two movement amounts. The configuration is kept through binary Save/Load (with
 * separate readers for older graphic versions) and XML Save/Load, and Compile checks constant
 * values before runtime. At runtime Startup subscribes the bound expressions and primes the cached
 * last values, OnShow/OnHide register and unregister them, and Shutdown unsubscribes them.
 * Evaluate copies each changed expression value into the cached fields and reports Updated when
 * anything changed or a slot is seen for the first time; in the all-constant case Startup then
 * calls Apply itself.
 */
using System;
using System.IO;
using System.Xml;

using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Visualization.GraphicLibraryInternal;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary
{
    // -----------------------------------------------------------------
    // base class that moves the element around
    // -----------------------------------------------------------------
    internal abstract class aaLocationAnimationBase : aaAnimation
    {
        #region constant members
        /// <summary>
        /// XML element names written by the XML Save and looked up by the XML Load. Both sides use
        /// the same constants, so renaming one makes Load ignore elements that were saved under the
        /// old name.
        /// </summary>
        private const string m_xmlElement_Expression = "Expression";
        private const string m_xmlElement_ValueTop = "ValueTop";
        private const string m_xmlElement_ValueBottom = "ValueBottom";
        private const string m_xmlElement_MoveUp = "MoveUp";
        private const string m_xmlElement_MoveDown = "MoveDown";
        private const string m_xmlElement_Direction = "Direction";

        /// <summary>
        /// Defaults visible to other code. They hold the same strings that SetDefaultValues assigns
        /// as literals, so a change to one set of values should be mirrored in the other.
        /// </summary>
        internal const string DEFAULT_TOP_VALUE = "0";
        internal const string DEFAULT_BOTTOM_VALUE = "100";
        internal const string DEFAULT_UP_VALUE = "0";
        internal const string DEFAULT_DOWN_VALUE = "100";

        #endregion

        #region private members

        #region data members

        /// <summary>
        /// Every expression slot is owned by this animation. The setters, InternalDispose and
        /// ClearConfigurationAndResetDefaultValues dispose the instance held. Expressions hands the
        /// slots out in the order driving value, top, bottom, move up, move down.
        /// </summary>
        protected aaExpression          m_expression;    // information about the value for the actual direction
        protected aaExpression          m_valueTop;      // information about the value for the left side
        protected aaExpression          m_valueBottom;   // information about the value for the right side
        protected aaExpression          m_moveUp;        // information about the movement for the left
        protected aaExpression          m_moveDown;      // information about the movement for the right
        /// <summary>
        /// Reset to true at the start of every Evaluate. It is cleared when a data source fails
        /// validation, when reading a value as a double throws, or when a value comes out NaN or
        /// infinite.
        /// </summary>
        protected bool                  m_qualityOk = true; // set after data change, depends on the quality of the update data source        
        protected bool m_animateRelativeToElementOrientation = false;
        
        /// <summary>
        /// Stored as an Int32 in the binary format and as the enum member name in XML. Compile uses
        /// Horizontal to choose the wording of the equal-ends error.
        /// </summary>
        protected aaLocationType        m_locationType;     // for storing the type of animation (left, right, up, down)

        // variables that holds the values of the last evaluation
        // with MAX_INT those variables are initialized, so if one variable
        // still  contains this value, the latest evaluation wasn't correct
        // because i assume that we'll never have values greater as 2000,
        // because this are the limits of the movement. The animation won't be
        // processed anyway.
        protected double m_lastExpressionValue;
        /// <summary>
        /// Cached results of the previous evaluation for the range ends and movements. Evaluate
        /// compares each freshly read value against these to decide whether anything changed. When
        /// all four slots are constant, Startup fills them once, and Evaluate skips them while
        /// m_allConstant is set.
        /// </summary>
        protected double m_lastValueTop;
        protected double m_lastValueBottom;
        protected double m_lastMoveUp;
        protected double m_lastMoveDown;

        /// <summary>
        /// Set by Startup when top, bottom, up and down are all of Integer expression type, which
        /// this class treats as constants because they are never subscribed. Evaluate then skips
        /// validating and reading those four slots.
        /// </summary>
        protected bool m_allConstant;

        // variables for concurrency handling
        protected double m_expressionValue;      // new expression value
        /// <summary>
        /// Working copies filled by Evaluate. Each starts a call as the matching last value, so a
        /// slot without a new data change keeps its previous number.
        /// </summary>
        protected double m_topValue;             // new top value    
        protected double m_bottomValue;          // new bottom value
        protected double m_moveUpValue;          // new move up value
        protected double m_moveDownValue;        // new move down value

        /// <summary>
        /// One-shot flags. The first Evaluate that reaches a non-null slot sets its flag and forces
        /// an Updated result even when no value differed. SetDefaultValues does not touch them.
        /// </summary>
        protected bool m_bExpressionValueInitialized;
        protected bool m_bValueTopInitialized;
        protected bool m_bValueBottomInitialized;
        protected bool m_bMoveUpInitialized;
        protected bool m_bMoveDownInitialized;

        #endregion

        #region private methods
        /// <summary>
        /// Creates fresh expressions for all five slots, sets the location type to None and zeroes
        /// the cached and working values. The constructor and
        /// ClearConfigurationAndResetDefaultValues both rely on it, so any new field that needs a
        /// default belongs here. It overwrites the fields without disposing, so existing
        /// expressions must be released first, as ClearConfigurationAndResetDefaultValues does with
        /// InternalDispose.
        /// </summary>
        protected virtual void SetDefaultValues()
        {
            // set the defaults
            this.m_expression = new aaExpression();
            // Only the driving value is marked as accepting an expression or a reference; the four
            // range and movement slots get just the Float expected type.
            this.m_expression.ExpectedExpressionType = aaExpressionType.Float;
            this.m_expression.ExpectedExpressionOrReference = true;
            this.m_valueTop = new aaExpression();
            this.m_valueTop.ExpectedExpressionType = aaExpressionType.Float;
            this.m_valueBottom = new aaExpression();
            this.m_valueBottom.ExpectedExpressionType = aaExpressionType.Float;
            // Default range is 0 to 100 for the ends and 0 to 100 for the movements, the same
            // strings as the DEFAULT_* constants.
            this.m_valueTop.ExpressionString = "0";
            this.m_valueBottom.ExpressionString = "100";
            this.m_moveUp = new aaExpression();
            this.m_moveUp.ExpectedExpressionType = aaExpressionType.Float;
            this.m_moveDown = new aaExpression();
            this.m_moveDown.ExpectedExpressionType = aaExpressionType.Float;
            this.m_moveUp.ExpressionString = "0";
            this.m_moveDown.ExpressionString = "100";
            this.m_locationType = aaLocationType.None;

            // Zero here, but Startup replaces the last values with the MAX_INT sentinel before the
            // first Evaluate.
            this.m_lastExpressionValue = 0;
            this.m_lastValueTop = 0;
            this.m_lastValueBottom = 0;
            this.m_lastMoveUp = 0;
            this.m_lastMoveDown = 0;

            this.m_expressionValue = 0;
            this.m_topValue = 0;
            this.m_bottomValue = 0;
            this.m_moveUpValue = 0;
            this.m_moveDownValue = 0;            
        }


        #endregion

        #endregion

        #region public members
        // constructor
        internal aaLocationAnimationBase(aaGraphicElement graphicElement) : base(graphicElement)
        {
            // maintain everything in the set method for the sake of consistency
            SetDefaultValues();
        }       

        /// <summary>
        /// The finalizer only reports, through the visualization logger and with the runtime type,
        /// that the object reached finalization. It releases nothing itself.
        /// </summary>
        ~aaLocationAnimationBase()
        {
            aaVisLogger.LogDisposeError(GetType());
        }

        /// <summary>
        /// The base releases its part first; InternalDispose then disposes and nulls the five owned
        /// expressions.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            InternalDispose();
        }

        /// <summary>
        /// The null check before each dispose and the nulling after it make a second call harmless.
        /// After this runs, the getters return null until SetDefaultValues or a loader creates new
        /// instances.
        /// </summary>
        internal void InternalDispose()
        {
            if (this.m_expression != null)
            {
                this.m_expression.Dispose();
                this.m_expression = null;
            }
            if (this.m_valueTop != null)
            {
                this.m_valueTop.Dispose();
                this.m_valueTop = null;
            }
            if (this.m_valueBottom != null)
            {
                this.m_valueBottom.Dispose();
                this.m_valueBottom = null;
            }
            if (this.m_moveUp != null)
            {
                this.m_moveUp.Dispose();
                this.m_moveUp = null;
            }
            if (this.m_moveDown != null)
            {
                this.m_moveDown.Dispose();
                this.m_moveDown = null;
            }
        }

        #region properties
        internal aaExpression Expression
        {
            get
            {
                return this.m_expression;
            }
            // The animation owns the assigned expression. The previous one is disposed here, so
            // the caller must not keep using the old instance; the instance already held is kept.
            set
            {
                // Any assignment marks the owning container modified, even when the same value is
                // assigned again. Nothing is flagged when the element or its container is null.
                if ((m_graphicElement != null) && (m_graphicElement.m_container != null))
                {
                    m_graphicElement.m_container.IsModified = true;
                }
                if (this.m_expression != null && !object.ReferenceEquals(this.m_expression, value))
                {
                    this.m_expression.Dispose();
                }
                this.m_expression = value;
            }
        }
        /// <summary>
        /// Assigning disposes whatever instance was held before. The caller therefore passes in its
        /// own object and must not keep using the previous one.
        /// </summary>
        internal aaExpression ValueTop
        {
            get
            {
                return this.m_valueTop;
            }
            set
            {
                if ((m_graphicElement != null) && (m_graphicElement.m_container != null))
                {
                    m_graphicElement.m_container.IsModified = true;
                }
                if (this.m_valueTop != null)
                {
                    this.m_valueTop.Dispose();
                }
                this.m_valueTop = value;
            }
        }

        internal aaExpression ValueBottom
        {
            get
            {
                return this.m_valueBottom;
            }
            set
            {
                if ((m_graphicElement != null) && (m_graphicElement.m_container != null))
                {
                    m_graphicElement.m_container.IsModified = true;
                }
                if (this.m_valueBottom != null)
                {
                    this.m_valueBottom.Dispose();
                }
                this.m_valueBottom = value;
            }
        }

        internal aaExpression MoveUp
        {
            get
            {
                return this.m_moveUp;
            }
            set
            {
                if ((m_graphicElement != null) && (m_graphicElement.m_container != null))
                {
                    m_graphicElement.m_container.IsModified = true;
                }
                if (this.m_moveUp != null)
                {
                    this.m_moveUp.Dispose();
                }
                this.m_moveUp = value;
            }
        }

        internal aaExpression MoveDown
        {
            get
            {
                return this.m_moveDown;
            }
            set
            {
                if ((m_graphicElement != null) && (m_graphicElement.m_container != null))
                {
                    m_graphicElement.m_container.IsModified = true;
                }
                if (this.m_moveDown != null)
                {
                    this.m_moveDown.Dispose();
                }
                this.m_moveDown = value;
            }
        }

        /// <summary>
        /// Virtual so derived animations can react to a direction change. This version only records
        /// the value and flags the container as modified.
        /// </summary>
        internal virtual aaLocationType LocationType
        {
            get
            {
                return this.m_locationType;
            }
            set
            {
                if ((m_graphicElement != null) && (m_graphicElement.m_container != null))
                {
                    m_graphicElement.m_container.IsModified = true;
                }
                this.m_locationType = value;
            }
        }

        /// <summary>
        /// Builds a new array on every call, in the order expression, top, bottom, up, down, which
        /// is also the binary save and load order. Entries are null after InternalDispose.
        /// </summary>
        public override aaExpression[] Expressions
        {
            get
            {
                return new aaExpression[] {this.m_expression, this.m_valueTop, this.m_valueBottom, this.m_moveUp, this.m_moveDown};
            }
        }
        #endregion

        /// <summary>
        /// Builds the summary text: the base description and a space, then either the localized
        /// configured-for text with the expression string in double quotes and a full stop, or the
        /// localized no-expression text and a full stop. For example, with expression string
        /// Tank.Level the tail reads the resource text, then "Tank.Level".
        /// </summary>
        public override string DescriptionText
        {
            get
            {
                string strResult = base.DescriptionText + " ";
                // An empty expression string counts as not configured, the same as a null
                // expression.
                if (this.Expression != null && this.Expression.ExpressionString.Length > 0)
                {
                    strResult += aaGraphicLibraryResource.GetString("Animation.ConfgFor");
                    strResult += " \"" + this.Expression.ExpressionString + "\".";
                }
                else
                {
                    strResult += aaGraphicLibraryResource.GetString("Animation.NoExpression") + ".";
                }
                return strResult;
            }
        }

        #region methods for load and save
        //-------------------------------------------------------------------
        // Save()
        // save configuration into the binary file
        //-------------------------------------------------------------------
        public override void Save(System.IO.BinaryWriter w)
        {
            // Binary layout: base data, the five expressions in fixed order, then the location
            // type as an Int32. LoadLatestVersion reads exactly this sequence, so a change here
            // needs a matching reader and a new version branch in Load. All five slots must be
            // non-null when Save runs.
            base.Save(w);

            // save expression
            this.m_expression.Save(w);

            // save edge values
            this.m_valueTop.Save(w);
            this.m_valueBottom.Save(w);

            // save movement values
            this.m_moveUp.Save(w);
            this.m_moveDown.Save(w);

            // determine the direction
            w.Write((int) m_locationType);
            return;
        }  // end of method Save()

        //-------------------------------------------------------------------
        // Load()
        // loads the configuration from the binary file
        //-------------------------------------------------------------------
        public override void Load(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
        {
            // Dispatches on the graphic version stored with the data. Version 83 and above use the
            // current layout, 36 to 82 the layout with extra trailing fields, and anything lower
            // the oldest layout. For example, a version 50 stream goes to LoadVersion36 and a
            // version 90 stream to LoadLatestVersion.
            if (graphicVersion >= 83)
            {
                LoadLatestVersion(r, graphicVersion, compiledBinaries);
            }
            else if (graphicVersion >= 36)
            {
                LoadVersion36(r, graphicVersion);
            }
            else
            {
                LoadVersion35(r, graphicVersion);
            }
            
        }  // end of method Load()


		//-------------------------------------------------------------------
		// LoadLatestVersion()
		// loads the configuration from the binary file
		//-------------------------------------------------------------------
		private void LoadLatestVersion(System.IO.BinaryReader r, uint graphicVersion, aaCompiledBinaries compiledBinaries)
		{
			// Base data comes first, mirroring Save. Each existing expression reloads in place; a
			// missing one is built from the reader, so the stream position stays aligned for the
			// next field either way.
			base.Load(r, graphicVersion, compiledBinaries);
			if(this.m_expression != null)
			{
				this.m_expression.Load(r, graphicVersion, compiledBinaries);
			}
			else
			{
				this.m_expression = new aaExpression(r, graphicVersion, null);
			}
			if(this.m_valueTop != null)
			{
				this.m_valueTop.Load(r, graphicVersion, compiledBinaries);
			}
			else
			{
				this.m_valueTop = new aaExpression(r, graphicVersion, null);
			}

			if(this.m_valueBottom != null)
			{
				this.m_valueBottom.Load(r, graphicVersion, compiledBinaries);
			}
			else
			{
				this.m_valueBottom = new aaExpression(r, graphicVersion, null);
			}
			
			if(this.m_moveUp != null)
			{
				this.m_moveUp.Load(r, graphicVersion, compiledBinaries);
			}
			else
			{
				this.m_moveUp = new aaExpression(r, graphicVersion, null);
			}

			if(this.m_moveDown != null)
			{
				this.m_moveDown.Load(r,graphicVersion, compiledBinaries);
			}
			else
			{
				this.m_moveDown = new aaExpression(r, graphicVersion, null);
			}
			
			// The location type is the last field. The cast accepts any stored Int32 without
			// checking that it is a defined aaLocationType member.
			m_locationType = (aaLocationType) r.ReadInt32();
			return;
		} 


		//-------------------------------------------------------------------
		// LoadVersion36()
		// loads the configuration from the binary file
		//-------------------------------------------------------------------
		private void LoadVersion36(System.IO.BinaryReader r, uint graphicVersion)
		{
			// Reads the five expressions and the location type in the current order, with null
			// passed for compiled binaries, then reads and discards the trailing fields of this
			// layout.
			base.Load(r, graphicVersion, null);
			if(this.m_expression != null)
			{
				this.m_expression.Load(r, graphicVersion, null);
			}
			else
			{
				this.m_expression = new aaExpression(r, graphicVersion, null);
			}
			if(this.m_valueTop != null)
			{
				this.m_valueTop.Load(r, graphicVersion, null);
			}
			else
			{
				this.m_valueTop = new aaExpression(r, graphicVersion, null);
			}

			if(this.m_valueBottom != null)
			{
				this.m_valueBottom.Load(r, graphicVersion, null);
			}
			else
			{
				this.m_valueBottom = new aaExpression(r, graphicVersion, null);
			}
			
			if(this.m_moveUp != null)
			{
				this.m_moveUp.Load(r, graphicVersion, null);
			}
			else
			{
				this.m_moveUp = new aaExpression(r, graphicVersion, null);
			}

			if(this.m_moveDown != null)
			{
				this.m_moveDown.Load(r,graphicVersion, null);
			}
			else
			{
				this.m_moveDown = new aaExpression(r, graphicVersion, null);
			}
			
			m_locationType = (aaLocationType) r.ReadInt32();
			// Read only to move the reader past this field; the animation keeps nothing from it.
			r.ReadInt32();
			// From version 37 on, three Single values follow; version 36 has one. For example, a
			// version 40 stream consumes 4 + 12 bytes after the location type, and a version 36
			// stream 4 + 4.
			if(graphicVersion >= 37)
			{
				r.ReadSingle();
				r.ReadSingle();
				r.ReadSingle();
			}
			else
			{
				r.ReadSingle();
			}
			return;
		} 
		//-------------------------------------------------------------------
		// LoadVersion35()
		// loads the configuration from the binary file
		//-------------------------------------------------------------------
		private void LoadVersion35(System.IO.BinaryReader r, uint graphicVersion)
		{
			// Oldest layout: the same order as LoadVersion36 up to the location type, followed by
			// a single discarded Int32.
			base.Load(r, graphicVersion, null);
			if(this.m_expression != null)
			{
				this.m_expression.Load(r, graphicVersion, null);
			}
			else
			{
				this.m_expression = new aaExpression(r, graphicVersion, null);
			}
			if(this.m_valueTop != null)
			{
				this.m_valueTop.Load(r, graphicVersion, null);
			}
			else
			{
				this.m_valueTop = new aaExpression(r, graphicVersion, null);
			}

			if(this.m_valueBottom != null)
			{
				this.m_valueBottom.Load(r, graphicVersion, null);
			}
			else
			{
				this.m_valueBottom = new aaExpression(r, graphicVersion, null);
			}
			
			if(this.m_moveUp != null)
			{
				this.m_moveUp.Load(r, graphicVersion, null);
			}
			else
			{
				this.m_moveUp = new aaExpression(r, graphicVersion, null);
			}

			if(this.m_moveDown != null)
			{
				this.m_moveDown.Load(r,graphicVersion, null);
			}
			else
			{
				this.m_moveDown = new aaExpression(r, graphicVersion, null);
			}
			
			m_locationType = (aaLocationType) r.ReadInt32();
			r.ReadInt32();
			return;
		} 

        public override void ClearConfigurationAndResetDefaultValues()
        {
            // Order matters. InternalDispose releases the old expressions before SetDefaultValues
            // replaces the fields with new ones, and the base reset runs last.
            InternalDispose();
            SetDefaultValues();
            base.ClearConfigurationAndResetDefaultValues();            
        }

        //-------------------------------------------------------------------
        // Compile()
        // checks the configured values and generates a C# scipt
        //  for use on client's local machine
        //-------------------------------------------------------------------
        public override bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, bool ignoreConstants, aaCompiledData compiledData)
        {
            // Locals for the parsed constants. They stay 0 when a slot is not constant or fails to
            // parse, which is why the equality check below also requires both ends to be valid
            // constants.
            float topValue = 0.0f;
            float bottomValue = 0.0f;
            Int32 iLastValue = 0;
            Int32 iLastValue2 = 0;
            string strError;

            // Starts from the base result, so a base failure stays a failure; each check below can
            // only turn the result to false.
            bool bCompiledOk = base.Compile(compiler, hostingElement, ignoreConstants, compiledData);

            // Only constant (Integer typed) movements are checked, because bound values are known
            // only at runtime. A constant must read as an Int32 from 0 to 2000 inclusive: 2000
            // passes, while 2001 or -1 add MovementOutOfRange.
            if (this.m_moveDown.ExpressionType == aaExpressionType.Integer)
            {
                try
                {
                    iLastValue = this.m_moveDown.ExpressionValueAsInt32;
                    if ((iLastValue < 0) || (iLastValue > 2000))
                    {
                        strError = FormatErrorMessage(aaGraphicLibraryResource.GetString("MovementOutOfRange"));
                        // Errors go to the shared compile list when the caller provides one;
                        // otherwise the message is stored in the ErrorString of the offending
                        // expression.
                        if (compiledData.Errors != null)
                        {
                            compiledData.Errors.Add(strError);
                        }
                        else
                        {
                            this.m_moveDown.ErrorString = strError;
                        }
                        bCompiledOk = false;
                    }
                }
                catch (Exception)
                {
                    // Any exception while reading the value as Int32 is reported as MustBeInteger,
                    // whatever its cause.
                    strError = FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeInteger"));
                    if (compiledData.Errors != null)
                    {
                        compiledData.Errors.Add(strError);
                    }
                    else
                    {
                        this.m_moveDown.ErrorString = strError;
                    }
                    bCompiledOk = false;
                }
            }

            // The upward movement gets the same 0 to 2000 range check and the same error routing
            // as the downward one.
            if (this.m_moveUp.ExpressionType == aaExpressionType.Integer)
            {
                try
                {
                    iLastValue2 = this.m_moveUp.ExpressionValueAsInt32;
                    if ((iLastValue2 < 0) || (iLastValue2 > 2000))
                    {
                        strError = FormatErrorMessage(aaGraphicLibraryResource.GetString("MovementOutOfRange"));
                        if (compiledData.Errors != null)
                        {
                            compiledData.Errors.Add(strError);
                        }
                        else
                        {
                            this.m_moveUp.ErrorString = strError;
                        }
                        bCompiledOk = false;
                    }
                }
                catch (Exception)
                {
                    strError = FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeInteger"));
                    if (compiledData.Errors != null)
                    {
                        compiledData.Errors.Add(strError);
                    }
                    else
                    {
                        this.m_moveUp.ErrorString = strError;
                    }
                    bCompiledOk = false;
                }
            }

            // Tracks which ends failed to parse, so the equality check never compares a leftover 0
            // with a real value.
            bool bInvalidValueTop = false;
            bool bInvalidValueBottom = false;

            // Range ends only need to be readable as a float; no range limit applies to them.
            if (this.m_valueTop.ExpressionType == aaExpressionType.Integer)
            {
                try
                {
                    topValue = this.m_valueTop.ExpressionValueAsFloat;
                }
                catch (Exception e)
                {
                    bInvalidValueTop = true;

                    // An overflow chooses its message by the sign of the value text. Text
                    // beginning with '-' reports FloatTooSmall with float.MinValue, and any other
                    // text reports FloatTooLarge with float.MaxValue. Any other exception gives
                    // MustBeFloat.
                    if (e is System.OverflowException)
                    {
                        if (m_valueTop.ExpressionValueAsString.IndexOf("-") == 0)
                        {
                           strError = FormatErrorMessage(string.Format(aaGraphicLibraryResource.GetString("FloatTooSmall"), float.MinValue));
                        }
                        else
                        {
                           strError = FormatErrorMessage(string.Format(aaGraphicLibraryResource.GetString("FloatTooLarge"), float.MaxValue));
                        }
                    }
                    else
                    {
                       strError = FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeFloat"));
                    }

                    if (compiledData.Errors != null)
                    {
                        compiledData.Errors.Add(strError);
                    }
                    else
                    {
                        this.m_valueTop.ErrorString = strError;
                    }
                    bCompiledOk = false;
                }
            }

            // The bottom end is checked exactly like the top end, with its own invalid flag.
            if (this.m_valueBottom.ExpressionType == aaExpressionType.Integer)
            {
                try
                {
                    bottomValue = this.m_valueBottom.ExpressionValueAsFloat;
                }
                catch (Exception e)
                {
                    bInvalidValueBottom = true;

                    if (e is System.OverflowException)
                    {
                        if (m_valueBottom.ExpressionValueAsString.IndexOf("-") == 0)
                        {
                            strError = FormatErrorMessage(string.Format(aaGraphicLibraryResource.GetString("FloatTooSmall"), float.MinValue));
                        }
                        else
                        {                                    
                            strError = FormatErrorMessage(string.Format(aaGraphicLibraryResource.GetString("FloatTooLarge"), float.MaxValue));       
                        }
                    }
                    else
                    {                        
                        strError = FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeFloat"));                        
                    }

                    if (compiledData.Errors != null)
                    {
                        compiledData.Errors.Add(strError);
                    }
                    else
                    {
                        this.m_valueBottom.ErrorString = strError;
                    }
                    bCompiledOk = false;
                }
            }

            // Equal constant ends are rejected because they span no range. For example, top 50 and
            // bottom 50 add one error, while top 0 and bottom 100 pass.
            if (this.m_valueTop.ExpressionType == aaExpressionType.Integer && this.m_valueBottom.ExpressionType == aaExpressionType.Integer)
            {
                if (bInvalidValueTop == false && bInvalidValueBottom == false && topValue == bottomValue)
                {
                    // Only the wording depends on orientation: Horizontal uses the left/right
                    // message, and every other location type uses the top/bottom one.
                    if (this.m_locationType == aaLocationType.Horizontal)
                    {
                        strError = FormatErrorMessage(aaGraphicLibraryResource.GetString("HLocationLeftRightValueEqual"));
                    }
                    else
                    {
                        strError = FormatErrorMessage(aaGraphicLibraryResource.GetString("VLocationTopBottomValueEqual"));                       
                    }

                    // Without an error list, the same message is set on both ends so each field
                    // carries it.
                    if (compiledData.Errors != null)
                    {
                        compiledData.Errors.Add(strError);
                    }
                    else
                    {
                        this.m_valueTop.ErrorString = strError;
                        this.m_valueBottom.ErrorString = strError;
                    }
                    bCompiledOk = false;
                }
            }
 
            // m_hasErrors mirrors the final result, so a later successful Compile clears it.
            this.m_hasErrors = !bCompiledOk;
            return bCompiledOk;
        }  // end of method Compile()

		//-------------------------------------------------------------------
		// GetConfiguredReferences()
		//-------------------------------------------------------------------
		internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList, aaGraphicElement OwningElement)
		{
			// Collects references only from bound expressions (Float or Reference); constants
			// contribute nothing. Every slot is reported with the ANALOG required type under this
			// animation's display name, and null slots are skipped.
			if (this.m_expression != null)
			{
				if ((this.m_expression.ExpressionType == aaExpressionType.Float) || 
					(this.m_expression.ExpressionType == aaExpressionType.Reference))
				{
					this.m_expression.GetConfiguredReferences(ref ReferenceList, RequiredType.ANALOG, OwningElement, DisplayName);
				}
			}

			if (this.m_valueTop != null)
			{
				if ((this.m_valueTop.ExpressionType == aaExpressionType.Float) || 
					(this.m_valueTop.ExpressionType == aaExpressionType.Reference))
				{
					this.m_valueTop.GetConfiguredReferences(ref ReferenceList, RequiredType.ANALOG, OwningElement, DisplayName);
				}
			}

			if (this.m_valueBottom != null)
			{
				if ((this.m_valueBottom.ExpressionType == aaExpressionType.Float) || 
					(this.m_valueBottom.ExpressionType == aaExpressionType.Reference))
				{
					this.m_valueBottom.GetConfiguredReferences(ref ReferenceList, RequiredType.ANALOG, OwningElement, DisplayName);
				}
			}

			if (this.m_moveUp != null)
			{
				if ((this.m_moveUp.ExpressionType == aaExpressionType.Float) || 
					(this.m_moveUp.ExpressionType == aaExpressionType.Reference))
				{
					this.m_moveUp.GetConfiguredReferences(ref ReferenceList, RequiredType.ANALOG, OwningElement, DisplayName);
				}
			}

			if (this.m_moveDown != null)
			{
				if ((this.m_moveDown.ExpressionType == aaExpressionType.Float) || 
					(this.m_moveDown.ExpressionType == aaExpressionType.Reference))
				{
					this.m_moveDown.GetConfiguredReferences(ref ReferenceList, RequiredType.ANALOG, OwningElement, DisplayName);
				}
			}
		}  // end of method GetConfiguredReferences()

        #region methods for XMLExport and XMLImport - v. 2.5
        public override void Save(System.Xml.XmlDocument doc, System.Xml.XmlNode node, aaXMLFormat eFormat)
        {
            // Nothing is written when either the document or the node is null, not even the base
            // data.
            if ((doc == null) || (node == null))
                return;

            base.Save(doc, node, eFormat);

            // The six child elements are written only when the NonLocalizable flag is set, so a
            // localizable-only export carries just the base data. Expressions are stored as their
            // source strings, not as compiled data.
            if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
            {
                System.Xml.XmlElement xmlListEntry = doc.CreateElement(m_xmlElement_Expression);
                xmlListEntry.InnerText = this.m_expression.ExpressionString;
                node.AppendChild(xmlListEntry);

                xmlListEntry = doc.CreateElement(m_xmlElement_ValueTop);
                xmlListEntry.InnerText = this.m_valueTop.ExpressionString;
                node.AppendChild(xmlListEntry);

                xmlListEntry = doc.CreateElement(m_xmlElement_ValueBottom);
                xmlListEntry.InnerText = this.m_valueBottom.ExpressionString;
                node.AppendChild(xmlListEntry);

                xmlListEntry = doc.CreateElement(m_xmlElement_MoveUp);
                xmlListEntry.InnerText = this.m_moveUp.ExpressionString;
                node.AppendChild(xmlListEntry);

                xmlListEntry = doc.CreateElement(m_xmlElement_MoveDown);
                xmlListEntry.InnerText = this.m_moveDown.ExpressionString;
                node.AppendChild(xmlListEntry);

                xmlListEntry = doc.CreateElement(m_xmlElement_Direction);
                // Direction is stored as the enum member name, which the XML loader parses back by
                // name.
                xmlListEntry.InnerText = this.m_locationType.ToString();
                node.AppendChild(xmlListEntry);
            }
        }

        public override void Load(System.Xml.XmlNode node, UInt32 graphicVersion)
        {
            // Versions below 1 are ignored entirely, leaving the current configuration untouched.
            if (graphicVersion >= 1)
            {
                LoadLatestVersion(node, graphicVersion);
            }
        }
        
		 //-------------------------------------------------------------------
		 // LoadLatestVersion()
		 //-------------------------------------------------------------------
		private void LoadLatestVersion(System.Xml.XmlNode node, UInt32 graphicVersion)
        {
            // A null node returns before the base load, so nothing changes at all.
            if (node == null)
            {
                return;
            }
            base.Load(node, graphicVersion);

            System.Xml.XmlElement xmlListEntry = null;
            // A plain element name selects only direct children of the node. Each element is
            // optional: a missing one leaves that slot as it was, and a slot that was disposed is
            // recreated before its string is set.
            xmlListEntry = node.SelectSingleNode(m_xmlElement_Expression) as System.Xml.XmlElement;
            if (xmlListEntry != null)
            {
                if (m_expression == null)
                {
                    m_expression = new aaExpression();
                }
                this.m_expression.ExpressionString = xmlListEntry.InnerText;
            }

            xmlListEntry = node.SelectSingleNode(m_xmlElement_ValueTop) as System.Xml.XmlElement;
            if (xmlListEntry != null)
            {
                if (m_valueTop == null)
                {
                    m_valueTop = new aaExpression();
                }
                this.m_valueTop.ExpressionString = xmlListEntry.InnerText;
            }

            xmlListEntry = node.SelectSingleNode(m_xmlElement_ValueBottom) as System.Xml.XmlElement;
            if (xmlListEntry != null)
            {
                if (m_valueBottom == null)
                {
                    m_valueBottom = new aaExpression();
                }
                this.m_valueBottom.ExpressionString = xmlListEntry.InnerText;
            }

            xmlListEntry = node.SelectSingleNode(m_xmlElement_MoveUp) as System.Xml.XmlElement;
            if (xmlListEntry != null)
            {
                if (m_moveUp == null)
                {
                    m_moveUp = new aaExpression();
                }
                this.m_moveUp.ExpressionString = xmlListEntry.InnerText;
            }

            xmlListEntry = node.SelectSingleNode(m_xmlElement_MoveDown) as System.Xml.XmlElement;
            if (xmlListEntry != null)
            {
                if (m_moveDown == null)
                {
                    m_moveDown = new aaExpression();
                }
                this.m_moveDown.ExpressionString = xmlListEntry.InnerText;
            }

            xmlListEntry = node.SelectSingleNode(m_xmlElement_Direction) as System.Xml.XmlElement;
            if (xmlListEntry != null)
            {
                // Parsing ignores case. A name that is not an aaLocationType member makes
                // Enum.Parse throw, and that exception leaves this method.
                m_locationType = (aaLocationType)System.Enum.Parse(typeof(aaLocationType),
                                                              xmlListEntry.InnerText,
                                                              true);
            }
        }
        #endregion
        #endregion

        // called by the container on startup
        // registers the animation with the specified data subscription manager
        internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager,
                                    aaGraphicContainer p_aaParentContainer,
                                    aaGraphicContainer p_aaOwningContainer,
                                    aaGraphicElement p_aaOwningElement,
                                    string p_owningObject)
        {
            // Inactive animations neither subscribe nor evaluate, and the cached values keep
            // whatever they held.
            if (!IsActive)
            {
                return;
            }
            aaDataValueUpdateStatus result;

            // subscribe with the specified clustering manager (if data is bound) for value updates
            if (this.m_expression != null)
            {
                // The expected data type is set first, so it is already in place when the
                // expression's own Startup runs.
                this.m_expression.m_expectedDataType = aaDataType.Integer;
                this.m_expression.Startup(p_aaSubscriptionManager, p_aaParentContainer,
                    p_aaOwningContainer, p_aaOwningElement, p_owningObject);

                // With a null manager the expression is still started, but nothing is subscribed.
                if (p_aaSubscriptionManager != null)
                {
                    // Only Float or Reference expressions are subscribed, with this animation
                    // passed for two of the parameters; every other type is treated as a constant
                    // and left alone.
                    switch (this.m_expression.ExpressionType)
                    {
                        case aaExpressionType.Float:
                        case aaExpressionType.Reference:
                            p_aaSubscriptionManager.SubscribeExpression(this.m_expression, p_aaOwningElement, this, this, p_owningObject);
                            break;
                        default:
                            // constant, no need for subscription
                            break;
                    }
                }
            }

            if (this.m_valueTop != null)
            {
                this.m_valueTop.m_expectedDataType = aaDataType.Integer;
                this.m_valueTop.Startup(p_aaSubscriptionManager, p_aaParentContainer,
                    p_aaOwningContainer, p_aaOwningElement, p_owningObject);

                if (p_aaSubscriptionManager != null)
                {
                    switch (this.m_valueTop.ExpressionType)
                    {
                        case aaExpressionType.Float:
                        case aaExpressionType.Reference:
                            p_aaSubscriptionManager.SubscribeExpression(this.m_valueTop, p_aaOwningElement, this, this, p_owningObject);
                            break;
                        default:
                            // constant, no need for subscription
                            break;
                    }
                }
            }

            if (this.m_valueBottom != null)
            {
                this.m_valueBottom.m_expectedDataType = aaDataType.Integer;
                this.m_valueBottom.Startup(p_aaSubscriptionManager, p_aaParentContainer,
                    p_aaOwningContainer, p_aaOwningElement, p_owningObject);

                if (p_aaSubscriptionManager != null)
                {
                    switch (this.m_valueBottom.ExpressionType)
                    {
                        case aaExpressionType.Float:
                        case aaExpressionType.Reference:
                            p_aaSubscriptionManager.SubscribeExpression(this.m_valueBottom, p_aaOwningElement, this, this, p_owningObject);
                            break;
                        default:
                            // constant, no need for subscription
                            break;
                    }
                }
            }

            if (this.m_moveUp != null)
            {
                this.m_moveUp.m_expectedDataType = aaDataType.Integer;
                this.m_moveUp.Startup(p_aaSubscriptionManager, p_aaParentContainer,
                    p_aaOwningContainer, p_aaOwningElement, p_owningObject);

                if (p_aaSubscriptionManager != null)
                {
                    switch (this.m_moveUp.ExpressionType)
                    {
                        case aaExpressionType.Float:
                        case aaExpressionType.Reference:
                            p_aaSubscriptionManager.SubscribeExpression(this.m_moveUp, p_aaOwningElement, this, this, p_owningObject);
                            break;
                        default:
                            // constant, no need for subscription
                            break;
                    }
                }
            }

            if (this.m_moveDown != null)
            {
                this.m_moveDown.m_expectedDataType = aaDataType.Integer;
                this.m_moveDown.Startup(p_aaSubscriptionManager, p_aaParentContainer,
                    p_aaOwningContainer, p_aaOwningElement, p_owningObject);

                if (p_aaSubscriptionManager != null)
                {
                    switch (this.m_moveDown.ExpressionType)
                    {
                        case aaExpressionType.Float:
                        case aaExpressionType.Reference:
                            p_aaSubscriptionManager.SubscribeExpression(this.m_moveDown, p_aaOwningElement, this, this, p_owningObject);
                            break;
                        default:
                            // constant, no need for subscription
                            break;
                    }
                }
            }

            // set further attributes for evaluation and then perform evaluation
            m_lastExpressionValue = aaAnimation.MAX_INT;
            m_lastValueTop = aaAnimation.MAX_INT;
            m_lastValueBottom = aaAnimation.MAX_INT;
            m_lastMoveUp = aaAnimation.MAX_INT;
            m_lastMoveDown = aaAnimation.MAX_INT;
            // Assumes data-driven values until the branch below finds all four range and movement
            // slots constant.
            this.m_allConstant = false;

            if (this.m_valueTop != null && this.m_valueBottom != null && this.m_moveUp != null && this.m_moveDown != null)
            {
                // if they are constants, we only update the animation once (performance optimizing)
                if (this.m_valueTop.ExpressionType == aaExpressionType.Integer &&
                    this.m_valueBottom.ExpressionType == aaExpressionType.Integer &&
                    this.m_moveUp.ExpressionType == aaExpressionType.Integer &&
                    this.m_moveDown.ExpressionType == aaExpressionType.Integer)
                {
                    this.m_allConstant = true;

                    // Each cached value takes its constant's current number. A slot whose value
                    // object is null keeps the MAX_INT sentinel.
                    if (this.m_valueTop.m_expressionValue != null)
                    {
                        this.m_lastValueTop = this.m_valueTop.m_expressionValue.Double;
                    }

                    if (this.m_valueBottom.m_expressionValue != null)
                    {
                        this.m_lastValueBottom = this.m_valueBottom.m_expressionValue.Double;
                    }

                    if (this.m_moveUp.m_expressionValue != null)
                    {
                        this.m_lastMoveUp = this.m_moveUp.m_expressionValue.Double;
                    }

                    if (this.m_moveDown.m_expressionValue != null)
                    {
                        this.m_lastMoveDown = this.m_moveDown.m_expressionValue.Double;
                    }

                    // if we have the expression, we could perform the apply because everything has
                    // constant values.
                    if (this.m_expression.ExpressionType == aaExpressionType.Integer ||
                        (this.m_expression.HasExternalDataSources == false &&
                        this.m_expression.IsExpression))
                    {
                        // Applies only when the driving value is also constant, or is an
                        // expression with no external data sources; the element is then evaluated
                        // once during startup.
                        result = this.Evaluate();
                        // Apply is skipped on NoChange or Error; any other status repositions the
                        // element immediately.
                        switch (result)
                        {
                            case aaDataValueUpdateStatus.NoChange:
                            case aaDataValueUpdateStatus.Error:
                                // do nothing
                                break;

                            default:
                                this.Apply();
                                break;
                        }
                    }
                }
            }
            else
            {
                // Reached when any of the four slots is null; Evaluate skips null slots as well.
                this.m_allConstant = false;
            }

        } // end of startup

        // called by the container on shutdown (execution of container's script is stopped)
        // unregisters the animation from the specified data subscription manager
        internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager,
                                          aaGraphicElement p_aaOwningElement)
        {
            // Unsubscribes in the reverse order of Startup: down, up, bottom, top, then the
            // driving value. Only Float or Reference expressions were subscribed, so only those
            // are removed, and a null manager removes nothing.
            if (!IsActive)
            {
                return;
            }
            if (this.m_moveDown != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_moveDown.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnsubscribeExpression(this.m_moveDown, p_aaOwningElement, this);
                        break;
                    default:
                        // constant, no need for subscription
                        break;
                }
            }

            if (this.m_moveUp != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_moveUp.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnsubscribeExpression(this.m_moveUp, p_aaOwningElement, this);
                        break;
                    default:
                        // constant, no need for subscription
                        break;
                }
            }

            if (this.m_valueBottom != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_valueBottom.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnsubscribeExpression(this.m_valueBottom, p_aaOwningElement, this);
                        break;
                    default:
                        // constant, no need for subscription
                        break;
                }
            }

            if (this.m_valueTop != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_valueTop.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnsubscribeExpression(this.m_valueTop, p_aaOwningElement, this);
                        break;
                    default:
                        // constant, no need for subscription
                        break;
                }
            }

            // unsubscribe expression as well, if bound
            if (this.m_expression != null && p_aaSubscriptionManager != null)
            {
                // The driving value is removed last, after all four range and movement slots.
                switch (this.m_expression.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnsubscribeExpression(this.m_expression, p_aaOwningElement, this);
                        break;
                    default:
                        // constant, no need for subscription
                        break;
                }
            }
        }

        internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            // Registers the bound expressions with the manager, starting with the driving value.
            // OnHide undoes this in reverse order. Constants are skipped, and a null manager makes
            // the method do nothing.
            if (!IsActive)
            {
                return;
            }
            if (this.m_expression != null &&  p_aaSubscriptionManager != null)
            {
                switch(this.m_expression.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.RegisterExpression(this.m_expression);
                        break;
                    default:
                        break;
                }
            }

            if (this.m_valueTop != null &&  p_aaSubscriptionManager != null)
            {
                switch(this.m_valueTop.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.RegisterExpression(this.m_valueTop);
                        break;
                    default:
                        break;
                }
            }

            if (this.m_valueBottom != null &&  p_aaSubscriptionManager != null)
            {
                switch(this.m_valueBottom.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.RegisterExpression(this.m_valueBottom);
                        break;
                    default:
                        break;
                }
            }

            if (this.m_moveUp != null &&  p_aaSubscriptionManager != null)
            {
                switch(this.m_moveUp.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.RegisterExpression(this.m_moveUp);
                        break;
                    default:
                        break;
                }
            }

            if (this.m_moveDown != null &&  p_aaSubscriptionManager != null)
            {
                switch(this.m_moveDown.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.RegisterExpression(this.m_moveDown);
                        break;
                    default:
                        break;
                }
            }
        }

        internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
        {
            // Counterpart of OnShow: unregisters bound expressions, last registered first, ending
            // with the driving value.
            if (!IsActive)
            {
                return;
            }
            if (this.m_moveDown != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_moveDown.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnregisterExpression(this.m_moveDown);
                        break;
                    default:
                        break;
                }
            }

            if (this.m_moveUp != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_moveUp.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnregisterExpression(this.m_moveUp);
                        break;
                    default:
                        break;
                }
            }

            if (this.m_valueBottom != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_valueBottom.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnregisterExpression(this.m_valueBottom);
                        break;
                    default:
                        break;
                }
            }

            if (this.m_valueTop != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_valueTop.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnregisterExpression(this.m_valueTop);
                        break;
                    default:
                        break;
                }
            }

            if (this.m_expression != null && p_aaSubscriptionManager != null)
            {
                switch (this.m_expression.ExpressionType)
                {
                    case aaExpressionType.Float:
                    case aaExpressionType.Reference:
                        p_aaSubscriptionManager.UnregisterExpression(this.m_expression);
                        break;
                    default:
                        break;
                }
            }
        }

        public override aaDataValueUpdateStatus Evaluate()
        {

            // The result stays NoChange unless some slot sets temp. Error is returned only when
            // the outer try catches, because the inner catch logs and falls through to the temp
            // check.
            aaDataValueUpdateStatus result = aaDataValueUpdateStatus.NoChange;

            try
            {
                bool temp = false;
                bool ok = false;
                // Quality starts good on every call, and any slot can clear it.
                this.m_qualityOk = true;

                // Working values start from the last ones, so a slot with no new data, or one
                // skipped as constant, keeps its previous number.
                this.m_expressionValue = this.m_lastExpressionValue;
                this.m_topValue = this.m_lastValueTop;
                this.m_bottomValue = this.m_lastValueBottom;
                this.m_moveUpValue = this.m_lastMoveUp;
                this.m_moveDownValue = this.m_lastMoveDown;

                try
                {
                    // make sure we perform the sanity check incase of reference, WG20909
                    if (this.m_expression != null)
                    {
                        // The driving value is validated on every call, even when the other slots
                        // are constant. A failed validation clears quality and skips reading,
                        // which leaves its changed flag set for a later call.
                        ok = this.m_expression.ValidateDataSources(this.Type, false);
                        if (!ok) this.m_qualityOk = false;

                        if (ok && this.m_expression.m_expressionValueChanged)
                        {
                            // Both branches read the value as a double and flag NaN or infinity.
                            // Only the bound branch also marks its data sources bad when the
                            // conversion throws.
                            switch (this.m_expression.ExpressionType)
                            {
                                case aaExpressionType.Float:
                                case aaExpressionType.Reference:
                                    try
                                    {
                                        this.m_expressionValue = this.m_expression.m_expressionValue.Double;
                                        // A NaN or infinite value is still stored and compared
                                        // below; only m_qualityOk records the problem.
                                        if (Double.IsNaN(this.m_expressionValue) || Double.IsInfinity(this.m_expressionValue))
                                        {
                                            this.m_qualityOk = false;
                                        }
                                    }
                                    catch
                                    {
                                        this.m_qualityOk = false;
                                        try
                                        {
                                            if (m_graphicElement != null)
                                            {
                                                Logger.LogTrace(String.Format("'{0}.{1}': Unable to do the data conversion. A data change occured but the animation did not process the data",
                                                m_graphicElement.Name, GetType().FullName));
                                            }
                                            else
                                            {
                                                Logger.LogTrace(String.Format("'{0}': Unable to do the data conversion. A data change occured but the animation did not process the data",
                                                    GetType().FullName));
                                            }
                                            // On a conversion failure, each data source status is
                                            // forced to bad OPC quality with the
                                            // DataConversionError category. Exceptions raised
                                            // while logging or marking are swallowed so Evaluate
                                            // carries on.
                                            if (m_expression.DataSourceValueStatus != null)
                                            {
                                                int count = m_expression.DataSourceValueStatus.Length;
                                                for (int i = 0; i < count; i++)
                                                {
                                                    if (m_expression.DataSourceValueStatus[i] != null)
                                                    {
                                                        m_expression.DataSourceValueStatus[i].Quality.OpcQuality = OpcQualityMask.QUALITY_BAD;
                                                        m_expression.DataSourceValueStatus[i].Status.Category =
                                                            aaDataStatusCategory.DataConversionError;
                                                    }
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    break;
                                // Constant and other expression types read the value the same way,
                                // but on failure they only log a trace.
                                default:
                                    try
                                    {
                                        this.m_expressionValue = this.m_expression.m_expressionValue.Double;
                                        if (Double.IsNaN(this.m_expressionValue) || Double.IsInfinity(this.m_expressionValue))
                                        {
                                            this.m_qualityOk = false;
                                        }
                                    }
                                    catch
                                    {
                                        this.m_qualityOk = false;
                                        try
                                        {
                                            if (m_graphicElement != null)
                                            {
                                                Logger.LogTrace(String.Format("'{0}.{1}': Unable to do the data conversion. A data change occured but the animation did not process the data", m_graphicElement.Name, GetType().FullName));
                                            }
                                            else
                                            {
                                                Logger.LogTrace(String.Format("'{0}': Unable to do the data conversion. A data change occured but the animation did not process the data", GetType().FullName));
                                            }
                                        }
                                        catch
                                        {
                                        }
                                    }
                                    break;
                            }

                            // see if a value change occured
                            if (this.m_expressionValue != this.m_lastExpressionValue)
                            {
                                // A changed value is remembered and forces Updated. For example,
                                // last 10 and new 12 give Updated and a last value of 12; a
                                // repeated 12 on the next change leaves temp untouched.
                                this.m_lastExpressionValue = this.m_expressionValue;
                                temp = true;
                            }

                            // The changed flag is cleared once consumed, whether or not the number
                            // actually differed.
                            this.m_expression.m_expressionValueChanged = false;
                        }

                        // The first evaluation of this slot forces Updated even without a data
                        // change.
                        if (!this.m_bExpressionValueInitialized)
                        {
                            temp = true;
                            this.m_bExpressionValueInitialized = true;
                        }
                    }

                    // Upper part
                    if (this.m_valueTop != null)
                    {
                        // Skipped entirely when Startup found all four range and movement slots
                        // constant; their cached values then come from Startup.
                        if (!this.m_allConstant)
                        {
                            ok = this.m_valueTop.ValidateDataSources(this.Type, false);
                            if (!ok) this.m_qualityOk = false;

                            if (ok && this.m_valueTop.m_expressionValueChanged)
                            {
                                // A null value object leaves the working value at its last number,
                                // but the changed flag is still cleared below.
                                if (this.m_valueTop.m_expressionValue != null)
                                {
                                    switch (this.m_valueTop.ExpressionType)
                                    {
                                        case aaExpressionType.Float:
                                        case aaExpressionType.Reference:
                                            try
                                            {
                                                this.m_topValue = this.m_valueTop.m_expressionValue.Double;
                                                if (Double.IsNaN(this.m_topValue) || Double.IsInfinity(this.m_topValue))
                                                {
                                                    this.m_qualityOk = false;
                                                }
                                            }
                                            catch (Exception err)
                                            {
                                                this.m_qualityOk = false;
                                                // Logging depends on the value's data type. Numeric
                                                // or Boolean values that failed to convert log an
                                                // error with the exception; other types log a
                                                // warning. This logging has no try of its own, so an
                                                // exception here reaches the inner catch around all
                                                // slots.
                                                switch (this.m_valueTop.m_expressionValue.DataType)
                                                {
                                                    case aaDataType.Integer:
                                                    case aaDataType.Double:
                                                    case aaDataType.Boolean:
                                                    case aaDataType.Float:
                                                        if (m_graphicElement != null)
                                                        {
                                                            Logger.LogError(String.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, GetType().FullName, err.ToString()));
                                                        }
                                                        else
                                                        {
                                                            Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
                                                        }
                                                        break;
                                                    default:
                                                        Logger.LogWarning(this.GetType().FullName +
                                                            " a data change occurred but the animation did" +
                                                            " not process the data. Unable to do the data conversion for Value at Left End.");
                                                        break;
                                                }
                                                if (this.m_valueTop.DataSourceValueStatus != null)
                                                {
                                                    int count = this.m_valueTop.DataSourceValueStatus.Length;
                                                    for (int i = 0; i < count; i++)
                                                    {
                                                        if (this.m_valueTop.DataSourceValueStatus[i] != null)
                                                        {
                                                            this.m_valueTop.DataSourceValueStatus[i].Quality.OpcQuality = OpcQualityMask.QUALITY_BAD;
                                                            this.m_valueTop.DataSourceValueStatus[i].Status.Category =
                                                                aaDataStatusCategory.DataConversionError;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        // Non-bound types only log on failure; data source
                                        // statuses are not touched.
                                        default:
                                            try
                                            {
                                                this.m_topValue = this.m_valueTop.m_expressionValue.Double;
                                                if (Double.IsNaN(this.m_topValue) || Double.IsInfinity(this.m_topValue))
                                                {
                                                    this.m_qualityOk = false;
                                                }
                                            }
                                            catch (Exception err)
                                            {
                                                this.m_qualityOk = false;
                                                try
                                                {
                                                    if (m_graphicElement != null)
                                                    {
                                                        Logger.LogError(String.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, GetType().FullName, err.ToString()));
                                                    }
                                                    else
                                                    {
                                                        Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            break;
                                    }

                                    // see if a value change occured
                                    if (this.m_topValue != this.m_lastValueTop)
                                    {
                                        // For example, last top 0 and new 25 make m_lastValueTop
                                        // 25, and the call returns Updated.
                                        this.m_lastValueTop = this.m_topValue;
                                        temp = true;
                                    }
                                }

                                this.m_valueTop.m_expressionValueChanged = false;
                            }
                        }

                        // This check sits outside the all-constant test, so the first pass forces
                        // Updated even for constant ends.
                        if (!this.m_bValueTopInitialized)
                        {
                            temp = true;
                            this.m_bValueTopInitialized = true;
                        }
                    }

                    // Lower part
                    if (this.m_valueBottom != null)
                    {
                        // The bottom end follows the same steps as the top end: validate, read on
                        // change, flag NaN or infinity, compare with the cached value.
                        if (!this.m_allConstant)
                        {
                            ok = this.m_valueBottom.ValidateDataSources(this.Type, false);
                            if (!ok) this.m_qualityOk = false;

                            if (ok && this.m_valueBottom.m_expressionValueChanged)
                            {
                                if (this.m_valueBottom.m_expressionValue != null)
                                {
                                    switch (this.m_valueBottom.ExpressionType)
                                    {
                                        case aaExpressionType.Float:
                                        case aaExpressionType.Reference:
                                            try
                                            {
                                                this.m_bottomValue = this.m_valueBottom.m_expressionValue.Double;
                                                if (Double.IsNaN(this.m_bottomValue) || Double.IsInfinity(this.m_bottomValue))
                                                {
                                                    this.m_qualityOk = false;
                                                }
                                            }
                                            catch (Exception err)
                                            {
                                                this.m_qualityOk = false;
                                                // Same type-dependent logging and data source
                                                // marking as for the top end.
                                                switch (this.m_valueBottom.m_expressionValue.DataType)
                                                {
                                                    case aaDataType.Integer:
                                                    case aaDataType.Double:
                                                    case aaDataType.Boolean:
                                                    case aaDataType.Float:
                                                        if (m_graphicElement != null)
                                                        {
                                                            Logger.LogError(String.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, GetType().FullName, err.ToString()));
                                                        }
                                                        else
                                                        {
                                                            Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
                                                        }
                                                        break;
                                                    default:
                                                        Logger.LogWarning(this.GetType().FullName +
                                                            " a data change occurred but the animation did" +
                                                            " not process the data. Unable to do the data conversion for Value at Right End.");
                                                        break;
                                                }
                                                if (this.m_valueBottom.DataSourceValueStatus != null)
                                                {
                                                    int count = this.m_valueBottom.DataSourceValueStatus.Length;
                                                    for (int i = 0; i < count; i++)
                                                    {
                                                        if (this.m_valueBottom.DataSourceValueStatus[i] != null)
                                                        {
                                                            this.m_valueBottom.DataSourceValueStatus[i].Quality.OpcQuality = OpcQualityMask.QUALITY_BAD;
                                                            this.m_valueBottom.DataSourceValueStatus[i].Status.Category =
                                                                aaDataStatusCategory.DataConversionError;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        default:
                                            try
                                            {
                                                this.m_bottomValue = this.m_valueBottom.m_expressionValue.Double;
                                                if (Double.IsNaN(this.m_bottomValue) || Double.IsInfinity(this.m_bottomValue))
                                                {
                                                    this.m_qualityOk = false;
                                                }
                                            }
                                            catch (Exception err)
                                            {
                                                this.m_qualityOk = false;
                                                try
                                                {
                                                    if (m_graphicElement != null)
                                                    {
                                                        Logger.LogError(String.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, GetType().FullName, err.ToString()));
                                                    }
                                                    else
                                                    {
                                                        Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            break;
                                    }

                                    // see if a value change occured
                                    if (this.m_bottomValue != this.m_lastValueBottom)
                                    {
                                        // A differing bottom value replaces the cached one and
                                        // forces Updated.
                                        this.m_lastValueBottom = this.m_bottomValue;
                                        temp = true;
                                    }
                                }

                                // Cleared even when the value object was null, so the same change
                                // is not processed twice.
                                this.m_valueBottom.m_expressionValueChanged = false;
                            }
                        }

                        // The first pass over the bottom end forces Updated, as for the other
                        // slots.
                        if (!this.m_bValueBottomInitialized)
                        {
                            temp = true;
                            this.m_bValueBottomInitialized = true;
                        }
                    }

                    // Up
                    if (this.m_moveUp != null)
                    {
                        // The upward movement follows the same validate, read, compare steps; it
                        // is skipped when all four slots are constant.
                        if (!this.m_allConstant)
                        {
                            ok = this.m_moveUp.ValidateDataSources(this.Type, false);
                            if (!ok) this.m_qualityOk = false;

                            if (ok && this.m_moveUp.m_expressionValueChanged)
                            {
                                if (this.m_moveUp.m_expressionValue != null)
                                {
                                    switch (this.m_moveUp.ExpressionType)
                                    {
                                        case aaExpressionType.Float:
                                        case aaExpressionType.Reference:
                                            try
                                            {
                                                this.m_moveUpValue = this.m_moveUp.m_expressionValue.Double;
                                                if (Double.IsNaN(this.m_moveUpValue) || Double.IsInfinity(this.m_moveUpValue))
                                                {
                                                    this.m_qualityOk = false;
                                                }
                                            }
                                            catch (Exception err)
                                            {
                                                this.m_qualityOk = false;
                                                // Conversion failures for bound movement values log
                                                // by data type and mark every data source bad with a
                                                // conversion error.
                                                switch (this.m_moveUp.m_expressionValue.DataType)
                                                {
                                                    case aaDataType.Integer:
                                                    case aaDataType.Double:
                                                    case aaDataType.Boolean:
                                                    case aaDataType.Float:
                                                        if (m_graphicElement != null)
                                                        {
                                                            Logger.LogError(String.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, GetType().FullName, err.ToString()));
                                                        }
                                                        else
                                                        {
                                                            Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
                                                        }
                                                        break;
                                                    default:
                                                        Logger.LogWarning(this.GetType().FullName +
                                                            " a data change occurred but the animation did" +
                                                            " not process the data. Unable to do the data conversion for Movement to Left.");
                                                        break;
                                                }
                                                if (this.m_moveUp.DataSourceValueStatus != null)
                                                {
                                                    int count = this.m_moveUp.DataSourceValueStatus.Length;
                                                    for (int i = 0; i < count; i++)
                                                    {
                                                        if (this.m_moveUp.DataSourceValueStatus[i] != null)
                                                        {
                                                            this.m_moveUp.DataSourceValueStatus[i].Quality.OpcQuality = OpcQualityMask.QUALITY_BAD;
                                                            this.m_moveUp.DataSourceValueStatus[i].Status.Category =
                                                                aaDataStatusCategory.DataConversionError;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        default:
                                            try
                                            {
                                                this.m_moveUpValue = this.m_moveUp.m_expressionValue.Double;
                                                if (Double.IsNaN(this.m_moveUpValue) || Double.IsInfinity(this.m_moveUpValue))
                                                {
                                                    this.m_qualityOk = false;
                                                }
                                            }
                                            catch (Exception err)
                                            {
                                                this.m_qualityOk = false;
                                                try
                                                {
                                                    if (m_graphicElement != null)
                                                    {
                                                        Logger.LogError(String.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, GetType().FullName, err.ToString()));
                                                    }
                                                    else
                                                    {
                                                        Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            break;
                                    }

                                    // see if a value change occured
                                    if (this.m_moveUpValue != this.m_lastMoveUp)
                                    {
                                        // A differing upward movement replaces the cached one and
                                        // forces Updated.
                                        this.m_lastMoveUp = this.m_moveUpValue;
                                        temp = true;
                                    }
                                }

                                // The changed flag is consumed here, whether or not the number
                                // differed.
                                this.m_moveUp.m_expressionValueChanged = false;
                            }
                        }

                        // The first pass over the upward movement forces Updated.
                        if (!this.m_bMoveUpInitialized)
                        {
                            temp = true;
                            this.m_bMoveUpInitialized = true;
                        }
                    }

                    // Down
                    if (this.m_moveDown != null)
                    {
                        // The downward movement repeats the same steps, skipped when all four
                        // slots are constant.
                        if (!this.m_allConstant)
                        {
                            ok = this.m_moveDown.ValidateDataSources(this.Type, false);
                            if (!ok) this.m_qualityOk = false;

                            if (ok && this.m_moveDown.m_expressionValueChanged)
                            {
                                if (this.m_moveDown.m_expressionValue != null)
                                {
                                    switch (this.m_moveDown.ExpressionType)
                                    {
                                        case aaExpressionType.Float:
                                        case aaExpressionType.Reference:
                                            try
                                            {
                                                this.m_moveDownValue = this.m_moveDown.m_expressionValue.Double;
                                                if (Double.IsNaN(this.m_moveDownValue) || Double.IsInfinity(this.m_moveDownValue))
                                                {
                                                    this.m_qualityOk = false;
                                                }
                                            }
                                            catch (Exception err)
                                            {
                                                this.m_qualityOk = false;
                                                // Same type-dependent logging and data source
                                                // marking as the other bound slots.
                                                switch (this.m_moveDown.m_expressionValue.DataType)
                                                {
                                                    case aaDataType.Integer:
                                                    case aaDataType.Double:
                                                    case aaDataType.Boolean:
                                                    case aaDataType.Float:
                                                        if (m_graphicElement != null)
                                                        {
                                                            Logger.LogError(String.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, GetType().FullName, err.ToString()));
                                                        }
                                                        else
                                                        {
                                                            Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
                                                        }
                                                        break;
                                                    default:
                                                        Logger.LogWarning(this.GetType().FullName +
                                                            " a data change occurred but the animation did" +
                                                            " not process the data. Unable to do the data conversion for Movement to Right.");
                                                        break;
                                                }
                                                if (this.m_moveDown.DataSourceValueStatus != null)
                                                {
                                                    int count = this.m_moveDown.DataSourceValueStatus.Length;
                                                    for (int i = 0; i < count; i++)
                                                    {
                                                        if (this.m_moveDown.DataSourceValueStatus[i] != null)
                                                        {
                                                            this.m_moveDown.DataSourceValueStatus[i].Quality.OpcQuality = OpcQualityMask.QUALITY_BAD;
                                                            this.m_moveDown.DataSourceValueStatus[i].Status.Category =
                                                                aaDataStatusCategory.DataConversionError;
                                                        }
                                                    }
                                                }
                                            }
                                            break;
                                        default:
                                            try
                                            {
                                                this.m_moveDownValue = this.m_moveDown.m_expressionValue.Double;
                                                if (Double.IsNaN(this.m_moveDownValue) || Double.IsInfinity(this.m_moveDownValue))
                                                {
                                                    this.m_qualityOk = false;
                                                }
                                            }
                                            catch (Exception err)
                                            {
                                                this.m_qualityOk = false;
                                                try
                                                {
                                                    if (m_graphicElement != null)
                                                    {
                                                        Logger.LogError(String.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, GetType().FullName, err.ToString()));
                                                    }
                                                    else
                                                    {
                                                        Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
                                                    }
                                                }
                                                catch
                                                {
                                                }
                                            }
                                            break;
                                    }
                                    // see if a value change occurred
                                    if (this.m_moveDownValue != this.m_lastMoveDown)
                                    {
                                        // A differing downward movement replaces the cached one
                                        // and forces Updated.
                                        this.m_lastMoveDown = this.m_moveDownValue;
                                        temp = true;
                                    }
                                }

                                // The changed flag is consumed here so the next call waits for a
                                // new data change.
                                this.m_moveDown.m_expressionValueChanged = false;
                            }
                        }
                        // The first pass over the downward movement forces Updated.
                        if (!this.m_bMoveDownInitialized)
                        {
                            temp = true;
                            this.m_bMoveDownInitialized = true;
                        }
                    }
                }
                catch (Exception err)
                {
                    // Any exception escaping the per-slot blocks is logged here. The result still
                    // reflects changes found before it, and the remaining slots keep their seeded
                    // last values for this call.
                    Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
                }
                // One changed or first-seen slot is enough for Updated; the result does not say
                // which slot changed.
                if (temp)
                {
                    result = aaDataValueUpdateStatus.Updated;
                }
            }
            catch (Exception err)
            {
                // Only exceptions outside the inner try produce Error, and Startup then skips
                // Apply.
                result = aaDataValueUpdateStatus.Error;
                Logger.LogError(String.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, err.ToString()));
            }
            return result;

        } // end of Evaluate
        
        #endregion // public members
    }  // end of class aaLocationAnimationBase
}
