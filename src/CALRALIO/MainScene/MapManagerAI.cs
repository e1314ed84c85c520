/*
 * Searches a graph of points joined by bridges breadth first, growing every open path by one
 * bridge per round. It either looks for a route to one given point or for routes to points holding
 * a game object of a given type. The public entry points store the goal kind, the target and an
 * optional BridgeReplacer in instance fields, then call FindPathToTarget, which reads them through
 * CheckIfTargetReached and GetBridgePoint. Each call overwrites these fields, so one search must
 * finish before the next starts. Paths are PathHistory lists that never repeat a point, flagged
 * completed or reached as the search goes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CALRALIO.MainScene
{
    public class MapManagerAI
    {
        private bool debugMode;
        /// <summary>
        /// Goal kind for the running search; it chooses which test CheckIfTargetReached applies.
        /// </summary>
        private Task task;
        private MoveToPointController findPoint;
        private GameObjectType findGameObjectType;
        /// <summary>
        /// Set only by GetPathToPoint and cleared to null by FindPathesToGameObjects, so a
        /// replacement from an earlier route search does not carry over.
        /// </summary>
        BridgeReplacer bridgeReplacer;
        private enum Task
        {
            FIND_PATH_TO_POINR, FINDE_GAME_OBJECT
        }
        public MapManagerAI(bool debugMode)
        {
            this.debugMode = debugMode;
        }
        /// <summary>
        /// Runs the full route search, with its 12-step limit, and reports only whether a route was
        /// found.
        /// </summary>
        public bool IfCanReachPoint(MoveToPointController fromPoint, MoveToPointController toPoint, BridgeReplacer bridgeReplacer)
        {
            return GetPathToPoint(fromPoint, toPoint, bridgeReplacer) != null;
        }
        public PathHistory GetPathToPoint(MoveToPointController fromPoint, MoveToPointController toPoint, BridgeReplacer bridgeReplacer)
        {
            task = Task.FIND_PATH_TO_POINR;
            findPoint = toPoint;
            this.bridgeReplacer = bridgeReplacer;
            // With a limit of 12, expansion runs at steps 2 through 12, so a returned path has at
            // most 12 bridges.
            List<PathHistory> path = FindPathToTarget(fromPoint, true, 12);
            if (path == null || path.Count == 0)
                return null;
            return path[0];
        }
        public List<PathHistory> FindPathesToGameObjects(MoveToPointController fromPoint, GameObjectType gameObjectType, int stepsCount)
        {
            task = Task.FINDE_GAME_OBJECT;
            findGameObjectType = gameObjectType;
            bridgeReplacer = null;
            List<PathHistory> paths = FindPathToTarget(fromPoint, false, stepsCount);
            if (paths == null)
                return new List<PathHistory>();
            // Only reached paths are kept, so dead ends and paths cut off by the step limit are
            // dropped. A null result, from a start point with no bridges, becomes an empty list.
            return paths.Where(path => path.IfPathReached()).ToList();
        }
        private List<PathHistory> FindPathToTarget(MoveToPointController fromPoint, bool returnBestPath, int stepsMax)
        {
            if(debugMode)
                Debug.Log("------------------------");
            // A start point with no bridges yields null, which both callers treat as nothing
            // found.
            if (fromPoint.GetBridges().Count == 0)
                return null;
            List<PathHistory> startPath = new List<PathHistory>();
            // Seeds the search with one two-point path per active bridge, skipping bridges that
            // GetBridgePoint cannot resolve.
            foreach (MoveToPointBridgeController bridge in fromPoint.GetBridges())
            {
                if (!bridge.IfBridgeActivate())
                    continue;
                MoveToPointController toPoint = GetBridgePoint(bridge, fromPoint);
                if (toPoint == null)
                    continue;

                PathHistory path = new PathHistory(new List<MoveToPointController> { fromPoint, toPoint });
                if (CheckIfTargetReached(toPoint))
                {
                    // A route search stops at once when a neighbour is the target, while an object
                    // search marks the path and keeps it.
                    if (returnBestPath)
                        return new List<PathHistory> { path };
                    else
                        path.PathReached();
                }
                startPath.Add(path);
            }
            // currentStep counts bridges in the longest path. It is incremented before each round,
            // so the first round builds two-bridge paths. The stop test runs after the round, so
            // after the seeds at least one round runs even when stepsMax is 2 or less.
            int currentStep = 1;
            while (true)
            {
                currentStep++;
                List<PathHistory> pathHistory = new List<PathHistory>();
                foreach (PathHistory path in startPath)
                    ContinuePathConculation(pathHistory, path);
                if (debugMode)
                    Debug.Log("-- " + pathHistory.Count);

                startPath = new List<PathHistory>();
                foreach (PathHistory path in pathHistory)
                {
                    startPath.Add(path);
                    if (debugMode)
                        Debug.Log(path);
                }

                bool pathReached = false;
                // The search counts as completed only when every path is either reached or
                // dead-ended. The loop scans every path, so a reached path is found wherever it
                // lies in the list.
                bool pathCompleted = true;
                PathHistory bestPath = null;
                foreach (PathHistory path in startPath)
                {
                    if (path.IfPathReached())
                    {
                        pathReached = true;
                        bestPath = path;
                    }
                    else if (!path.IfPathCompleted())
                    {
                        pathCompleted = false;
                    }
                }

                // Stops on the first round with a reached path when searching for a route, when no
                // path can grow, or at the step limit. If every bridge from the start was
                // inactive, startPath is empty and pathCompleted stays true, so an empty list
                // comes back.
                if ((returnBestPath && pathReached) || pathCompleted || currentStep >= stepsMax)
                {
                    if (debugMode)
                    {
                        Debug.Log("pathCompleted: " + pathCompleted);
                        Debug.Log("pathReached: " + pathReached);
                        Debug.Log(currentStep);
                        if(bestPath != null)
                            Debug.Log(bestPath);
                    }
                    // When several paths reach the target in the same round, the last one scanned
                    // wins.
                    if (returnBestPath)
                        return bestPath != null ? new List<PathHistory> { bestPath } : new List<PathHistory>();
                    // For object searches every path is returned, reached or not;
                    // FindPathesToGameObjects filters them.
                    return startPath;
                }
            }
        }
        /// <summary>
        /// Grows one path by one bridge: each active bridge to an unvisited point adds a copy of
        /// the path, extended by that point, to pathHistory. If such a point is the target, the
        /// path itself is extended, marked reached, and later bridges are not examined. When
        /// noBranches is true at the end, the path is marked completed and carried into the next
        /// round unchanged, which is how finished paths survive from round to round.
        /// </summary>
        private void ContinuePathConculation(List<PathHistory> pathHistory, PathHistory path)
        {
            MoveToPointController fromPoint = path.points[path.points.Count - 1];
            bool noBranches = true;
            foreach (MoveToPointBridgeController bridge in fromPoint.GetBridges())
            {
                MoveToPointController toPoint = GetBridgePoint(bridge, fromPoint);
                if (!bridge.IfBridgeActivate())
                    continue;
                // Contains keeps each path free of repeated points, so cycles end. Separate paths
                // may still cross the same points, so the number of paths can grow quickly each
                // round.
                if (toPoint == null || path.IfPathCompleted() || path.points.Contains(toPoint))
                {
                    noBranches = true;
                }
                else
                {
                    if (CheckIfTargetReached(toPoint))
                    {
                        noBranches = true;
                        path.PathReached();
                        path.AddPoint(toPoint);
                        break;
                    }
                    noBranches = false;
                    // The constructor copies the list, so sibling branches never share or alter
                    // one another's points.
                    PathHistory newPath = new PathHistory(path.points);
                    newPath.AddPoint(toPoint);
                    pathHistory.Add(newPath);
                }
            }
            if (noBranches)
            {
                path.PathCompleted();
                pathHistory.Add(path);
            }
        }
        private bool CheckIfTargetReached(MoveToPointController point)
        {
            switch (task)
            {
                case Task.FIND_PATH_TO_POINR:
                    // Points are compared by reference.
                    if (point == findPoint)
                        return true;
                    break;
                case Task.FINDE_GAME_OBJECT:
                    // A point without a current game object never matches.
                    if (point.GetCurrentGameObject() != null && point.GetCurrentGameObject().GetGameObjectType() == findGameObjectType)
                        return true;
                    break;
            }
            return false;
        }
        /// <summary>
        /// For the bridge named in bridgeReplacer, its ends come from the replacer instead of the
        /// bridge: basePoint leads to secondPoint and back. From any other point it yields null, so
        /// callers skip it. Every other bridge answers through its own GetPoint.
        /// </summary>
        private MoveToPointController GetBridgePoint(MoveToPointBridgeController bridge, MoveToPointController exeptPoint)
        {
            if(bridgeReplacer != null && bridgeReplacer.bridge == bridge)
            {
                if (exeptPoint == bridgeReplacer.basePoint)
                    return bridgeReplacer.secondPoint;
                else if (exeptPoint == bridgeReplacer.secondPoint)
                    return bridgeReplacer.basePoint;
                return null;
            }
            else
            {
                return bridge.GetPoint(exeptPoint);
            }
        }
        /// <summary>
        /// A path as an ordered list of points from the start, with one flag for a dead end
        /// (completed) and one for reaching the target (reached).
        /// </summary>
        public class PathHistory
        {
            internal List<MoveToPointController> points;
            private bool isPathCompleted;
            private bool isReached;
            /// <summary>
            /// Copies the given points into a new list, so later AddPoint calls on this path leave
            /// the source list unchanged.
            /// </summary>
            public PathHistory(List<MoveToPointController> points)
            {
                this.points = new List<MoveToPointController>();
                foreach (MoveToPointController point in points)
                    this.points.Add(point);
            }
            internal void AddPoint(MoveToPointController point)
            {
                points.Add(point);
            }
            internal bool IfPathCompleted()
            {
                return isPathCompleted;
            }
            internal bool IfPathReached()
            {
                return isReached;
            }
            internal void PathCompleted()
            {
                isPathCompleted = true;
            }
            internal void PathReached()
            {
                // Reaching the target also marks the path completed, so IfPathCompleted is true
                // for every reached path.
                PathCompleted();
                isReached = true;
            }
            public override string ToString()
            {
                if (points.Count == 0)
                    return "null";
                string result = points[0].name;
                for (int i = 1; i < points.Count; i++)
                    result += " -> " + points[i].name;
                if (IfPathReached())
                    return result + " Reached";
                else if (IfPathCompleted())
                    return result + " Completed";
                return result;
            }
            /// <summary>
            /// Counts bridges, not points: a two-point path has length 1.
            /// </summary>
            public int GetLength()
            {
                return points.Count - 1;
            }
            /// <summary>
            /// Returns the first point after the start.
            /// </summary>
            public MoveToPointController GetNextPoint()
            {
                if (points.Count == 0)
                    return null;
                return points[1];
            }
            public MoveToPointController GetPenultimatePoint()
            {
                if (points.Count - 2 < 0)
                    return null;
                return points[points.Count - 2];
            }
            public MoveToPointController GetLastPoint()
            {
                if (points.Count - 1 < 0)
                    return null;
                return points[points.Count - 1];
            }
        }
        /// <summary>
        /// Names one bridge whose ends are read as basePoint and secondPoint during a route search,
        /// overriding what the bridge itself reports; see GetBridgePoint.
        /// </summary>
        public class BridgeReplacer
        {
            public MoveToPointBridgeController bridge;
            public MoveToPointController basePoint;
            public MoveToPointController secondPoint;
            public BridgeReplacer(MoveToPointBridgeController bridge, MoveToPointController basePoint, MoveToPointController secondPoint)
            {
                this.bridge = bridge;
                this.basePoint = basePoint;
                this.secondPoint = secondPoint;
            }
        }
    }
}
