/*
 * Finds a route between two cells by breadth-first search over cross neighbours, queueing whole
 * paths. The result runs from fromCell to toCell inclusive, or is null when toCell cannot be
 * reached.
 */
using System.Collections.Generic;

public class BFSPathfinder : IPathfinder
{
    public List<CellData> GetPath(CellData fromCell, CellData toCell)
    {
        Queue<List<CellData>> crawlQueue = new Queue<List<CellData>>();
        List<CellData> visited = new List<CellData>();
        List<CellData> path = new List<CellData>();

        path.Add(fromCell);
        crawlQueue.Enqueue(path);

        while (crawlQueue.Count > 0)
        {
            path = crawlQueue.Dequeue();
            CellData cell = path[path.Count - 1];

            // The target test comes before the visited test, and FIFO order means the first path
            // to reach toCell has the fewest steps. A fromCell equal to toCell returns a one-cell
            // path.
            if (cell == toCell)
            {
                return path;
            }
            
            // Cells are marked when dequeued, not when enqueued, so one cell can wait in the queue
            // on several paths; only the first of them is expanded.
            if (visited.Contains(cell))
            {
                continue;
            }
            
            visited.Add(cell);

            foreach (var neighbor in cell.GetCrossNeighbor())
            {
                if (!neighbor.isEnabled || !neighbor.AllowsSwap)
                {
                    continue;
                }

                var list = new List<CellData>(path);
                list.Add(neighbor);
                crawlQueue.Enqueue(list);
            }
        }

        return null;
    }
}
