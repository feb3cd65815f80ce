/*
 * Holds an effect's start position and an ordered list of target cells. Delays are kept parallel
 * to the targets, so both lists always have the same length.
 */
using System.Collections.Generic;
using UnityEngine;

public class PincerEffectData
{
    public Vector2 startPosition;
    public List<CellData> targets = new List<CellData>();
    public List<float> delays = new List<float>();

    public PincerEffectData(float startPositionX, float startPositionY)
    {
        startPosition = new Vector2(startPositionX, startPositionY);
    }

    public void AddTarget(CellData targetChain, int chainStack)
    {
        targets.Add(targetChain);
        float delay = 1;

        // The first target gets 1. A later target gets 0.618 when it differs from the previous one
        // and 1 when it repeats it, since each chainStack case also sets 1.
        if (targets.Count >= 2)
        {
            if (targets[targets.Count - 1] != targets[targets.Count - 2])
            {
                delay = 0.618f;
            }
            else
            {
                switch (chainStack)
                {
                    case 1:
                        delay = 1;
                        break;
                    case 2:
                        delay = 1;
                        break;
                }
            }
        }

        delays.Add(delay);
    }
}
