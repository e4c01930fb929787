/*
 * Drives a calendar control from three expressions: a minimum date, a maximum date and a set of
 * bolded dates. Compile checks constant min/max strings, and Startup either subscribes reference
 * expressions or evaluates constant ones at once. Evaluate later copies expression values into
 * cached fields, clamping min/max to the DateTimePicker range. Apply pushes min/max to the
 * control, while bolded dates are pushed as soon as they are evaluated. Startup/Shutdown and
 * OnShow/OnHide treat the same set of expressions symmetrically, and binary and XML serialization
 * both use the fixed order min, max, bolded.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ElleLix.Visualization.GraphicLibraryPublic;
using ElleLix.Visualization.GraphicLibrary;
using ElleLix.Diagnostics;

namespace ElleLix.Visualization.GraphicLibrary.CommonControls
{
   /// <summary>
   /// An internal class representing
   /// a 'Calendar' animation
   /// </summary>
   internal class aaCalendarAnimation : aaCommonControlAnimation
   {
      #region Fields
      /// <summary>
      /// Element name used in Gfx file
      /// </summary>
      internal const string NodeName = "Calendar";

      /// <summary>
      /// XML serialization constants: Member expression tag.
      /// </summary>
      private const string m_xmlElement_MinDateExpression = "MinDateExpression";

      /// <summary>
      /// XML serialization constants: Member expression tag.
      /// </summary>
      private const string m_xmlElement_MaxDateExpression = "MaxDateExpression";

      /// <summary>
      /// XML serialization constants: Member expression tag.
      /// </summary>
      private const string m_xmlElement_BoldedDateExpression = "BoldedDateExpression";
      
      /// <summary>
      /// Expressions linked to this animation. Each affects a specific property
      /// of this animation.
      /// </summary>
      private aaExpression m_exprMinDate;

      /// <summary>
      /// Maximum-date expression, mirroring the minimum one: it defaults to a constant of
      /// DateTimePicker.MaximumDateTime and is subscribed only when its type is Ref or
      /// QualifiedRef.
      /// </summary>
      private aaExpression m_exprMaxDate;

      /// <summary>
      /// Bolded-dates expression, configured as an array reference; unlike min/max it is
      /// subscribed, registered and unsubscribed whatever its expression type.
      /// </summary>
      private aaExpression m_exprBoldedDates;

      /// <summary>
      /// Property values - evaluation results from expression - relevant to client
      /// In this case, that means the MinDate,Max,BoldDates, etc.
      /// </summary>
      private DateTime m_dateMin = DateTimePicker.MinimumDateTime;
      /// <summary>
      /// Cached evaluation results written through ref by EvaluateDateTime and read by
      /// ApplyMinDate/ApplyMaxDate; they start at the picker's own limits so they are already
      /// inside the allowed range.
      /// </summary>
      private DateTime m_dateMax = DateTimePicker.MaximumDateTime;
      /// <summary>
      /// Starts as an empty array rather than null, and UpdateBoldedDates replaces it wholesale
      /// rather than editing it in place.
      /// </summary>
      private DateTime[] m_datesBolded = new DateTime[0];

      #endregion

      /// <summary>
      /// Class constructor.
      /// </summary>
      internal aaCalendarAnimation(aaGraphicElement graphicElement)
         : base(graphicElement)
      {
         // The expressions must exist before any other member runs, because Compile, Save, Load
         // and GetConfiguredReferences dereference them without null checks.
         SetDefaultValues();
      }

      /// <summary>
      /// Sets default values
      /// These are set in constructor, and when clearing configuration.
      /// </summary>
      private void SetDefaultValues()
      {
         // Fresh expression objects are created here; ClearConfigurationAndResetDefaultValues
         // disposes the old ones first, so no field is left pointing at a disposed expression.
         m_exprMinDate = new aaExpression();
         m_exprMinDate.AllowEmpty = true;
         // AllowEmpty lets an unconfigured min date pass, with the picker minimum as its constant
         // value.
         m_exprMinDate.m_constantExpressionValue.Time = DateTimePicker.MinimumDateTime;

         m_exprMaxDate = new aaExpression();
         m_exprMaxDate.AllowEmpty = true;
         m_exprMaxDate.m_constantExpressionValue.Time = DateTimePicker.MaximumDateTime;

         m_exprBoldedDates = new aaExpression();
         m_exprBoldedDates.AllowEmpty = true;
         // Bolded dates are expected as an array reference rather than a constant.
         m_exprBoldedDates.ExpectedExpressionType = aaExpressionType.Ref;
         m_exprBoldedDates.ArrayExpected = true;
      }

      /// <summary>
      /// Owned expressions are released before the base class disposes its own state.
      /// </summary>
      public override void Dispose()
      {
         InternalDispose();
         base.Dispose();
      }

      /// <summary>
      /// Nulling each field after disposing makes a repeated call harmless, and the null checks in
      /// Startup, Shutdown, OnShow and OnHide then skip the released expressions.
      /// </summary>
      private void InternalDispose()
      {
         if (m_exprMinDate != null)
         {
            m_exprMinDate.Dispose(); m_exprMinDate = null;
         }
         if (m_exprMaxDate != null)
         {
            m_exprMaxDate.Dispose(); m_exprMaxDate = null;
         }
         if (m_exprBoldedDates != null)
         {
            m_exprBoldedDates.Dispose(); m_exprBoldedDates = null;
         }
      }
      /// <summary>
      /// Builds a new instance on the same graphic element with default expressions; it does not
      /// copy this instance's configuration.
      /// </summary>
      protected override aaAnimation CreateAnimation()
      {
         return new aaCalendarAnimation(m_graphicElement);
      }

      /// <summary>
      /// Class destructor.
      /// </summary>
      ~aaCalendarAnimation()
      {
         // The finalizer only passes this type to the logger's dispose-error entry; it does not
         // release the expressions itself.
         aaVisLogger.LogDisposeError(GetType());
      }

      /// <summary>
      /// The name used in the tree to represent
      /// this type of animation.
      /// Also used by the QuickScript -- so it doesn't need localization.
      /// </summary>
      public override string DisplayName
      {
         get
         {
            // The display text is the resource string looked up with the key "Calendar", taken
            // from NodeName.
            return aaGraphicLibraryResource.GetString(NodeName);
         }
      }

      /// <summary>
      /// Return the doc/id for this type of animation.
      /// </summary>
      public override aaAnimationType Type
      {
         get { return aaAnimationType.Calendar; }
      }

      /// <summary>
      /// Array of expressions for this animation.
      /// </summary>
      public override aaExpression[] Expressions
      {
         get
         {
            // The result lists the base expressions first, then min, max and bolded; for example,
            // two base expressions give a five-element array with this class's expressions at
            // indexes 2, 3 and 4.
            aaExpression[] expressions = base.Expressions;

            // We have at least one expression
            ArrayList arrayExpressions = new ArrayList();

            // Add base class expressions
            if (expressions != null)
            {
               arrayExpressions.AddRange(expressions);
            }

            // Add our expressions
            arrayExpressions.Add(m_exprMinDate);
            arrayExpressions.Add(m_exprMaxDate);
            arrayExpressions.Add(m_exprBoldedDates);

            // ToArray with the element type yields a typed aaExpression[]; the temporary list is
            // then emptied and dropped.
            aaExpression[] exprs = (aaExpression[])arrayExpressions.ToArray(typeof(aaExpression));

            arrayExpressions.Clear();
            arrayExpressions = null;

            return exprs;
         }
      }

      #region Base class overrides

      /// <summary>
      /// Get a collection of all the attribute reference objects.
      /// </summary>
      /// <param name="ReferenceList"></param>
      /// <param name="OwningElement"> Owning graphic element</param>
      internal override void GetConfiguredReferences(ref aaReferenceList ReferenceList, aaGraphicElement OwningElement)
      {
         // References are gathered base first, then from each of the three expressions with no
         // required type, each labelled with this animation's DisplayName.
         base.GetConfiguredReferences(ref ReferenceList, OwningElement);
         m_exprMinDate.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, DisplayName);
         m_exprMaxDate.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, DisplayName);
         m_exprBoldedDates.GetConfiguredReferences(ref ReferenceList, RequiredType.UNKNOWN, OwningElement, DisplayName);
      }

      /// <summary>
      /// Clears defined attributes and resets some value.
      /// </summary>
      public override void ClearConfigurationAndResetDefaultValues()
      {
         // Order matters: the old expressions are disposed, new defaults are created, and only
         // then does the base class clear its own configuration.
         InternalDispose();
         SetDefaultValues();
         base.ClearConfigurationAndResetDefaultValues();
      }

      /// <summary>
      /// Compile this animation.
      /// </summary>
      /// <param name="compiler"></param>
      /// <param name="hostingElement"></param>
      /// <param name="ignoreConstants"></param>
      /// <param name="compiledData"></param>
      /// <returns></returns>
      public override bool Compile(aaExpressionClientScriptCompiler compiler, aaGraphicElement hostingElement, bool ignoreConstants, aaCompiledData compiledData)
      {
         // The base result is the starting value, and any failed check below forces the result to
         // false.
         bool bResult = base.Compile(compiler, hostingElement, ignoreConstants, compiledData);
         // These start at the extreme DateTime values, but the range check below runs only when
         // both expressions are String constants, so the defaults never decide it alone.
         DateTime dtMin = DateTime.MinValue;
         DateTime dtMax = DateTime.MaxValue;
         
         // See if string is convertible to a date time
         if (m_exprMinDate.ExpressionType == aaExpressionType.String)
         {
            // Only String-typed expressions are checked, by converting the constant text to a
            // DateTime; reference expressions are not known until runtime.
            try
            {
               // Check expression value for a valid dateTime value
               dtMin = m_exprMinDate.ExpressionValueAsDateTime;
            }
            catch
            {
               // If the string does not parse properly, then report the error
               if (compiledData.Errors != null)
               {
                  // When the caller supplies an error list the message goes there; otherwise it is
                  // attached to the offending expression's ErrorString.
                  compiledData.Errors.Add(FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeDateTime")));
               }
               else
               {
                  m_exprMinDate.ErrorString = FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeDateTime"));
               }
               bResult = false;
            }
         }
         
         // Same conversion check for the maximum date, reported the same way.
         if (m_exprMaxDate.ExpressionType == aaExpressionType.String)
         {
            try
            {
               // Check expression value for a valid dateTime value
               dtMax = m_exprMaxDate.ExpressionValueAsDateTime;
            }
            catch
            {
               if (compiledData.Errors != null)
               {
                  compiledData.Errors.Add(FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeDateTime")));
               }
               else
               {
                  // If the string does not parse properly, then report the error
                  m_exprMaxDate.ErrorString = FormatErrorMessage(aaGraphicLibraryResource.GetString("MustBeDateTime"));
               }
               bResult = false;
            }
         }
         
         // You specified constants for both min and max dates - check to see that Min < Max
         if ((m_exprMinDate.ExpressionType == aaExpressionType.String) &&
            (m_exprMaxDate.ExpressionType == aaExpressionType.String) && (dtMin >= dtMax))
         {
            // The test is >=, so equal min and max constants fail as well as a min later than the
            // max, and the message is reported against both sides.
            if (compiledData.Errors != null)
            {
               compiledData.Errors.Add(FormatErrorMessage(aaGraphicLibraryResource.GetString("DateTimeMinMax")));
               compiledData.Errors.Add(FormatErrorMessage(aaGraphicLibraryResource.GetString("DateTimeMinMax")));
            }
            else
            {
               m_exprMinDate.ErrorString = FormatErrorMessage(aaGraphicLibraryResource.GetString("DateTimeMinMax"));
               m_exprMaxDate.ErrorString = FormatErrorMessage(aaGraphicLibraryResource.GetString("DateTimeMinMax"));
            }
            bResult = false;
         }

         // The error flag mirrors the final compile result, including failures reported by the
         // base class.
         m_hasErrors = !bResult;

         return bResult;
      }

      #endregion

      #region Properties
      /// <summary>
      /// These accessors return the live expression objects, so edits made through them change this
      /// animation directly.
      /// </summary>
      internal aaExpression MinDateExpression
      {
         get { return m_exprMinDate; }
      }

      internal aaExpression MaxDateExpression
      {
         get { return m_exprMaxDate; }
      }

      internal aaExpression BoldedDatesExpression
      {
         get { return m_exprBoldedDates; }
      }
      #endregion


      #region State-change routines

      /// <summary>
      /// Tell this animation its being used.
      /// </summary>
      /// <param name="p_aaSubscriptionManager"></param>
      /// <param name="p_aaParentContainer"></param>
      /// <param name="p_aaOwningContainer"></param>
      /// <param name="p_aaOwningElement"></param>
      /// <param name="p_owningObject"></param>
      internal override void Startup(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicContainer p_aaParentContainer, aaGraphicContainer p_aaOwningContainer, aaGraphicElement p_aaOwningElement, string p_owningObject)
      {
         // Nothing below runs for an inactive animation, but base.Startup is still called at the
         // end either way.
         if (IsActive)
         {
            if (m_exprMinDate != null)
            {
               // Each expression is started before it is subscribed or evaluated.
               m_exprMinDate.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
               
               if (p_aaSubscriptionManager != null)
               {
                  // Reference expressions are subscribed, with this animation passed as both
                  // client arguments, and get their values later through Evaluate. String
                  // constants are evaluated here once instead. Other expression types are neither
                  // subscribed nor evaluated at startup, and with no subscription manager even
                  // constants are skipped.
                  if ((m_exprMinDate.ExpressionType == aaExpressionType.Ref) ||
                     (m_exprMinDate.ExpressionType == aaExpressionType.QualifiedRef))
                  {
                     p_aaSubscriptionManager.SubscribeExpression(
                        m_exprMinDate,
                        p_aaOwningElement,
                        this,
                        this,
                        p_owningObject);
                  }
                  else
                  {
                     // The constant is applied to the control only when EvaluateDateTime reports
                     // that the cached value changed.
                     if ((m_exprMinDate.ExpressionType == aaExpressionType.String) &&
                        (EvaluateDateTime(m_exprMinDate, ref m_dateMin, m_graphicElement) == aaDataValueUpdateStatus.Updated))
                     {
                        ApplyMinDate();
                     }
                  }
               }
            }

            // Same handling as the minimum date, writing into m_dateMax and applying through
            // ApplyMaxDate.
            if (m_exprMaxDate != null)
            {
               m_exprMaxDate.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);

               if (p_aaSubscriptionManager != null)
               {
                  if ((m_exprMaxDate.ExpressionType == aaExpressionType.Ref) ||
                     (m_exprMaxDate.ExpressionType == aaExpressionType.QualifiedRef))
                  {
                     p_aaSubscriptionManager.SubscribeExpression(
                        m_exprMaxDate,
                        p_aaOwningElement,
                        this,
                        this,
                        p_owningObject);
                  }
                  else
                  {
                     if ((m_exprMaxDate.ExpressionType == aaExpressionType.String) &&
                        (EvaluateDateTime(m_exprMaxDate, ref m_dateMax, m_graphicElement) == aaDataValueUpdateStatus.Updated))
                     {
                        ApplyMaxDate();
                     }
                  }
               }
            }

            // Bolded dates are subscribed regardless of type, with no immediate constant
            // evaluation.
            if (m_exprBoldedDates != null)
            {
               m_exprBoldedDates.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);

               if (p_aaSubscriptionManager != null)
               {
                  p_aaSubscriptionManager.SubscribeExpression(
                     m_exprBoldedDates,
                     p_aaOwningElement,
                     this,
                     this,
                     p_owningObject);
               }
            }
         }

         // The base class starts after this class's expressions are set up.
         base.Startup(p_aaSubscriptionManager, p_aaParentContainer, p_aaOwningContainer, p_aaOwningElement, p_owningObject);
      }
      
      /// <summary>
      /// Tell this animation its unused.
      /// </summary>
      /// <param name="p_aaSubscriptionManager"></param>
      /// <param name="p_aaOwningElement"></param>
      internal override void Shutdown(aaDataSubscriptionManager p_aaSubscriptionManager, aaGraphicElement p_aaOwningElement)
      {
         // Unsubscribes exactly what Startup subscribed: min/max only when they are Ref or
         // QualifiedRef, bolded dates always. This depends on the expression types being the same
         // as at startup.
         if (IsActive)
         {
            if (m_exprMinDate != null && p_aaSubscriptionManager != null)
            {
               if ((m_exprMinDate.ExpressionType == aaExpressionType.Ref) ||
                  (m_exprMinDate.ExpressionType == aaExpressionType.QualifiedRef))
               {
                  p_aaSubscriptionManager.UnsubscribeExpression(
                     m_exprMinDate,
                     p_aaOwningElement,
                     this);
               }
            }

            if (m_exprMaxDate != null && p_aaSubscriptionManager != null)
            {
               if ((m_exprMaxDate.ExpressionType == aaExpressionType.Ref) ||
                  (m_exprMaxDate.ExpressionType == aaExpressionType.QualifiedRef))
               {
                  p_aaSubscriptionManager.UnsubscribeExpression(
                     m_exprMaxDate,
                     p_aaOwningElement,
                     this);
               }
            }

            if (m_exprBoldedDates != null && p_aaSubscriptionManager != null)
            {
               p_aaSubscriptionManager.UnsubscribeExpression(
                  m_exprBoldedDates,
                  p_aaOwningElement,
                  this);
            }
         }

         base.Shutdown(p_aaSubscriptionManager, p_aaOwningElement);
      }

      /// <summary>
      /// Container is about to be displayed -- animation should register its
      /// references with the data subscription manager.
      /// </summary>
      /// <param name="p_aaSubscriptionManager"></param>
      internal override void OnShow(aaDataSubscriptionManager p_aaSubscriptionManager)
      {
         // Registers the same set that Startup subscribed, using the same type tests.
         if (IsActive)
         {
            if (m_exprMinDate != null && p_aaSubscriptionManager != null)
            {
               if ((m_exprMinDate.ExpressionType == aaExpressionType.Ref) ||
                  (m_exprMinDate.ExpressionType == aaExpressionType.QualifiedRef))
               {
                  p_aaSubscriptionManager.RegisterExpression(m_exprMinDate);
               }
            }

            if (m_exprMaxDate != null && p_aaSubscriptionManager != null)
            {
               if ((m_exprMaxDate.ExpressionType == aaExpressionType.Ref) ||
                  (m_exprMaxDate.ExpressionType == aaExpressionType.QualifiedRef))
               {
                  p_aaSubscriptionManager.RegisterExpression(m_exprMaxDate);
               }
            }

            if (m_exprBoldedDates != null && p_aaSubscriptionManager != null)
            {
               p_aaSubscriptionManager.RegisterExpression(m_exprBoldedDates);
            }
         }
      
         base.OnShow(p_aaSubscriptionManager);
      }

      /// <summary>
      /// Container is about to be hidden -- animation should unregister its references
      /// with the data subscription manager.
      /// </summary>
      /// <param name="p_aaSubscriptionManager"></param>
      internal override void OnHide(aaDataSubscriptionManager p_aaSubscriptionManager)
      {
         // Unregisters the same set that OnShow registered, using the same type tests.
         if (IsActive)
         {
            if (m_exprMinDate != null && p_aaSubscriptionManager != null)
            {
               if ((m_exprMinDate.ExpressionType == aaExpressionType.Ref) ||
                  (m_exprMinDate.ExpressionType == aaExpressionType.QualifiedRef))
               {
                  p_aaSubscriptionManager.UnregisterExpression(m_exprMinDate);
               }
            }

            if (m_exprMaxDate != null && p_aaSubscriptionManager != null)
            {
               if ((m_exprMaxDate.ExpressionType == aaExpressionType.Ref) ||
                  (m_exprMaxDate.ExpressionType == aaExpressionType.QualifiedRef))
               {
                  p_aaSubscriptionManager.UnregisterExpression(m_exprMaxDate);
               }
            }

            if (m_exprBoldedDates != null && p_aaSubscriptionManager != null)
            {
               p_aaSubscriptionManager.UnregisterExpression(m_exprBoldedDates);
            }
         }
 
         base.OnHide(p_aaSubscriptionManager);
      }

      #endregion


      #region Evaluation routines
      /// <summary>
      /// Evaluate the animation.
      /// </summary>
      /// <returns></returns>
      public override aaDataValueUpdateStatus Evaluate()
      {
         // Every part is evaluated with no short-circuit, so all caches are refreshed; the result
         // is Updated if any one of them reports a change.
         aaDataValueUpdateStatus result = aaDataValueUpdateStatus.NoChange;

         // The locale falls back to 1033 when there is no graphic element, and is then handed to
         // the bolded-date evaluation.
         int locale = 1033;
         if (m_graphicElement != null)
         {
            locale = m_graphicElement.LocaleID;
         }

         if (EvaluateDateTime(m_exprMinDate, ref m_dateMin, m_graphicElement) == aaDataValueUpdateStatus.Updated)
         {
            result = aaDataValueUpdateStatus.Updated;
         }
         
         if (EvaluateDateTime(m_exprMaxDate, ref m_dateMax, m_graphicElement) == aaDataValueUpdateStatus.Updated)
         {
            result = aaDataValueUpdateStatus.Updated;
         }
         
         if (EvaluateBoldedDates(locale) == aaDataValueUpdateStatus.Updated)
         {
            result = aaDataValueUpdateStatus.Updated;
         }
         
         // The base class is evaluated last, and its change status joins the combined result.
         if (base.Evaluate() == aaDataValueUpdateStatus.Updated)
         {
            result = aaDataValueUpdateStatus.Updated;
         }

         return result;
      }
      
      /// <summary>
      /// Shared by Startup and Evaluate; it touches the value only when ShouldProcessReference
      /// accepts the expression. For example, a reference value earlier than
      /// DateTimePicker.MinimumDateTime is stored as that minimum, and the result is Updated only
      /// if the stored value differs from what the ref argument held before.
      /// </summary>
      internal static aaDataValueUpdateStatus EvaluateDateTime(
         aaExpression exprTime, 
         ref DateTime dateTime,
         aaGraphicElement element)
      {
         aaDataValueUpdateStatus result = aaDataValueUpdateStatus.NoChange;

         try
         {

            // if expression refers to a reference or quad, use the expression's value.
            // if not, use the quick script.
            if (ShouldProcessReference(exprTime, aaAnimationType.Calendar))
            {
               int locale = 1033;
               if (element != null)
               {
                  locale = element.LocaleID;
               }

               // This snapshot is what the change test below compares against.
               DateTime lastDateTime = dateTime;
               try
               {
                  // If reading or storing the value throws, the previous value stays in place, a
                  // warning is logged and the expression is put into its error state.
                  dateTime = exprTime.m_expressionValue.Time;
                  // Clamping keeps the value inside the range DateTimePicker accepts.
                  if (dateTime < DateTimePicker.MinimumDateTime)
                  {
                     dateTime = DateTimePicker.MinimumDateTime;
                  }
                  if (dateTime > DateTimePicker.MaximumDateTime)
                  {
                     dateTime = DateTimePicker.MaximumDateTime;
                  }
               }
               catch (Exception ex)
               {
                  if (element != null)
                  {
                     ElleLix.Diagnostics.Logger.LogWarning(string.Format("Warning: '{0}' failed for the following reason: '{1}'", element, ex.ToString()));
                  }
                  
                  SetErrorState(exprTime);
               }

                // A value that clamps to the same date as before counts as no change.
                if (lastDateTime != dateTime)
                {
                   result = aaDataValueUpdateStatus.Updated;
                }
            }
         }
         catch (Exception ex)
         {
            // Any other failure is logged as an error, and NoChange is returned.
            ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", element, ex.ToString()));
         }
         finally
         {
            // The changed flag is cleared on every path, failures included.
            if (exprTime != null)
            {
               exprTime.m_expressionValueChanged = false;
            }
         }

         return result;
      }

      /// <summary>
      /// Unlike min/max, bolded dates reach the control during evaluation through
      /// UpdateBoldedDates, not in Apply.
      /// </summary>
      private aaDataValueUpdateStatus EvaluateBoldedDates(int locale)
      {
         aaDataValueUpdateStatus result = aaDataValueUpdateStatus.NoChange;

         try
         {
            if (ShouldProcessReference(m_exprBoldedDates, this.Type))
            {
               try
               {
                  // The raw expression value is passed on as it is; UpdateBoldedDates checks its
                  // type and size.
                  UpdateBoldedDates(m_exprBoldedDates.m_expressionValue, locale);
               }
               catch (Exception ex)
               {
                  if (m_graphicElement != null)
                  {
                     ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}.{1}' failed for the following reason: '{2}'", m_graphicElement.Name, GetType().FullName, ex.ToString()));
                  }
                  
                  // A failure while updating is logged with the element and type names, and the
                  // expression is marked as in error.
                  SetErrorState(m_exprBoldedDates);
               }
            }
         }
         catch (Exception ex)
         {
            ElleLix.Diagnostics.Logger.LogError(string.Format("Error: '{0}' failed for the following reason: '{1}'", GetType().FullName, ex.ToString()));
         }
         finally
         {
            if (m_exprBoldedDates != null)
            {
               // The changed flag is reset here on every path, as in EvaluateDateTime.
               m_exprBoldedDates.m_expressionValueChanged = false;
            }
         }

         return result;
      }

      /// <summary>
      /// An array value of type DINTArray with at least one element becomes the new bolded set; any
      /// other value, including an empty array, clears it to an empty array.
      /// </summary>
      private void UpdateBoldedDates(aaData arrayval, int locale)
      {
         if (arrayval.DataType == aaDataType.DINTArray && arrayval.ArraySize > 0)
         {
            // The cache gets a clone, not the data object's own array.
            m_datesBolded = (DateTime[])arrayval.Array.Clone();
         }
         else
         {
            m_datesBolded = new DateTime[0];
         }

         // When the graphic element is not a calendar control, the dates are only cached.
         aaCalendarControl control = m_graphicElement as aaCalendarControl;
         if (control != null)
         {
            control.BoldedDates = m_datesBolded;
         }
      }
      #endregion

      #region Expression Trigger Update

      /// <summary>
      /// Apply results of evaluation.
      /// </summary>
      public override void Apply()
      {
         // Without a graphic element, min/max are not pushed, but base.Apply still runs.
         if (m_graphicElement != null)
         {
            ApplyMinDate();
            ApplyMaxDate();
         }
         
         base.Apply();
      }

      /// <summary>
      /// Writes the control's MinDate only when it differs from the cached value, which avoids
      /// assigning a date it already has.
      /// </summary>
      private void ApplyMinDate()
      {
         aaCalendarControl control = m_graphicElement as aaCalendarControl;

         if (control.MinDate != m_dateMin)
            control.MinDate = m_dateMin;

      }

      /// <summary>
      /// Same guarded write for MaxDate.
      /// </summary>
      private void ApplyMaxDate()
      {
         aaCalendarControl control = m_graphicElement as aaCalendarControl;

         if (control.MaxDate != m_dateMax)
            control.MaxDate = m_dateMax;

      }
      #endregion

      #region Serialize

      /// <summary>
      /// The write order is base, min, max, bolded, and the binary Load must read back in exactly
      /// this order.
      /// </summary>
      public override void Save(BinaryWriter w)
      {
         base.Save(w);

         // Save expressions
         m_exprMinDate.Save(w);
         m_exprMaxDate.Save(w);
         m_exprBoldedDates.Save(w);
      }

      /// <summary>
      /// Every load goes through the single reader below, and graphicVersion is passed through
      /// unchanged to the base and to each expression.
      /// </summary>
      public override void Load(System.IO.BinaryReader r,
          uint graphicVersion, aaCompiledBinaries compiledBinaries)
      {
         LoadLatestVersion(r, graphicVersion, compiledBinaries);
      }

      private void LoadLatestVersion(System.IO.BinaryReader r,
          uint graphicVersion, aaCompiledBinaries compiledBinaries)
      {
         // The base state is read first, matching the write order in Save.
         base.Load(r, graphicVersion, compiledBinaries);

         // Load expressions
         m_exprMinDate.Load(r, graphicVersion, compiledBinaries);
         m_exprMaxDate.Load(r, graphicVersion, compiledBinaries);
         m_exprBoldedDates.Load(r, graphicVersion, compiledBinaries);
      }

      /// <summary>
      /// Returns quietly on a null document or node. A node that is already a Calendar element is
      /// written into directly; otherwise a Calendar child is appended and filled.
      /// </summary>
      public override void Save(XmlDocument doc, XmlNode nodeIn, aaXMLFormat eFormat)
      {
         if (doc == null || nodeIn == null)
         {
            return;
         }

         XmlNode node = nodeIn;
         if (nodeIn.Name != NodeName)
         {
            node = nodeIn.AppendChild(doc.CreateElement(NodeName));
         }

         base.Save(doc, node, eFormat);

         // The expression strings are written only when the NonLocalizable flag is set in eFormat.
         if ((eFormat & aaXMLFormat.NonLocalizable) != 0)
         {
            XmlElement elem;

            elem = doc.CreateElement(m_xmlElement_MinDateExpression);
            elem.InnerText = m_exprMinDate.ExpressionString;
            node.AppendChild(elem);

            elem = doc.CreateElement(m_xmlElement_MaxDateExpression);
            elem.InnerText = m_exprMaxDate.ExpressionString;
            node.AppendChild(elem);

            elem = doc.CreateElement(m_xmlElement_BoldedDateExpression);
            elem.InnerText = m_exprBoldedDates.ExpressionString;
            node.AppendChild(elem);
         }
      }

      public override void Load(XmlNode node, uint graphicVersion)
      {
         LoadLatestVersion(node, graphicVersion);
      }

      /// <summary>
      /// Returns on a null node. Each expression element is optional: a missing one leaves the
      /// current expression string as it is, which is the default after construction.
      /// </summary>
      private void LoadLatestVersion(XmlNode node, uint graphicVersion)
      {
         if (node == null)
         {
            return;
         }

         base.Load(node, graphicVersion);

         XmlElement elem;

         // The plain element name selects a direct child of the Calendar node.
         elem = node.SelectSingleNode(m_xmlElement_MinDateExpression) as XmlElement;
         if (elem != null)
         {
            m_exprMinDate.ExpressionString = elem.InnerText;
         }

         elem = node.SelectSingleNode(m_xmlElement_MaxDateExpression) as XmlElement;
         if (elem != null)
         {
            m_exprMaxDate.ExpressionString = elem.InnerText;
         }

         elem = node.SelectSingleNode(m_xmlElement_BoldedDateExpression) as XmlElement;
         if (elem != null)
         {
            m_exprBoldedDates.ExpressionString = elem.InnerText;
         }
      }
      #endregion
   }
}
