// Stand-in for the trading Core service: connection info, core status and the service commands (restart, start, shutdown) of a profile's Core.
using System.Diagnostics;
using LandeRo;
using LandeRo.Network;
using LiteNetLib;

namespace Core
{
    public class ServiceHandlers
    {
        private readonly CoreState _state;
        private readonly Action _restart;
        private int _lastConnectionId;

        /// <param name="restart">disconnects the clients, keeps listening</param>
        public ServiceHandlers(CoreState state, Action restart)
        {
            _state = state;
            _restart = restart;
        }

        public ConnectionInfoData ConnectionInfo(NetPeer peer)
        {
            return new ConnectionInfoData
            {
                connectionId = Interlocked.Increment(ref _lastConnectionId),
                serverStartTime = _state.StartTime,
                peerKey = peer.ToString()
            };
        }

        // The exchange as the licence name, the profile as the comment; the OS line tells running/stopped and the
        // last service command, the version line the updates done.
        public CoreStatusData CoreStatus()
        {
            using var process = Process.GetCurrentProcess();
            var memory = GC.GetGCMemoryInfo();
            return new CoreStatusData(true)
            {
                avgCPU = (int)(process.TotalProcessorTime.TotalMilliseconds * 100 / Math.Max(1, (DateTime.Now - process.StartTime).TotalMilliseconds) / Environment.ProcessorCount),
                avgMemory = (int)((memory.TotalAvailableMemoryBytes - memory.MemoryLoadBytes) >> 20),
                coreUsedMB = (int)(process.WorkingSet64 >> 20),
                freeMB = (int)(new DriveInfo(Path.GetPathRoot(AppContext.BaseDirectory)).AvailableFreeSpace >> 20),
                coreThreads = process.Threads.Count,
                licenseName = _state.Exchange.ToString(),
                buildVersion = $"{BuildInfo.BuildVersion}, updates: {_state.UpdateCount}",
                coreNameOS = $"{Environment.OSVersion}, {(_state.IsRunning ? "running" : "stopped")}, last command: {_state.LastCommand}",
                startingTime = _state.StartTime,
                licenseUserComment = _state.ProfileName
            };
        }

        internal CoreServiceControllerData ServiceCommand(CoreServiceControllerData request)
        {
            var command = request.Command;
            string reply;
            switch (command)
            {
                case CoreServiceCommand.RESTART:
                case CoreServiceCommand.RESTART_WITH_UPDATE:
                case CoreServiceCommand.RESTART_WITH_CLEAR_ORDERS_CACHE:
                case CoreServiceCommand.RESTART_WITH_CLEAR_ARCHIVE_DATA:
                    if (command == CoreServiceCommand.RESTART_WITH_UPDATE)
                    {
                        _state.UpdateCount++;
                    }
                    if (command == CoreServiceCommand.RESTART_WITH_CLEAR_ORDERS_CACHE)
                    {
                        foreach (var market in _state.Markets)
                        {
                            _state.Orders[market].orders.Clear();
                            _state.Recalculate(market);
                        }
                    }
                    _state.StartTime = CoreState.Now;
                    _state.IsRunning = true;
                    _restart();
                    reply = $"restarted at {DateTimeOffset.FromUnixTimeMilliseconds(_state.StartTime):u}";
                    break;
                case CoreServiceCommand.START:
                    _state.IsRunning = true;
                    reply = "running";
                    break;
                case CoreServiceCommand.SHUTDOWN:
                    // Trading stops; the Core keeps answering so that START can reach it.
                    _state.IsRunning = false;
                    reply = "stopped";
                    break;
                default:
                    return Reply($"unknown command {command}");
            }

            _state.LastCommand = command;
            _state.StatusChanged = true;
            return Reply($"{command}: {reply}");
        }

        private static CoreServiceControllerData Reply(string text)
        {
            return new CoreServiceControllerData
            {
                Command = CoreServiceCommand.COMMAND_REPLY,
                KVData = string.Empty,
                CommandReply = text
            };
        }
    }
}
