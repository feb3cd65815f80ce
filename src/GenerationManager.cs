/*
 * Init must run before Load, and Load before TryGenerateBrick, because all three read the field
 * and its level; Clear gives the two owned generators null parameters. TryGenerateBrick chooses
 * brick parameters in ranked cases and builds the brick from them. PickSpecialGenerator first
 * recounts the live garbage and antiline bricks from the field's brick list, then asks each
 * candidate generator whether it is ready. The timer bomb, rune, fish and bailer generators belong
 * to the field; only the garbage and antiline ones are held here.
 */
using System.Collections.Generic;

/// <summary>
/// Makes the bricks that generator cells drop in: the generator's own colour queue first, then a
/// special brick when one of the level's special generators fires, otherwise a simple brick of a
/// random (or, by the level's luck rule, a chosen) colour. The brick is handed back unregistered;
/// the fall manager adds it and starts its fall.
/// </summary>
public class GenerationManager
{
    private FieldData _field;
    private readonly BaseGenerator _garbageGenerator = new BaseGenerator();
    private readonly BaseGenerator _antilineGenerator = new BaseGenerator();

    public void Init(FieldData field)
    {
        _field = field;
    }

    public void Load()
    {
        LevelLibItem libItem = _field.level.LibItem;
        _garbageGenerator.LoadParams(libItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_GARBAGE));
        _antilineGenerator.LoadParams(libItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_ANTILINE));
    }

    public void Clear()
    {
        _garbageGenerator.LoadParams(null);
        _antilineGenerator.LoadParams(null);
    }

    public BrickData TryGenerateBrick(GeneratorCED generator)
    {
        BrickParams param;
        // A predefined colour queue takes precedence, so while it has colours no special generator
        // is asked or advanced.
        if (generator.HasPredefinedColors)
        {
            param = new BrickParams
            {
                id = BrickLibrary.ID_SIMPLE,
                color = generator.GetNextPredefinedColor().id
            };
        }
        else
        {
            int brickId;
            BaseGenerator special = PickSpecialGenerator(generator, out brickId);
            if (special != null)
            {
                // OnGenerated is called only on the chosen generator, before its colour and count
                // are read into the parameters.
                special.OnGenerated();
                param = new BrickParams
                {
                    id = brickId,
                    color = special.PickColor(_field.level).id,
                    count = special.count
                };
            }
            else
            {
                param = new BrickParams
                {
                    id = BrickLibrary.ID_SIMPLE,
                    color = PickColor(generator).id
                };
            }
        }

        BrickData brick = new BrickData();
        brick.Load(param, _field);
        return brick;
    }

    private ColorLibItem PickColor(GeneratorCED generator)
    {
        // A nonzero luck, of either sign, lets the luck manager choose the colour for the
        // generator's cell, with the sign passed as a bool; zero falls back to a random level
        // colour.
        int luck = _field.level.luckManager.GetLuck(true);
        if (luck != 0)
        {
            return _field.level.luckManager.GetColorToFillCell(generator.ParentCell, luck > 0, null);
        }
        return _field.level.GetRandomColor(null);
    }

    /// <summary>
    /// Every special generator rolls its chance; of those that fire one is taken by weight.
    /// </summary>
    private BaseGenerator PickSpecialGenerator(GeneratorCED generator, out int brickId)
    {
        // The alive counts are rebuilt from the whole brick list on every call, so each generator
        // sees the board as it is now.
        _garbageGenerator.currentAliveCount = CountBricks(BrickLibrary.ID_GARBAGE);
        _antilineGenerator.currentAliveCount = CountBricks(BrickLibrary.ID_ANTILINE);

        List<BaseGenerator> fired = new List<BaseGenerator>();
        List<int> firedBrickIds = new List<int>();
        TryFire(_field.timerBombManager, BrickLibrary.ID_TIMER_BOMB, fired, firedBrickIds);
        TryFire(_garbageGenerator, BrickLibrary.ID_GARBAGE, fired, firedBrickIds);
        TryFire(_antilineGenerator, BrickLibrary.ID_ANTILINE, fired, firedBrickIds);
        // Rune bricks are candidates only for generators that allow them.
        if (generator.CanGenerateRunes)
        {
            TryFire(_field.runeManager, BrickLibrary.ID_FALL_GUIDABLE, fired, firedBrickIds);
        }
        TryFire(_field.fishManager, BrickLibrary.ID_FISH, fired, firedBrickIds);
        TryFire(_field.bailerManager, BrickLibrary.ID_BAILER, fired, firedBrickIds);

        // Set before the early return so the out parameter is always assigned; with nothing fired
        // the caller makes a simple brick.
        brickId = BrickLibrary.ID_SIMPLE;
        if (fired.Count == 0)
        {
            return null;
        }

        float totalWeight = 0;
        foreach (BaseGenerator g in fired)
        {
            totalWeight += g.weight;
        }

        // The last index covers a roll equal to the total, which leaves zero after all
        // subtractions. Example: weights 1 and 3 give a total of 4; a roll of 2.5 becomes 1.5,
        // then -1.5, so index 1 is chosen.
        int index = fired.Count - 1;
        if (totalWeight > 0)
        {
            float roll = UnityEngine.Random.value * totalWeight;
            for (int i = 0; i < fired.Count; i++)
            {
                roll -= fired[i].weight;
                if (roll < 0)
                {
                    index = i;
                    break;
                }
            }
        }
        else
        {
            // When the weights sum to zero or less, each fired generator is equally likely; the
            // int Range excludes its upper bound.
            index = UnityEngine.Random.Range(0, fired.Count);
        }

        // TryFire fills both lists together, so one index pairs a generator with its brick id.
        brickId = firedBrickIds[index];
        return fired[index];
    }

    private static void TryFire(BaseGenerator generator, int brickId, List<BaseGenerator> fired, List<int> firedBrickIds)
    {
        if (generator.IsReadyToGenerate())
        {
            fired.Add(generator);
            firedBrickIds.Add(brickId);
        }
    }

    private int CountBricks(int brickId)
    {
        int count = 0;
        for (LinkedListNode<BrickData> node = _field.brickList.First; node != null; node = node.Next)
        {
            // Bricks without a lib item are not counted.
            if (node.Value.libItem != null && node.Value.libItem.id == brickId)
            {
                count++;
            }
        }
        return count;
    }
}
