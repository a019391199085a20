/*
 * Contract for archive stores: answer a peer's time-range read for one market and symbol, and
 * append data per symbol.
 */
using LiteNetLib;
using LandeRo.Types;

namespace LandeRo.DataFile
{
    public interface IArchiveSource<TData>
    {
        void ProcessArchiveReadRequest(ArchiveRequestMonitor requestMonitor, NetPeer netPeer, int requestID, byte[] cryptoKey, MarketType marketType, string symbol, long fromTime, long toTime);
        void Write(string symbol, TData data);
    }
}
