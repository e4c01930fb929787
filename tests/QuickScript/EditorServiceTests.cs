/*
 * Checks the editor services that work on script text alone, without running it. AutoComplete
 * lists names that may follow the cursor: members after a dot and keywords chosen by the
 * surrounding statement. Parser gives method help for an open call, and TagRenamer rewrites tag
 * references in a script while listing the names it refers to.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ElleLix.QuickScript;
using Xunit;

namespace Tests.QuickScript
{
    public class EditorServiceTests
    {
        /// <summary>
        /// Passes the declaration of s as the first argument so that s has type string in each
        /// script; the result is just the offered names.
        /// </summary>
        static List<string> Words(string script)
        {
            return new AutoComplete().GetList("dim s as string;", script).Cast<AutoCompleteInfo>().Select(i => i.Name).ToList();
        }

        [Fact]
        public void AutoCompleteOffersMembersAfterADotAndKeywordsByContext()
        {
            // After s. the string members are offered, and after a partial member name the list
            // still holds the full matching name.
            Assert.Contains("Length", Words("s."));
            Assert.Contains("Substring", Words("x = s.Sub"));
            Assert.Contains("If", Words("x = 1; "));
            Assert.Contains("Then", Words("if s "));
            Assert.Contains("To", Words("dim i as integer; for i = 1 "));
            Assert.Contains("In", Words("dim i as integer; for each i "));
            Assert.Contains("As", Words("dim x "));
            Assert.Contains("EndIf", Words("if true then x = 1; "));
            Assert.Contains("Not", Words("x = "));
            // Inside an open string literal nothing is offered.
            Assert.Empty(Words("x = \"s."));
        }

        [Fact]
        public void AutoCompleteOffersWhatMayFollowALoopBoundAConditionOrAFirstStatement()
        {
            Assert.Contains("Step", Words("for n = 1 to 5 "));
            Assert.Contains("And", Words("while n < 3 "));
            Assert.Contains("And", Words("x = s "));
            // After an expression that could still continue, statement keywords such as If are not
            // offered but operators such as And are.
            Assert.DoesNotContain("If", Words("x = s "));
        }

        [Fact]
        public void AutoCompleteListsTheMembersOfASystemTypeByItsShortName()
        {
            // System types are found by their short name, so Math. lists Math's static members.
            Assert.Contains("Max", Words("x = Math."));
        }

        [Fact]
        public void MethodHelpNamesTheMethodItsOverloadsAndTheParameter()
        {
            MethodHelpInfo info = new Parser().GetMethodHelpInfo("x = Math.Max(1, ");
            Assert.Equal("Max", info.MethodName);
            Assert.Contains("Double val1,Double val2", info.Overloads);
            // ParameterIndex counts from 0: one comma after Math.Max( gives 1, the second
            // parameter.
            Assert.Equal(1, info.ParameterIndex);
        }

        [Fact]
        public void TagRenameReplacesNamesAndListsReferences()
        {
            var renamer = new TagRenamer("Rename", "", "");
            // The replacement applies both to the bare reference and to the text inside
            // attribute("..."), while Other.PV is left alone.
            renamer.RenameTags("Tank1.PV = 1;\nx = attribute(\"Tank1.PV\") + Other.PV;", new[] { new NameReplacement("Tank1.PV", "Tank2.PV") });
            Assert.Empty(renamer.Errors);
            Assert.Equal("Tank2.PV = 1;\nx = attribute(\"Tank2.PV\") + Other.PV;", renamer.NewScriptText);
            // References are listed after renaming, in order of appearance, and include x because
            // it is never declared.
            Assert.Equal(new[] { "Tank2.PV", "x", "Other.PV" }, renamer.ExternalReferences.Cast<string>());
            // Tank2 is now a local variable, so renaming Tank1.PV to Tank2.PV would clash with it;
            // the text is left unchanged and errors are reported.
            renamer.RenameTags("dim Tank2 as integer; Tank1.PV = 1;", new[] { new NameReplacement("Tank1.PV", "Tank2.PV") });
            Assert.Equal("dim Tank2 as integer; Tank1.PV = 1;", renamer.NewScriptText);
            Assert.NotEmpty(renamer.Errors);
        }
    }
}
