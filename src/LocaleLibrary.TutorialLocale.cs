using System;

public partial struct LocaleLibrary
{
    public partial struct TutorialLocale
    {
        /// <summary>
        /// Type of TutorialLocale.level, the level tutorials' part of the locale; the level steps
        /// take their texts from TutorialLibrary, so no field of it is read.
        /// </summary>
        [Serializable]
        public struct LevelLocale
        {
        }
    }
}
