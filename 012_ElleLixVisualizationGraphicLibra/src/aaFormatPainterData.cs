/*
 * Copies formatting from one graphic element and applies it to others. The formatting covers fill
 * and unfilled styles, fill geometry, line style and caps, text style, font, alignment, word wrap,
 * transparency and, for calendar controls, three colors. GetFormatPainterDataFromGraphic first
 * releases the style objects it already holds, then clones the source's styles so this holder owns
 * its own copies. ApplyFormatPainterDataToGraphic clones each held style again for every target,
 * so no two targets share a style object. Owned styles are freed only by Dispose; the finalizer
 * just logs that Dispose was not called.
 */
namespace ElleLix.Visualization.GraphicLibrary
{
   using System;
   using System.Drawing;

   /// <summary>
   /// aaFormatPainter holds format data for transfer
   /// </summary>
   public class aaFormatPainterData
   {
      #region Instance Data
      /// <summary>
      /// Fill and unfilled styles are applied only as a pair: if either is null,
      /// ApplyFormatPainterDataToGraphic leaves the target's whole fill untouched.
      /// </summary>
      private aaFillStyle m_fillStyle;
      private aaFillStyle m_unfillStyle;
      private aaLineStyle m_lineStyle;
      private aaFillStyle m_textStyle;
      private aaFont m_font;
      private int m_transparency;
      private aaFillBehavior m_fillBehavior;
      /// <summary>
      /// Both percentages start at 100, so a holder that never captured fill data describes a
      /// complete fill.
      /// </summary>
      private float m_verticalPercentFill = 100;
      private float m_horizontalPercentFill = 100;
      private aaVerticalDirection m_verticalDirection;
      private aaHorizontalDirection m_horizontalDirection;
      private aaFillOrientation m_fillOrientation = aaFillOrientation.RelativeToGraphic;
      private bool m_wordWrap;
      private aaLineCapType m_startCap;
      private aaLineCapType m_endCap;
      private aaTextAlignment m_textAlignment = aaTextAlignment.Centers;
      /// <summary>
      /// Color.Empty marks a calendar color that was never captured, and
      /// ApplyFormatPainterDataToGraphic skips Empty colors, so those target colors stay as they
      /// were.
      /// </summary>
      protected Color m_ccTrailingTextColor = Color.Empty;
      protected Color m_ccTitleFillColor = Color.Empty;
      protected Color m_ccTitleTextColor = Color.Empty;
      #endregion

      #region Construction and Destruction

      /// <summary>
      /// Constuctor
      /// </summary>
      public aaFormatPainterData()
      {
      }


      /// <summary>
      /// Copy Constructor
      /// </summary>
      public aaFormatPainterData(aaFormatPainterData formatPainterData)
      {
         // A null source gives a holder with the field defaults: 100 percent fills,
         // RelativeToGraphic orientation and Centers alignment.
         if (formatPainterData != null)
         {
            // Style objects are cloned rather than shared, so the copy and the source can each be
            // disposed without affecting the other.
            if (formatPainterData.m_fillStyle != null)
               m_fillStyle = formatPainterData.m_fillStyle.Clone();

            if (formatPainterData.m_unfillStyle != null)
               m_unfillStyle = formatPainterData.m_unfillStyle.Clone();

            if (formatPainterData.m_lineStyle != null)
               m_lineStyle = formatPainterData.m_lineStyle.Clone();

            if (formatPainterData.m_textStyle != null)
               m_textStyle = formatPainterData.m_textStyle.Clone();

            if (formatPainterData.m_font != null)
               m_font = formatPainterData.m_font.Clone();

            // The remaining fields are enums, numbers, bools and colors, so plain assignment
            // copies them.
            m_transparency = formatPainterData.m_transparency;
            m_fillBehavior = formatPainterData.m_fillBehavior;
            m_verticalPercentFill = formatPainterData.m_verticalPercentFill;
            m_horizontalPercentFill = formatPainterData.m_horizontalPercentFill;
            m_verticalDirection = formatPainterData.m_verticalDirection;
            m_horizontalDirection = formatPainterData.m_horizontalDirection;
            m_fillOrientation = formatPainterData.m_fillOrientation;
            m_wordWrap = formatPainterData.m_wordWrap;
            m_startCap = formatPainterData.m_startCap;
            m_endCap = formatPainterData.m_endCap;
            m_textAlignment = formatPainterData.m_textAlignment;
            m_ccTitleFillColor = formatPainterData.m_ccTitleFillColor;
            m_ccTitleTextColor = formatPainterData.m_ccTitleTextColor;
            m_ccTrailingTextColor = formatPainterData.m_ccTrailingTextColor;
         }
      }

      #region Destructor
      /// <summary>
      /// Destructor.
      /// </summary>
      ~aaFormatPainterData()
      {
         // This runs only when Dispose was never called, because Dispose suppresses finalization.
         // It only logs and does not release the styles.
         aaVisLogger.LogDisposeError(GetType());
      }

      /// <summary>
      /// Each owned style is disposed and its field set to null, so a second call, or a later
      /// capture, does not dispose the same object twice.
      /// </summary>
      private void InternalDispose()
      {
         if (m_fillStyle != null)
         {
            m_fillStyle.Dispose();
            m_fillStyle = null;
         }

         if (m_unfillStyle != null)
         {
            m_unfillStyle.Dispose();
            m_unfillStyle = null;
         }

         if (m_lineStyle != null)
         {
            m_lineStyle.Dispose();
            m_lineStyle = null;
         }

         if (m_textStyle != null)
         {
            m_textStyle.Dispose();
            m_textStyle = null;
         }

         if (m_font != null)
         {
            m_font.Dispose();
            m_font = null;
         }
      }

      /// <summary>
      /// Dispose this object and do not wait for the garbage collector to
      /// reap this object.
      /// </summary>
      public void Dispose()
      {
         // Owned styles are released before finalization is suppressed, so the finalizer's log
         // entry is skipped only after cleanup has run.
         InternalDispose();
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Clone this aaFormatPainterData and return a new object.
      /// </summary>
      /// <remarks>
      /// This clone method performs a "deep" cloning of the item.
      /// </remarks>
      /// <returns>
      /// aaFormatPainterData object, or null if cloning fails.
      /// </returns>
      public aaFormatPainterData Clone()
      {
         // Stays null if the copy constructor throws, so callers must check the result for null.
         aaFormatPainterData formatPainterDataClone = null;
         try
         {
            formatPainterDataClone = new aaFormatPainterData(this);
         }
         catch (Exception e)
         {
            System.Diagnostics.Debug.Assert(false, "aaFormatPainterData.Clone failed to clone");
            ElleLix.Diagnostics.Logger.LogError(GetType().FullName + "(" + e.GetType().Name + "): Failed to clone aaFormatPainterData");
         }

         return formatPainterDataClone;
      }

      #endregion

      #region Get Data from Graphic
      /// <summary>
      /// Replaces this holder's captured format with the formatting of ge; a null ge leaves
      /// everything unchanged.
      /// </summary>
      public void GetFormatPainterDataFromGraphic(aaGraphicElement ge)
      {
         if (ge != null)
         {
            // Only the owned style objects are cleared here. Plain fields keep their earlier
            // values whenever this source lacks the matching data.
            InternalDispose();
            // Groups are skipped for fill, line and text, so a group source contributes only its
            // transparency.
            if ((ge.m_fillStyleData != null) &&
               (ge.Type != aaGraphicElementType.Group))
            {
               if (ge.m_fillStyleData.FillStyle != null)
                  m_fillStyle = ge.m_fillStyleData.FillStyle.Clone();

               if (ge.m_fillStyleData.UnfilledStyle != null)
                  m_unfillStyle = ge.m_fillStyleData.UnfilledStyle.Clone();

               m_fillBehavior = ge.m_fillStyleData.FillBehavior;
               m_verticalPercentFill = ge.m_fillStyleData.VerticalPercentFill;
               m_horizontalPercentFill = ge.m_fillStyleData.HorizontalPercentFill;
               m_verticalDirection = ge.m_fillStyleData.VerticalDirection;
               m_horizontalDirection = ge.m_fillStyleData.HorizontalDirection;
               m_fillOrientation = ge.m_fillStyleData.FillOrientation;
            }


            // Buttons also contribute no line style or caps.
            if ((ge.Type != aaGraphicElementType.Button) &&
                (ge.Type != aaGraphicElementType.Group) &&
                (ge.m_lineStyleData != null))
            {
               aaLineStyle lineStyle = ge.m_lineStyleData.LineStyle;
               if (lineStyle != null)
                  m_lineStyle = lineStyle.Clone();

               // Caps are read only from sources with line ends; otherwise the previously held
               // caps remain.
               if (ge.m_lineStyleData.HasLineEnds)
               {
                  m_startCap = ge.m_lineStyleData.StartCap;
                  m_endCap = ge.m_lineStyleData.EndCap;
               }
            }

            // Read through the TextStyleData property, while ApplyFormatPainterDataToGraphic
            // writes through the m_textStyleData field.
            aaTextStyleData textStyleData = ge.TextStyleData;

            if ((textStyleData != null) &&
               (ge.Type != aaGraphicElementType.Group))
            {
               aaFillStyle textStyle = textStyleData.TextStyle;
               if (textStyle != null)
                  m_textStyle = textStyle.Clone();

               aaFont font = textStyleData.Font;
               if (font != null)
                  m_font = font.Clone();

               m_textAlignment = textStyleData.Alignment;
               m_wordWrap = textStyleData.WordWrap;
            }

            // The calendar colors are captured only from calendar controls. Any other source
            // leaves the three color fields as they were.
            if ((ge as ElleLix.Visualization.GraphicLibrary.CommonControls.aaCalendarControl) != null)
            {
               ElleLix.Visualization.GraphicLibrary.CommonControls.aaCalendarControl calendarControl;
               calendarControl = (ge as ElleLix.Visualization.GraphicLibrary.CommonControls.aaCalendarControl);
               if (calendarControl != null)
               {
                  m_ccTitleFillColor = calendarControl.TitleFillColor;
                  m_ccTitleTextColor = calendarControl.TitleTextColor;
                  m_ccTrailingTextColor = calendarControl.TrailingTextColor;
               }
            }
            // Transparency is taken from every non-null element, groups and buttons included.
            m_transparency = ge.Transparency;
         }
      }
      #endregion

      #region Apply the Format Painter Data to a Graphic
      /// <summary>
      /// Changes the element that ge refers to; the reference itself is never reassigned.
      /// </summary>
      public void ApplyFormatPainterDataToGraphic(ref aaGraphicElement ge)
      {
         if (ge != null)
         {
            if ((ge.m_fillStyleData != null) &&
                 (ge.Type != aaGraphicElementType.Group))
            {
               // For example, a holder that captured a fill style but no unfilled style leaves the
               // target's fill behavior, percentages, directions and orientation unchanged.
               if (m_unfillStyle != null && m_fillStyle != null)
               {
                  ge.m_fillStyleData.FillStyle = m_fillStyle.Clone();
                  ge.m_fillStyleData.UnfilledStyle = m_unfillStyle.Clone();
                  ge.m_fillStyleData.FillBehavior = m_fillBehavior;
                  ge.m_fillStyleData.HorizontalDirection = m_horizontalDirection;
                  ge.m_fillStyleData.VerticalDirection = m_verticalDirection;
                  ge.m_fillStyleData.HorizontalPercentFill = m_horizontalPercentFill;
                  ge.m_fillStyleData.VerticalPercentFill = m_verticalPercentFill;
                  ge.m_fillStyleData.FillOrientation = m_fillOrientation;
               }
            }
            // The line style is applied only if one was captured. Caps are written only when the
            // target itself has line ends, whatever the source had.
            if ((ge.m_lineStyleData != null) &&
               (m_lineStyle != null) &&
               (ge.Type != aaGraphicElementType.Group))
            {
               ge.m_lineStyleData.LineStyle = m_lineStyle.Clone();
               if (ge.m_lineStyleData.HasLineEnds)
               {
                  ge.m_lineStyleData.StartCap = m_startCap;
                  ge.m_lineStyleData.EndCap = m_endCap;
               }
            }
            // Text style and font are applied one by one when present. Word wrap and alignment are
            // always written when the target has text data, so a holder that captured no text
            // applies false and Centers.
            if ((ge.m_textStyleData != null) &&
               (ge.Type != aaGraphicElementType.Group))
            {
               if (m_textStyle != null)
                  ge.m_textStyleData.TextStyle = m_textStyle.Clone();
               if (m_font != null)
                  ge.m_textStyleData.Font = m_font.Clone();
               ge.m_textStyleData.WordWrap = m_wordWrap;
               ge.m_textStyleData.Alignment = m_textAlignment;
            }

            if ((ge as ElleLix.Visualization.GraphicLibrary.CommonControls.aaCalendarControl) != null)
            {
               ElleLix.Visualization.GraphicLibrary.CommonControls.aaCalendarControl calendarControl;
               calendarControl = (ge as ElleLix.Visualization.GraphicLibrary.CommonControls.aaCalendarControl);
               if (calendarControl != null)
               {
                  // Comparing with Color.Empty keeps colors that were never captured from
                  // overwriting the target's existing calendar colors.
                  if (m_ccTitleFillColor != Color.Empty)
                     calendarControl.TitleFillColor = m_ccTitleFillColor;
                  if (m_ccTitleTextColor != Color.Empty)
                     calendarControl.TitleTextColor = m_ccTitleTextColor;
                  if (m_ccTrailingTextColor != Color.Empty)
                     calendarControl.TrailingTextColor = m_ccTrailingTextColor;
               }
            }
            
            // Transparency is always applied. The element is then invalidated so it redraws with
            // the new format.
            ge.Transparency = m_transparency;
            ge.Invalidate();
            // Marks the owning container as modified, so the change is recorded; elements without
            // a container skip this step.
            if (ge.m_container != null)
               ge.m_container.IsModified = true;
         }
      } 
      #endregion

      #endregion
   }
}
