using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using _GarmeRel.Scripts.Tutorial;

/// <summary>
/// Level step that shows a combination on the board: the column cells and the row cells are cut
/// out of the dimming and pulse, input is limited to them and the bubble shows the library text.
/// The step completes with the player's swap. Subclasses fill _colCells and _rowCells, ends
/// first; the cell where the two lines cross is in both lists.
/// </summary>
public class MatchCombinationTutorial : TutorialStep
{
    private static readonly Vector2 CHARACTER_POSITION = new Vector2(150f, 0f);
    private static readonly Vector2 BUBBLE_OFFSET = new Vector2(260f, 800f);

    protected readonly List<Cell> _colCells = new List<Cell>();
    protected readonly List<Cell> _rowCells = new List<Cell>();

    private readonly TutorialLibItem _tutorial;
    private readonly List<Cell> _combinationCells = new List<Cell>();

    private Sequence _colPulse;
    private Sequence _rowPulse;
    private Image _character;
    private TutorialBubble _bubble;

    public MatchCombinationTutorial(TutorialLibItem tutorial, int levelId) : base(levelId)
    {
        _tutorial = tutorial;
    }

    protected override void Init()
    {
        PrepareCombinationCells();
        ShowTooltips();
        utility.WaitForSwap(Complete);
    }

    /// <summary>
    /// Joins both lines into the cells that may be touched, the crossing cell once.
    /// </summary>
    protected virtual void PrepareCombinationCells()
    {
        foreach (Cell cell in _colCells)
        {
            AddCombinationCell(cell);
        }

        foreach (Cell cell in _rowCells)
        {
            AddCombinationCell(cell);
        }

        TutorialUtility.AllowCellsOnlyInteraction(_combinationCells);
    }

    private void AddCombinationCell(Cell cell)
    {
        foreach (Cell added in _combinationCells)
        {
            if (added.row == cell.row && added.col == cell.col)
            {
                return;
            }
        }

        _combinationCells.Add(cell);
    }

    protected override void ShowTooltips()
    {
        Cell colStart = _colCells[0];
        Cell colEnd = _colCells[_colCells.Count - 1];
        Cell rowStart = _rowCells[0];
        Cell rowEnd = _rowCells[_rowCells.Count - 1];

        utility.HighlightLineCells(colStart, colEnd);
        utility.HighlightLineCells(rowStart, rowEnd);

        _colPulse = utility.PulseBricks<IBrickState>(colStart.row, colStart.col, colEnd.row, colEnd.col);
        _rowPulse = utility.PulseBricks<IBrickState>(rowStart.row, rowStart.col, rowEnd.row, rowEnd.col);

        _character = utility.CreateCharacter();
        _character.rectTransform.anchoredPosition = CHARACTER_POSITION;
        _bubble = utility.CreateBubbleAt(_character.rectTransform, BUBBLE_OFFSET, TutorialBubble.FROM_LEFT_TOP);
        _bubble.Load(_tutorial.text);
    }

    protected override void Clear()
    {
        if (_colPulse != null)
        {
            _colPulse.Kill();
        }

        if (_rowPulse != null)
        {
            _rowPulse.Kill();
        }

        if (_bubble != null)
        {
            Object.Destroy(_bubble.gameObject);
        }

        if (_character != null)
        {
            Object.Destroy(_character.gameObject);
        }

        TutorialUtility.AllowAllCellsInteraction();
        base.Clear();
    }
}
