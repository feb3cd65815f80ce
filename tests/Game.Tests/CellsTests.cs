/*
 * Checks cell elements and goals on headless levels. Most tests get a LevelData from the shipped
 * data by id through Level, or from a board drawn by EffectsBoard, then act on cells directly
 * (hits, timeline updates, SaveToObject/LoadFromObject round trips) and read the counts from the
 * ConditionManager. The library test instead runs EngineLoop around LibraryManager with a fresh
 * temporary persistent folder. Cells are addressed as GetCell(row, column), while the JSON
 * fragments give x as the column and y as the row.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static TestSupport;

namespace Game.Tests
{
    /// <summary>
    /// The shipped library, the cell elements of the cells area and the goals, on levels of
    /// StreamingAssets/Library_en.txt built headless (LevelData without a view).
    /// </summary>
    [Collection("Engine")]
    public class CellsTests
    {
        /// <summary>
        /// Takes the place of a goals panel item. A condition calls UpdateState on its listener,
        /// and the count shows how many notices arrived.
        /// </summary>
        private class GoalItem : IConditionItem
        {
            public int updates;

            public void UpdateState()
            {
                updates++;
            }
        }

        /// <summary>
        /// Level ids equal their orders in the shipped data. By id, since GetItemByOrder keeps the
        /// items of the first load.
        /// </summary>
        private static LevelData Level(int id)
        {
            if (AudioManager.Instance == null)
            {
                // The scene-0 object the landing bricks play their sound on.
                CreateAudioManager();
            }
            // The library is loaded on every call, and the level is then built from it by id.
            LoadLibrary();
            return LoadLevel(id);
        }

        // The language chosen in the settings reloads the library in it (offline: the bundled
        // copy).
        [Theory]
        [InlineData("en", "Cancel")]
        [InlineData("ru", "Отмена")]
        public void ShippedLibraryLoadsThroughLibraryManagerAndReloadsInTheChosenLanguage(string language, string cancel)
        {
            EngineLoop.Reset();
            EngineLoop.StreamingAssetsPath = StreamingAssets();
            // A new folder for each run, so the Library.txt checked below can only come from this
            // load; PlayerPrefs go into the same folder, and the folder is deleted at the end.
            EngineLoop.PersistentDataPath = Path.Combine(Path.GetTempPath(), "cells-tests-" + Guid.NewGuid());
            EngineLoop.PlayerPrefsFile = Path.Combine(EngineLoop.PersistentDataPath, "prefs.json");
            // Kept offline, as the comment above says, so the library comes from the
            // StreamingAssets folder set above.
            Main.initialUrl = ClosedLoopbackUrl();
            Main.apiUrl = null;
            // English for the first load; the language under test is set only before the reload,
            // so the reload is what must switch the texts.
            SettingsManager.SetLanguage("en");
            bool? loaded = null;
            bool? reloaded = null;
            // Counts the calls of the CreateLibrary callback, to show later that the reload does
            // not call it again.
            int startCalls = 0;

            LibraryManager.Instance.CreateLibrary(ok => { loaded = ok; startCalls++; });
            EngineLoop.RunUntil(() => loaded != null);
            SettingsManager.SetLanguage(language);
            LibraryManager.Instance.LoadLanguage(ok => reloaded = ok);
            WaitFor(() => reloaded != null);
            // The language is cached for the whole run: the other tests play in English.
            SettingsManager.SetLanguage("en");

            Assert.True(loaded);
            Assert.True(File.Exists(Path.Combine(EngineLoop.PersistentDataPath, "Library", "Library.txt")));
            Assert.Equal(11, LevelLibrary.Instance.itemsDict.Count);
            Assert.Equal("soft", CurrencyLibrary.Instance.GetSoft().name);
            Assert.NotNull(HouseLibrary.Instance.GetItem(1));
            Assert.Contains(language, SettingsLibrary.Instance.locale.available);
            Assert.False(string.IsNullOrEmpty(Localization.Instance.locale.UI.level.win.title));
            Assert.True(reloaded);
            // The reload answers its own caller only; the start's step does not run again.
            Assert.Equal(1, startCalls);
            // The expected text comes from the InlineData row (Cancel for en), so this assert
            // shows that the reload switched to the chosen language.
            Assert.Equal(cancel, Localization.Instance.locale.UI.alerts.cancel);
            DeleteFolder(EngineLoop.PersistentDataPath);
        }

        [Fact]
        public void HamsterRoadLeadsFromTheHamsterToItsReceiverAlsoAfterARewind()
        {
            // The save and load before the walk check the road as it stands after a rewind.
            LevelData level = Level(9);
            level.field.LoadFromObject(level.field.SaveToObject());
            CellData cell = level.field.GetCell(7, 1);
            int steps = 0;

            // Follows NextCaterpillarCell from (7, 1) until it is null. Five steps mean a road of
            // 6 cells, and the cell the loop stops on must hold the receiver.
            for (; cell.NextCaterpillarCell != null; cell = cell.NextCaterpillarCell)
            {
                steps++;
            }

            Assert.Equal(5, steps);
            Assert.True(cell.hasCaterpillarReceiver && cell.hasCaterpillarRoad);
            Assert.Equal(1, level.conditionManager.GuidableHorizontal.TargetCount);
        }

        [Fact]
        public void CatHoldsItsBlockAndARewindDoesNotDoubleItsBody()
        {
            LevelData level = Level(8);
            // Index i gives row 5 + i / 3 and column 9 + i % 3, that is rows 5 to 7 and columns 9
            // to 11; i = 4 is (6, 10), the centre of the block.
            CellData[] block = Enumerable.Range(0, 9).Select(i => level.field.GetCell(5 + i / 3, 9 + i % 3)).ToArray();
            // The element total before the rewind; the same total after it shows that the load
            // added no second cat body.
            int elements = level.field.cells.Sum(c => c.elements.Count);

            level.field.LoadFromObject(level.field.SaveToObject());

            Assert.All(block, c => Assert.True(c.fixedBrick == null && c.blocksBricks && !c.AllowsSwap));
            Assert.Equal(elements, level.field.cells.Sum(c => c.elements.Count));
            Assert.Equal(9, block.Count(c => c.GetElementData(typeof(CatBodyCED)) != null));
            Assert.Equal(3, level.conditionManager.Cat.TargetCount);
        }

        [Fact]
        public void RewindKeepsEachColourGoalsCountAndTheColourPortalsColour()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), "{\"x\":5,\"y\":3,\"value\":{\"id\":16,\"portalID\":1,\"color\":3}},{\"x\":5,\"y\":5,\"value\":{\"id\":17,\"portalID\":1,\"color\":3}}", "",
                "{\"id\":10,\"fields\":{\"count\":5,\"color\":1}},{\"id\":10,\"fields\":{\"count\":5,\"color\":2}}");
            // On OneMoveRows, cell (4, 2) has colour (2 + 2 * 4) % 5 + 1 = 1. Blowing it counts
            // one for the colour 1 goal and none for colour 2, the [1, 0] that the round trip must
            // keep.
            level.field.SimpleBlowBrick(level.field.GetCell(4, 2).fixedBrick);

            level.LoadFromObject(level.SaveToObject());

            Assert.Equal(new[] { 1, 0 }, level.ConditionList.OfType<ColorConditionData>().OrderBy(c => c.Color.id).Select(c => c.currentCount));
            Assert.Equal(3, ((ColorPortalCED)level.field.GetCell(3, 5).GetElementData(typeof(ColorPortalCED))).color.id);
        }

        [Fact]
        public void NutOfABrokenShellLeafCountsForTheBelkaWhenItLands()
        {
            LevelData level = Level(8);
            CellData leaf = level.field.GetCell(6, 4);

            // A FORCE hit breaks the leaf, but the nut is counted only once the timeline has been
            // updated by 1000, so the count taken before that is 0.
            leaf.TakeHit(HitType.FORCE);
            int beforeLanding = level.conditionManager.Belka.currentCount;
            level.timeLineManager.Update(1000);

            Assert.False(leaf.hasShellLeaf);
            Assert.Equal(0, beforeLanding);
            Assert.Equal(1, level.conditionManager.Belka.currentCount);
            Assert.Equal(2, level.conditionManager.Belka.TargetCount);
        }

        [Fact]
        public void ShellIgnoresTheNeighbourHitAndCountsItsGoalWhenMatched()
        {
            LevelData level = Level(4);
            CellData shell = level.field.GetCell(4, 4);

            // A MOVE hit, as from a neighbour, leaves the shell in place; a MATCH hit in the
            // brick's own colour removes it and counts the shell goal.
            shell.TakeHit(HitType.MOVE);
            bool keptByNeighbourHit = shell.hasShell;
            shell.TakeHit(HitType.MATCH, shell.fixedBrick.color);

            Assert.True(keptByNeighbourHit);
            Assert.False(shell.hasShell);
            Assert.Equal(1, level.conditionManager.ConditionByType(typeof(ShellConditionData)).currentCount);
        }

        [Fact]
        public void GoalsCountThroughTheConditionManager()
        {
            LevelData scoreLevel = Level(2);
            Assert.True(scoreLevel.conditionManager.TestScoreOnlyCondition());
            Assert.False(scoreLevel.conditionManager.IsComplete());
            scoreLevel.ChangeScore(scoreLevel.LibItem.MinGradingPoints);
            Assert.True(scoreLevel.conditionManager.IsComplete());

            LevelData treasureLevel = Level(5);
            // The MOVE hit at (6, 5) and the timeline update bring the treasure goal to 2, yet the
            // main goals are still not complete.
            treasureLevel.field.GetCell(6, 5).TakeHit(HitType.MOVE);
            treasureLevel.timeLineManager.Update(1000);
            Assert.Equal(2, treasureLevel.conditionManager.ConditionByType(typeof(TreasureConditionData)).currentCount);
            Assert.False(treasureLevel.conditionManager.IsCompleteMainConditions());

            // A score goal listed among the conditions is the score goal the manager adds itself.
            LevelData listedScoreLevel = EffectsBoard.Load(EffectsBoard.OneMoveRows(), "", "", "{\"id\":0,\"fields\":{}}");
            Assert.True(listedScoreLevel.conditionManager.TestScoreOnlyCondition());
            listedScoreLevel.LoadFromObject(listedScoreLevel.SaveToObject());

            // A filled jug counts for the fountain goal and its goals panel item hears of it.
            LevelData fountainLevel = Level(7);
            var fountainItem = new GoalItem();
            fountainLevel.ConditionList.Single(c => c.Type == ConditionDataType.FOUNTAIN).listener = fountainItem;
            // Called directly, with no jug filled on the board; the listener must be told exactly
            // once.
            fountainLevel.conditionManager.CountByType(ConditionType.ObjectiveFull);
            Assert.Equal(1, fountainItem.updates);

            // 96 cells less the disabled one in column 11, less the 80 the goal leaves free.
            Assert.Equal(15, Level(11).conditionManager.ConditionByType(typeof(SprawlerConditionData)).TargetCount);
        }
    }
}
