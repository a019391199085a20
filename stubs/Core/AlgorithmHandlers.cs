// Stand-in for the trading Core service: the algorithms and groups of the profile's CoreState, changed by ALGORITHM_REQUEST.
using LandeRo.Network;
using static LandeRo.Network.AlgorithmData;

namespace Core
{
    public class AlgorithmHandlers
    {
        private readonly CoreState _state;

        public AlgorithmHandlers(CoreState state)
        {
            _state = state;
        }

        public NotificationMessageData AlgorithmRequest(AlgorithmData request)
        {
            var algorithms = _state.Algorithms.algorithms;
            var groups = _state.Algorithms.groups;
            var algorithm = _state.Algorithms.GetAlgorithmByID(request.id);
            var group = groups.Find(x => x.id == request.groupID);
            string done;
            switch (request.actionType)
            {
                case ActionType.SAVE:
                case ActionType.SAVE_START:
                    if (algorithm == null)
                    {
                        algorithm = new AlgorithmData(request) { id = request.id > 0 ? request.id : _state.NextId(), isRunning = false, created = CoreState.Now };
                        algorithms.Add(algorithm);
                    }
                    else
                    {
                        var (isRunning, created) = (algorithm.isRunning, algorithm.created);
                        algorithm.CopyFrom(request);
                        (algorithm.isRunning, algorithm.created) = (isRunning, created);
                    }
                    algorithm.updated = CoreState.Now;
                    algorithm.isRunning |= request.actionType == ActionType.SAVE_START;
                    done = $"{algorithm.name} saved{(algorithm.isRunning ? ", running" : "")}";
                    break;
                case ActionType.START:
                case ActionType.STOP:
                case ActionType.TOGGLE_DEBUG:
                case ActionType.DELETE:
                    if (algorithm == null)
                    {
                        return Replies.Error($"No algorithm {request.id}");
                    }
                    if (request.actionType == ActionType.DELETE)
                    {
                        algorithms.Remove(algorithm);
                        done = $"{algorithm.name} deleted";
                    }
                    else if (request.actionType == ActionType.TOGGLE_DEBUG)
                    {
                        algorithm.isProfilingOn = !algorithm.isProfilingOn;
                        done = $"{algorithm.name} debug {(algorithm.isProfilingOn ? "on" : "off")}";
                    }
                    else
                    {
                        algorithm.isRunning = request.actionType == ActionType.START;
                        done = $"{algorithm.name} {(algorithm.isRunning ? "started" : "stopped")}";
                    }
                    break;
                case ActionType.START_ALL:
                case ActionType.STOP_ALL:
                    var selected = algorithms.Where(x => request.groupID == 0 || x.groupID == request.groupID).ToList();
                    selected.ForEach(x => x.isRunning = request.actionType == ActionType.START_ALL);
                    done = $"{selected.Count} algorithms {(request.actionType == ActionType.START_ALL ? "started" : "stopped")}";
                    break;
                case ActionType.SAVE_GROUP:
                    if (group == null)
                    {
                        group = new AlgorithmGroupData { id = request.groupID > 0 ? request.groupID : _state.NextId() };
                        groups.Add(group);
                    }
                    group.name = request.name;
                    group.groupType = request.groupType;
                    done = $"Group {group.name} saved";
                    break;
                case ActionType.DELETE_GROUP:
                case ActionType.CLONE_GROUP:
                    if (group == null)
                    {
                        return Replies.Error($"No algorithm group {request.groupID}");
                    }
                    if (request.actionType == ActionType.DELETE_GROUP)
                    {
                        groups.Remove(group);
                        algorithms.RemoveAll(x => x.groupID == group.id);
                        done = $"Group {group.name} deleted";
                    }
                    else
                    {
                        var clone = new AlgorithmGroupData(group) { id = _state.NextId(), name = $"{group.name} (clone)" };
                        groups.Add(clone);
                        algorithms.AddRange(algorithms.Where(x => x.groupID == group.id).ToList()
                            .Select(x => new AlgorithmData(x) { id = _state.NextId(), groupID = clone.id, isClone = true, isRunning = false, created = CoreState.Now, updated = CoreState.Now }));
                        done = $"Group {group.name} cloned into {clone.name}";
                    }
                    break;
                default:
                    return Replies.Error($"Unknown algorithm action {request.actionType}");
            }

            _state.AlgorithmsChanged = true;
            return Replies.Ok(done);
        }
    }
}
