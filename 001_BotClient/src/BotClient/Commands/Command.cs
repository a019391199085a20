/*
 * Base for step-by-step chat commands. Handle receives each incoming text, reacts to the control
 * words STOP, BACK, NEXT, REPEAT and EXECUTE, and passes any other text to HandleMessage. The
 * virtual *Message hooks move a Step cursor and redraw the screen through Message(). When
 * _useProfiles is set, NEXT and EXECUTE are refused until at least one profile is selected.
 * LoadInfo runs work in the background and ignores input until that work ends or the shared
 * CancellationTokenSource is cancelled.
 */
using TorviNex.Commands.Managers;
using TorviNex.Commands.Messages;
using TorviNex.Messangers;
using TorviNex.Types;
using TorviNex.Types.Enums;
using TorviNex.Utils;
using LandeRo;
using System.Collections.Concurrent;
using StepType = TorviNex.Commands.Command.StepType;

namespace TorviNex.Commands;

public abstract partial class Command : Manager, IDisposable
{
    /// <summary>
    /// Starts from the default profiles, grows through HandleMessage, and is disposed in Dispose.
    /// </summary>
    protected readonly SelectedProfiles _selectedProfiles;
    protected readonly CommandType _backCommand;
    /// <summary>
    /// Position that REPEAT returns to; it is shifted up by one when _useProfiles is set.
    /// </summary>
    protected readonly int _repeatStep;
    protected readonly bool _useProfiles;
    /// <summary>
    /// Position where BACK leaves this command for _backCommand, and where NEXT or EXECUTE reset to
    /// when no profile is selected.
    /// </summary>
    protected readonly int _firstStep;
    /// <summary>
    /// While true, Handle drops every input except STOP.
    /// </summary>
    private bool _isProcessLoading;

    /// <summary>
    /// Step is a struct, so moves are written back by assigning the copy returned from += and -=.
    /// </summary>
    protected Step _steps;
    protected StepType _currentStepType => _steps.CurrentStep.Value;
    protected IEnumerable<string> SelectedProfilesName => _selectedProfiles.profiles.Select(x => x.Key);

    public Command(CommandType backCommand, BotController manager, bool useProfiles = true, int repeatStep = 0) : base(manager)
    {
        _useProfiles = useProfiles;
        _backCommand = backCommand;
        _repeatStep = repeatStep;
        _selectedProfiles = new SelectedProfiles(ProfileDefaultManager.profiles);
        // The constructor appends CONFIRM and REPEAT again, so keys 0..3 are CONFIRM, REPEAT,
        // CONFIRM, REPEAT. Derived commands can replace _steps with their own list.
        _steps = new Step(StepType.CONFIRM, StepType.REPEAT);
        if (useProfiles)
        {
            // If default profiles are already selected, the step after _firstStep becomes the
            // start.
            _steps.Set(_selectedProfiles.profiles.Count > 0 ? _firstStep + 1 : _firstStep);
        }
    }

    public abstract MessageData Message();

    /// <summary>
    /// The first Handle call only shows the initial screen and ignores its text.
    /// </summary>
    protected bool _isInit = true;
    /// <summary>
    /// Replaced on each Execute and LoadInfo, so Cancel acts on the most recent run.
    /// </summary>
    protected CancellationTokenSource _cancellation = new();

    protected string InputItem(string name) => ChatMessages.InputItem<string>(name);

    protected string InputItem<T>(string name, T? parametr, StepType? step = null) => ChatMessages.InputItem(name, parametr, step, _steps.CurrentStep.Value);

    /// <summary>
    /// Shows a callback popup, falling back to Message().ErrorText when no error is given, and
    /// returns the not-valid form of the current screen.
    /// </summary>
    protected MessageData Error(string? error = null)
    {
        MessangerHandler.SendCallback(LastCallBackID, string.IsNullOrEmpty(error) ? Message().ErrorText : error);
        return ChatMessages.NotValid(Message(), error);
    }

    /// <summary>
    /// The first call cancels and returns null, leaving the cancellation callbacks to redraw. Once
    /// a cancel has been requested, it returns the current screen instead.
    /// </summary>
    public MessageData? Cancel()
    {
        if (!_cancellation.IsCancellationRequested)
        {
            _cancellation.Cancel();
            return null;
        }

        return Message();
    }

    public MessageData? Handle(string text)
    {
        // Input is logged for every command except the menu and profile or channel setup commands
        // listed here.
        if (CurrentCommand is not (CommandMenu or CommandAddProfile or CommandEditProfile or CommandRemoveProfile or CommandChangeDefaultProfiles or CommandSiganlChannels or CommandSettingsChannel or CommandAuthTelegram))
        {
            string log = $"{CurrentCommand.GetType().Name}| Step:{_currentStepType}: Message:{text} ";

            if (SelectedProfilesName.Any())
            {
                log += "Profiles:" + SelectedProfilesName.Join();
            }

            MTLogger.Info(log);
        }

        // Checked before _isProcessLoading so that STOP can still interrupt LoadInfo.
        if (text.Equals("STOP", StringComparison.InvariantCultureIgnoreCase))
        {
            return Cancel();
        }

        if (_isProcessLoading)
        {
            return null;
        }

        if (_isInit)
        {
            _isInit = false;
            return Message();
        }

        // Keywords match in any case. Any other text is ignored on REPEAT or CONFIRM steps.
        MessageData? message = text.ToUpper() switch
        {
            "BACK" => Back(),
            "NEXT" => Next(),
            "REPEAT" => Repeat(),
            "EXECUTE" => Execute(),
            _ => _steps.CurrentStep.Value is StepType.REPEAT or StepType.CONFIRM ? null : HandleMessage(text),
        };

        return message;
    }

    private MessageData Repeat()
    {
        return RepeatMessage();
    }

    private MessageData Back()
    {
        if (_steps.CurrentStep.Value == StepType.REPEAT)
        {
            return null;
        }
        else if (_steps.CurrentStep.Key == _firstStep)
        {
            // Leaving the command: CurrentCommand now refers to the back command, so its screen is
            // returned.
            CommandsManager.SetCurrentCommand(_backCommand);
            return CurrentCommand.Message();
        }

        return BackMessage();
    }

    private MessageData Next()
    {
        if (_steps.CurrentStep.Value == StepType.REPEAT)
        {
            return null;
        }
        else if (_useProfiles && _selectedProfiles.profiles.Count == 0)
        {
            // Sends the user back to the start before reporting that no profile is selected.
            _steps.Set(_firstStep);
            return Error(ChatMessages.ErrorSelectMinOneProfile);
        }

        return NextMessage();
    }

    private MessageData Execute()
    {
        if (_steps.CurrentStep.Value == StepType.REPEAT)
        {
            return null;
        }
        else if (_useProfiles && _selectedProfiles.profiles.Count == 0)
        {
            _steps.Set(_firstStep);
            return Error(ChatMessages.ErrorSelectMinOneProfile);
        }
        else
        {
            // Gives the run a fresh token, because the previous one may already be cancelled.
            _cancellation = new CancellationTokenSource();
            _steps.Set(StepType.REPEAT);
            return ExecuteMessage();
        }
    }

    protected virtual MessageData HandleMessage(string text)
    {
        // Profile names are parsed only on a PROFILE step in a three-entry step list.
        if (_steps.CurrentStep.Value == StepType.PROFILE && _steps.Count == 3)
        {
            _selectedProfiles.AddList(text, ProfileManager.Profiles, out _, out var profiles, false);

            if (profiles != null && profiles.Any())
            {
                // Names that AddList returned in its second out list are reported back to the
                // user.
                return Error(ChatMessages.IncorrectProfiles(string.Join(", ", profiles)));
            }
            else if (_steps.CurrentStep.Key != _firstStep)
            {
                // Advances automatically, except on the first step.
                return NextMessage();
            }
        }

        return Message();
    }

    protected virtual MessageData ExecuteMessage()
    {
        return Message();
    }

    protected virtual MessageData NextMessage()
    {
        _steps += 1;
        return Message();
    }

    protected virtual MessageData BackMessage()
    {
        _steps -= 1;
        return Message();
    }

    protected virtual MessageData RepeatMessage()
    {
        // For example, with _repeatStep 0 and profiles in use, the cursor goes to key 1.
        _steps.Set(_useProfiles ? _repeatStep + 1 : _repeatStep);
        return Message();
    }

    protected void LoadInfo(string textMessage, Action<MessageData, int> load)
    {
        _isProcessLoading = true;
        _cancellation = new CancellationTokenSource();
        // Captured now so that both edits target the same message, even if LastMessageId changes
        // later.
        int messageId = LastMessageId;
        MessageData message = new() { BaseText = textMessage, Buttons = ChatMessages.ButtonsStopNotification };
        // The token only keeps a task from starting if it is already cancelled. A running load is
        // not stopped by it.
        Task.Run(() =>
        {
            MessangerHandler.EditMessage(messageId, message, default);
            load.Invoke(message, messageId);
            // Short pause before the final screen replaces the loading text.
            Thread.Sleep(250);
            MessangerHandler.EditMessage(messageId, Message(), default);
            _isProcessLoading = false;
            return;
        }, _cancellation.Token);

        // Runs on cancellation: it steps back one position, redraws the message and reopens input.
        _cancellation.Token.UnsafeRegister(_ =>
        {
            Thread.Sleep(250);
            _steps -= 1;
            MessangerHandler.EditMessage(messageId, Message(), default);
            _isProcessLoading = false;
            return;
        }, null);
    }

    public void Dispose()
    {
        Cancel();
        _selectedProfiles.Dispose();
        // Forces a full garbage collection after releasing the profile selection.
        GC.Collect();
    }

    /// <summary>
    /// Numbered list of step types plus a current position. Copies share the dictionary but each
    /// copy has its own position.
    /// </summary>
    protected struct Step
    {
        private readonly ConcurrentDictionary<int, StepType> _steps;
        private KeyValuePair<int, StepType> _currentStep;

        public KeyValuePair<int, StepType> CurrentStep => _currentStep;

        public int Count => _steps.Count;

        /// <summary>
        /// Moves by key offset. A key that does not exist is only logged, and the position stays
        /// where it was.
        /// </summary>
        public static Step operator +(Step step, int count)
        {
            step.Set(step._currentStep.Key + count);
            return step;
        }

        public static Step operator -(Step step, int count)
        {
            step.Set(step._currentStep.Key - count);
            return step;
        }

        /// <summary>
        /// Keys are assigned in order from zero. CONFIRM and REPEAT are always appended last, and
        /// the cursor starts at key 0.
        /// </summary>
        public Step(params StepType[] steps)
        {
            _steps = new ConcurrentDictionary<int, StepType>();
            foreach (var step in steps)
            {
                _steps.TryAdd(_steps.Count, step);
            }

            _steps.TryAdd(_steps.Count, StepType.CONFIRM);
            _steps.TryAdd(_steps.Count, StepType.REPEAT);
            _currentStep = new KeyValuePair<int, StepType>(0, _steps[0]);
        }

        /// <summary>
        /// Takes the first entry found with that value. When a type appears twice, the match
        /// depends on dictionary enumeration order.
        /// </summary>
        public void Set(StepType stepType)
        {
            foreach (var step in _steps)
            {
                if (stepType == step.Value)
                {
                    _currentStep = step;
                    return;
                }
            }

            MTLogger.Error($"Step:{stepType} does not exist");
        }

        /// <summary>
        /// Looks up an exact key. A key that is not found only logs an error.
        /// </summary>
        public void Set(int step)
        {
            foreach (var s in _steps)
            {
                if (s.Key == step)
                {
                    _currentStep = s;
                    return;
                }
            }

            MTLogger.Error($"Step:{step} does not exist");
        }
    }
}
