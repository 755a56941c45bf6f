/*
 * Checks the rules that steps keep on their own properties, without running a procedure or looking
 * at requests: derived output names, names that survive or are replaced, serialization
 * round-trips, values cleared when a related property changes, and detail text.
 */
using System.Collections.Generic;
using BoardSharedStructures;
using Procedures.Action;
using Xunit;

namespace Procedures.Tests
{
    /// <summary>
    /// Rules of the steps that hold without a run.
    /// </summary>
    public class StepRuleTests : TestBase
    {
        [Fact]
        public void ExtractCubeVersionNamesTheOutputAfterTheCubeOrClearsIt()
        {
            var step = new ExtractCubeAction(Db, Dictionary.GetCube("amount")) { Version = 3 };
            // Version 3 derives the name from the cube's Extended name, "Amount v3.txt".
            Assert.Equal("Amount v3.txt", step.OutputFile);
            step.Version = 0;
            // Version 0 clears a derived name to an empty string.
            Assert.Equal(string.Empty, step.OutputFile);
            step.OutputFile = "mine.txt";
            step.Version = 0;
            // A name set by hand survives setting Version to 0.
            Assert.Equal("mine.txt", step.OutputFile);
        }

        [Fact]
        public void ExtractEntityKeepsAGivenNameOnceAndRenamesOnReplacement()
        {
            var step = new ExtractEntityAction { OutputFile = "mine.txt" };
            step.Entity = new EntityParameter(Dictionary.GetEntity(1));
            // The first entity assignment keeps a name that was already given.
            Assert.Equal("mine.txt", step.OutputFile);
            step.Entity = new EntityParameter(Dictionary.GetEntity(2));
            // Replacing the entity renames the output after the new entity, "Entity Product.txt".
            Assert.Equal("Entity Product.txt", step.OutputFile);
        }

        [Fact]
        public void MdxIncludedEntitiesRoundTripAndAreClearedByAnotherCube()
        {
            var step = new MdxAction { CubeName = "Sales" };
            step.IncludedEntities.Add("A", new List<string> { "x", "y" });
            step.IncludedEntities.Add("B", null);
            string[][] rows = step.IncludedForSerialization;
            // Each row is the key followed by its values, and a null value list gives a row
            // holding only the key.
            Assert.Equal(new[] { new[] { "A", "x", "y" }, new[] { "B" } }, rows);

            var copy = new MdxAction { IncludedForSerialization = rows };
            Assert.Equal(new[] { "x", "y" }, copy.IncludedEntities["A"]);
            // A row with only a key reads back as an empty list, not null.
            Assert.Empty(copy.IncludedEntities["B"]);

            step.CubeName = "Sales";
            // Setting the same cube name again keeps both entries.
            Assert.Equal(2, step.IncludedEntities.Count);
            step.CubeName = "Other";
            // A different cube clears all included entities.
            Assert.Empty(step.IncludedEntities);
        }

        [Fact]
        public void SelectionDetailAddsOneSuffixOnItsOwnLine()
        {
            var step = new SelectionAction { ResetPreviousSelect = true, RunAsAdministrator = true };
            // With no SelectText, the detail is only the parenthesised suffix, and both flags are
            // joined into one sentence.
            Assert.Equal("(Reset previous selections and run as Administrator)", step.Detail);
            step.SelectText = "Region: North";
            step.ResetPreviousSelect = false;
            // With select text, the suffix goes on the next line using Environment.NewLine.
            Assert.Equal("Region: North\r\n(Run as Administrator)".Replace("\r\n", System.Environment.NewLine), step.Detail);
        }

        [Fact]
        public void CreateDataMartModesExcludeEachOther()
        {
            var step = new CreateDataMartAction { DataMartName = "Mart" };
            // With only a name set, the step is in normal mode.
            Assert.True(step.IsNormal);
            step.Users = new List<string> { "ann" };
            Assert.True(step.IsUsers);
            // Setting Users switches to the users mode and clears DataMartName.
            Assert.Null(step.DataMartName);
            step.Entity = new EntityParameter(Dictionary.GetEntity(1));
            Assert.True(step.IsEntity);
            // Setting an Entity replaces the users mode, so only one mode is true at a time.
            Assert.False(step.IsUsers);
        }
    }
}
