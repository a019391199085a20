// Stand-in for the trading Core service: the algorithms of the profile's CoreState, changed by ALGORITHM_REQUEST.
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
            var algorithm = _state.Algorithms.GetAlgorithmByID(request.id);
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
                default:
                    return Replies.Error($"Unknown algorithm action {request.actionType}");
            }

            _state.AlgorithmsChanged = true;
            return Replies.Ok(done);
        }
    }
}
