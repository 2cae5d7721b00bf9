/*
 * Exercises the transaction layer on trees of Shape objects. Managing a root brings the objects it
 * reaches under a TransactionManager, which then demands that changes happen inside a transaction
 * unless it autocommits. The tests trace commit, reject and dispose, undo and redo tasks, nested
 * transactions, document timestamps, shared references, the message each misuse throws, and action
 * notifications. Each test builds its own manager and shapes; the action test unregisters its
 * listener in finally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Synetors.Models.Data;
using Synetors.Models.Data.Transactions;
using Synetors.Tests.Model;
using Xunit;
using DataSR = Synetors.Models.Data.SR;

namespace Synetors.Tests
{
    public class TransactionsTests
    {
        [Fact]
        public void CommitKeepsChangesAndRejectOrDisposeRestoresThem()
        {
            var shape = new Shape();
            var manager = new TransactionManager();
            manager.Manage(shape);
            var events = new List<string>();
            manager.Started += (s, e) => events.Add("started");
            manager.BeforeCommit += (s, e) => events.Add("before");
            // Transaction.Committed separates a committed end from a rejected or disposed one.
            manager.Ended += (s, e) => events.Add(e.Transaction.Committed ? "committed" : "ended");

            var commit = DataTransactions.BeginTransaction(shape);
            shape.Size = 5;
            commit.CommitChanges();
            Assert.Equal(5, shape.Size);

            var item = new Shape();
            var reject = DataTransactions.BeginTransaction(shape);
            shape.Name = "a";
            shape.Name = "b";
            shape.Items.Add(item);
            item.Size = 7;
            // Name goes back to "unnamed", not to "a", because the value before the first change
            // is what gets restored. The added item leaves Items, and its Size of 7 reverts to 1
            // because adding it to Items brought it under the manager.
            reject.RejectChanges();
            Assert.Equal("unnamed", shape.Name);
            Assert.Empty(shape.Items);
            Assert.Equal(1, item.Size);

            // Disposing without a commit rejects the transaction: Size returns from 9 to 5, and
            // Ended fires with Committed false.
            using (DataTransactions.BeginTransaction(shape))
                shape.Size = 9;
            Assert.Equal(5, shape.Size);
            // Each of the three transactions raises Started, but BeforeCommit fires only for the
            // committed one, so "before" appears once.
            Assert.Equal(new[] { "started", "before", "committed", "started", "ended", "started", "ended" }, events);
        }

        [Fact]
        public void UndoManagerUndoesAndRedoesCommittedTasks()
        {
            var shape = new Shape();
            var manager = new TransactionManager();
            manager.Manage(shape);
            var undo = DataTransactions.CreateUndoManager();
            var grow = undo.BeginTransaction("grow", manager);
            shape.Size = 5;
            shape.Items.Add(new Shape { Name = "a" });
            grow.CommitChanges();
            Assert.Equal("grow", undo.UndoTask.Description);

            // Undo reverts both changes of the task in one step, taking Size from 5 back to 1 and
            // removing the added item; Redo replays them.
            undo.Undo();
            Assert.Equal(1, shape.Size);
            Assert.Empty(shape.Items);
            Assert.False(undo.CanUndo);
            undo.Redo();
            Assert.Equal(5, shape.Size);
            Assert.Equal("a", shape.Items.Single().Name);
            Assert.False(undo.CanRedo);

            // A new change after an undo drops the redo history.
            undo.Undo();
            var rename = undo.BeginTransaction("rename", manager);
            shape.Name = "x";
            rename.CommitChanges();
            Assert.False(undo.CanRedo);
            undo.Undo();
            Assert.Equal("unnamed", shape.Name);

            // A transaction disposed uncommitted ends, so the next one can begin.
            using (undo.BeginTransaction("dropped", manager))
                shape.Size = 2;
            // Size stays at 1 because the disposed transaction's change was rejected.
            Assert.Equal(1, shape.Size);
            undo.BeginTransaction("next", manager).CommitChanges();
        }

        [Fact]
        public void AttachedManagerAutocommitsAndUndoableTaskUndoesItsAction()
        {
            var shape = new Shape();
            // Once a manager is attached, a change outside any transaction is accepted; under a
            // plain manager the same assignment throws, as TransactionMistakes shows.
            DataTransactions.AttachTransactionManager(shape);
            shape.Size = 2;
            var manager = DataTransactions.GetTransactionManager(shape);
            // The task captures every change its action makes, so Undo turns Size from 3 back to 2
            // and Name back to "unnamed". The earlier autocommitted 2 is left alone.
            var task = DataTransactions.RunUndoableTask(manager, () => { shape.Size = 3; shape.Name = "x"; });
            Assert.Equal(3, shape.Size);
            task.Undo();
            Assert.Equal(2, shape.Size);
            Assert.Equal("unnamed", shape.Name);
            // An action that changes nothing still yields a task, and its Undo changes nothing.
            DataTransactions.RunUndoableTask(manager, () => { }).Undo();
            Assert.Equal(2, shape.Size);
        }

        [Fact]
        public void DocumentManagerTracksOwnerDocumentAndModificationTime()
        {
            var root = new Shape();
            var document = new DataDocument(root);
            var manager = new DocumentTransactionManager();
            manager.Manage(document);
            DateTime attached = DocumentTransactionManager.GetLastModificationTime(root);
            // The pause lets the clock move on, so a later stamp can compare greater than this
            // one.
            Thread.Sleep(20);

            var item = new Shape();
            using (var t = manager.BeginTransaction())
            {
                root.Items.Add(item);
                t.CommitChanges();
            }
            // Adding item inside the committed transaction made the managed document its owner.
            Assert.Same(document, DocumentTransactionManager.GetOwnerDocument(item));
            DateTime modified = DocumentTransactionManager.GetLastModificationTime(item);
            Assert.True(modified > attached);
            Assert.Equal(modified, DocumentTransactionManager.GetLastModificationTime(root));

            Thread.Sleep(20);
            using (var t = manager.BeginTransaction())
            {
                root.Size = 4;
                t.RejectChanges();
            }
            // A rejected transaction leaves the last modification time unchanged.
            Assert.Equal(modified, DocumentTransactionManager.GetLastModificationTime(root));
            Assert.Null(DocumentTransactionManager.GetOwnerDocument(new Shape()));
        }

        [Fact]
        public void NestedTransactionsShareTheLogOfTheirParent()
        {
            var shape = new Shape();
            var manager = new TransactionManager { SupportsNestedTransactions = true };
            manager.Manage(shape);
            var outer = manager.BeginTransaction();
            shape.Size = 2;
            var inner = manager.BeginTransaction();
            shape.Name = "x";
            shape.Size = 3;
            // While the inner transaction is open, the outer one cannot be rejected.
            Assert.Equal(DataSR.TransactionNoActiveCannotCommitOrRejectChanges,
                Assert.Throws<InvalidOperationException>(() => outer.RejectChanges()).Message);
            // Rejecting the inner transaction restores the values from its start: Size goes from 3
            // back to the outer's 2, and Name goes back to "unnamed".
            inner.RejectChanges();
            Assert.Equal(2, shape.Size);
            Assert.Equal("unnamed", shape.Name);

            inner = manager.BeginTransaction();
            shape.Name = "y";
            inner.CommitChanges();
            // The committed inner change joined the outer log, so rejecting the outer transaction
            // restores both Name "y" and Size 2 to the values from before either transaction
            // began.
            outer.RejectChanges();
            Assert.Equal(1, shape.Size);
            Assert.Equal("unnamed", shape.Name);
            Assert.False(manager.InProgress);
        }

        [Fact]
        public void OnlyTheFirstChangeOfEachObjectAndPropertyIsLogged()
        {
            var root = new Shape();
            var shapes = Enumerable.Range(0, 20).Select(i => new Shape()).ToList();
            // The shapes join root before Manage is called, so managing root takes them in.
            root.Items.AddRange(shapes.ToArray());
            var manager = new TransactionManager();
            manager.Manage(root);
            var t = manager.BeginTransaction();
            foreach (var shape in shapes)
            {
                shape.Size = 2;
                shape.Size = 3;
            }
            // Forty assignments produce only twenty operations, because only the first change to
            // each shape's Size is logged. That entry holds the old value 1, which is all the
            // reject below needs to restore every shape.
            Assert.Equal(20, t.Operations.Length);
            t.RejectChanges();
            Assert.All(shapes, s => Assert.Equal(1, s.Size));
        }

        [Fact]
        public void SharedObjectStaysAttachedUntilItsLastReferenceGoes()
        {
            var root = new Shape();
            var holder = new Shape();
            var shared = new Shape();
            root.Child = shared;
            root.Items.Add(holder);
            holder.Link = shared;
            // Autocommit lets the assignments below happen outside a transaction. At this point
            // shared is reachable both as root.Child and as holder.Link.
            var manager = new TransactionManager { Autocommit = true };
            manager.Manage(root);
            Assert.True(DataTransactions.IsAttached(shared));

            root.Child = null;
            // shared is still reached through holder.Link, so it stays attached.
            Assert.True(DataTransactions.IsAttached(shared));
            holder.Link = null;
            Assert.False(DataTransactions.IsAttached(shared));
        }

        [Fact]
        public void TransactionMistakesThrowTheMeantMessages()
        {
            var shape = new Shape();
            Assert.Equal(DataSR.DataObjectDoesNotSupportTransactions,
                Assert.Throws<InvalidOperationException>(() => DataTransactions.BeginTransaction(shape)).Message);
            var manager = new TransactionManager();
            manager.Manage(shape);
            Assert.Equal(DataSR.YouMustModifyObjectsInsideATransaction,
                Assert.Throws<InvalidOperationException>(() => shape.Size = 2).Message);

            var t = manager.BeginTransaction();
            Assert.Equal(DataSR.TransactionAlreadyInProgress,
                Assert.Throws<InvalidOperationException>(() => manager.BeginTransaction()).Message);
            t.CommitChanges();
            Assert.Equal(DataSR.TransactionAlreadyCommited,
                Assert.Throws<InvalidOperationException>(() => t.CommitChanges()).Message);
            Assert.Equal(DataSR.TransactionWasCommitCannotRejectChanges,
                Assert.Throws<InvalidOperationException>(() => t.RejectChanges()).Message);

            t = manager.BeginTransaction();
            t.RejectChanges();
            Assert.Equal(DataSR.TransactionAlreadyRejected,
                Assert.Throws<InvalidOperationException>(() => t.RejectChanges()).Message);
            Assert.Equal(DataSR.TransactionWasRejectedCannotCommitChanges,
                Assert.Throws<InvalidOperationException>(() => t.CommitChanges()).Message);

            // A manager that never managed shape refuses to detach it, and a second manager
            // refuses to manage it while the first one still does.
            Assert.Equal(DataSR.NotOwnedByThisTransactionManager,
                Assert.Throws<ArgumentException>(() => new TransactionManager().Detach(shape)).Message);
            Assert.Equal(DataSR.ObjectAlreadyAssociatedWithAContext("Shape", "<root>"),
                Assert.Throws<InvalidOperationException>(() => new TransactionManager().Manage(shape)).Message);
        }

        [Fact]
        public void UndoManagerMistakesThrowTheMeantMessages()
        {
            var undo = DataTransactions.CreateUndoManager();
            Assert.Equal(DataSR.NoTaskToUndo, Assert.Throws<InvalidOperationException>(() => undo.Undo()).Message);
            Assert.Equal(DataSR.NoTaskToRedo, Assert.Throws<InvalidOperationException>(() => undo.Redo()).Message);
            var manager = new TransactionManager { SupportsNestedTransactions = true };
            var t = undo.BeginTransaction("a", manager);
            // Even though the manager supports nesting, the undo manager refuses a second
            // transaction while one is open; rejecting t closes it.
            Assert.Equal(DataSR.TransactionAlreadyInProgress,
                Assert.Throws<InvalidOperationException>(() => undo.BeginTransaction("b", manager)).Message);
            t.RejectChanges();
        }

        /// <summary>
        /// Records the notifications for one target (the listener list is global).
        /// </summary>
        private class ActionRecorder : IDataActionListener
        {
            public readonly List<string> Calls = new List<string>();
            public Shape Target;

            public void BeginInvoke(DataObject obj, DataAction action, object[] args)
            {
                // Each entry ends with Target.Size at the moment of the call, so the order of
                // notification and change shows in the text.
                if (obj == Target) Calls.Add("begin " + action.Name + " " + string.Join(",", args) + " " + Target.Size);
            }

            public void EndInvoke(DataObject obj, DataAction action, object[] args)
            {
                if (obj == Target) Calls.Add("end " + action.Name + " " + string.Join(",", args) + " " + Target.Size);
            }
        }

        [Fact]
        public void InvokingAnActionNotifiesListenersBeforeAndAfter()
        {
            // The action is declared on Shape's data type with one int parameter, and its body
            // adds the argument to Size.
            var grow = new DataAction(Shape.DataTypeInstance, "Grow", new[] { typeof(int) }, (o, a) => ((Shape)o).Size += (int)a[0]);
            var shape = new Shape();
            var listener = new ActionRecorder { Target = shape };
            DataActionManager.RegisterListener(listener);
            try
            {
                grow.Invoke(shape, 3);
                // DataObjectImpl.Invoke notifies the listeners in the same way around the delegate
                // it is given.
                DataObjectImpl.Invoke(shape, grow, (int n) => shape.Size += n, 2);
            }
            finally
            {
                // Unregistered in finally, so a failed assert leaves no listener behind in the
                // global list.
                DataActionManager.UnregisterListener(listener);
            }
            // Traced: Size 1 plus 3 gives begin at 1 and end at 4, then plus 2 gives begin at 4
            // and end at 6.
            Assert.Equal(new[] { "begin Grow 3 1", "end Grow 3 4", "begin Grow 2 4", "end Grow 2 6" }, listener.Calls);
        }
    }
}
