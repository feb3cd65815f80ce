/*
 * Turns a house goal's raw need records into thresholds and checks a player against them: Check
 * compares the player's decor category count and decor worth value with the thresholds the
 * constructor keeps.
 */
using System;

[Serializable]
public class NeedData
{
    public int _id;
    public Data data;

    [Serializable]
    public struct Data
    {
        public int count;
        public int category;
    }
}

public class Needs
{
    public Needs(NeedData[] data)
    {
        foreach (NeedData d in data)
        {
            // Ids other than 1 and 2 are ignored, and a later record of the same type overwrites
            // an earlier one; a type with no record leaves its threshold at 0.
            switch ((Type) d._id)
            {
                case Type.DecorCategoryCount:
                    DecorCategoryCount = d.data.count;
                    DecorCategory = d.data.category;
                    break;

                case Type.DecorStarCount:
                    DecorStarCount = d.data.count;
                    break;
            }
        }
    }

    public int DecorCategoryCount { get; private set; }
    public int DecorCategory { get; private set; }
    public int DecorStarCount { get; private set; }

    public bool CheckDecorCategory(PlayerModel player)
    {
        int count = player.GetDecorCategoryCount(DecorCategory);
        return count >= DecorCategoryCount;
    }

    public bool CheckDecorStarCount(PlayerModel player)
    {
        int count = player.GetDecorsWorthValue();
        return count >= DecorStarCount;
    }

    public bool Check(PlayerModel player)
    {
        bool result = CheckDecorCategory(player);
        // &= does not short-circuit, so the star check runs even after the category check fails.
        result &= CheckDecorStarCount(player);
        return result;
    }

    public enum Type
    {
        DecorCategoryCount = 1,
        DecorStarCount = 2
    }
}
