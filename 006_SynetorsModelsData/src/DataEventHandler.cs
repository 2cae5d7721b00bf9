using System;

namespace Synetors.Models.Data
{
    /// <summary>
    /// One entry of <see cref="DataObject.EventHandlers"/>: a delegate subscribed to an event, or a
    /// command attached to it through its <see cref="DataEvent.CommandProperty"/>. Entries never
    /// change; the event manager replaces them instead.
    /// </summary>
    internal sealed class DataEventHandler
    {
        public readonly DataEvent Event;
        /// <summary>
        /// Null for a command entry.
        /// </summary>
        public readonly Delegate Handler;
        /// <summary>
        /// Null for a delegate entry.
        /// </summary>
        public readonly DataEventCommand Command;

        public DataEventHandler(DataEvent evnt, Delegate handler)
        {
            this.Event = evnt;
            this.Handler = handler;
        }

        public DataEventHandler(DataEvent evnt, DataEventCommand command)
        {
            this.Event = evnt;
            this.Command = command;
        }
    }
}
