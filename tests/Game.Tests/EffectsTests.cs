/*
 * Plays effects on headless levels built by EffectsBoard, which turns 8 rows of 12 characters plus
 * raw JSON fragments for elements, generators, conditions and rules into a LevelLibItem and a
 * started LevelData. Swap and PassTurn open a turn, and Settle then updates the level in steps of
 * 20 until it has been still for 5 updates in a row, so each assert sees the board after the turn
 * is over. RecordingEffectsListener keeps the effect notices the model sends its view as strings,
 * and it completes at once the callbacks that a shuffle or a special brick flight waits on. Tests
 * collect bricks, cells or counts before an action and check afterwards what is gone or counted.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;
using static TestSupport;

namespace Game.Tests
{
    /// <summary>
    /// Headless levels for the effect tests: the shipped library data and a board drawn as 8 rows
    /// of 12 characters ('.' a disabled cell, 'a'..'e' a simple brick of colour 1..5). Every enabled
    /// cell of the top row is a generator.
    /// </summary>
    internal static class EffectsBoard
    {
        /// <summary>
        /// No match and no move anywhere: colour (col + 2 row) % 5.
        /// </summary>
        public static string[] DeadRows()
        {
            string[] rows = new string[8];
            for (int r = 0; r < 8; r++)
            {
                StringBuilder row = new StringBuilder();
                for (int c = 0; c < 12; c++)
                {
                    // Colour index (c + 2r) % 5: row 0 reads abcdeabcdeab and row 1 reads
                    // cdeabcdeabcd. Touching cells differ by 1 across and by 2 down (mod 5), so no
                    // two neighbours share a colour.
                    row.Append((char)('a' + (c + 2 * r) % 5));
                }
                rows[r] = row.ToString();
            }
            return rows;
        }

        /// <summary>
        /// DeadRows with one move: swapping (6,2) down with (7,2) lines up three 'c' in the bottom row.
        /// </summary>
        public static string[] OneMoveRows()
        {
            string[] rows = DeadRows();
            // Row 6 begins cde and becomes cdc; row 7 begins eab and becomes ccb. Swapping the c
            // at (6, 2) with the b below it gives ccc in columns 0 to 2 of row 7, and before the
            // swap no line of three exists.
            rows[6] = rows[6].Substring(0, 2) + "c" + rows[6].Substring(3);
            rows[7] = "cc" + rows[7].Substring(2);
            return rows;
        }

        public static LevelData Load(string[] rows, string elements = "", string generators = "", string conditions = "", string rules = "")
        {
            LoadLibraries();
            List<string> cells = new List<string>();
            List<string> gems = new List<string>();
            List<string> items = new List<string>();
            for (int r = 0; r < 8; r++)
            {
                for (int c = 0; c < 12; c++)
                {
                    // rows must hold 8 strings of at least 12 characters each; a shorter one
                    // throws IndexOutOfRangeException here.
                    char ch = rows[r][c];
                    if (ch == '.')
                    {
                        // A '.' gives a map.cell entry with coordinates only and no gem. x is the
                        // column and y the row, the reverse of GetCell(row, col), so a fragment at
                        // x 10, y 3 is GetCell(3, 10).
                        cells.Add("{\"x\":" + c + ",\"y\":" + r + "}");
                        continue;
                    }
                    // Letter to colour id: 'a' is 1, 'c' is 3, 'e' is 5. Every gem has brick id 1.
                    gems.Add("{\"x\":" + c + ",\"y\":" + r + ",\"value\":{\"id\":1,\"color\":" + (ch - 'a' + 1) + "}}");
                    if (r == 0)
                    {
                        // Element id 23 is that generator; a '.' cell in the top row gets none.
                        items.Add("{\"x\":" + c + ",\"y\":0,\"value\":{\"id\":23}}");
                    }
                }
            }
            if (elements != "")
            {
                // The caller's text is added as it is, so it must be one or more comma-separated
                // JSON objects; an empty string adds nothing.
                items.Add(elements);
            }

            // Generators, rules and conditions also go raw inside their brackets, so "" gives an
            // empty array. The points, the restriction (type 1, count 30) and the colours 1 to 5
            // are the same for every board.
            string json = "{\"id\":900,\"points\":{\"point1\":100000,\"point2\":200000,\"point3\":300000},"
                + "\"restriction\":{\"type\":1,\"count\":30},\"color\":[1,2,3,4,5],"
                + "\"generator\":[" + generators + "],\"levelRules\":[" + rules + "],\"condition\":[" + conditions + "],\"boost\":[],"
                + "\"map\":{\"cell\":[" + string.Join(",", cells) + "],\"element\":[" + string.Join(",", items) + "],\"gem\":[" + string.Join(",", gems) + "]}}";
            // Read through UnityEngine.JsonUtility, which fills only the fields it serializes and
            // ignores any other key.
            LevelLibItem item = JsonUtility.FromJson<LevelLibItem>(json);
            item.Init();

            // Init, Preload, Load and StartPlaying run in this order, so the level is returned
            // already started.
            LevelData level = new LevelData();
            level.Init();
            level.Preload(item);
            level.Load();
            level.StartPlaying();
            return level;
        }

        /// <summary>
        /// Runs the level until the board, the timeline and the turn are settled.
        /// </summary>
        public static void Settle(LevelData level)
        {
            int stableFrames = 0;
            // Steps of 20 up to 60000, so at most 3000 updates. Any unstable update resets the run
            // to 0, and the loop ends after 5 stable updates in a row, which takes 5 updates (100)
            // on a board that is already still. A board that never settles just stops at the
            // limit.
            for (int t = 0; t < 60000 && stableFrames < 5; t += 20)
            {
                level.Update(20);
                // Stability needs the field and the timeline to be still and userMadeSwap to be
                // false, so a turn opened by a swap or by PassTurn must finish first.
                bool stable = level.field.IsStable && level.timeLineManager.IsStable && !level.endTurnManager.userMadeSwap;
                stableFrames = stable ? stableFrames + 1 : 0;
            }
        }

        /// <summary>
        /// A turn as a matching swap ends it, without the swap.
        /// </summary>
        public static void PassTurn(LevelData level)
        {
            // Settle waits until userMadeSwap is false again, so the end of the turn has run
            // before PassTurn returns, with no brick moved.
            level.endTurnManager.OnUserMadeSwap();
            Settle(level);
        }

        public static void Swap(LevelData level, int row, int col, int toRow, int toCol)
        {
            level.field.swapManager.TryToSwap(level.field.GetCell(row, col), toRow, toCol, false);
            Settle(level);
        }

        public static BrickData Put(LevelData level, int row, int col, int brickId, int color = 1, int count = 0)
        {
            CellData cell = level.field.GetCell(row, col);
            // The new brick takes the cell's place; count defaults to 0 and is set only where a
            // brick uses it, as in the timer bomb tests.
            level.field.ReplaceBrick(cell, new BrickParams { id = brickId, color = color, count = count });
            // Read back from the cell, so the caller holds the brick that is now in place.
            return cell.fixedBrick;
        }

        public static List<BrickData> Bricks(LevelData level, Func<CellData, bool> where)
        {
            // Cells with no brick are dropped before the predicate runs, so a predicate can read
            // c.fixedBrick without a null check. The list is a snapshot taken at the moment of the
            // call.
            return level.field.cells.Where(c => c.fixedBrick != null && where(c)).Select(c => c.fixedBrick).ToList();
        }

        public static bool IsGone(BrickData brick)
        {
            // A brick counts as gone once it is fixed to no cell; tests check this after Settle.
            return brick.FixedCell == null;
        }

        public static int Count(LevelData level, Func<CellData, bool> where)
        {
            return level.field.cells.Count(where);
        }
    }

    /// <summary>
    /// Records the effect notices the model sends to its view.
    /// </summary>
    internal class RecordingEffectsListener : IEffectsListener
    {
        /// <summary>
        /// Names in call order. A few also record an argument: BuffShow the boost id, BombState the
        /// flag and CircleBoom the radius.
        /// </summary>
        public readonly List<string> calls = new List<string>();

        public void OnBoostShuffle() { calls.Add("BoostShuffle"); }
        /// <summary>
        /// Calls the completion at once with null, so a shuffle goes on in the same call instead of
        /// waiting for a view animation.
        /// </summary>
        public void OnShuffle(List<CellData> cells, Dictionary<BrickData, CellData> oldCellsByBricks, Action<object[]> onShuffleComplete) { calls.Add("Shuffle"); onShuffleComplete(null); }
        public void OnShuffleComplete() { calls.Add("ShuffleComplete"); }
        public void OnShovel() { calls.Add("Shovel"); }
        public void OnCutChains(List<PincerEffectData> pincersData) { calls.Add("CutChains"); }
        public void OnSwatter(List<CellData> cells, List<int> delays) { calls.Add("Swatter"); }
        public void OnLineHit(bool isVertical, CellData epicenter, int duration, int lineHitType) { calls.Add("LineHit"); }
        public void OnLargeCrossHit(CellData epicenter) { calls.Add("LargeCrossHit"); }
        /// <summary>
        /// Only records; onComplete is not called here, unlike the shuffle and the special brick
        /// flight.
        /// </summary>
        public void OnColorBombHit(List<CellData> cells, List<int> delays, CellData epicenter, ColorLibItem color, Action<object[]> onComplete = null) { calls.Add("ColorBombHit"); }
        public void OnSuperColorBombHit(List<CellData> cells, List<int> delays, CellData epicenter = null, Action<object[]> onComplete = null) { calls.Add("SuperColorBombHit"); }
        public void OnPie(CellData epicenter, int horDirection, int verDirection, int maxDistance) { calls.Add("Pie"); }
        public void OnBoomerang(CellData epicenter, List<CellData> bounceCells, List<int> bounceTimes) { calls.Add("Boomerang"); }
        public void OnRotation(CellData epicenter, List<int> indexes, List<CellData> targetCells, int id) { calls.Add("Rotation"); }
        public void OnRotationComplete(int id) { calls.Add("RotationComplete"); }
        public void OnFreeSwap(CellData fromCell, CellData toCell) { calls.Add("FreeSwap"); }
        public void OnMacheteTransform(CellData cell) { calls.Add("Machete"); }
        public void OnRocket(bool isVertical, bool isReversed, CellData epicenter, CellData upToCell) { calls.Add("Rocket"); }
        public void OnBuffShow(CellData cell, BoostLibItem boost) { calls.Add("BuffShow " + boost.id); }
        public void OnBuffEnd() { calls.Add("BuffEnd"); }
        public void OnSlingShot(CellData cell) { calls.Add("SlingShot"); }
        public void OnHitEverything(CellData epicenter) { calls.Add("HitEverything"); }
        public void SetScoreRedirection(List<CellData> cells, CellData mainCell) { calls.Add("ScoreRedirection"); }
        public void OnFan(List<CellData> affectedCells) { calls.Add("Fan"); }
        public void OnSpecialCombo(CellData targetCell) { calls.Add("SpecialCombo"); }
        public void OnLocustReset() { calls.Add("LocustReset"); }
        public void OnBombStateChange(bool hasReadyBomb) { calls.Add("BombState " + hasReadyBomb); }
        public void OnSprawlLine(List<CellData> affectedCells, List<int> timings) { calls.Add("SprawlLine"); }
        public void OnFeedWhale(WhaleCED targetWhale, List<CellData> matchCells, int whaleFeedDelay) { calls.Add("FeedWhale"); }
        public void OnDistillation(CellData cell, ColorLibItem color, int duration, int id) { calls.Add("Distillation"); }
        public void OnDistillationEnd(int id) { calls.Add("DistillationEnd"); }
        public void OnRewind() { calls.Add("Rewind"); }
        public void OnSwissknifeHit(List<CellData> cells, List<int> delays, CellData epicenter, ColorLibItem color) { calls.Add("Swissknife"); }
        public void OnDarts(List<CellData> cells, List<int> delays) { calls.Add("Darts"); }
        public void OnLanternHit(CellData epicenterCell) { calls.Add("Lantern"); }
        public void OnCircleBoom(CellData epicenterCell, int radius) { calls.Add("CircleBoom " + radius); }
        public void OnLineHitCellBlast(CellData cell) { calls.Add("LineHitCellBlast"); }
        public void onSuperCellHit(CellData cell) { calls.Add("SuperCellHit"); }
        public void onSuperBombHit(CellData cell) { calls.Add("SuperBombHit"); }
        public void OnSuperColorBomb(CellData cell) { calls.Add("SuperColorBomb"); }
        public void OnSuperLineHit(bool isVertical, CellData epicenter, int duration, int lineHitType) { calls.Add("SuperLineHit"); }
        /// <summary>
        /// Calls onFlyDone at once when it is given, so what waits for the flight goes on without
        /// delay.
        /// </summary>
        public void OnSpecialBrickCreate(CellData sourceCell, CellData targetCell, Action onFlyDone = null) { calls.Add("SpecialBrickCreate"); if (onFlyDone != null) onFlyDone(); }
    }

    [Collection("Engine")]
    public class EffectsTests
    {
        public EffectsTests()
        {
            // xUnit builds a new instance for each test, so every test starts UnityEngine.Random
            // from seed 7 and its random choices repeat from run to run.
            UnityEngine.Random.InitState(7);
        }

        /// <summary>
        /// Element id 10 at cell (3, 10), far from the bottom-left corner where the one move
        /// matches.
        /// </summary>
        private const string Fog = "{\"x\":10,\"y\":3,\"value\":{\"id\":10}}";

        // After a matching swap the turn's actors play: a fog nobody touched spreads, and
        // the fly generator brings a fly.
        [Fact]
        public void AfterATurnFogSpreadsAndTheFlyGeneratorBringsAFly()
        {
            // Generator id 7 with probability 1 and totals of 1 brings one fly after the turn.
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), Fog,
                "{\"id\":7,\"fields\":{\"probability\":1,\"totalCount\":1,\"onFieldCount\":1}}");

            EffectsBoard.Swap(level, 6, 2, 7, 2);

            Assert.Equal(1, level.turnsPassed);
            // The untouched fog has spread to one more cell, making 2.
            Assert.Equal(2, EffectsBoard.Count(level, c => c.hasFog));
            Assert.Equal(1, EffectsBoard.Count(level, c => c.hasFly));
        }

        // A level boost (lantern) chosen on the level screen and tapped on a cell hits its
        // row and column and counts as a boost; a double tap on a bomb offers the super bomb buff,
        // which once confirmed blasts the 5x5 square around it.
        [Fact]
        public void LanternBoostAndSuperBombBuffThroughTheLevelScreen()
        {
            var play = new ModelLevel(1);
            RecordingEffectsListener view = new RecordingEffectsListener();
            play.level.field.effectsManager.listener = view;
            // Row 4 and column 5 are collected before the boost, while these bricks are still in
            // place.
            List<BrickData> cross = EffectsBoard.Bricks(play.level, c => c.row == 4 || c.col == 5);

            play.screen.ProcessBoostItemClick(BoostLibrary.Instance.GetItem(BoostLibrary.ID_LANTERN));
            // Column 5 and row 4, each times 1.1, the point the test taps for cell (4, 5), the
            // centre of the cross.
            play.hitArea.mouseUpDelegate(5 * 1.1f, 4 * 1.1f);
            play.Settle();
            Assert.All(cross, b => Assert.True(EffectsBoard.IsGone(b)));
            Assert.Equal(1, play.level.endTurnManager.boostsUsed);

            // Settle has refilled the cross; a bomb is put on the same cell and settled before the
            // taps.
            EffectsBoard.Put(play.level, 4, 5, BrickLibrary.ID_BOMB);
            play.Settle();
            // Rows 2 to 6 and columns 3 to 7, all inside the board, so all 25 bricks of the
            // square.
            List<BrickData> square = EffectsBoard.Bricks(play.level, c => Math.Abs(c.row - 4) <= 2 && Math.Abs(c.col - 5) <= 2);
            // Two down-and-up pairs on the same cell make the double tap that offers the buff.
            for (int tap = 0; tap < 2; tap++)
            {
                play.hitArea.mouseDownDelegate(5 * 1.1f, 4 * 1.1f);
                play.hitArea.mouseUpDelegate(5 * 1.1f, 4 * 1.1f);
            }
            BoostAlertPanel alert = play.screen.boostConfirm;
            Assert.True(alert.isShowing);
            alert.LockByTutorial();
            // Invoking onClick acts as pressing OK, which confirms the buff.
            alert.OkBtn.onClick.Invoke();
            play.Settle();

            Assert.All(square, b => Assert.True(EffectsBoard.IsGone(b)));
            Assert.Contains("BuffShow " + BoostLibrary.ID_SUPER_BOMB_HIT, view.calls);
            Assert.Contains("SuperBombHit", view.calls);
            Assert.Contains("BuffEnd", view.calls);
        }

        // A boost (fan) used on a board without moves ends the turn with a reshuffle that
        // leaves the same bricks, no match and a move.
        [Fact]
        public void DeadBoardIsReshuffledAfterABoost()
        {
            // DeadRows has no move; the fog is there to show the fan clears it.
            LevelData level = EffectsBoard.Load(EffectsBoard.DeadRows(), Fog);
            SwapSearchManager search = level.field.swapManager.swapSearchManager;
            // RefreshMoves comes before HasAvailableMoves, here and after the shuffle, so the
            // answer describes the board as it is now.
            search.RefreshMoves();
            Assert.False(search.HasAvailableMoves());
            // Every brick is kept, to show that the reshuffle moves bricks and removes none.
            List<BrickData> bricks = EffectsBoard.Bricks(level, c => true);

            level.boostManager.ProcessFan();
            EffectsBoard.Settle(level);

            Assert.Equal(0, EffectsBoard.Count(level, c => c.hasFog));
            Assert.Equal(1, level.endTurnManager.shufflesCount);
            search.RefreshMoves();
            Assert.True(search.HasAvailableMoves());
            Assert.Empty(level.field.matchManager.GetMatchList());
            Assert.All(bricks, b => Assert.False(EffectsBoard.IsGone(b)));
        }

        [Fact]
        public void ColorBombSwappedWithABrickBlowsEveryBrickOfItsColour()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());
            BrickData bomb = EffectsBoard.Put(level, 4, 4, BrickLibrary.ID_COLOR_BOMB);
            // The brick to the right has colour (5 + 8) % 5 + 1 = 4 on OneMoveRows; sameColor is
            // collected before the swap.
            ColorLibItem color = level.field.GetCell(4, 5).fixedBrick.color;
            List<BrickData> sameColor = EffectsBoard.Bricks(level, c => c.fixedBrick.color == color);

            EffectsBoard.Swap(level, 4, 4, 4, 5);

            Assert.True(EffectsBoard.IsGone(bomb));
            Assert.All(sameColor, b => Assert.True(EffectsBoard.IsGone(b)));
        }

        [Fact]
        public void TwoLinesSwappedHitTheRowAndTheColumnOfTheTarget()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());
            EffectsBoard.Put(level, 4, 4, BrickLibrary.ID_LINE);
            // The second line brick has colour 2, the first the default 1.
            EffectsBoard.Put(level, 4, 5, BrickLibrary.ID_LINE, 2);
            // The swap's target is (4, 5), so its row 4 and its column 5 are what must be cleared.
            List<BrickData> cross = EffectsBoard.Bricks(level, c => c.row == 4 || c.col == 5);

            EffectsBoard.Swap(level, 4, 4, 4, 5);

            Assert.All(cross, b => Assert.True(EffectsBoard.IsGone(b)));
        }

        [Fact]
        public void HitBombBlastsTheSquareAroundIt()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());
            EffectsBoard.Put(level, 4, 4, BrickLibrary.ID_BOMB);
            // A FORCE hit with no swap blows the 3x3 square from (3, 3) to (5, 5).
            List<BrickData> square = EffectsBoard.Bricks(level, c => Math.Abs(c.row - 4) <= 1 && Math.Abs(c.col - 4) <= 1);

            level.field.GetCell(4, 4).TakeHit(HitType.FORCE);
            EffectsBoard.Settle(level);

            Assert.All(square, b => Assert.True(EffectsBoard.IsGone(b)));
        }

        // The neighbour takes the pie's emptied cell and matches the two bricks above it there.
        [Fact]
        public void PieMovedTowardsANeighbourHitsEveryCellToTheEdgeAndTheNeighbourTakesItsPlace()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());
            BrickData pie = EffectsBoard.Put(level, 4, 4, BrickLibrary.ID_PIE);
            // Simple bricks of colour 1 at (2, 4), (3, 4) and (4, 5). When the pie swaps right,
            // the colour 1 brick moves into (4, 4) under the other two and makes a line of three
            // in column 4. The pie's path, row 4 from column 5 to the edge, is collected before
            // the swap.
            List<BrickData> above = new List<BrickData> { EffectsBoard.Put(level, 2, 4, 1), EffectsBoard.Put(level, 3, 4, 1) };
            EffectsBoard.Put(level, 4, 5, 1);
            List<BrickData> path = EffectsBoard.Bricks(level, c => c.row == 4 && c.col > 4);

            EffectsBoard.Swap(level, 4, 4, 4, 5);

            Assert.True(EffectsBoard.IsGone(pie));
            Assert.All(path, b => Assert.True(EffectsBoard.IsGone(b)));
            Assert.All(above, b => Assert.True(EffectsBoard.IsGone(b)));
            // The pie swap counts as one turn.
            Assert.Equal(1, level.turnsPassed);
        }

        [Fact]
        public void DistillationOnASquareCountsAsOneBoost()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());

            Assert.True(level.boostManager.ProcessDistillation(level.field.GetCell(4, 4)));
            EffectsBoard.Settle(level);

            // The whole square counts as a single boost.
            Assert.Equal(1, level.endTurnManager.boostsUsed);
        }

        [Fact]
        public void SuperColorBombHitsTheColoursAroundItAndEndsTheBuff()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());
            CellData cell = level.field.GetCell(4, 4);
            BrickData bomb = EffectsBoard.Put(level, 4, 4, BrickLibrary.ID_COLOR_BOMB);
            // Distinct colours of the bomb cell's cross neighbours, read before the blast; every
            // brick of those colours is a target.
            List<ColorLibItem> colors = cell.GetCrossNeighbor().Select(c => c.fixedBrick.color).Distinct().ToList();
            List<BrickData> targets = EffectsBoard.Bricks(level, c => colors.Contains(c.fixedBrick.color));
            bool done = false;

            // Settle runs the effect to its end, and done shows that the callback was reached.
            level.field.effectsManager.SuperColorBomb(cell, param => done = true);
            EffectsBoard.Settle(level);

            Assert.True(done);
            Assert.True(EffectsBoard.IsGone(bomb));
            Assert.All(targets, b => Assert.True(EffectsBoard.IsGone(b)));
        }

        [Fact]
        public void ShuffleAskedWhileBricksFallWaitsForTheBoardToSettle()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());
            // The hole at (5, 5) keeps bricks falling, so the shuffle asked for next must wait.
            level.field.SimpleBlowBrick(level.field.GetCell(5, 5).fixedBrick);
            bool? causedMatches = null;

            level.field.effectsManager.Shuffle(matched => causedMatches = matched);
            Assert.Null(causedMatches);
            EffectsBoard.Settle(level);

            // The callback tells whether the shuffle caused matches; either answer passes, but no
            // match may be left.
            Assert.NotNull(causedMatches);
            Assert.Empty(level.field.matchManager.GetMatchList());
        }

        [Fact]
        public void FogHitInATurnDoesNotSpread()
        {
            // A second fog at x 0, y 6, which is cell (6, 0), right above (7, 0), one of the three
            // c cells the move lines up.
            string fogs = Fog + ",{\"x\":0,\"y\":6,\"value\":{\"id\":10}}";
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), fogs);

            EffectsBoard.Swap(level, 6, 2, 7, 2);

            // From 2 fogs to 1: the hit one is gone and neither spread to a new cell, unlike the
            // untouched fog in the first test.
            Assert.Equal(1, EffectsBoard.Count(level, c => c.hasFog));
        }

        [Fact]
        public void RotatorTurnsItsNeighboursOnePlaceClockwise()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());
            CellData center = level.field.GetCell(4, 4);
            BrickData top = center.topCell.fixedBrick;
            BrickData left = center.leftCell.fixedBrick;

            // Turns the ring around (4, 4) clockwise by one place: the top neighbour ends top
            // right, the left one top left, and FixedCell follows each brick.
            level.field.effectsManager.Rotate(center);

            Assert.Same(top, center.topRightCell.fixedBrick);
            Assert.Same(center.topRightCell, top.FixedCell);
            Assert.Same(left, center.topLeftCell.fixedBrick);
        }

        [Fact]
        public void RotatedFogMovesOnAndLeavesItsCellOpen()
        {
            // The fog at x 4, y 3 is cell (3, 4), the centre's top neighbour.
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), "{\"x\":4,\"y\":3,\"value\":{\"id\":10}}");
            CellData center = level.field.GetCell(4, 4);

            level.field.effectsManager.Rotate(center);

            Assert.True(center.topRightCell.hasFog && center.topRightCell.blocksBricks);
            // The fog went with the rotation, and the cell it left no longer blocks bricks.
            Assert.False(center.topCell.hasFog || center.topCell.blocksBricks);
        }

        private class CountingActor : IActor
        {
            public int plays;
            public ActorManager Manager { get; set; }
            public void Play() { plays++; }
        }

        [Fact]
        public void ActorRemovedJustBeforeItsTurnLetsNoPlayedActorPlayAgain()
        {
            var actors = new ActorCollection { type = typeof(CountingActor) };
            actors.Init(null);
            CountingActor first = new CountingActor(), next = new CountingActor(), last = new CountingActor();
            actors.Add(first);
            actors.Add(next);
            actors.Add(last);
            // A new turn is opened before the updates. The first Update plays first; next is
            // removed before its turn, so the second Update plays last.
            actors.OnStartNewTurn();

            actors.Update();
            actors.Remove(next);
            actors.Update();

            Assert.Equal(1, first.plays);
            Assert.Equal(1, last.plays);
            Assert.True(actors.IsStable);
        }

        [Fact]
        public void TimerBombOutOfTurnsFailsTheLevel()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());
            // A timer bomb at (2, 8) in colour 1 with count 1: one turn leaves it ready to blow,
            // and the level fails on the BOMB restriction.
            EffectsBoard.Put(level, 2, 8, BrickLibrary.ID_TIMER_BOMB, 1, 1);

            EffectsBoard.Swap(level, 6, 2, 7, 2);

            Assert.True(level.field.timerBombManager.HasReadyToBlowBomb);
            Assert.Equal(RestrictionType.BOMB, level.FailedRestrictionType);
        }

        [Fact]
        public void SpecialGeneratorStopsAtItsTotal()
        {
            // Generator id 2 may keep 5 on the field but only 1 in total.
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), "",
                "{\"id\":2,\"fields\":{\"probability\":1,\"totalCount\":1,\"onFieldCount\":5}}");

            // Two holes to refill, yet only one brick in GarbageBrickState appears, since the
            // total is 1.
            level.field.SimpleBlowBrick(level.field.GetCell(3, 3).fixedBrick);
            level.field.SimpleBlowBrick(level.field.GetCell(3, 8).fixedBrick);
            EffectsBoard.Settle(level);

            Assert.Equal(1, EffectsBoard.Count(level, c => c.fixedBrick != null && c.fixedBrick.State is GarbageBrickState));
        }

        [Fact]
        public void LocustSpawnerAnnouncesThenSpawnsWithinItsBudget()
        {
            // Element id 20 at x 6, y 7 is the spawner at (7, 6); generator id 6 allows one locust
            // in all.
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), "{\"x\":6,\"y\":7,\"value\":{\"id\":20}}",
                "{\"id\":6,\"fields\":{\"probability\":1,\"totalCount\":1,\"onFieldCount\":1}}");
            LocustGeneratorCED spawner = (LocustGeneratorCED)level.field.GetCell(7, 6).GetElementData(typeof(LocustGeneratorCED));

            // After one turn the spawner announces. Two turns later it has spawned its one locust
            // and announces no more.
            EffectsBoard.PassTurn(level);
            Assert.True(spawner.WillGenerateNextTurn);
            EffectsBoard.PassTurn(level);
            EffectsBoard.PassTurn(level);

            Assert.False(spawner.WillGenerateNextTurn);
            Assert.Equal(1, EffectsBoard.Count(level, c => c.fixedBrick != null && c.fixedBrick.isLocust));
        }

        [Fact]
        public void SwatterSwatsEveryFlyAndNoNewFlyComes()
        {
            string flies = "{\"x\":3,\"y\":3,\"value\":{\"id\":6}},{\"x\":8,\"y\":5,\"value\":{\"id\":6}}";
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), flies,
                "{\"id\":7,\"fields\":{\"probability\":1,\"totalCount\":5,\"onFieldCount\":5}}");
            Assert.True(level.boostManager.CanUseSwatter());

            level.boostManager.ProcessSwatter();
            EffectsBoard.Settle(level);
            // One more turn lets the fly generator act; no fly comes, and CanPossiblyGenerate is
            // false after the swatter.
            EffectsBoard.PassTurn(level);

            Assert.Equal(0, EffectsBoard.Count(level, c => c.hasFly));
            Assert.False(level.field.flyManager.CanPossiblyGenerate());
        }

        [Fact]
        public void FliesGetDifferentFreeDestinations()
        {
            string flies = "{\"x\":3,\"y\":3,\"value\":{\"id\":6}},{\"x\":8,\"y\":5,\"value\":{\"id\":6}}";
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), flies);
            // The second fly is at x 8, y 5, hence GetCell(5, 8).
            FlyCED first = (FlyCED)level.field.GetCell(3, 3).GetElementData(typeof(FlyCED));
            FlyCED second = (FlyCED)level.field.GetCell(5, 8).GetElementData(typeof(FlyCED));

            // Asked one after the other, the two destinations differ, and neither is a cell with a
            // fly.
            CellData a = level.field.flyManager.GetDestinationCell(first);
            CellData b = level.field.flyManager.GetDestinationCell(second);

            Assert.NotSame(a, b);
            Assert.False(a.hasFly || b.hasFly);
        }

        [Fact]
        public void StarFadesAfterItsLifetimeAndAnotherMayCome()
        {
            // Star generator id 5: 2 stars in total, 1 on the field at a time, and count 2, which
            // the test takes as the number of turns a star lasts.
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), "",
                "{\"id\":5,\"fields\":{\"probability\":1,\"totalCount\":2,\"onFieldCount\":1,\"count\":2}}");
            Func<List<BrickData>> stars = () => EffectsBoard.Bricks(level, c => c.fixedBrick.BrickElement is StarBrickElement);

            EffectsBoard.PassTurn(level);
            BrickData first = stars().Single();
            EffectsBoard.PassTurn(level);
            Assert.Same(first, stars().Single());
            EffectsBoard.PassTurn(level);

            // After the third turn the first star's element is gone, and the second of the 2
            // allowed stars is on the board.
            Assert.Null(first.BrickElement);
            Assert.Equal(2, level.field.starManager.totalGenerated);
            Assert.Single(stars());
        }

        [Fact]
        public void BlownMarkerCountsForTheMarkGoal()
        {
            // Element id 3 at x 9, y 2 marks the brick at (2, 9); condition id 4 asks for one
            // mark.
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), "{\"x\":9,\"y\":2,\"value\":{\"id\":3}}", "",
                "{\"id\":4,\"fields\":{\"count\":1}}");
            BrickData marked = level.field.GetCell(2, 9).fixedBrick;
            Assert.True(marked.hasMark);

            level.field.SimpleBlowBrick(marked);

            Assert.True(level.conditionManager.ConditionList.OfType<MarkConditionData>().Single().IsDone);
        }

        [Fact]
        public void LuckyFillLinesUpWithTheNeighboursAndUnluckyDoesNot()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows());
            CellData cell = level.field.GetCell(7, 2);
            // In OneMoveRows, row 7 starts ccb, so (7, 0) and (7, 1) have colour 3. A lucky fill
            // of (7, 2) gives 3 and a line; an unlucky fill gives any other colour.
            ColorLibItem lineColor = level.field.GetCell(7, 0).fixedBrick.color;

            Assert.Same(lineColor, level.luckManager.GetColorToFillCell(cell, true, null));
            Assert.NotSame(lineColor, level.luckManager.GetColorToFillCell(cell, false, null));
        }

        [Fact]
        public void GeneratorDropsItsOwnColoursFirstAndSpecialBricksInTheirColours()
        {
            LevelData level = EffectsBoard.Load(EffectsBoard.OneMoveRows(), "",
                "{\"id\":1,\"fields\":{\"probability\":1,\"totalCount\":5,\"onFieldCount\":5,\"count\":9,\"colors\":\"3\"}}");
            CellData cell = level.field.GetCell(4, 0);
            // A generator element (id 23) at (4, 0) with predefined colour 2; generator rule id 1
            // gives colour 3 and count 9.
            level.field.SpawnCellElement(cell, new CEDParamStruct { id = 23, predefinedColors = "2" });

            // The first brick takes the predefined colour 2 as a simple brick. The second is
            // special, a timer bomb in the rule's colour 3 with count 9.
            BrickData first = level.field.generationManager.TryGenerateBrick(cell.generator);
            BrickData second = level.field.generationManager.TryGenerateBrick(cell.generator);

            Assert.Equal(2, first.color.id);
            Assert.IsType<SimpleBrickState>(first.State);
            Assert.Equal(3, second.color.id);
            Assert.Equal(9, ((TimerBombBrickState)second.State).count);
        }
    }
}
