using System.Collections.Generic;

namespace DefaultNamespace.Gameplay.Luck
{
    /// <summary>
    /// Tunes the level's difficulty by its rule (levelRules[0]: luck options and targeting). Each
    /// luck option names a checkpoint, the share of the level's turns spent, and the goal
    /// completion (winRate) expected by then. A player behind it gets luck (colours that match), a
    /// player ahead of it gets bad luck (colours that do not).
    /// </summary>
    public class LuckManager
    {
        private LevelData _level;
        private List<LuckOptions> _options;
        /// <summary>
        /// The rule also steers the colours of the bricks the generators drop in.
        /// </summary>
        private bool _targetsGeneration;

        public void Init(LevelData level)
        {
            _level = level;
        }

        /// <summary>
        /// After the rules manager has loaded the level's rule.
        /// </summary>
        public void Load()
        {
            _options = new List<LuckOptions>();
            if (_level.rulesManager.Rule != null)
            {
                _options.AddRange(_level.rulesManager.Rule);
                _options.Sort((a, b) => a.fields.checkpoints.CompareTo(b.fields.checkpoints));
            }

            LevelRuleStruct[] rules = _level.LibItem.levelRules;
            _targetsGeneration = rules != null && rules.Length > 0 && rules[0].targeting != 0;
        }

        /// <summary>
        /// +1 when the player is behind the expected progress, -1 when ahead, 0 when on it or when
        /// the level has no luck rule. For the generators' bricks (forGeneration) only when the rule
        /// targets them.
        /// </summary>
        public int GetLuck(bool forGeneration)
        {
            if (_options == null || _options.Count == 0 || (forGeneration && !_targetsGeneration))
            {
                return 0;
            }

            float spent = SpentShare();
            LuckOptions current = null;
            foreach (LuckOptions option in _options)
            {
                if (option.fields.checkpoints <= spent)
                {
                    current = option;
                }
            }

            if (current == null)
            {
                return 0;
            }

            float done = GoalsDone();
            if (done < current.fields.winRate)
            {
                return 1;
            }
            return done > current.fields.winRate ? -1 : 0;
        }

        /// <summary>
        /// A colour for the cell (not the banned one): for a lucky fill one that lines up with the
        /// most same-coloured neighbours, otherwise one that lines up with the fewest.
        /// </summary>
        public ColorLibItem GetColorToFillCell(CellData cell, bool lucky, ColorLibItem banned)
        {
            List<ColorLibItem> best = new List<ColorLibItem>();
            int bestRun = lucky ? int.MinValue : int.MaxValue;
            foreach (ColorLibItem color in _level.LibItem.Colors)
            {
                if (color == null || color == banned)
                {
                    continue;
                }

                int run = System.Math.Max(
                    CountSameColor(cell.leftCell, color, c => c.leftCell) + CountSameColor(cell.rightCell, color, c => c.rightCell),
                    CountSameColor(cell.topCell, color, c => c.topCell) + CountSameColor(cell.bottomCell, color, c => c.bottomCell));
                if (lucky ? run > bestRun : run < bestRun)
                {
                    bestRun = run;
                    best.Clear();
                }
                if (run == bestRun)
                {
                    best.Add(color);
                }
            }

            return best.Count > 0 ? best.GetRandomElement() : _level.GetRandomColor(banned);
        }

        /// <summary>
        /// How well the level went: for a failed one the share of the goals done, for a won one 1
        /// plus the share of the turns left.
        /// </summary>
        public float GetCompletionScore(bool failed)
        {
            if (failed)
            {
                return GoalsDone();
            }
            return 1f + (1f - SpentShare());
        }

        private static int CountSameColor(CellData cell, ColorLibItem color, System.Func<CellData, CellData> next)
        {
            int count = 0;
            while (cell != null && cell.fixedBrick != null && cell.fixedBrick.isColored && cell.fixedBrick.color == color)
            {
                count++;
                cell = next(cell);
            }
            return count;
        }

        private float SpentShare()
        {
            int total = _level.turnsPassed + _level.LeftTurnCount;
            return total > 0 ? (float)_level.turnsPassed / total : 0f;
        }

        private float GoalsDone()
        {
            float done = _level.conditionManager.CompletePercentage;
            return float.IsNaN(done) ? 0f : done;
        }
    }
}
