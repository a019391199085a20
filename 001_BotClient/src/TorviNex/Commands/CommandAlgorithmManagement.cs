using LandeRo.Network;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Utils;
using System.Text;

namespace TorviNex.Commands
{
    public sealed class CommandAlgorithmManagement : Command
    {
        private AlgorithmData _request;
        private readonly HashSet<AlgorithmData> _selectedAlgorithms = new();
        private HashSet<AlgorithmData> _algorithmsData = new();

        public CommandAlgorithmManagement(BotController manager) : base(Types.Enums.CommandType.MENU_ALGORITHM, manager)
        {
            _steps = new(StepType.PROFILE,
                         StepType.ACTION,
                         StepType.ALGORITHMS);

            _request = new() { actionType = AlgorithmData.ActionType.START };
            _selectedProfiles.profiles.Clear();
            _steps.Set(_firstStep);
        }

        private string Text()
        {
            StringBuilder sb = new(ChatMessages.HeaderItem(ChatMessages.FieldAlgorithmManagement));
            sb.Append(InputItem(ChatMessages.FieldProfile, _selectedProfiles.ProfileNames, StepType.PROFILE));
            sb.Append(InputItem(ChatMessages.TextSelectAction, _request.actionType, StepType.ACTION));
            sb.Append(InputItem(ChatMessages.TextSelectAlgorithmName, string.Join(",\n", _selectedAlgorithms.Select(x => x.GettArgumentValue("info"))), StepType.ALGORITHMS));
            sb.Append('\n');
            return sb.ToString();
        }

        public override MessageData Message() => ChatMessages.AddDescription(Text(), _steps.CurrentStep.Value switch
        {
            StepType.PROFILE => ChatMessages.SelectProfile(ProfileManager),
            StepType.ACTION => ChatMessages.MessageAlgorithmActionType,
            StepType.ALGORITHMS => _request.actionType switch
            {
                AlgorithmData.ActionType.STOP => ChatMessages.AlgorithmNames(_algorithmsData.Where(x => x.isRunning), _selectedAlgorithms.Where(x => x.isRunning)),
                AlgorithmData.ActionType.START or AlgorithmData.ActionType.SAVE_START => ChatMessages.AlgorithmNames(_algorithmsData.Where(x => !x.isRunning), _selectedAlgorithms.Where(x => !x.isRunning)),
                _ => ChatMessages.AlgorithmNames(_algorithmsData.AsEnumerable(), _selectedAlgorithms.AsEnumerable()),
            },
            StepType.CONFIRM => ChatMessages.MessageConfirm,
            StepType.REPEAT => ChatMessages.MessageRepeatMessage,
            _ => ChatMessages.MessageBadRequest,
        });

        protected override MessageData HandleMessage(string text)
        {
            string? error = default;
            if (!((Func<bool>)(_steps.CurrentStep.Value switch
            {
                StepType.PROFILE => () =>
                {
                    if (_selectedProfiles.TrySelectProfile(text, ProfileManager.Profiles))
                    {
                        LoadInfo(Text(), (message, messageId) =>
                        {
                            using var pb = new ProgressBar(message, messageId, _botController);
                            _algorithmsData = new();
                            _selectedAlgorithms.Clear();
                            if (ProfileManager.TryGetServicesController(text, out var serviceController) && serviceController.TryConnect())
                            {
                                _algorithmsData = new(serviceController.GetAlgorithmsData(_cancellation) ?? new());
                                if (_algorithmsData.Count != 0)
                                {
                                    _request = new() { actionType = AlgorithmData.ActionType.START };
                                }
                            }
                            else
                                MessangerHandler.SendCallback(LastCallBackID, ChatMessages.ErrorFailedConnection);
                        });
                        return true;
                    }
                    return false;
                },
                StepType.ACTION => () =>
                {
                    _selectedAlgorithms.Clear();
                    return Validator.TryParse(text.Replace("_ALGORITHM", string.Empty), out _request.actionType);
                },
                StepType.ALGORITHMS => () =>
                {
                    if (_algorithmsData.Any(x => x.id.ToString() == text))
                    {
                        var algorithm = _algorithmsData.First(x => x.id.ToString() == text);
                        if (!_selectedAlgorithms.Remove(algorithm))
                            _selectedAlgorithms.Add(algorithm);
                        return true;
                    }
                    else
                        return false;
                },
                _ => () =>
                {
                    error = ChatMessages.TextOutOfRequest;
                    return false;
                }
            }))())
            {
                return Error(error);
            }
            if (_steps.CurrentStep.Value != StepType.ALGORITHMS)
                return NextMessage();
            else return Message();
        }

        protected override MessageData ExecuteMessage()
        {
            if (_request.actionType == AlgorithmData.ActionType.UNKNOWN)
            {
                _steps.Set(StepType.ACTION);
                return Message();
            }
            if (_selectedAlgorithms.Count == 0)
            {
                _steps.Set(StepType.ALGORITHMS);
                return Message();
            }
            RequestsManager.SendToCore(ListNetworData(_request.actionType, _selectedAlgorithms), Types.Enums.CommandType.ALGORITHM_MANAGEMENT, Message(), LastMessageId, SelectedProfilesName, _cancellation);
            return Message();
        }

        private static Dictionary<string, NetworkData> ListNetworData(AlgorithmData.ActionType actionType, IEnumerable<AlgorithmData> algorithmDatas)
        {
            Dictionary<string, NetworkData> dataAlgorithms = new();
            foreach (var algorithm in algorithmDatas)
            {
                var request = new AlgorithmData();
                request.Deserialize(algorithm.Serialize());
                request.actionType = actionType;
                dataAlgorithms.Add($"{algorithm.name}[id: {algorithm.id}]", request);
            }
            return dataAlgorithms;
        }

        protected override MessageData RepeatMessage()
        {
            _steps.Set(_firstStep);
            return Message();
        }
    }
}
