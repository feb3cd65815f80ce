/*
 * Serializable store of task sets. Each TaskSet holds level tasks with a status, plus integer
 * cooldown, generation and board-text values, and TaskData enumerates the sets directly. The
 * ToString methods nest braces for logging, such as {{{12A},{7C},{3F}}}.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

[Serializable]
public class TaskData : IEnumerable<TaskData.TaskSet>
{
    [Serializable]
    public class Task
    {
        public TaskStatus status;
        public int levelId;

        public override string ToString()
        {
            // Remove(1) keeps only the first letter of the status name, so level 12 Available
            // prints {12A}.
            return "{" + levelId + status.ToString().Remove(1) + "}";
        }
    }

    [Serializable]
    public class TaskSet
    {
        public List<Task> list;
        public int cooldownStamp;
        public int generationStamp;
        public int boardTextID;

        public bool IsValid
        {
            // A set counts as valid only with exactly three tasks.
            get { return list != null && list.Count == 3; }
        }

        public override string ToString()
        {
            StringBuilder stb = new StringBuilder();
            stb.Append("{");
            foreach (var task in list)
            {
                stb.Append(task.ToString());
                stb.Append(",");
            }
            // This cuts the last comma. On an empty list the last character is the opening brace,
            // so the result is just "}".
            stb.Remove(stb.Length - 1, 1);
            stb.Append("}");
            return stb.ToString();
        }
    }
 
    public List<TaskSet> taskSets = new List<TaskSet>();

    public enum TaskStatus
    {
        Available = 0,
        Completed = 1,
        Failed = 2
    }

    #region IEnumerable implementation

    public IEnumerator<TaskSet> GetEnumerator()
    {
        return taskSets.GetEnumerator();
    }

    #endregion

    #region IEnumerable implementation

    System.Collections.IEnumerator IEnumerable.GetEnumerator()
    {
        return taskSets.GetEnumerator();
    }

    #endregion

    public void RefreshTasksCooldowns()
    {
        foreach (var task in taskSets)
        {
            // Only positive cooldowns are reset to -1; zero and negative values stay as they are.
            if (task.cooldownStamp > 0)
                task.cooldownStamp = -1;
        }
    }

    public override string ToString()
    {
        StringBuilder stb = new StringBuilder();
        stb.Append("{");
        foreach(var task in taskSets)
        {
            stb.Append(task.ToString());
            stb.Append(",");
        }
        stb.Remove(stb.Length - 1, 1);
        stb.Append("}");
        return stb.ToString();
    }
}
