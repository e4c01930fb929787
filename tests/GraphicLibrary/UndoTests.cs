/*
 * Tests for the symbol container's undo manager. Most tests follow one pattern: change a graphic,
 * register an undo unit with UndoManager.Add, then call Undo and Redo and check the state after
 * each. Some units are built before the change so they can capture the old state. Others are built
 * after it because they read the old values back. The substitution tests save symbols into a
 * temporary folder and embed them through a host built on that folder. The last test drives a bare
 * aaUndoManager with a self-reversing unit, and its static counter is the only state shared
 * between tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using ElleLix.Visualization.GraphicLibrary;
using Xunit;

namespace Tests.GraphicLibrary
{
    /// <summary>Undo and redo through a design-mode container's undo manager.</summary>
    public class UndoTests
    {
        /// <summary>
        /// Three rectangles are added so that r sits at index 1 with a neighbour on each side. An
        /// undo that appends r at the end would then fail the index check after Redo.
        /// </summary>
        [Fact]
        public void UndoOfAnAddRemovesTheElementAndRedoPutsItBackAtItsIndex()
        {
            var s = new aaSymbolGraphicContainer();
            s.AddRectangle(0, 0, 5, 5);
            var r = s.AddRectangle(10, 10, 100, 50);
            s.AddRectangle(20, 20, 5, 5);
            // Index 1 is recorded: the rectangle must come back between the other two.
            Assert.True(s.UndoManager.Add(new aaAddCommand(new List<aaGraphicElement> { r }, null, "Add")));

            // IndexOf returning -1 shows that this same instance has left the container. Redo must
            // then put this very object back, not a copy.
            Assert.True(s.UndoManager.Undo());
            Assert.Equal(2, s.Count);
            Assert.Equal(-1, s.IndexOf(r));

            Assert.True(s.UndoManager.Redo());
            Assert.Equal(3, s.Count);
            Assert.Equal(1, s.IndexOf(r));
        }

        /// <summary>
        /// Four rectangles are placed at x = 0, 10, 20, 30. Two of them, at indices 1 and 3, are
        /// deleted and must each return to their own slot.
        /// </summary>
        [Fact]
        public void UndoOfADeletePutsBothElementsBackAtTheirIndices()
        {
            var s = new aaSymbolGraphicContainer();
            var e = new List<aaGraphicElement>();
            for (int i = 0; i < 4; i++)
            {
                e.Add(s.AddRectangle(10 * i, 0, 5, 5));
            }
            var deleted = new List<aaGraphicElement> { e[1], e[3] };
            // The command is built while e[1] and e[3] still stand at indices 1 and 3. Once e[1]
            // is removed, e[3] drops to index 2, so capturing the indices after the removals would
            // give the wrong slots.
            var command = new aaDeleteCommand(deleted, null, "Delete");
            s.RemoveGraphicElement(e[1]);
            s.RemoveGraphicElement(e[3]);
            // The test does the removal itself and only then registers the unit. In the Toggle
            // test, Add does not run the unit, so here it only records it.
            s.UndoManager.Add(command);

            s.UndoManager.Undo();

            Assert.Equal(4, s.Count);
            Assert.Equal(1, s.IndexOf(e[1]));
            Assert.Equal(3, s.IndexOf(e[3]));
            // After the only unit is undone the undo stack is empty and its reverse waits on the
            // redo stack.
            Assert.False(s.UndoManager.CanUndo);
            Assert.True(s.UndoManager.CanRedo);
        }

        /// <summary>
        /// A delete command made from a null selection service has nothing to restore. Undo still
        /// reports success and the single rectangle stays where it is.
        /// </summary>
        [Fact]
        public void ADeleteWithoutASelectionUndoesToNothing_AndOneHoldingANullDisposes()
        {
            var s = new aaSymbolGraphicContainer();
            s.AddRectangle(0, 0, 5, 5);
            s.UndoManager.Add(new aaDeleteCommand((ISelectionService)null, "Delete"));
            Assert.True(s.UndoManager.Undo());
            Assert.Equal(1, s.Count);

            aaGraphicElement kept = s[0];
            // The list mixes a null with a live element. The test passes as long as Dispose gets
            // past the null entry without throwing.
            new aaDeleteCommand(new List<aaGraphicElement> { null, kept }, null, "Delete").Dispose();
        }

        /// <summary>The editor's selection, which grouping commands update.</summary>
        private class Selection : ISelectionService
        {
            /// <summary>
            /// The selection starts as an empty array, so PrimarySelection is null and
            /// SelectionCount is 0 until something is selected.
            /// </summary>
            private object[] m_selected = new object[0];
            public object PrimarySelection { get { return m_selected.Length > 0 ? m_selected[0] : null; } }
            public int SelectionCount { get { return m_selected.Length; } }
            /// <summary>
            /// The event accessors keep no handlers, so selection changes notify nobody.
            /// </summary>
            public event EventHandler SelectionChanged { add { } remove { } }
            public event EventHandler SelectionChanging { add { } remove { } }
            public bool GetComponentSelected(object component) { return Array.IndexOf(m_selected, component) >= 0; }
            /// <summary>
            /// This returns the internal array itself, not a copy.
            /// </summary>
            public ICollection GetSelectedComponents() { return m_selected; }
            /// <summary>
            /// The selection is copied into a fresh array, so later changes to the caller's
            /// collection leave it alone. The overload at the next line ignores the selection type
            /// and does the same.
            /// </summary>
            public void SetSelectedComponents(ICollection components) { m_selected = new object[components.Count]; components.CopyTo(m_selected, 0); }
            public void SetSelectedComponents(ICollection components, SelectionTypes selectionType) { SetSelectedComponents(components); }
        }

        [Fact]
        public void UndoOfAGroupPutsTheChildrenBackAndRedoGroupsThemAgain()
        {
            var s = new aaSymbolGraphicContainer();
            var a = s.AddRectangle(0, 0, 10, 10);
            var b = s.AddRectangle(20, 20, 10, 10);
            // a spans x 0 to 10 and b spans x 20 to 30. The group wraps both and replaces them in
            // the container.
            aaGroup group = s.AddGroup(new object[] { a, b });
            var data = new aaOriginalElementData[2];
            for (int i = 0; i < 2; i++)
            {
                aaGraphicElement e = i == 0 ? a : b;
                // Each child's record holds its name, bounds, dock and a ZOrder. ZOrder is 0 for a
                // and 1 for b, which is the order the test expects them back in after ungrouping.
                data[i] = new aaOriginalElementData { Element = e, Name = e.Name, OriginalBounds = e.OriginalBounds, Dock = e.Dock, ZOrder = i };
            }
            // The ungroup command is registered under the label "Group", so its Undo ungroups and
            // its Redo groups again. It is given the group's current index so it can put the group
            // back in the same place.
            s.UndoManager.Add(new aaUnGroupCommand(group, data, s, s, new Selection(), null, s.IndexOf(group), "Group"));

            Assert.True(s.UndoManager.Undo());
            Assert.Equal(2, s.Count);
            Assert.Same(a, s[0]);
            Assert.Same(b, s[1]);
            // b's X is still 20 after the ungroup, so the children come back at their own
            // coordinates and are not moved relative to the group.
            Assert.Equal(20f, b.X_Internal);

            Assert.True(s.UndoManager.Redo());
            Assert.Equal(1, s.Count);
            Assert.Same(group, s[0]);
            Assert.Same(group, a.OwningContainer);
            // On redo the group width becomes 30, which is the span from a's left edge at 0 to b's
            // right edge at 20 + 10.
            Assert.Equal(30f, group.Width_Internal);
        }

        [Fact]
        public void UndoOfAPositionChangeRestoresTheBoundsAndRedoMovesAgain()
        {
            var s = new aaSymbolGraphicContainer();
            var r = s.AddRectangle(10, 10, 100, 50);
            // The bounds are captured before SetDimension. The command receives only this old
            // rectangle and takes the element's current bounds as the redo state.
            aaRectangleStruct before = r.BaseRect;
            r.SetDimension(50, 60, 20, 30);
            s.UndoManager.Add(new aaElementPositionCommand(r, before, "Move"));

            s.UndoManager.Undo();
            Assert.Equal(before, r.BaseRect);
            s.UndoManager.Redo();
            // Redo restores X = 50 and Height = 30, the first and fourth arguments of the
            // SetDimension call above.
            Assert.Equal(50f, r.BaseRect.X);
            Assert.Equal(30f, r.BaseRect.Height);
        }

        [Fact]
        public void StringSubstitutionReplacesATextInTheEmbeddedSymbolItIsGivenAndUndoes()
        {
            // A GUID-named folder under the temp path keeps parallel runs apart. The finally block
            // deletes it recursively even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "glc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pump = new aaSymbolGraphicContainer();
                ((ITextElement)pump.AddText(0, 0, 80, 20)).Text = "Start";
                // The definition is written under the bare name "Pump", and AddEmbeddedSymbol
                // below loads it by that name through the host built on this folder.
                File.WriteAllBytes(Path.Combine(folder, "Pump"), pump.Save());
                var valve = new aaSymbolGraphicContainer();
                ((ITextElement)valve.AddText(0, 0, 80, 20)).Text = "Open";
                File.WriteAllBytes(Path.Combine(folder, "Valve"), valve.Save());

                // Every symbol's text has the same element id in its definition.
                var s = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                aaEmbeddedSymbol first = s.AddEmbeddedSymbol(10, 10, "Pump");
                // Two instances of the same Pump definition are embedded. Only the second is
                // passed to the substitution, so the first must keep "Start".
                aaEmbeddedSymbol embedded = s.AddEmbeddedSymbol(10, 40, "Pump");
                aaEmbeddedSymbol open = s.AddEmbeddedSymbol(10, 70, "Valve");
                var text = (ITextElement)embedded[0];
                // Each call lists only the strings of the symbols it is given: the Valve instance
                // yields "Open" and never the Pump's "Start".
                Assert.Equal(new[] { "Open" }, s.GetSubstitutableStrings(new[] { open }));
                Assert.Equal(new[] { "Start" }, s.GetSubstitutableStrings(new[] { embedded }));

                bool committed;
                string error;
                // A return of 0 together with committed set to true means the substitution
                // succeeded and was recorded.
                Assert.Equal(0, s.SubstituteStrings(new[] { embedded }, new[] { "Start" }, new[] { "Go" }, out committed, out error));
                Assert.True(committed);
                Assert.Equal("Go", text.Text);
                // The sibling instance still reads "Start", so the new text is stored per instance
                // and not in the shared definition.
                Assert.Equal("Start", ((ITextElement)first[0]).Text);
                Assert.Equal(new[] { "Go" }, s.GetSubstitutableStrings(new[] { embedded }));
                Assert.Equal(new[] { "Start" }, s.GetSubstitutableStrings(new[] { first }));
                var copy = new aaSymbolGraphicContainer();
                // A save and load round trip keeps the substituted text, and the copy's element at
                // index 1 is the edited instance.
                copy.Load(s.Save());
                Assert.Equal(new[] { "Go" }, copy.GetSubstitutableStrings(new[] { (aaEmbeddedSymbol)copy[1] }));

                // Undo and Redo act on the same text object fetched before the edit, so they
                // change it in place and do not replace it.
                s.UndoManager.Undo();
                Assert.Equal("Start", text.Text);
                s.UndoManager.Redo();
                Assert.Equal("Go", text.Text);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void StringSubstitutionReachesASymbolInsideTheSymbolItIsGiven()
        {
            string folder = Path.Combine(Path.GetTempPath(), "glc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var lamp = new aaSymbolGraphicContainer();
                ((ITextElement)lamp.AddText(0, 0, 80, 20)).Text = "Idle";
                File.WriteAllBytes(Path.Combine(folder, "Lamp"), lamp.Save());
                var face = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                ((ITextElement)face.AddText(0, 0, 80, 20)).Text = "Pump";
                face.AddEmbeddedSymbol(0, 30, "Lamp");
                File.WriteAllBytes(Path.Combine(folder, "PumpFace"), face.Save());

                // "Pump" and "Idle" have the same element id, each in its own symbol.
                var s = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                aaEmbeddedSymbol pumpFace = s.AddEmbeddedSymbol(10, 10, "PumpFace");
                bool committed;
                string error;
                // The old strings "idle" and "pump" are given in lower case yet match "Idle" and
                // "Pump", so matching ignores case. One call rewrites both the face's own text and
                // the text of the Lamp nested inside it.
                Assert.Equal(0, s.SubstituteStrings(new[] { pumpFace }, new[] { "idle", "pump" }, new[] { "Running", "Feed pump" }, out committed, out error));
                Assert.Equal("Feed pump", ((ITextElement)pumpFace[0]).Text);
                Assert.Equal("Running", ((ITextElement)((aaEmbeddedSymbol)pumpFace[1])[0]).Text);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TagSubstitutionRenamesAReferenceInAnEmbeddedSymbolAndUndoes()
        {
            string folder = Path.Combine(Path.GetTempPath(), "glc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pump = new aaSymbolGraphicContainer();
                // Animations.Add returns a general animation that is cast to the visibility type
                // so its expression can be set.
                var visibility = (aaVisibilityAnimation)pump.AddRectangle(0, 0, 80, 20).Animations.Add(aaAnimationType.Visibility);
                visibility.Expression.ExpressionString = "Tank1.Level > 50";
                File.WriteAllBytes(Path.Combine(folder, "Pump"), pump.Save());

                var s = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                aaEmbeddedSymbol embedded = s.AddEmbeddedSymbol(10, 10, "Pump");
                aaExpression expression = ((aaVisibilityAnimation)embedded[0].Animations[aaAnimationType.Visibility]).Expression;
                // Only the tag reference "Tank1.Level" is listed from "Tank1.Level > 50". The
                // operator and the literal 50 are not.
                Assert.Equal(new[] { "Tank1.Level" }, s.GetSubstitutableReferenceStrings(new[] { embedded }));

                bool committed;
                string error;
                Assert.Equal(0, s.SubstituteReferenceStrings(new[] { embedded }, new[] { "Tank1.Level" }, new[] { "Tank2.Level" }, out committed, out error));
                Assert.True(committed);
                // Only the reference is swapped, and the rest of the expression text is kept as it
                // was.
                Assert.Equal("Tank2.Level > 50", expression.ExpressionString);

                s.UndoManager.Undo();
                Assert.Equal("Tank1.Level > 50", expression.ExpressionString);
                s.UndoManager.Redo();
                Assert.Equal("Tank2.Level > 50", expression.ExpressionString);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UndoingASubstitutionThatGaveATextItsLocaleFontBringsBackTheTextAndFont()
        {
            string folder = Path.Combine(Path.GetTempPath(), "glc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The symbol file and the host container get the same locale setup: 1033 is
                // primary and current with one default font, and 1036 has a different default
                // font.
                Action<aaLocaleManager> locales = m =>
                {
                    m.PrimaryLCID = 1033;
                    m.AddLocale(1033);
                    m.CurrentLCID = 1033;
                    m.SetDefaultFont(1033, "DejaVu Sans");
                    m.AddLocale(1036);
                    m.SetDefaultFont(1036, "DejaVu Serif Condensed");
                };
                var label = new aaSymbolGraphicContainer();
                locales(label.LocaleManager);
                ((ITextElement)label.AddText(0, 0, 80, 20)).Text = "Filling";
                File.WriteAllBytes(Path.Combine(folder, "Label"), label.Save());

                var s = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                locales(s.LocaleManager);
                aaEmbeddedSymbol embedded = s.AddEmbeddedSymbol(10, 10, "Label");
                // The container switches to 1036 only after embedding, so the substitution below
                // writes the French text under a locale whose font differs.
                s.LocaleID = 1036;
                aaGraphicElement text = embedded[0];
                string before = ((IFontElement)text).Font.Name;
                // The undo count is recorded so that the loops below undo exactly the units this
                // edit adds and no earlier ones.
                int start = s.UndoManager.UndoCount;

                // An editor suspends property-change events around a bulk edit.
                bool committed;
                string error;
                s.SuspendPropertyChangeEvents();
                Assert.Equal(0, s.SubstituteStrings(new[] { embedded }, new[] { "filling" }, new[] { "Remplissage" }, out committed, out error));
                s.ResumePropertyChangeEvents();
                string french = ((IFontElement)text).Font.Name;
                // The substitution also switched the text to the 1036 locale font, so the font
                // name differs from the one read before the edit.
                Assert.NotEqual(before, french);
                // One substitution adds four undo units here, so a single Undo would not restore
                // the text and font. The loops below walk them all.
                Assert.Equal(start + 4, s.UndoManager.UndoCount);

                while (s.UndoManager.UndoCount > start)
                    s.UndoManager.Undo();
                Assert.Equal("Filling", ((ITextElement)text).Text);
                Assert.Equal(before, ((IFontElement)text).Font.Name);
                // Redo repeats until the redo stack is empty, which reapplies all four units.
                while (s.UndoManager.CanRedo)
                    s.UndoManager.Redo();
                Assert.Equal("Remplissage", ((ITextElement)text).Text);
                Assert.Equal(french, ((IFontElement)text).Font.Name);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void UndoOfRemovedAnimationsPutsThemBackAndRedoRemovesThemAgain()
        {
            var s = new aaSymbolGraphicContainer();
            var r = s.AddRectangle(0, 0, 10, 10);
            var visibility = (aaVisibilityAnimation)r.Animations.Add(aaAnimationType.Visibility);
            visibility.Expression.ExpressionString = "Tank1.Level > 50";
            // The command is built while the visibility animation and its expression are still on
            // the rectangle. The test then removes the animation and registers the unit.
            var command = new aaRemoveAnimationsCommand(r, null, aaAnimationType.Visibility, "Remove");
            r.Animations.Remove(aaAnimationType.Visibility);
            s.UndoManager.Add(command);

            s.UndoManager.Undo();
            var restored = (aaVisibilityAnimation)r.Animations[aaAnimationType.Visibility];
            Assert.Equal("Tank1.Level > 50", restored.Expression.ExpressionString);
            s.UndoManager.Redo();
            // After redo the element has no animations left.
            Assert.Equal(0, r.Animations.Count);
        }

        /// <summary>An editor's edit: it changes the graphic and returns the undo unit it records.</summary>
        private delegate aaBaseUndoUnit Edit();

        [Fact]
        public void EachCommandsUndoRestoresTheStateAndRedoAppliesItAgain()
        {
            var s = new aaSymbolGraphicContainer();
            var r = s.AddRectangle(10, 10, 100, 50);
            var line = s.AddLine(new PointF(10, 10), new PointF(50, 40));
            var replaced = s.AddRectangle(0, 0, 5, 5);
            s.AddRectangle(0, 0, 5, 5);
            // Each case pairs a reader that returns the observable state with an edit that changes
            // it and returns its undo unit.
            var cases = new List<KeyValuePair<Func<object>, Edit>>();
            Action<Func<object>, Edit> add = (state, edit) => cases.Add(new KeyValuePair<Func<object>, Edit>(state, edit));
            add(() => r.Location, () => { var c = new aaMoveCommand(r, r.Location, "Move"); r.Location = new PointF(40, 30); return c; });
            // The state joins both endpoints into one string. The command is given only the start
            // point, yet undo must bring back the end point as well.
            add(() => line.Start + "" + line.End, () => { var c = new aaMoveCommand(line, line.Start, "Move"); line.SetStartPoint(new PointF(30, 40)); line.SetEndPoint(new PointF(70, 70)); return c; });
            add(() => r.Name, () => { var c = new aaGeneralPropertiesCommand(r, r.Name, aaPropertyName.Name, "Name"); r.Name = "Other"; return c; });
            add(() => r.Animations.Count, () =>
            {
                var w = new BinaryWriter(new MemoryStream());
                w.Write(r.Animations.Count);
                // The count is written first and the animations after it. The generic command
                // receives this writer holding the old serialised animations as its undo state.
                r.Animations.Save(w);
                r.Animations.Add(aaAnimationType.Visibility);
                return new aaGenericPropertiesCommand(r, w, "Animation", "Animations");
            });
            add(() => r.m_lineStyleData.LineStyle.Weight, () => { var c = new aaLineStyleCommand(r, r.m_lineStyleData.LineStyle, "Line"); r.m_lineStyleData.LineStyle = new aaLineStyle(aaLinePattern.Solid, 5); return c; });
            add(() => r.m_lineStyleData.LineColor.Color1, () => { var c = new aaLineStyleCommand(r, r.m_lineStyleData.LineColor, "Line"); r.m_lineStyleData.LineColor.Color1 = Color.Red; return c; });
            // The editor sets the colour and transparency first; the commands read the old values back.
            add(() => r.m_fillStyleData.FillStyle.Color1, () => { r.m_fillStyleData.FillStyle.Color1 = Color.Lime; return new aaFillStyleColorCommand(r, null, "Color1", "FillColor", "Fill"); });
            add(() => r.m_fillStyleData.FillStyle.Transparency, () => { r.m_fillStyleData.FillStyle.Transparency = 40; return new aaFillStyleTransparencyCommand(r, -1, "Transparency", "FillColor", "Fill"); });
            add(() => s.RelativeAnchor + "" + s.AnchorFixedTo, () => { var c = new aaRelativeAnchorPointCommand(s, s.RelativeAnchor, s.AnchorFixedTo, "Anchor"); s.RelativeAnchor = new PointF(5, 5); return c; });
            add(() => s.AbsoluteAnchor + "" + s.AnchorFixedTo, () => { var c = new aaAbsoluteAnchorPointCommand(s, s.AbsoluteAnchor, s.AnchorFixedTo, "Anchor"); s.AbsoluteAnchor = new PointF(7, 8); return c; });
            // The state is the replaced element's index, the element count and the type at index
            // 2. Before the edit that is "2;4;" and the rectangle's type. After it, replaced is
            // gone, so the index is -1, the count is 4 again and index 2 holds the ellipse.
            add(() => s.IndexOf(replaced) + ";" + s.Count + ";" + s[2].GetType().Name, () =>
            {
                // The editor puts the new element where the old one stands, then takes the old one out.
                var ellipse = s.AddEllipse(0, 0, 5, 5);
                s.RemoveGraphicElement(ellipse);
                // The ellipse was appended at index 4 and then taken out again. It is now
                // reinserted at replaced's index 2, which pushes replaced to index 3 and makes
                // five elements before the removal below.
                s.AddGraphicElement(ellipse, s.IndexOf(replaced), false);
                var c = new aaReplaceCommand(replaced, null, ellipse, new Selection(), "Replace");
                s.RemoveGraphicElement(replaced);
                return c;
            });

            foreach (var c in cases)
            {
                // The state is read before the edit, the edit is made and its unit registered, and
                // the state is read again. The assertions check that undo returns to before and
                // redo returns to after.
                object before = c.Key();
                s.UndoManager.Add(c.Value());
                object after = c.Key();
                Assert.NotEqual(before, after);
                Assert.True(s.UndoManager.Undo());
                Assert.Equal(before, c.Key());
                Assert.True(s.UndoManager.Redo());
                Assert.Equal(after, c.Key());
                // A final Undo returns each case to the starting graphic, so the next case sees
                // the original rectangle, line and elements.
                Assert.True(s.UndoManager.Undo());
            }
        }

        [Fact]
        public void AnExpressionThatCannotTakeTheNewNameKeepsItsTextAndIsReported()
        {
            string folder = Path.Combine(Path.GetTempPath(), "glc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var pump = new aaSymbolGraphicContainer();
                var visibility = (aaVisibilityAnimation)pump.AddRectangle(0, 0, 80, 20).Animations.Add(aaAnimationType.Visibility);
                visibility.Expression.ExpressionString = "Tank1.Level > 50";
                File.WriteAllBytes(Path.Combine(folder, "Pump"), pump.Save());
                var s = new aaSymbolGraphicContainer(new aaGraphicContainerHost(folder), null, aaDesignMode.Design, null);
                aaEmbeddedSymbol embedded = s.AddEmbeddedSymbol(10, 10, "Pump");
                aaExpression expression = ((aaVisibilityAnimation)embedded[0].Animations[aaAnimationType.Visibility]).Expression;

                bool committed;
                string error;
                Assert.Equal((int)aaGraphicErrorCode.eJupiterGraphicInvalidSyntax,
                    s.SubstituteReferenceStrings(new[] { embedded }, new[] { "Tank1.Level" }, new[] { "Tank1 Level" }, out committed, out error));
                Assert.False(committed);
                Assert.NotEqual(string.Empty, error);
                Assert.Equal("Tank1.Level > 50", expression.ExpressionString);

                // An undo step that meets such a name reports it through the container's event.
                var references = new aaReferenceList();
                // Only tag-type references are gathered from the whole container.
                references.RequestType = TextSubstitutionRequestType.Tag;
                s.GetConfiguredReferences(ref references);
                var rename = new aaReferenceList();
                foreach (aaReferenceStruct reference in references.Referencelist.Values)
                {
                    aaReferenceStruct back = reference;
                    // Each entry is written with the invalid name as the old string and the valid
                    // name as the new string. Undoing this command therefore tries to rename back
                    // to "Tank1 Level".
                    back.OldString = "Tank1 Level";
                    back.NewString = "Tank1.Level";
                    rename.Add(back);
                }
                string message = null;
                int errors = 0;
                // The handler keeps the count of failed expressions and the detail text. The test
                // expects one failure and the same message that the direct call returned.
                s.TagSubstErrorEvent += (expressions, scripts, detail) => { errors = expressions; message = detail; };
                s.UndoManager.Add(new aaTagSubstCommand(rename, s, "Rename"));
                s.UndoManager.Undo();
                Assert.Equal(1, errors);
                Assert.Equal(error, message);
                // The failed undo step leaves the expression text untouched.
                Assert.Equal("Tank1.Level > 50", expression.ExpressionString);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>A unit that toggles one flag and records its own reverse.</summary>
        private class Toggle : aaBaseUndoUnit
        {
            /// <summary>
            /// This static counter is shared by every Toggle in the process, so the test reads it
            /// relative to a saved value rather than as an absolute count.
            /// </summary>
            public static int DroppedWithObjects;
            private readonly bool[] m_flag;

            public Toggle(bool[] flag) : base("toggle") { m_flag = flag; }

            /// <summary>
            /// Do flips the flag and adds a fresh Toggle to the manager it is given. During Undo
            /// that new unit becomes the redo entry, and during Redo it becomes the undo entry.
            /// </summary>
            public override bool Do(aaUndoManager pUndoManager)
            {
                m_flag[0] = !m_flag[0];
                pUndoManager.Add(new Toggle(m_flag));
                return true;
            }

            public override void Dispose()
            {
                // Only disposals that happen while DisposingObjects is set are counted, which is
                // the case when the manager drops units.
                if (DisposingObjects) DroppedWithObjects++;
                base.Dispose();
            }
        }

        [Fact]
        public void ReversesGoToTheOtherStackAndANewEditDropsTheRedoHistory()
        {
            var manager = new aaUndoManager();
            var flag = new bool[] { true };
            // Add only records the unit: the flag is still true until Undo runs Do.
            manager.Add(new Toggle(flag));

            manager.Undo();
            Assert.False(flag[0]);
            Assert.Equal(0, manager.UndoCount);
            Assert.Equal(1, manager.RedoCount);

            manager.Redo();
            Assert.True(flag[0]);
            Assert.Equal(1, manager.UndoCount);
            Assert.Equal(0, manager.RedoCount);

            manager.Undo();
            int dropped = Toggle.DroppedWithObjects;
            // A new Add after an undo empties the redo stack, and the dropped reverse unit is
            // disposed with DisposingObjects set, so the counter rises by exactly one.
            manager.Add(new Toggle(flag));
            Assert.Equal(0, manager.RedoCount);
            Assert.Equal(dropped + 1, Toggle.DroppedWithObjects);
            // With the redo stack empty, Redo reports false.
            Assert.False(manager.Redo());

            manager.Dispose();
            // Once the manager is disposed, Add refuses new units and returns false.
            Assert.False(manager.Add(new Toggle(flag)));
        }
    }
}
