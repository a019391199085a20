/*
 * Shows a looping progress animation by repeatedly editing one messenger message. The constructor
 * starts a high-priority thread that, every two seconds, appends the next frame to a copy of the
 * base message. When a total was given, the completion percentage is appended too. Callers advance
 * the count with ++ or +, and Dispose restores the base message and cancels the loop.
 */
using TorviNex.Commands.Managers;
using TorviNex.Types;
using System;
using System.Collections.Generic;
using System.Threading;

namespace TorviNex.Commands.Messages
{
    public sealed class ProgressBar : Manager, IDisposable
    {
        private readonly MessageData _messageData;
        private readonly CancellationTokenSource _cancellationToken;
        private const int UPDATE_TIME = 2000;
        private readonly int _messageID;
        private readonly int _executions;
        private double _comletedExecutions;
        private string _progressBar = string.Empty;

        /// <summary>
        /// Ten frames in which a three-cell block moves right one cell per step, wrapping around
        /// the end.
        /// </summary>
        private readonly List<string> _frames = new List<string>
        {
            "▰▰▰▱▱▱▱▱▱▱",
            "▱▰▰▰▱▱▱▱▱▱",
            "▱▱▰▰▰▱▱▱▱▱",
            "▱▱▱▰▰▰▱▱▱▱",
            "▱▱▱▱▰▰▰▱▱▱",
            "▱▱▱▱▱▰▰▰▱▱",
            "▱▱▱▱▱▱▰▰▰▱",
            "▱▱▱▱▱▱▱▰▰▰",
            "▰▱▱▱▱▱▱▱▰▰",
            "▰▰▱▱▱▱▱▱▱▰"
        };


        public ProgressBar(MessageData messageData, int messageID, Messangers.BotController manager, int executions = 0, CancellationTokenSource cancellationToken = null) : base(manager)
        {
            _messageData = messageData;
            _messageID = messageID;
            _executions = executions;
            _cancellationToken = cancellationToken ?? new CancellationTokenSource();
            Thread thread = new Thread(Start)
            {
                Priority = ThreadPriority.Highest
            };
            thread.Start();
        }

        /// <summary>
        /// Converting to string yields the most recently rendered bar, or an empty string before
        /// the first render.
        /// </summary>
        public static implicit operator string(ProgressBar progressBar) => progressBar._progressBar;

        public static ProgressBar operator ++(ProgressBar progressBar)
        {
            progressBar._comletedExecutions++;
            return progressBar;
        }

        public static ProgressBar operator +(ProgressBar progressBar, int count)
        {
            progressBar._comletedExecutions += count;
            return progressBar;
        }

        private void Start()
        {
            string Percentage()
            {
                // With a total, 1 of 3 completed shows "33.33%"; with no total only the frame is
                // shown.
                if (_executions > 0)
                    return $"{Math.Round(_comletedExecutions * 100 / _executions, 2)}%";

                return string.Empty;
            }

            int index = 0;

            while (!_cancellationToken.IsCancellationRequested)
            {
                _progressBar = (_frames[index] + " " + Percentage()).Monospace();

                // The index wraps from the last frame, 9, back to 0.
                index = index == _frames.Count - 1 ? 0 : ++index;

                // Cloning leaves the base message unchanged, so each edit carries only the current
                // bar.
                MessageData msgData = _messageData.Clone().AddDescription(_progressBar);

                MessangerHandler.EditMessage(_messageID, msgData);

                Thread.Sleep(UPDATE_TIME);
            }
        }

        public void Dispose()
        {
            // The base message without the bar is written back before cancelling, and the loop
            // ends at its next check.
            MessangerHandler.EditMessage(_messageID, _messageData, _cancellationToken.Token);
            _cancellationToken.Cancel();
        }
    }
}
