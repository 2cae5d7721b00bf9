/*
 * Abstract base for one undoable unit of work: it fixes a description and creation time when
 * built, and subclasses supply Undo, which the undo manager calls for both undo and redo.
 */
using System;
namespace Synetors.Models.Data.Transactions
{
    public abstract class DataTask
    {
        private readonly string _description;
        private readonly DateTime _timestamp;

        protected DataTask(string description)
        {
            this._description = description;
            // Local time taken once at construction, not when the task is later undone or redone.
            this._timestamp = DateTime.Now;
        }

        public string Description { get { return this._description; } }

        public DateTime Timestamp { get { return this._timestamp; } }

        protected internal abstract void Undo();
    }
}
