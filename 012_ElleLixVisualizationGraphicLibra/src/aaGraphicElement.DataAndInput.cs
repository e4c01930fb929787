namespace ElleLix.Visualization.GraphicLibrary
{
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Drawing;
   using System.Windows.Forms;

   using ElleLix;
   using ElleLix.Diagnostics;
   using ElleLix.MessageExchange;
   using ElleLix.Scripting;
   using ElleLix.Visualization.GraphicLibraryInternal;
   using ElleLix.Visualization.GraphicLibraryPublic;

   /// <summary>
   /// This is the base class for all graphic elements
   /// </summary>
   public abstract partial class aaGraphicElement : System.ICloneable, System.IDisposable, System.ComponentModel.ICustomTypeDescriptor, ElleLix.Scripting.IScriptable2, IArrangedElement
   {
      #region Internal Methods

      /// <summary>
      /// Retrieves the status from the data source and updates the suitable members.
      /// </summary>
      internal virtual void GetDataStatus()
      {
         // Status is collected only while the container is in runtime mode. In design mode, or
         // with no container, the element's states stay as they were.
         if (m_container != null && m_container.DesignMode == aaDesignMode.Runtime)
         {
            //Retrieve the errorstate and dataquality status
            aaErrorState errorState = aaErrorState.None;

            #region Quality Status: MX Data Quality

            if (m_runtimeMxDataQuality == null)
            {
               // The quality object is created on the first call and reused afterwards. It starts
               // at good before each status read, so a value from the previous cycle cannot carry
               // over: each data source of the element's expressions lowers it to its own quality,
               // and an element without data stays good.
               m_runtimeMxDataQuality
						   = new aaQuality(OpcQualityMask.QualityGood);
            }
            else
            {
               m_runtimeMxDataQuality.OpcQuality = OpcQualityMask.QualityGood;
            }

            // GetStatusSimple answers whether an expression is in error; the error state and the
            // worst quality come back through its arguments.
            GetStatusSimple(ref errorState, ref m_runtimeMxDataQuality);
            m_errorState = errorState;
            m_dataQuality = m_runtimeMxDataQuality.GraphicLibraryQuality;

            #endregion

            #region Status: Status list updates

            // Each attached status object receives all three states together with this element's
            // name.
            if (m_aaStatusList != null && m_aaStatusList.Count > 0)
            {
               foreach (aaStatus status in m_aaStatusList)
               {
                  status.SetErrorState(m_errorState, m_name);
                  status.SetTransitoryErrorState(m_transErrorState, m_name);
                  status.SetPendingState(m_userInputWritePending, m_name);
               }
            }

            #endregion

            #region Status: Simple Parameter Status updates

            //If the previous and current state are different or quality status is different, Update the 
            //simple parameter status otherwise use the previous status.
            if ((m_previousErrorState != m_errorState) ||
               (m_transErrorState != m_previousTransErrorState) ||
               (m_userInputWritePending != m_previousUserInputWritePending) ||
               (m_previousDataQuality != m_dataQuality) ||
               m_qualityStatusInfoUpdated)
            {
               // Each quality-info update is handled once. The flag is cleared here so the next
               // call rebuilds the brushes only if some state has changed again.
               if (m_qualityStatusInfoUpdated)
               {
                  m_qualityStatusInfoUpdated = false;
               }
               // Cached status brushes and pens were built for the previous state. Clearing them
               // makes ResetDrawingTools rebuild them for the new state.
               ClearStatusBrushes();

               //Surface Error and Status changes to the resize grid
               if ((this is aaEmbeddedContainerElement) &&
                  (errorState == aaErrorState.None))
               {
                  if (!this.m_useParentStatusTextFont)
                  {
                     //Since there is no error and this element is using its own status text font, update its child 
                     //graphic elements to use their own status fonts.
                     ((aaEmbeddedContainerElement)this).UpdateStatusFontOnChildren(false, null);
                  }
               }

            }

            // Snapshot the current states so the next call can tell whether anything changed.
            // Because this runs on every runtime call, a change is acted on only once.
            m_previousErrorState = m_errorState;
            m_previousTransErrorState = m_transErrorState;
            m_previousUserInputWritePending = m_userInputWritePending;
            m_previousDataQuality = m_dataQuality;
            #endregion

         }
      }



      #endregion Methods

      /// <summary>
      /// Resets the drawing tools by going through the current error and status codes on the element
      /// </summary>
      /// <param name="g">The graphics object on which drawing is to be performed</param>
      /// <param name="pen">Reference to the pen object</param>
      /// <param name="lineStyleData">Reference to the line style data</param>
      /// <param name="fillBrush">Reference to the fill brush object</param>
      /// <param name="textBrush">Reference to the text brush object</param>
      /// <param name="drawoptions">Draw options</param>
      /// <returns>None</returns>
      protected virtual void ResetDrawingTools(Graphics g, ref Pen pen, aaLineStyleData lineStyleData,
            ref Brush fillBrush, ref Brush textBrush, ref aaDrawOptions drawoptions)
      {
         aaGraphicContainer container = RootContainer;
         //Bar element flickers and sometime not updated after upload
         if (container == null || !aaGlobalGraphicData.QualityStatusInfo.QualityStatusEnabled)
         {
            // With no root container, or with quality status display turned off, the tools passed
            // in are returned unchanged.
            return;
         }
   
         // Combined lookup key for the status table: error state in the thousands, transitory
         // state scaled by MAX_TRANSPARENCY_VALUE, data quality in the tens and the pending-write
         // flag in the units. For example, with error state 2, transitory state 0, quality 3 and a
         // pending write, the key is 2000 + 0 + 30 + 1 = 2031. The lookup only finds a match if
         // the table was filled with the same formula, so changing the weights means changing both
         // places.
         int statusKey = (byte)m_errorState * 1000 + ((byte)m_transErrorState) * MAX_TRANSPARENCY_VALUE + (int)m_dataQuality * 10 + (m_userInputWritePending ? 1 : 0);

         aaStatusInfoHolder statusInfoHolder = null;          
         Dictionary<int, aaStatusInfoHolder> stateSatusInfoList = aaGlobalGraphicData.QualityStatusInfo.StatusInfoList;
         
         // First try the lookup based on the key
         if (stateSatusInfoList.ContainsKey(statusKey) && stateSatusInfoList[statusKey] != null)
         {
            statusInfoHolder = stateSatusInfoList[statusKey];
         }
         else
         {
            // we didn't find the statusInfoHolder that we needed, so try to find the best match
            statusInfoHolder = aaGlobalGraphicData.QualityStatusInfo.GetStatusInfoHolder(m_errorState, m_transErrorState, m_userInputWritePending, m_dataQuality);
         }      
  
         try
         {           
            Brush tmpFillBrush = fillBrush;
            bool penSet = false;

            if (statusInfoHolder != null)
            {
               //
               // DrawMode
               //
               if (statusInfoHolder.OutlineEnabled && (drawoptions & aaDrawOptions.DrawingUnfilledArea) == 0)
               {
                  DrawStatusOutline(g, (m_lineStyleData != null) && (m_lineStyleData.m_lineStyle != null) ? m_lineStyleData.m_lineStyle.Weight : 0, statusInfoHolder);
               }

               // The element is registered with each blink timer list it needs, at most once per
               // list. This lets the container repaint it when that blink speed toggles.
               if (statusInfoHolder.IsBlinkEnabled)
               {
                  if (statusInfoHolder.IsBlinkSpeedFast &&
                     m_container.m_fastBlinkGraphicsList != null &&
                     !m_container.m_fastBlinkGraphicsList.Contains(this))
                  {
                     m_container.m_fastBlinkGraphicsList.Add(this);
                  }
                  if (statusInfoHolder.IsBlinkSpeedMedium &&
                     m_container.m_mediumBlinkGraphicsList != null &&
                     !m_container.m_mediumBlinkGraphicsList.Contains(this))
                  {
                     m_container.m_mediumBlinkGraphicsList.Add(this);
                  }
                  if (statusInfoHolder.IsBlinkSpeedSlow &&
                     m_container.m_slowBlinkGraphicsList != null &&
                     !m_container.m_slowBlinkGraphicsList.Contains(this))
                  {
                     m_container.m_slowBlinkGraphicsList.Add(this);
                  }
               }

               //
               // FillColor 
               //
               if (statusInfoHolder.FillBlinkEnabled)
               {
                  // The blink colour is used only during the "on" half of the container's blink
                  // switch for the configured speed. During the "off" half, the plain status
                  // colour or the element's own fill is used.
                  if ((m_container.m_fastBlinkSwitch && statusInfoHolder.FillBlinkSpeed == aaBlinkSpeed.Fast) ||
                     (m_container.m_mediumBlinkSwitch && statusInfoHolder.FillBlinkSpeed == aaBlinkSpeed.Medium) ||
                     (m_container.m_slowBlinkSwitch && statusInfoHolder.FillBlinkSpeed == aaBlinkSpeed.Slow))
                  {
                     // blink is turned on and we should blink
                     if (statusInfoHolder.FillBlinkColor != null)
                     {
                        // Create a blink fill brush if we don't already have one
                        if (m_statusBlinkFillBrush == null)
                        {
                           m_statusBlinkFillBrush = CreateFillBrush(statusInfoHolder.FillBlinkColor);                           
                           m_statusBlinkFillType = statusInfoHolder.FillBlinkColor.m_fillType;
                           m_statusBlinkFillGradientFill = statusInfoHolder.FillBlinkColor.m_gradientFill;
                        }
                        tmpFillBrush = m_statusBlinkFillBrush;

                        //ENG: remove aaDrawOptions.UseChildFillBrush flag to Use Parent tmpFillBrush (the blink one) while drawing the Fill
                        if ((drawoptions & aaDrawOptions.UseChildFillBrush) == aaDrawOptions.UseChildFillBrush)
                        {
                           // XOR removes UseChildFillBrush here only because the check above shows
                           // the flag is set, so the status brush takes priority over the child's
                           // brush.
                           drawoptions = (drawoptions ^ aaDrawOptions.UseChildFillBrush);
                        }

                        drawoptions = (drawoptions | aaDrawOptions.BlinkFill);
                     }
                  }
                  else
                  {
                     // blink is turned on but we shouldn't be blinking. use regular color instead if user specified it;
                     // otherwise, inherit
                     if (statusInfoHolder.FillColor != null && statusInfoHolder.FillColorEnabled)
                     {
                        // Create a fill brush if we don't already have one
                        if (m_statusFillBrush == null)
                        {
                           m_statusFillBrush = CreateFillBrush(statusInfoHolder.FillColor);
                           m_statusFillType = statusInfoHolder.FillColor.m_fillType;
                           m_statusFillGradientFill = statusInfoHolder.FillColor.m_gradientFill;
                        }
                        tmpFillBrush = m_statusFillBrush;

                        //ENG: remove aaDrawOptions.UseChildFillBrush flag to Use Parent tmpFillBrush while drawing the Fill
                        if ((drawoptions & aaDrawOptions.UseChildFillBrush) == aaDrawOptions.UseChildFillBrush)
                        {
                           drawoptions = (drawoptions ^ aaDrawOptions.UseChildFillBrush);
                        }

                        drawoptions = (drawoptions | aaDrawOptions.BlinkFill);
                     }
                     else
                     {
                        // add aaDrawOptions.UseChildFillBrush flag to Use the child fill brush while drawing the Fill
                        drawoptions = (drawoptions | aaDrawOptions.UseChildFillBrush);
                     }
                  }
               }
               else
               {
                  // blink is not turned on
                  if (statusInfoHolder.FillColor != null && statusInfoHolder.FillColorEnabled)
                  {
                     // Create a fill brush if we don't already have one
                     if (m_statusFillBrush == null)
                     {
                        m_statusFillBrush = CreateFillBrush(statusInfoHolder.FillColor);
                        m_statusFillType = statusInfoHolder.FillColor.m_fillType;
                        m_statusFillGradientFill = statusInfoHolder.FillColor.m_gradientFill;
                     }
                     tmpFillBrush = m_statusFillBrush;

                     drawoptions = (drawoptions | aaDrawOptions.BlinkFill);
                  }
               }

               //
               // LineColor 
               //
               if (lineStyleData != null)
               {
                  bool doesStatusPenNeedBlink = false;
                  if (statusInfoHolder.LineBlinkEnabled)
                  {
                     // A line colour is applied only when blinking is "on" for the configured
                     // speed or when a line colour is enabled. If penSet stays false,
                     // CreateStatusPen falls back to the element's own line colour.
                     if ((m_container.m_slowBlinkSwitch && statusInfoHolder.LineBlinkSpeed == aaBlinkSpeed.Slow) ||
                        (m_container.m_mediumBlinkSwitch && statusInfoHolder.LineBlinkSpeed == aaBlinkSpeed.Medium) ||
                        (m_container.m_fastBlinkSwitch && statusInfoHolder.LineBlinkSpeed == aaBlinkSpeed.Fast))
                     {
                        penSet = true;
                        doesStatusPenNeedBlink = true;
                     }
                     else if (statusInfoHolder.LineColorEnabled)
                     {
                        penSet = true;
                     }
                  }
                  else
                  {
                     if (statusInfoHolder.LineColorEnabled)
                     {
                        penSet = true;
                     }
                  }

                  //Update pen if the corresponding attribute is enabled and has a color
                  if (statusInfoHolder.LineWeightEnabled ||
                     statusInfoHolder.LinePatternEnabled ||
                     statusInfoHolder.LineColorEnabled ||
                     statusInfoHolder.LineBlinkEnabled)
                  {
                     if (penSet && doesStatusPenNeedBlink != false)
                     {
                        if (m_statusBlinkPen == null)
                        {
                           // If no blink colour is set, m_statusBlinkPen stays null, and the pen
                           // returned by reference becomes null.
                           if (statusInfoHolder.LineBlinkColor != null)
                           {
                              m_statusBlinkPen = CreateStatusPen(statusInfoHolder,
                                 lineStyleData, statusInfoHolder.LineBlinkColor);
                           }
                        }
                        pen = m_statusBlinkPen;
                     }
                     else
                     {
                        if (m_statusPen == null)
                        {
                           // A null fill style makes CreateStatusPen copy the element's own line
                           // colour, so only weight or pattern overrides apply.
                           aaFillStyle statusLineFillStyle = penSet ?
                              statusInfoHolder.LineColor : null;

                           m_statusPen = CreateStatusPen(statusInfoHolder,
                              lineStyleData, statusLineFillStyle);
                        }

                        pen = m_statusPen;
                     }
                  }

               }

               //
               // TextColor 
               //
               if (statusInfoHolder.TextBlinkEnabled)
               {
                  if ((m_container.m_fastBlinkSwitch && statusInfoHolder.TextBlinkSpeed == aaBlinkSpeed.Fast) ||
                     (m_container.m_mediumBlinkSwitch && statusInfoHolder.TextBlinkSpeed == aaBlinkSpeed.Medium) ||
                     (m_container.m_slowBlinkSwitch && statusInfoHolder.TextBlinkSpeed == aaBlinkSpeed.Slow))
                  {
                     // blink is turned on and we should blink
                     if (statusInfoHolder.TextBlinkColor != null)
                     {
                        // Create a blink fill brush if we don't already have one
                        if (m_statusBlinkTextBrush == null)
                        {
                           m_statusBlinkTextBrush = CreateTextBrush(statusInfoHolder.TextBlinkColor);
                           m_statusBlinkTextType = statusInfoHolder.TextBlinkColor.m_fillType;
                           m_statusBlinkTextGradientFill = statusInfoHolder.TextBlinkColor.m_gradientFill;
                        }
                        textBrush = m_statusBlinkTextBrush;
                     }
                  }
                  else
                  {
                     // blink is turned on but we shouldn't be blinking. use regular color instead if user specified it;
                     // otherwise, inherit
                     if (statusInfoHolder.TextColor != null && statusInfoHolder.TextColorEnabled)
                     {
                        // Create a text brush if we don't already have one
                        if (m_statusTextBrush == null)
                        {
                           m_statusTextBrush = CreateTextBrush(statusInfoHolder.TextColor);
                           m_statusTextType = statusInfoHolder.TextColor.m_fillType;
                           m_statusTextGradientFill = statusInfoHolder.TextColor.m_gradientFill;
                        }
                        textBrush = m_statusTextBrush;
                     }
                  }
               }
               else
               {
                  // blink is not turned on
                  if (statusInfoHolder.TextColor != null && statusInfoHolder.TextColorEnabled)
                  {
                     // Create a text brush if we don't already have one
                     if (m_statusTextBrush == null)
                     {
                        m_statusTextBrush = CreateTextBrush(statusInfoHolder.TextColor);
                        m_statusTextType = statusInfoHolder.TextColor.m_fillType;
                        m_statusTextGradientFill = statusInfoHolder.TextColor.m_gradientFill;
                     }
                     textBrush = m_statusTextBrush;
                  }
               }

               //
               // CLean up and exit.
               //
               if ((drawoptions & aaDrawOptions.DrawingUnfilledArea) == 0)
               {
                  fillBrush = tmpFillBrush;
               }
            }
         }
         catch (System.SystemException exception)
         {
            Logger.LogError(string.Format
               ("Error: '{0}' failed for the following reason: '{1}'", HierarchicalName, exception.ToString()));
         }
      }

      /// <summary>
      /// Builds a pen from the element's line style, replacing weight and pattern where the status
      /// enables them. The colour comes from p_lineFillStyle, or from the element's line colour
      /// when it is null. The temporary style objects are disposed here, and the returned pen
      /// belongs to the caller.
      /// </summary>
      internal Pen CreateStatusPen(aaStatusInfoHolder p_statusInfoHolder,
         aaLineStyleData lineStyleData, aaFillStyle p_lineFillStyle)
      {
         Pen pen = null;

         aaFillStyle tmpFillStyle = null;

         if (p_lineFillStyle != null)
         {
            tmpFillStyle = p_lineFillStyle.Clone();
         }
         else
         {
            tmpFillStyle = lineStyleData.m_lineStyle.LineColor.Clone();
         }


         if (tmpFillStyle != null)
         {
            int statusWeight = lineStyleData.m_lineStyle.Weight;
            aaLinePattern statusPattern = lineStyleData.m_lineStyle.LinePattern;

            if (p_statusInfoHolder.LineWeightEnabled)
            {
               statusWeight = (int)p_statusInfoHolder.LineWeight;
            }

            if (p_statusInfoHolder.LinePatternEnabled)
            {
               statusPattern = p_statusInfoHolder.LinePattern;
            }

            aaLineStyle statusLineStyle = new aaLineStyle(statusPattern, statusWeight, tmpFillStyle);
            if (statusLineStyle != null)
            {
               pen = CreatePen(statusLineStyle);
               statusLineStyle.Dispose();
               statusLineStyle = null;
            }
            tmpFillStyle.Dispose();
            tmpFillStyle = null;
         }
         
         return pen;
      }

      /// <summary>
      /// Asks the property manager, then the attribute manager, then the animations, and stops at
      /// the first one that handles the request.
      /// </summary>
      internal virtual bool GetExpressionStatus(ref aaExpressionStatus p_aaExpressionStatus, bool p_simple)
      {
         bool functionHasBeenHandled = false;

         if (m_runtimePropertyManager != null)
         {
            functionHasBeenHandled = m_runtimePropertyManager.GetExpressionStatus(ref p_aaExpressionStatus, p_simple,String.Empty, String.Empty, String.Empty);
         }

         if (m_graphicAttributeManager != null && !functionHasBeenHandled)
         {
            functionHasBeenHandled = m_graphicAttributeManager.GetExpressionStatus(ref p_aaExpressionStatus, p_simple, String.Empty, String.Empty, String.Empty);
         }
         if (m_animations != null && !functionHasBeenHandled)
         {
            functionHasBeenHandled = m_animations.GetExpressionStatus(ref p_aaExpressionStatus, p_simple);
         }      
         return functionHasBeenHandled;
      }

      #region Virtual methods

      /// <summary>
      /// Subscribe to the datasource.
      /// </summary>
      /// <param name="p_bUsingGlobalNamespace">Whether or not referring to the object in the model using its global namespace.</param>
      /// <param name="p_dataSource">The Data Source.</param>
      /// <param name="p_mxCallback">Callback to 'subscrbie' connection.</param>
      /// <param name="p_dataSourceID">The datasource ID.</param>
      /// <param name="p_subscribedName">The subscribed name.</param>
      /// <returns>The reference ID.</returns>
      public virtual int Subscribe(bool p_bUsingGlobalNamespace, aaDataSource p_dataSource, IMxCallback p_mxCallback, int p_dataSourceID, out string p_subscribedName)
      {
         // The base class does not subscribe and returns -1 as the reference id. Derived elements
         // override this.
         p_subscribedName = string.Empty;
         int dataSourceReferenceID = -1;

         return dataSourceReferenceID;
      }

      /// <summary>
      /// UnSubscribe to the datasource.
      /// </summary>
      /// <param name="p_dataSource">The Data Source.</param>		
      /// <returns>True for successful unsubscription, false otherwise.</returns>		
      public virtual bool Unsubscribe(aaDataSource p_dataSource)
      {
         bool boolValue = false;

         // Only element-property and custom-property sources are handled. Any other type returns
         // false. If the owning manager is null, this also returns false.
         if (p_dataSource.m_dataSourceType == aaDataSourceType.ElementProperty)
         {
            if (m_runtimePropertyManager != null)
            {
               boolValue = m_runtimePropertyManager.Unsubscribe(ref p_dataSource);
            }
         }

         if (p_dataSource.m_dataSourceType == aaDataSourceType.CustomProperty)
         {
            if (m_graphicAttributeManager != null)
            {
					boolValue = m_graphicAttributeManager.Unsubscribe(ref p_dataSource);
            }
         }

         return boolValue;
      }
     

      /// <summary>
      /// Get the attribute as requested by the user.
      /// </summary>
      /// <param name="p_dataSourceReferenceID">Data Source Reference ID.</param>
      /// <param name="dataSourceType">Type of Datasource.</param>
      /// <param name="p_quality">Returning Quality.</param>
      /// <param name="p_mxStatus">Returning Status.</param>
      /// <param name="p_strDesc">Return the description</param>
      /// <returns>aaData, the value read.</returns>
      public virtual aaData UserGetAttribute(int p_dataSourceReferenceID, aaDataSourceType dataSourceType,
         ref aaQuality p_quality, ref aaDataStatus p_mxStatus, ref string p_strDesc)
      {
         aaData returnsValue = null;

			//Decide if it is a RuntimeProperty or Attribute
			if (dataSourceType == aaDataSourceType.ElementProperty)
			{
				if (m_runtimePropertyManager != null)
				{
					returnsValue = m_runtimePropertyManager.UserGetAttribute(p_dataSourceReferenceID, ref p_quality, ref p_mxStatus, ref p_strDesc);
				}
			}
			//Decide if it is a RuntimeProperty or Attribute
			else if (dataSourceType == aaDataSourceType.CustomProperty)
			{
				if (m_graphicAttributeManager != null)
				{
					returnsValue = m_graphicAttributeManager.UserGetAttribute(p_dataSourceReferenceID, ref p_quality, ref p_mxStatus, ref p_strDesc);
				}
			}

         return returnsValue;
      }
      #endregion

      #region Internal Methods

      /// <summary>
      /// Writes value to the datasource.
      /// </summary>
      /// <param name="p_dataSourceID">Datasource ID to write to.</param>
      /// <param name="p_Value">The value to be written.</param>
      /// <param name="p_quality">Returning Quality.</param>
      /// <param name="p_timestamp">Returning timestamp.</param>
      /// <param name="ge">The graphic element initiating the write.</param>
      /// <param name="elementindex">The element index.</param>
      /// <param name="callback">Callback notified about the write.</param>
      /// <returns>True if the write succeeded, false otherwise.</returns>
      internal virtual bool WriteData(int p_dataSourceID, aaData p_Value, ref aaQuality p_quality, ref DateTime p_timestamp, aaGraphicElement ge, int elementindex, aaSetDataCallback callback)
      {
         // 
         // Check for circular references.
         // 
         if (m_listActiveDataWrites == null)
         {
            m_listActiveDataWrites = new List<int>();
         }

         // Re-entry guard. A write to a data source that is already being written by this element,
         // for example through a chain of references that loops back, is refused and logged
         // instead of recursing.
         if (m_listActiveDataWrites.Contains(p_dataSourceID))
         {
            
            if(m_container != null && m_container.SubscriptionManager != null)
            {
               aaSubscription refObj = m_container.SubscriptionManager.GetDataChangeObject(p_dataSourceID);
               if (refObj != null)
               {
                  Logger.LogWarning(string.Format
                     ("Warning: '{0}' failed in 'WriteData' for the following reason: A circular reference occurred when trying to write {1} {2}.",
                     HierarchicalName, refObj.DataSourceType.ToString(), refObj.DataSourceTag));
               }
            }
            return false;
         }
         m_listActiveDataWrites.Add(p_dataSourceID);

         // check to see if someone else is already handling this write
         bool boolValue = false;
         bool writehandled = false;
         try
         {

            if (m_runtimePropertyManager != null)
            {
               boolValue = m_runtimePropertyManager.WriteData(p_dataSourceID, p_Value, ref p_quality, ge);
            }

            if ((boolValue == false) &&
               (m_graphicAttributeManager != null))
            {
               // The attribute manager is asked only when the property manager did not accept the
               // write. Its writehandled output lets it claim the write even when it reports
               // failure, and that claim stops the fallback to the container below.
               boolValue = m_graphicAttributeManager.WriteData(p_dataSourceID, p_Value, ref p_quality, ge, callback, out writehandled);
            }

            if (!boolValue && !writehandled)
            {
               //last ditch effort - send to container level
               if (m_container != null && m_container.SubscriptionManager != null)
               {
                  // As a last resort, the write is sent to the container's subscription manager.
                  // If this element has no container, it uses its own subscription manager when it
                  // is itself a container.
                  boolValue = m_container.SubscriptionManager.WriteData(RootContainer.UserID, p_dataSourceID, p_Value, ref p_quality, ref p_timestamp, ge, elementindex, callback, out writehandled);
               }
               else
               {
                  aaGraphicContainer contAsContainer = this as aaGraphicContainer;
                  if (contAsContainer != null && contAsContainer.SubscriptionManager != null)
                  {
                     boolValue = contAsContainer.SubscriptionManager.WriteData(RootContainer.UserID, p_dataSourceID, p_Value, ref p_quality, ref p_timestamp, ge, elementindex, callback, out writehandled);
                  }
               }
            }
         }
         catch(System.Exception exception)
         {
            Logger.LogError(string.Format
					("Error: '{0}' failed in 'WriteData' for the following reason: '{1}'", HierarchicalName, exception.ToString()));
				boolValue = false;
         }
         finally
         {
            // Remove the active write after writing to the data source.
            m_listActiveDataWrites.Remove(p_dataSourceID);
         }
         return boolValue;
      }

      #region Mouse Events

      /// <summary>
      /// This method is called when a double click Data is received
      /// </summary>
      /// <param name="parentForm">The parent form of this element.</param>
      /// <param name="e">The EventArgs object that contains the mouse
      /// event data.</param>
      /// <returns>This method does not return any value.</returns>
      public virtual void OnDoubleClick(Form parentForm, EventArgs e)
      {
         if (m_animations != null)
         {
            aaAnimation animation = m_animations[aaAnimationType.ActionScript];
            if ((animation != null) &&
               animation.IsActive)
            {
               if (m_sharedAmbientData != null &&
                  m_sharedAmbientData.BeepOnTouch)
               {
                  MessageBeep(0);
               }
				   animation.OnDoubleClick(m_container, this, parentForm, e);
            }
         }
      }

      /// <summary>
      /// This method is called when a mouse hover Data is received
      /// </summary>
      /// <param name="parentForm">The parent form of this element.</param>
      /// <param name="e">The MouseEventArgs object that contains the mouse
      /// event data.</param>
      /// <returns>This method does not return any value.</returns>
      public virtual void OnMouseHover(Form parentForm, MouseEventArgs e)
      {
         if (m_animations != null)
         {
            aaAnimation animation = m_animations[aaAnimationType.ActionScript];
            if ((animation != null) &&
               animation.IsActive)
            {
               animation.OnMouseHover(m_container, this, parentForm, e);
            }
         }
      }

      /// <summary>
      /// This method is called when a mouse leave Data is received
      /// </summary>
      /// <param name="parentForm">The parent form of this element.</param>
      /// <param name="e">The MouseEventArgs object that contains the mouse
      /// event data.</param>
      /// <returns>This method does not return any value.</returns>
      public virtual void OnMouseLeave(Form parentForm, MouseEventArgs e)
      {
         if (m_animations != null)
         {
            aaAnimation animation = m_animations[aaAnimationType.ActionScript];
            if ((animation != null) &&
               animation.IsActive)
            {
               animation.OnMouseLeave(m_container, this, parentForm, e);
            }
         }
      }

      /// <summary>
      /// This method is called when a mouse move Data is received
      /// </summary>
      /// <param name="parentForm">The parent form of this element.</param>
      /// <param name="e">The MouseEventArgs object that contains the mouse
      /// event data.</param>
      /// <returns>True if the element needs to be invalidated, false otherwise.</returns>
      public virtual bool OnMouseMove(Form parentForm, MouseEventArgs e)
      {
         if (m_animations == null)
         {
            return false;
         }
         else
         {
            bool invalidateElement = false;

            foreach (aaAnimation animation in m_animations.ValueArray)
            {
               // Slider drags are followed only after a mouse down has set m_wantsMouseDownEvents.
               // OnMouseUp clears it.
               if ((animation != null) &&
                  animation.IsActive &&
                  m_wantsMouseDownEvents)
               {
                  aaAnimationType animationType = animation.Type;

                  if (animationType == aaAnimationType.HorizontalSlider ||
                     animationType == aaAnimationType.VerticalSlider)
                  {
                     invalidateElement = animation.OnMouseMove(m_container, this,
                        parentForm, e);
                  }

                  if (invalidateElement)
                  {
                     Invalidate();
                  }
               }
            }

            return invalidateElement;
         }
      }

      /// <summary>
      /// This method is called when a mouse up Data is received
      /// </summary>
      /// <param name="parentForm">The parent form of this element.</param>
      /// <param name="e">The MouseEventArgs object that contains the mouse
      /// event data.</param>
      /// <returns>This method does not return any value.</returns>
      public virtual void OnMouseUp(Form parentForm, MouseEventArgs e)
      {
         // This is cleared first so slider mouse-move tracking stops even if no animation handles
         // the release.
         m_wantsMouseDownEvents = false;

         if (m_animations != null)
         {
            aaAnimation animation = null;
            int count = m_animations.Count;

            foreach (aaAnimation animationTmp in m_animations.ValueArray)
            {
               if ((animationTmp != null) &&
                  animationTmp.IsActive)
               {
                  aaAnimationType animationType = animationTmp.Type;

                  if (animationType == aaAnimationType.HorizontalSlider ||
                     animationType == aaAnimationType.VerticalSlider)
                  {
                     //if slider animation reset cursor to the default one
                     System.Windows.Forms.Cursor.Current = Cursors.Default;
                     if (m_container.Host != null)
                     {
                        // Copies the restored default cursor onto the host control so it stays
                        // after the slider drag ends.
                        m_container.Host.Cursor = new System.Windows.Forms.Cursor(System.Windows.Forms.Cursor.Current.Handle);
                     }
                     animationTmp.OnMouseUp(m_container, this, parentForm, e);

                     aaSliderAnimationBase sliderAnimation = (aaSliderAnimationBase)animationTmp;
                     if (m_container.Host != null &&
                        sliderAnimation.ShowToolTip)
                     {
                        // Removes the tooltip that OnMouseDown added to the host for sliders that
                        // show one.
                        m_container.Host.Controls.Remove(m_toolTip);
                     }

                  }
                  else if (animationTmp.SupportsMouseEvents)
                  {
                     //ignore actionscript animation
                     //the onmouseup will be called at the end on the actionscript.
                     if (animationType != aaAnimationType.ActionScript)
                     {
                        animationTmp.OnMouseUp(m_container, this, parentForm, e);
                     }
                     else
                     {
                        animation = animationTmp;
                     }
                  }
               }
            }
            
            if (null != animation)
            {
               //calling mouseouse last so meths in action script work
               animation.OnMouseUp(m_container, this, parentForm, e);
            }
         }
      }

      /// <summary>
      /// This method is called when a mouse down Data is received
      /// </summary>
      /// <param name="parentForm">The parent form of this element.</param>
      /// <param name="e">The MouseEventArgs object that contains the mouse
      /// event data.</param>
      /// <returns>True if the element needs to be invalidated, false otherwise.</returns>
      public virtual bool OnMouseDown(Form parentForm, MouseEventArgs e)
      {
         bool invalidateElement = false;
         bool isHSlider = false;
         bool isVSlider = false;

         aaAnimation hSliderAnimation = null;
         aaAnimation vSliderAnimation = null;
         aaAnimation actionScriptAnimation = null;
         aaAnimation showSymbolAnimation = null;
         aaAnimation hideSymbolAnimation = null;

         if (m_animations != null)
         {
            int count = m_animations.Count;
            foreach (aaAnimation animation in m_animations.ValueArray)
            {
               aaAnimationType animationType;

               if ((animation != null) &&
                  animation.IsActive)
               {
                  animationType = animation.Type;
                  if (animationType == aaAnimationType.HorizontalSlider)
                  {
                     isHSlider = true;
                     hSliderAnimation = animation;
                  }
                  else if (animationType == aaAnimationType.VerticalSlider)
                  {
                     isVSlider = true;
                     vSliderAnimation = animation;
                  }
                  else if (animationType == aaAnimationType.ActionScript)
                  {
                     actionScriptAnimation = animation;
                  }
                  else if (animationType == aaAnimationType.ShowSymbol)
                  {
                     showSymbolAnimation = animation;
                  }
                  else if (animationType == aaAnimationType.HideSymbol)
                  {
                     hideSymbolAnimation = animation;
                  }
                  else if (animation.SupportsMouseEvents)
                  {
                     if (m_sharedAmbientData != null &&
                        m_sharedAmbientData.BeepOnTouch)
                     {
                        MessageBeep(0);
                     }

                     invalidateElement = animation.OnMouseDown(m_container,
                        this, parentForm, e);
                     if (invalidateElement)
                     {
                        m_state = aaState.Down;
                        m_wantsMouseDownEvents = animation.SupportsMouseDownEvents;

                        Invalidate();
                     }
                     
                  }
               }
            }

            // After the loop, the handlers run in a fixed order: action script, show symbol, hide
            // symbol, vertical slider, horizontal slider. Each call overwrites invalidateElement,
            // so the return value reflects only the last handler that was called.
            if (actionScriptAnimation != null && actionScriptAnimation.SupportsMouseEvents)
            {
               if (m_sharedAmbientData != null &&
                  m_sharedAmbientData.BeepOnTouch)
               {
                  MessageBeep(0);
               }

               invalidateElement = actionScriptAnimation.OnMouseDown(m_container, this, parentForm, e);
               if (invalidateElement)
               {
                  m_state = aaState.Down;
                  m_wantsMouseDownEvents = actionScriptAnimation.SupportsMouseDownEvents;

                  Invalidate();
               }
            }

            if (showSymbolAnimation != null && showSymbolAnimation.SupportsMouseEvents)
            {
               if (m_sharedAmbientData != null &&
                  m_sharedAmbientData.BeepOnTouch)
               {
                  MessageBeep(0);
               }

               invalidateElement = showSymbolAnimation.OnMouseDown(m_container, this, parentForm, e);
               if (invalidateElement)
               {
                  m_state = aaState.Down;
                  m_wantsMouseDownEvents = showSymbolAnimation.SupportsMouseDownEvents;

                  Invalidate();
               }

            }

            if (hideSymbolAnimation != null && hideSymbolAnimation.SupportsMouseEvents)
            {
               if (m_sharedAmbientData != null &&
                  m_sharedAmbientData.BeepOnTouch)
               {
                  MessageBeep(0);
               }

               invalidateElement = hideSymbolAnimation.OnMouseDown(m_container, this, parentForm, e);
               if (invalidateElement)
               {
                  m_state = aaState.Down;
                  m_wantsMouseDownEvents = hideSymbolAnimation.SupportsMouseDownEvents;

                  Invalidate();
               }

            }

            if (vSliderAnimation != null && vSliderAnimation.SupportsMouseEvents)
            {
               if (m_sharedAmbientData != null &&
                  m_sharedAmbientData.BeepOnTouch)
               {
                  MessageBeep(0);
               }

               invalidateElement = vSliderAnimation.OnMouseDown(m_container, this, parentForm, e);
               if (invalidateElement)
               {
                  m_state = aaState.Down;
                  m_wantsMouseDownEvents = vSliderAnimation.SupportsMouseDownEvents;

                  Invalidate();
               }
            }

            if (hSliderAnimation != null && hSliderAnimation.SupportsMouseEvents)
            {
               if (m_sharedAmbientData != null &&
                  m_sharedAmbientData.BeepOnTouch)
               {
                  MessageBeep(0);
               }

               invalidateElement = hSliderAnimation.OnMouseDown(m_container, this, parentForm, e);
               if (invalidateElement)
               {
                  m_state = aaState.Down;
                  m_wantsMouseDownEvents = hSliderAnimation.SupportsMouseDownEvents;

                  Invalidate();
               }
            }

            #region Horizontal and Vertical Slider

            // One tooltip window is created lazily and shared by both slider directions.
            if (m_toolTip == null)
            {
               if (isHSlider || isVSlider)
               {
                  m_toolTip = new aaToolTipWindow();
               }
            }

            // An element with both slider directions uses the two-axis move cursor and shares one
            // tooltip.
            if (isHSlider && isVSlider)
            {
               if (m_container.Host != null)
               {
                  System.Windows.Forms.Cursor.Current = Cursors.NoMove2D;
               }

               aaSliderAnimationBase hSanimation = (aaSliderAnimationBase)hSliderAnimation;
               aaSliderAnimationBase vSanimation = (aaSliderAnimationBase)vSliderAnimation;
               if (hSanimation.ShowToolTip || vSanimation.ShowToolTip)
               {
                  hSanimation.ToolTip = m_toolTip;
                  vSanimation.ToolTip = m_toolTip;
                  if (m_container.Host != null)
                  {
                     m_container.Host.Controls.Add(m_toolTip);
                  }
               }
            }
            else if (isHSlider)
            {
               aaSliderAnimationBase hSanimation = (aaSliderAnimationBase)hSliderAnimation;
               if (hSanimation.ShowToolTip)
               {
                  hSanimation.ToolTip = m_toolTip;
                  if (m_container.Host != null)
                  {
                     m_container.Host.Controls.Add(m_toolTip);
                  }
               }

               if (m_container.Host != null)
               {
                  System.Windows.Forms.Cursor.Current = Cursors.NoMoveHoriz;
               }
            }
            else if (isVSlider)
            {
               aaSliderAnimationBase vSanimation = (aaSliderAnimationBase)vSliderAnimation;
               if (vSanimation.ShowToolTip)
               {
                  vSanimation.ToolTip = m_toolTip;
                  if (m_container.Host != null)
                  {
                     m_container.Host.Controls.Add(m_toolTip);
                  }
               }

               if (m_container.Host != null)
               {
                  System.Windows.Forms.Cursor.Current = Cursors.NoMoveVert;
               }
            }

            if (isHSlider || isVSlider)
            {
               if (m_container.Host != null)
               {
                  // Cursor.Current is reset on the next message, so the host's Cursor is also set
                  // to keep the slider cursor while dragging.
                  m_container.Host.Cursor = new System.Windows.Forms.Cursor(System.Windows.Forms.Cursor.Current.Handle);
               }
            }
            #endregion

         }
         return invalidateElement;
      }

      #endregion

      [Browsable(false)]
      internal aaAnimationType GetPrimaryAnimationType(out aaUserInputAnimation userinputanim)
      {
         aaAnimationType primaryAnimation = aaAnimationType.None;
         userinputanim = null;
         if (m_animations != null)
         {
            int count = m_animations.Count;
            foreach (aaAnimation animation in m_animations.ValueArray)
            {
               if ((animation != null) &&
                  animation.IsActive)
               {
                  if (animation.SupportsMouseEvents)
                  {
                     // The types of all active mouse-capable animations are combined with OR. If
                     // more than one user-input animation exists, userinputanim holds the last
                     // one.
                     primaryAnimation |= animation.Type;
                  }
                  if (animation is aaUserInputAnimation)
                  {
                     userinputanim = animation as aaUserInputAnimation;
                  }
               }
            }
         }
         return primaryAnimation;
      }

      /// <summary>
      /// Add a shortcut element to the owning container.
      /// </summary>
      /// <param name="p_shortcut">The shortcut key.</param>
      public virtual void AddShortcut(Keys p_shortcut)
      {
         if (m_owningContainer != null)
         {
            m_owningContainer.ContainerAddShortcut(p_shortcut, this);
         }
      }

      /// <summary>
      /// Remove a shortcut element from the owning container.
      /// </summary>
      /// <param name="p_shortcut">The shortcut key.</param>
      public virtual void RemoveShortcut(Keys p_shortcut)
      {
         if (m_owningContainer != null)
         {
            m_owningContainer.ContainerRemoveShortcut(p_shortcut,this);
         }
      }


      /// <summary>
      /// Test whether or not this graphic element should process shortcuts.
      /// </summary>
      /// <returns>True if the graphic element is NOT an icon.</returns>
      public virtual bool ShouldProcessShortcut()
      {
         return IsUIActive();
      }

      /// <summary>
      /// An element is inactive when any embedded container above it, up to the first container
      /// that is not embedded, is treated as an icon. With no owning container, it is active.
      /// </summary>
      internal bool IsUIActive()
      {
         bool isUIActive = true;

         // determine if this element is on any icons
         for (aaGraphicContainer cont = m_owningContainer;
               cont != null && cont is aaEmbeddedContainerElement;
               cont = cont.m_owningContainer)
         {
            aaEmbeddedContainerElement contAsElem = cont as aaEmbeddedContainerElement;
            if (contAsElem != null && contAsElem.TreatAsIcon)
            {
               isUIActive = false;
               break;
            }
         }

         return isUIActive;
      }

      #region keyboard
      /// <summary>
      /// This method is called when a key down event is received
      /// </summary>
      /// <param name="parentForm">The parent form of this element.</param>
      /// <param name="e">The KeyEventArgs object that contains the key
      /// event data.</param>
      /// <returns>True if the element needs to be invalidated, false otherwise.</returns>
      public virtual bool OnKeyDown(Form parentForm, KeyEventArgs e)
      {
         bool invalidateElement = false;

         if (m_animations != null)
         {
            int count = m_animations.Count;
            aaAnimation actionScriptAnimation = null;
            aaAnimation showSymbolAnimation = null;
            aaAnimation hideSymbolAnimation = null;

            foreach (aaAnimation animation in m_animations.ValueArray)
            {
               if ((animation != null) &&
                  animation.IsActive)
               {
                  aaAnimationType animationType = animation.Type;

                  if (animation.SupportsKeyboardEvents)
                  {
                     if (animationType == aaAnimationType.ActionScript)
                     {
                        actionScriptAnimation = animation;
                     }
                     else if (animationType == aaAnimationType.ShowSymbol)
                     {
                        showSymbolAnimation = animation;
                     }
                     else if (animationType == aaAnimationType.HideSymbol)
                     {
                        hideSymbolAnimation = animation;
                     }
                     else
                     {
                        if (m_sharedAmbientData != null &&
                           m_sharedAmbientData.BeepOnTouch)
                        {
                           MessageBeep(0);
                        }
                        invalidateElement = animation.OnKeyDown(m_container,
                           this, parentForm, e);
                     }

                  }
               }
            }

            // The same fixed order applies here: action script, then show symbol, then hide
            // symbol, after all other keyboard-capable animations. Each call overwrites
            // invalidateElement, so only the last result is returned.
            if (actionScriptAnimation != null)
            {
               if (m_sharedAmbientData != null &&
                  m_sharedAmbientData.BeepOnTouch)
               {
                  MessageBeep(0);
               }
               invalidateElement = actionScriptAnimation.OnKeyDown(m_container,
                  this, parentForm, e);
            }

            if (showSymbolAnimation != null)
            {
               if (m_sharedAmbientData != null &&
                  m_sharedAmbientData.BeepOnTouch)
               {
                  MessageBeep(0);
               }
               invalidateElement = showSymbolAnimation.OnKeyDown(m_container,
                  this, parentForm, e);
            }

            if (hideSymbolAnimation != null)
            {

               if (m_sharedAmbientData != null &&
                  m_sharedAmbientData.BeepOnTouch)
               {
                  MessageBeep(0);
               }
               invalidateElement = hideSymbolAnimation.OnKeyDown(m_container,
                  this, parentForm, e);
            }
         }
         return invalidateElement;
      }

      /// <summary>
      /// This method is called when a key up event is received
      /// </summary>
      /// <param name="parentForm">The parent form of this element.</param>
      /// <param name="e">The KeyEventArgs object that contains the key
      /// event data.</param>
      /// <returns>True if the element needs to be invalidated, false otherwise.</returns>
      public virtual bool OnKeyUp(Form parentForm, KeyEventArgs e)
      {
         bool invalidateElement = false;

         if (m_animations != null)
         {
            invalidateElement = m_animations.OnKeyUp(parentForm, e);
         }

         return invalidateElement;
      }

      #endregion keboard

      /// <summary>
      /// This method determines if the element can have the focus.
      /// </summary>
      /// <returns>True if the element can have the focus, false otherwise</returns>
      public virtual bool CanHaveFocus()
      {
         bool hasFocus = false;

         if (m_animations != null)
         {
            // Focus depends only on the animations supporting mouse events. With no animations,
            // the element cannot take focus.
            return m_animations.SupportsMouseEvents;
         }

         return hasFocus;
      }


      /// <summary>
      /// Request the owning container to invalidate the region occupied
      /// by this element.
      /// </summary>
      public virtual void Invalidate()
      {
         if(m_container == null || m_container.IsInvalidateSuspended)
         {
            return;
         }
         m_container.InvalidateRect(ref m_invalidateRect);
      }

      public virtual string GetTooltipText(MouseEventArgs mouseEventArgs)
      {
         // An active tooltip animation gives the element its tooltip; otherwise the status text.
         aaTooltipAnimation tooltip = m_animations != null ? m_animations[aaAnimationType.Tooltip] as aaTooltipAnimation : null;
         if (tooltip != null && tooltip.IsActive && tooltip.TooltipText.Length > 0)
         {
            return tooltip.TooltipText;
         }
         return GetTooltipText_Internal(mouseEventArgs); 
      }
      #endregion
   }

}
