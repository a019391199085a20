using LandeRo.Network;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace TorviNex.Commands.Parsers
{
    public interface IParser
    {
        bool TryParse(string text, [MaybeNullWhen(false)] out List<SignalData> signalDatas);
    }
}
