/*
 * Menu command whose whole message comes from a delegate given at construction, called with the
 * bot controller each time Message runs; it adds no steps or input handling of its own.
 */
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;

namespace TorviNex.Commands
{
    public sealed class CommandMenu : Command
    {
        private readonly Func<BotController, MessageData> _menuMessage;

        public CommandMenu(BotController manager, Func<BotController, MessageData> message)
            : base(CommandType.MENU, manager, false)
        {
            _menuMessage = message;
        }

        public override MessageData Message()
        {
            return _menuMessage.Invoke(_botController);
        }
    }
}
