/*
 * Routes change notifications from data objects and collections to an ITransactionManager, which
 * is the only state the class holds. Each notification is recorded on the manager's active
 * transaction when one is in progress. Otherwise, if the manager allows autocommit, the change is
 * wrapped in its own short transaction that is committed at once. With neither, the change is
 * rejected with an exception.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Synetors.Models.Data.Transactions
{
	internal class TransactionContext : IDataContext
	{
		private readonly ITransactionManager _manager;

		public TransactionContext(ITransactionManager manager)
		{
			this._manager = manager;
		}

		public DataTransaction ActiveTransaction
		{
			get
			{
				return this._manager.ActiveTransaction;
			}
		}

		internal ITransactionManager Manager
		{
			get
			{
				return this._manager;
			}
		}

		public DataTransaction BeginTransaction()
		{
			return this._manager.BeginTransaction();
		}

		/// <summary>
		/// InProgress is checked before Autocommit, so a change made inside an open transaction
		/// joins it even when autocommit is on.
		/// </summary>
		public virtual void NotifySetPropertyValue<T>(DataObject obj, DataProperty property, T oldValue, T newValue)
		{
			if (this._manager.InProgress)
			{
				this._manager.ActiveTransaction.MarkPropertyChanged(obj, property, oldValue, newValue);
			}
			else if (this._manager.Autocommit)
			{
				// The change is recorded through ActiveTransaction rather than tran, so this
				// depends on BeginTransaction making the new transaction active. The using block
				// disposes the transaction even if CommitChanges throws.
				using (var tran = this._manager.BeginTransaction())
				{
					this._manager.ActiveTransaction.MarkPropertyChanged(obj, property, oldValue, newValue);
					tran.CommitChanges();
				}
			}
			else
			{
				throw new InvalidOperationException(SR.YouMustModifyObjectsInsideATransaction);
			}
		}

		/// <summary>
		/// Only the collection is recorded. The obj and property arguments are not used here.
		/// </summary>
		public virtual void NotifyCollectionCreated(DataObject obj, DataProperty property, IDataCollection collection)
		{
			if (this._manager.InProgress)
			{
				this._manager.ActiveTransaction.MarkCollectionCreated(collection);
			}
			else if (this._manager.Autocommit)
			{
				using (var tran = this._manager.BeginTransaction())
				{
					this._manager.ActiveTransaction.MarkCollectionCreated(collection);
					tran.CommitChanges();
				}
			}
			else
			{
				throw new InvalidOperationException(SR.YouMustModifyObjectsInsideATransaction);
			}
		}

		public virtual void NotifyCollectionChanged(IDataCollection collection, object oldItem, int oldStartingIndex, bool oldItemArray, object newItem, int newStartingIndex, bool newItemArray)
		{
			if (this._manager.InProgress)
			{
				this._manager.ActiveTransaction.MarkCollectionChanged(collection, oldItem, oldStartingIndex, oldItemArray, newItem, newStartingIndex, newItemArray);
			}
			else if (this._manager.Autocommit)
			{
				using (var tran = this._manager.BeginTransaction())
				{
					this._manager.ActiveTransaction.MarkCollectionChanged(collection, oldItem, oldStartingIndex, oldItemArray, newItem, newStartingIndex, newItemArray);
					tran.CommitChanges();
				}
			}
			else
			{
				throw new InvalidOperationException(SR.YouMustModifyObjectsInsideATransaction);
			}
		}
	}
}
