/*
 * Defines houses with their rooms, assets, star value, design goals, reward drops and camera
 * limits. Init turns each goal's raw NeedData into a Needs object and sums the drops into a Drops
 * object. It also makes sure that camera, camera.min and camera.max exist with usable values,
 * building defaults where the data is missing and repairing bad ranges where it is present.
 */
using System;
using UnityEngine;

[Serializable]
public class HouseLibItem : BaseLibItem
{
    public int[] rooms;
    public string asset;
    public string background;
    public string dialogues;
    public int stars;
    public DesignGoalData[] need;
    public DropData[] drop;
    public CameraLimiters camera;

    public Drops Drops { get; private set; }

    public override void Init()
    {
        if (need != null)
        {
            foreach (DesignGoalData d in need)
            {
                d.needs = new Needs(d.value);
            }
        }

        if (drop != null)
        {
            // With no drop array, Drops stays null, so callers must check it.
            Drops = new Drops(drop);
        }

        if (camera != null)
        {
            if (camera.min == null)
                camera.min = CameraLimiters.CameraData.Default();
            else
                camera.min.Validate();

            if (camera.max == null)
                camera.max = CameraLimiters.CameraData.Default();
            else
                camera.max.Validate();
        }
        else
        {
            // With no camera block at all, both limits get the defaults: angle 30 and X and Z
            // ranges of 0 to 20.
            camera = new CameraLimiters();
            camera.min = CameraLimiters.CameraData.Default();
            camera.max = CameraLimiters.CameraData.Default();
        }
    }

    [Serializable]
    public class DesignGoalData
    {
        public string title;
        public NeedData[] value;

        public Needs needs;
    }

    [Serializable]
    public class CameraLimiters
    {
        public CameraData min;
        public CameraData max;

        [Serializable]
        public class CameraData
        {
            public int angle;

            public int minX;
            public int maxX;

            public int minZ;
            public int maxZ;

            public static CameraData Default()
            {
                var result = new CameraData();

                result.SetDefaultAngle();
                result.SetDefaultX();
                result.SetDefaultZ();

                return result;
            }

            /// <summary>
            /// Each value or pair is repaired on its own: an angle of -5 becomes 30, and minX 4
            /// with maxX 2 becomes 0 and 20. A zero at either end of a range also resets that
            /// range, while the other range keeps its values.
            /// </summary>
            public void Validate()
            {
                if (angle <= 0)
                    SetDefaultAngle();

                if (minX == 0 || maxX == 0 || minX >= maxX)
                    SetDefaultX();

                if (minZ == 0 || maxZ == 0 || minZ >= maxZ)
                    SetDefaultZ();
            }

            void SetDefaultX()
            {
                minX = 0;
                maxX = 20;
            }

            void SetDefaultZ()
            {
                minZ = 0;
                maxZ = 20;
            }

            void SetDefaultAngle()
            {
                angle = 30;
            }
        }
    }
}

[Serializable]
public class HouseLibrary : BaseLibrary
{
    public static readonly HouseLibrary Instance = new HouseLibrary();

    public HouseLibItem GetItem(int id)
    {
        return (HouseLibItem) GetBaseItem(id);
    }
}
