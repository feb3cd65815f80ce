/*
 * Plays levels from the shipped level library headless and checks the match-3 rules through what a
 * player can do. ModelLevel loads a LevelData, hands it to a MainLogic wired with input, decision
 * and boost logic, and gives it a bare LevelScreen so boost offers have a panel to show on. Tests
 * then drive it only through 20 ms ticks and swipes on the shared hit area, and read the board,
 * conditions and counters back. HintListener replaces a brick's listener to record the hints it is
 * asked to show. Several statics are set here and outlive a test (the Unity random seed,
 * BaseFieldView.fieldScale, UserInputLogic.hintDelay, the LevelScreen and AudioManager instances),
 * and the tests sit in one xUnit collection, whose members are not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

namespace Game.Tests
{
    /// <summary>
    /// A level of the shipped library played headless as LevelRoundFlow plays it: LevelData under
    /// MainLogic with UserInputLogic, UserDecisionLogic and BoostLogic, no field view; the player's
    /// taps and drags go into the field hit area in cell units (1.1 per cell, y downwards).
    /// </summary>
    internal class ModelLevel
    {
        public readonly LevelData level;
        /// <summary>
        /// Started by the constructor and advanced only through Tick; its isFinished and isSuccess
        /// flags end the Settle and PlayOut loops.
        /// </summary>
        public readonly MainLogic main;
        /// <summary>
        /// The same hit area goes to both UserInputLogic and BoostLogic, so a swipe reaches
        /// ordinary swaps and an active boost alike.
        /// </summary>
        public readonly FieldViewHitArea hitArea;
        /// <summary>
        /// Taken from LevelScreen.Instance, so every ModelLevel shares one screen object and points
        /// its Level at its own level.
        /// </summary>
        public readonly LevelScreen screen;

        /// <summary>
        /// The input logic needs a brick highlighter, and with no field view there is nothing to
        /// highlight, so both calls do nothing.
        /// </summary>
        private class NoHighlighter : IBrickHighlighter
        {
            public void Highlight(CellData cell)
            {
            }

            public void Hide()
            {
            }
        }

        /// <summary>
        /// The order matters: libraries are loaded before the level is looked up, the level is
        /// loaded before MainLogic is built on it, and the logic is set before Start.
        /// </summary>
        public ModelLevel(int levelId, int seed = 7)
        {
            // Seeding first makes anything drawn from UnityEngine.Random while the board fills
            // repeat from run to run for the same seed.
            UnityEngine.Random.InitState(seed);
            LoadLibraries();
            // fieldScale is static, and a test sets it to 0.31, so each new level resets it to 1
            // before its swipes are turned into cells.
            BaseFieldView.fieldScale = 1f;
            if (AudioManager.Instance == null)
            {
                // The scene-0 object the landing bricks play their sound on.
                CreateAudioManager();
            }
            screen = BuildLevelScreen();

            level = new LevelData();
            level.Init();
            screen.Level = level;
            // Passing null loads the level with no start boost.
            level.SetStartBoost(null);
            level.Preload(LevelLibrary.Instance.GetItem(levelId));
            level.Load();

            hitArea = new GameObject("FieldViewHitArea").AddComponent<FieldViewHitArea>();
            main = new MainLogic(level);
            main.SetLogic(new UserInputLogic(main, level, hitArea, null, new NoHighlighter()), new UserDecisionLogic(main), new BoostLogic(level, main, hitArea));
            main.Start();
            // Tests begin only once the opening board has finished falling and matching.
            Settle();
        }

        /// <summary>
        /// The level screen without its view: the decision logic shows its boost alerts on it.
        /// Its Awake finds no scene to build and stops, as the screen here has nothing to show.
        /// </summary>
        private static LevelScreen BuildLevelScreen()
        {
            LevelScreen screen = LevelScreen.Instance;
            var hardPanel = new GameObject("HardPanel").AddComponent<HardPanel>();
            SetField(hardPanel, "bankButton", new GameObject("BankButton").AddComponent<BaseButton>());
            new GameObject("HardButton").AddComponent<Button>().transform.SetParent(hardPanel.transform);

            // The RectTransform is added first and the panel goes onto the same GameObject.
            var alert = new GameObject("BoostAlertPanel").AddComponent<RectTransform>().gameObject.AddComponent<BoostAlertPanel>();
            // Each string is both the label object's name and the private field of the panel that
            // SetField fills; each label also gets a ContentSizeFitter.
            foreach (string text in new[] { "_title", "_price", "_description" })
            {
                var label = new GameObject(text).AddComponent<Text>();
                label.gameObject.AddComponent<ContentSizeFitter>();
                SetField(alert, text, label);
            }
            SetField(alert, "_okBtn", new GameObject("Ok").AddComponent<Button>());
            SetField(alert, "_cancelBtn", new GameObject("Cancel").AddComponent<Button>());
            SetField(screen, "hardPanel", hardPanel);
            SetField(screen, "_boostAlertPanel", alert);
            // Init is called only after all five fields of the panel have been assigned.
            alert.Init();
            return screen;
        }

        /// <summary>
        /// One frame of the model; the default of 20 ms is the step every loop in these tests
        /// counts by.
        /// </summary>
        public void Tick(int ms = 20)
        {
            main.Update(ms);
        }

        public bool IsSettled
        {
            // All three must hold: no movement on the field, none on the timeline, and no user
            // swap still waiting for its end of turn.
            get { return level.field.IsStable && level.timeLineManager.IsStable && !level.endTurnManager.userMadeSwap; }
        }

        /// <summary>
        /// Plays until the board, the timeline and the turn have settled (or the level is over).
        /// </summary>
        public void Settle()
        {
            // A single quiet tick is not enough: three settled ticks in a row are needed, and any
            // unsettled tick resets the count, so settled, settled, busy, then three settled ends
            // after six ticks.
            int settledFrames = 0;
            // The cap is 120000 ms of model time, 6000 ticks, and a finished level ends the loop
            // at once.
            for (int t = 0; t < 120000 && settledFrames < 3 && !main.isFinished; t += 20)
            {
                Tick();
                settledFrames = IsSettled ? settledFrames + 1 : 0;
            }
        }

        /// <summary>
        /// Plays on until the round is over (won, or failed and the continue declined).
        /// </summary>
        public void PlayOut()
        {
            // Unlike Settle, this ignores IsSettled and ends only when MainLogic finishes or the
            // 6000 ticks run out.
            for (int t = 0; t < 120000 && !main.isFinished; t += 20)
            {
                Tick();
            }
        }

        public void Drag(int row, int col, int toRow, int toCol)
        {
            Press(row, col, toRow, toCol);
            Settle();
        }

        /// <summary>
        /// A drag from one cell to the next, played until the swap itself is over (120 ms).
        /// </summary>
        public void Press(int row, int col, int toRow, int toCol)
        {
            Swipe(hitArea, row, col, toRow, toCol);
            // The bound is inclusive, so with a swap time of 120 ms this runs 7 ticks (0, 20 …
            // 120), one past the swap's own length.
            for (int t = 0; t <= SwapManager.SWAP_TIME; t += 20)
            {
                Tick();
            }
        }

        public CellData Cell(int row, int col)
        {
            return level.field.GetCell(row, col);
        }

        /// <summary>
        /// Gives the bricks the colours of the rows ('a'..'e' = colours 1..5, other letters keep the
        /// brick); without rows, a board with no match and no move.
        /// </summary>
        public void Paint(params string[] rows)
        {
            // The board is taken as 8 rows of 12 cells; a given row must hold at least 12
            // characters, and a missing or null row counts as all '-'.
            for (int r = 0; r < 8; r++)
            {
                for (int c = 0; c < 12; c++)
                {
                    char ch = rows.Length > r && rows[r] != null ? rows[r][c] : '-';
                    // The fallback colour shifts by 1 along a row and by 2 down a column: (0,0)
                    // gets 1, (0,1) gets 2, (1,0) gets 3, so neighbours in a row never share a
                    // colour.
                    int color = ch >= 'a' && ch <= 'e' ? ch - 'a' + 1 : (c + 2 * r) % 5 + 1;
                    BrickData brick = Cell(r, c).fixedBrick;
                    // Only coloured bricks change, and only for '-' or 'a'..'e'; any other letter
                    // leaves the cell's brick as the level loaded it.
                    if (brick != null && brick.isColored && (ch == '-' || (ch >= 'a' && ch <= 'e')))
                    {
                        brick.ChangeColor(ColorLibrary.Instance.GetItem(color));
                    }
                }
            }
        }

        public List<Color32> Colours()
        {
            // One entry per cell in field.cells order, with a default Color32 where there is no
            // brick or no colour, so two calls compare board against board cell by cell.
            return level.field.cells.Select(c => c.fixedBrick != null && c.fixedBrick.color != null ? (Color32)c.fixedBrick.color.GetColor() : new Color32()).ToList();
        }
    }

    /// <summary>
    /// Records what a brick shows of its hints.
    /// </summary>
    internal class HintListener : IBrickDataListener
    {
        /// <summary>
        /// Filled in call order by ShowHint, the only callback here that records anything.
        /// </summary>
        public readonly List<HintType> hints = new List<HintType>();

        public void OnBrickPositionChange(bool fromGenerator = false, bool fromFixToCell = false, bool fromStartFalling = false) { }
        public void OnBrickBlow(bool isForcedSimple) { }
        public void OnBrickHit() { }
        public void OnBrickLand(int passedCellCount) { }
        public void OnBrickIsPrimaryInSwap() { }
        public void OnStateSpecificDataChanged() { }
        public void OnColorChanged() { }
        public void ShowHint(HintType type, bool needAdditive) { hints.Add(type); }
        public void ShowFailSwap(CellData targetCell) { }
        public void OnBrickElementAdded(IBrickElement element) { }
        public void OnBrickElementRemoved(IBrickElement element) { }
    }

    /// <summary>
    /// The match-3 model: play, special bricks, hints and rewind through MainLogic, then the rules
    /// they rest on. Level ids are those of StreamingAssets/Library_en.txt (1 colour goal, 2 score only,
    /// 3 time, 9 hamster road).
    /// </summary>
    [Collection("Engine")]
    public class ModelTests
    {
        [Fact]
        public void ShippedLevelIsPlayedWithFieldSwapsToAWin()
        {
            var play = new ModelLevel(1);
            ColorLibItem goalColour = ColorLibrary.Instance.GetItem(1);

            // Stops once the main conditions are met or after 20 swaps, whichever comes first.
            for (int turn = 0; turn < 20 && !play.level.isMainConditionsComplete; turn++)
            {
                List<MoveData> moves = play.level.field.swapManager.swapSearchManager.AvailableMoves;
                // Greedy choice: the move whose cells hold the most bricks of the goal colour;
                // First throws if the field offers no move.
                MoveData move = moves.OrderByDescending(m => m.cells.Count(c => c != null && c.fixedBrick != null && c.fixedBrick.color == goalColour)).First();
                play.Drag(move.primarySwapCell.row, move.primarySwapCell.col, move.secondarySwapCell.row, move.secondarySwapCell.col);
            }
            play.PlayOut();

            Assert.True(play.main.isFinished && play.main.isSuccess);
            Assert.True(play.level.ConditionList.OfType<ColorConditionData>().Single().IsDone);
            // The turns left at the goal became line bricks of the final effect and were blown.
            Assert.Equal(20 - play.level.turnsPassed, play.level.leftTurnBeforeEffects);
            Assert.Equal(0, play.level.LeftTurnCount);
            // fxBrickCount counts at least the line bricks made from the turns left over.
            Assert.True(play.level.fxBrickCount >= play.level.leftTurnBeforeEffects);
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TurnsRunOutAndTheContinueOfferDecidesTheLevel(bool accept)
        {
            var play = new ModelLevel(1);
            // Row 7 gets 'a' in columns 0 and 1 and row 6 in column 2, so the swap of (6,2) with
            // (7,2) below completes three in row 7.
            play.Paint(null, null, null, null, null, null, "--a---------", "aa----------");
            // Leaves exactly one turn, so the matching swap uses the last one and the turn
            // restriction fails.
            play.level.DecrementTurnCount(play.level.LeftTurnCount - 1);

            play.Drag(6, 2, 7, 2);
            BoostAlertPanel offer = play.screen.boostConfirm;

            Assert.Equal(RestrictionType.TURN, play.level.FailedRestrictionType);
            Assert.True(play.main.IsPaused() && offer.isShowing);
            if (accept)
            {
                offer.LockByTutorial();
                offer.OkBtn.onClick.Invoke();
                play.Settle();
                Assert.False(play.main.isFinished || play.level.isFinished || play.main.IsPaused());
                // Accepting adds the first property value of boost 15 to the turn count, which was
                // zero.
                Assert.Equal(BoostLibrary.Instance.GetItem(15).properties[0].value, play.level.LeftTurnCount);
            }
            else
            {
                // The cancel handler is non-public, so it is reached by reflection on the panel.
                play.screen.boostConfirm.GetType().GetMethod("OnCancelBtnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(offer, null);
                Assert.True(play.main.isFinished && !play.main.isSuccess);
            }
        }

        /// <summary>
        /// Third case: columns 5 and 6 of column 2 plus (7,0), (7,1) and (7,3) are 'c', and moving
        /// the brick at (7,3) to (7,2) makes a row of three and a column of three sharing that
        /// cell.
        /// </summary>
        [Theory]
        [InlineData(null, "--a---------", "aa-a--------", 6, 2, 7, 2, typeof(LineBrickState))]
        [InlineData(null, "--a---------", "aa-aa-------", 6, 2, 7, 2, typeof(ColorBombBrickState))]
        [InlineData("--c---------", "--c---------", "cc-c--------", 7, 3, 7, 2, typeof(BombBrickState))]
        public void MatchShapesLeaveTheirSpecialBrickWhereTheSwapEnded(string row5, string row6, string row7, int row, int col, int toRow, int toCol, Type special)
        {
            var play = new ModelLevel(1);
            play.Paint(null, null, null, null, null, row5, row6, row7);
            // The painted board must hold no match before the swap, or the special could come from
            // somewhere else.
            Assert.Empty(play.level.field.matchManager.GetMatchList());

            play.Press(row, col, toRow, toCol);

            Assert.IsType(special, play.Cell(toRow, toCol).fixedBrick.State);
            // Exactly one brick of that state on the whole board.
            Assert.True(play.level.field.cells.Count(c => c.fixedBrick != null && c.fixedBrick.State.GetType() == special) == 1);
        }

        // Cells shrink with fieldScale below a 1.6 aspect ratio (0.31 at 1080x1920), their half-cell offset too.
        [Fact]
        public void DragOnANarrowScreenReadsTheCellUnderTheFinger()
        {
            var play = new ModelLevel(1);
            // Row 7 holds 'a' at columns 5, 6 and 8 and row 6 at column 7, so dragging (6,7) down
            // fills (7,7) and makes four in a row.
            play.Paint(null, null, null, null, null, null, "-------a----", "-----aa-a---");
            // Set after the constructor so the board was built at scale 1 and only the swipe is
            // read at the narrow scale.
            BaseFieldView.fieldScale = 0.31f;

            play.Press(6, 7, 7, 7);

            Assert.IsType<LineBrickState>(play.Cell(7, 7).fixedBrick.State);
        }

        [Fact]
        public void IdleBoardShowsAHintAndRewindTakesBackTheTurn()
        {
            var play = new ModelLevel(1);
            // Each brick's listener is replaced by a recorder, one per brick present at the start.
            var listeners = play.level.field.cells.Where(c => c.fixedBrick != null).Select(c => { var listener = new HintListener(); c.fixedBrick.listener = listener; return listener; }).ToList();
            int gameHintDelay = UserInputLogic.hintDelay;
            // hintDelay is static, so the game value is saved and put back after the 1200 ms wait,
            // which outlasts the 1000 ms delay.
            UserInputLogic.hintDelay = 1000;
            play.main.UserInputLogic.NotifyUserIsActive();
            for (int t = 0; t < 1200; t += 20)
            {
                play.Tick();
            }
            UserInputLogic.hintDelay = gameHintDelay;
            Assert.Contains(listeners, l => l.hints.Count > 0);

            List<Color32> before = play.Colours();
            MoveData move = play.level.field.swapManager.swapSearchManager.AvailableMoves[0];
            play.Drag(move.primarySwapCell.row, move.primarySwapCell.col, move.secondarySwapCell.row, move.secondarySwapCell.col);
            // Level 1 starts with 20 turns, and one match costs one.
            Assert.Equal(19, play.level.LeftTurnCount);
            Assert.True(play.main.RewindPossible);

            play.screen.ProcessBoostItemClick(BoostLibrary.Instance.GetItem(BoostLibrary.ID_REWIND));
            play.Settle();

            Assert.Equal(20, play.level.LeftTurnCount);
            // Rewind must restore every cell's colour, not only the turn count.
            Assert.Equal(before, play.Colours());
        }

        [Fact]
        public void GloveTappedWithoutADragIsPutAwayAndTheNextDragLeavesTheTappedBrick()
        {
            var play = new ModelLevel(1);
            BrickData tapped = play.Cell(2, 2).fixedBrick;

            play.screen.ProcessBoostItemClick(BoostLibrary.Instance.GetItem(BoostLibrary.ID_ACTION_FREE_SWAP));
            // A zero-length swipe on (2,2) is a tap, which puts the glove away rather than moving
            // a brick.
            Swipe(play.hitArea, 2, 2, 2, 2);
            Assert.Null(play.level.ActiveBoost);

            play.Drag(6, 9, 6, 10);
            // The next ordinary drag, far from (2,2), leaves the tapped brick in its cell.
            Assert.Same(play.Cell(2, 2), tapped.FixedCell);
        }

        [Theory]
        [InlineData("aaa---------", typeof(BaseMatchData), 3, 0)]
        [InlineData("aaaa--------", typeof(FourMatchData), 4, BrickLibrary.ID_LINE)]
        [InlineData("aaaaa-------", typeof(FiveMatchData), 5, BrickLibrary.ID_COLOR_BOMB)]
        [InlineData("aaa---------|a|a", typeof(BaseMatchData), 5, BrickLibrary.ID_BOMB)]
        public void MatchShapes(string shape, Type type, int cells, int special)
        {
            var play = new ModelLevel(2);
            string[] parts = shape.Split('|');
            // The first part is row 7; each further part paints 'a' at column 0 of row 6, then row
            // 5, so "aaa|a|a" is an L of five cells.
            play.Paint(null, null, null, null, null, parts.Length > 2 ? "a-----------" : null, parts.Length > 1 ? "a-----------" : null, parts[0]);

            // Single asserts that the painted board holds exactly one match.
            BaseMatchData match = play.level.field.matchManager.GetMatchList().Single();

            Assert.IsType(type, match);
            Assert.Equal(cells, match.cells.Count);
            Assert.Equal(special, match.SpecialBrickId);
        }

        [Fact]
        public void SquareMatchFeedsTheWhaleOfAWhaleLevel()
        {
            var play = new ModelLevel(7);
            // A 2x2 block of colour 5 at rows 6 and 7, columns 7 and 8.
            play.Paint(null, null, null, null, null, null, "-------ee---", "-------ee---");
            WhaleCED whale = (WhaleCED)play.Cell(5, 0).GetElementData(typeof(WhaleCED));

            Assert.True(play.level.field.matchManager.GetMatchList().Single().IsSquare);
            // The square is blown directly through the match manager from one of its cells, with
            // no swap.
            play.level.field.matchManager.MatchSimple(play.Cell(6, 7));
            play.Settle();

            Assert.Equal(0.2f, whale.FedRatio);
        }

        [Fact]
        public void SwapWithoutMatchGoesBackAndCostsNoTurn()
        {
            var play = new ModelLevel(2);
            // No rows given, so every coloured brick gets the fallback colour and the board has no
            // match.
            play.Paint();
            List<Color32> before = play.Colours();

            play.Drag(5, 5, 5, 6);

            Assert.Equal(before, play.Colours());
            // Level 2 starts with 15 turns, and none is spent on a swap that goes back.
            Assert.Equal(15, play.level.LeftTurnCount);
            Assert.Equal(0, play.level.turnsPassed);
        }

        [Fact]
        public void TapAfterASlideSwapSelectsTheTappedBrick()
        {
            var play = new ModelLevel(2);
            play.Paint();
            play.Drag(5, 5, 5, 6);

            Swipe(play.hitArea, 2, 2, 2, 2);

            // clickSourceCell is private and read by reflection; the tap must select (2,2) even
            // though the previous gesture was a slide.
            Assert.Same(play.Cell(2, 2), Field<CellData>(play.main.UserInputLogic, "clickSourceCell"));
        }

        [Fact]
        public void MatchOfThreeScoresItsBricksAndTheNeighbourHitBreaksGarbage()
        {
            var play = new ModelLevel(2);
            play.Paint(null, null, null, null, null, null, "--a---------", "aa----------");
            // The garbage sits next to (7,2), the end of the row of three the swap makes.
            play.level.field.ReplaceBrick(play.Cell(7, 3), new BrickParams { id = BrickLibrary.ID_GARBAGE });
            play.Settle();
            BrickData garbage = play.Cell(7, 3).fixedBrick;

            play.Drag(6, 2, 7, 2);

            Assert.Null(garbage.FixedCell);
            Assert.Equal(14, play.level.LeftTurnCount);
            Assert.Equal(1, play.level.turnsPassed);
            // At least the points of three bricks of id 1 plus the garbage's, since falls after
            // the match may score more.
            Assert.True(play.level.conditionManager.Score.currentCount >= 3 * BrickLibrary.Instance.GetItem(1).points + BrickLibrary.Instance.GetItem(BrickLibrary.ID_GARBAGE).points);
        }

        [Fact]
        public void TimeLevelFailsWhenItsClockRunsOut()
        {
            var play = new ModelLevel(3);

            // 59 s of ticks leave no failed restriction and a count of one on the time level.
            for (int t = 0; t < 59000; t += 20)
            {
                play.Tick();
            }
            Assert.Equal(-1, play.level.FailedRestrictionType);
            Assert.Equal(1, play.level.LeftTurnCount);
            // With 2000 ms of frozen time, 2000 ms of ticks leave the count where it was.
            play.level.frozenTimeLeft = 2000;
            for (int t = 0; t < 2000; t += 20)
            {
                play.Tick();
            }
            Assert.Equal(1, play.level.LeftTurnCount);
            // 1100 ms more use up the last unit and fail on time, and the level pauses rather than
            // finishing.
            for (int t = 0; t < 1100; t += 20)
            {
                play.Tick();
            }

            Assert.Equal(RestrictionType.TIME, play.level.FailedRestrictionType);
            Assert.True(play.main.IsPaused());
        }

        [Fact]
        public void ScoreOnlyLevelPlaysItsTurnsOutAndWinsOnTheFirstStarsPoints()
        {
            var play = new ModelLevel(2);
            // Reaching the lowest grading score alone does not complete a score-only level while
            // turns remain.
            play.level.ChangeScore(play.level.LibItem.MinGradingPoints);
            play.Settle();
            Assert.False(play.level.isMainConditionsComplete);

            // Taking every remaining turn lets the level end, and PlayOut must find it won.
            play.level.DecrementTurnCount(play.level.LeftTurnCount);
            play.PlayOut();

            Assert.True(play.main.isFinished && play.main.isSuccess);
        }

        [Fact]
        public void LocustClimbingOntoItsReceiverFailsTheLevelWithoutAnOffer()
        {
            var play = new ModelLevel(9);
            play.level.field.ReplaceBrick(play.Cell(2, 10), new BrickParams { id = BrickLibrary.ID_LOCUST, color = 1 });
            play.Settle();

            // Marks a user swap so the end of turn runs, which moves the locust placed at (2,10).
            play.level.endTurnManager.OnUserMadeSwap();
            play.PlayOut();

            Assert.Equal(RestrictionType.LOCUST, play.level.FailedRestrictionType);
            Assert.True(play.main.isFinished && !play.main.isSuccess);
            // Unlike the turn restriction, the locust failure ends the round with no continue
            // offer on screen.
            Assert.False(play.screen.boostConfirm.isShowing);
        }

        [Fact]
        public void RuneCannotBeBlownButIsCollectedOnItsReceiver()
        {
            var play = new ModelLevel(6);
            play.level.field.ReplaceBrick(play.Cell(6, 5), new BrickParams { id = BrickLibrary.ID_FALL_GUIDABLE });
            BrickData rune = play.Cell(6, 5).fixedBrick;
            play.Settle();

            // A forced hit leaves the rune in its cell.
            play.Cell(6, 5).TakeHit(HitType.FORCE);
            Assert.Same(rune, play.Cell(6, 5).fixedBrick);
            // Blowing the brick below the rune lets it fall onto (7,5), where it is collected and
            // counted.
            play.level.field.SimpleBlowBrick(play.Cell(7, 5).fixedBrick);
            play.Settle();

            Assert.Null(rune.FixedCell);
            Assert.Equal(1, play.level.ConditionList.OfType<GuideVerticalConditionData>().Single().currentCount);
        }

        [Fact]
        public void CaterpillarWalksIntoTheCellsEmptiedAheadAndCountsAtTheEndOfItsRoad()
        {
            var play = new ModelLevel(9);
            BrickData hamster = play.Cell(7, 1).fixedBrick;
            GuideHorizontalConditionData goal = play.level.conditionManager.GuidableHorizontal;

            // Each step blows the brick in the next caterpillar cell and settles; the loop ends
            // when the hamster leaves the board or after ten steps.
            for (int step = 0; step < 10 && hamster.FixedCell != null; step++)
            {
                CellData ahead = hamster.FixedCell.NextCaterpillarCell;
                play.level.field.SimpleBlowBrick(ahead.fixedBrick);
                play.Settle();
            }

            Assert.Null(hamster.FixedCell);
            Assert.True(goal.IsDone);
            Assert.Equal(1f, goal.CompletePercentage);
        }
    }
}
