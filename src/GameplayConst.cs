/*
 * Fixed counts for task sets, tasks per set and help-window showings.
 */
using UnityEngine;

class GameplayConst
{
    public const int TASK_SET_COUNT = 2;
    public const int TASKS_PER_SET_COUNT = 3;

    public const int HELP_WINDOW_SHOW_COUNT_MAX = 0;
    public const int HELP_WINDOW_ON_TASKS_SHOW_COUNT_MAX = 3;
}
