// Stand-in for Prism (not served here): commands and the event aggregator that the module calls.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action execute)
        {
            _execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// CanExecute always returns true and handlers given to CanExecuteChanged are dropped here,
        /// whereas Prism's DelegateCommand can take a can-execute delegate and raise
        /// CanExecuteChanged.
        /// </summary>
        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter) => _execute();
    }
}

namespace Prism.Events
{
    public interface IEventAggregator
    {
        TEventType GetEvent<TEventType>() where TEventType : new();
    }

    /// <summary>Hands out one event object per event type.</summary>
    public class EventAggregator : IEventAggregator
    {
        private readonly Dictionary<Type, object> _events = new Dictionary<Type, object>();

        public TEventType GetEvent<TEventType>() where TEventType : new()
        {
            if (!_events.TryGetValue(typeof(TEventType), out var found))
            {
                found = new TEventType();
                _events[typeof(TEventType)] = found;
            }

            return (TEventType)found;
        }
    }

    public class PubSubEvent<TPayload>
    {
        private readonly List<Action<TPayload>> _subscribers = new List<Action<TPayload>>();

        public void Subscribe(Action<TPayload> action) => _subscribers.Add(action);

        public void Unsubscribe(Action<TPayload> action) => _subscribers.Remove(action);

        public void Publish(TPayload payload)
        {
            foreach (var subscriber in _subscribers.ToArray())
            {
                subscriber(payload);
            }
        }
    }
}
