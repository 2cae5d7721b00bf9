/*
 * Implements a reentrant read-write lock whose own state is guarded by a spin flag: each public
 * method takes the flag with Lock, checks or updates the reader and writer counts, and drops it
 * before blocking or returning. Threads that cannot proceed wait on lazily created events, one
 * each for readers, writers and upgraders, and the waiter counts tell the release methods which
 * group to wake. The thread holding the writer lock may take it again or take a reader lock, and
 * only one pending upgrade is allowed at a time.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Synetors.Models.Data.Adapters
{
    /// <summary>
    /// rentant read-write lock implementation
    /// </summary>
    public class ReentrantReadwriteLock
    {
        /// <summary>
        /// 0 means free and 1 means held; it is taken by compare-exchange in Lock and Spin and
        /// cleared in Unlock.
        /// </summary>
        int _lock;
        EventWaitHandle _readEvent;
        uint _readWaiters;
        int _readers;
        EventWaitHandle _upgradeEvent;
        uint _upgradeWaiters;
        EventWaitHandle _writeEvent;
        uint _writeWaiters;
        /// <summary>
        /// Managed thread id of the writer, reset to -1 once _writers drops to zero.
        /// </summary>
        int _writerId;
        /// <summary>
        /// Nesting depth of the writer: two AcquireWriterLock calls by one thread give 2, and two
        /// releases are needed before _writerId resets.
        /// </summary>
        int _writers;

        /// <summary>
        /// Acquires the reader lock.
        /// </summary>
        /// <param name="millisecondsTimeout">The milliseconds timeout.</param>
        public void AcquireReaderLock(int millisecondsTimeout)
        {
            Lock();
            while (true)
            {
                // Pending writers block new readers, so a steady stream of readers cannot hold a
                // writer off; the thread holding the writer lock may still read.
                if (((_writers == 0) && (_writeWaiters == 0)) ||
                    ((_writers > 0) && (_writerId == Thread.CurrentThread.ManagedThreadId)))
                {
                    ++_readers;
                    break;
                }
                // The first pass only creates the event and loops, because LazyCreateEvent dropped
                // the flag and the counts must be checked again.
                if (_readEvent == null)
                {
                    LazyCreateEvent(ref _readEvent, false);
                }
                else
                {
                    WaitOnEvent(_readEvent, ref _readWaiters, millisecondsTimeout);
                }
            }
            Unlock();
        }

        /// <summary>
        /// Acquires the writer lock.
        /// </summary>
        /// <param name="millisecondsTimeout">The milliseconds timeout.</param>
        public void AcquireWriterLock(int millisecondsTimeout)
        {
            Lock();
            while (true)
            {
                // A thread holding only a reader lock fails this test while its read is counted;
                // UpgradeToWriterLock covers that case.
                if (((_readers == 0) && (_writers == 0)) ||
                    ((_writers > 0) && (_writerId == Thread.CurrentThread.ManagedThreadId)))
                {
                    break;
                }
                if (_writeEvent == null)
                {
                    // Auto-reset, so each Set releases one writer; the reader and upgrade events
                    // are manual-reset and release every waiter.
                    LazyCreateEvent(ref _writeEvent, true);
                }
                else
                {
                    WaitOnEvent(_writeEvent, ref _writeWaiters, millisecondsTimeout);
                }
            }
            ++_writers;
            _writerId = Thread.CurrentThread.ManagedThreadId;
            Unlock();
        }

        /// <summary>
        /// Downgrades to reader lock.
        /// </summary>
        public void DowngradeToReaderLock()
        {
            // UpgradeToWriterLock leaves _readers at 1, so dropping only the writer count returns
            // the caller to holding the reader lock.
            Lock();
            --_writers;
            if (_writers == 0)
            {
                _writerId = -1;
            }
            UnlockAndWakeUpAppropriateWaiters();
        }

        /// <summary>
        /// Releases the reader lock.
        /// </summary>
        public void ReleaseReaderLock()
        {
            Lock();
            --_readers;
            UnlockAndWakeUpAppropriateWaiters();
        }

        /// <summary>
        /// Releases the writer lock.
        /// </summary>
        public void ReleaseWriterLock()
        {
            Lock();
            --_writers;
            if (_writers == 0)
            {
                _writerId = -1;
            }
            UnlockAndWakeUpAppropriateWaiters();
        }

        /// <summary>
        /// Upgrades to writer lock.
        /// </summary>
        /// <param name="millisecondsTimeout">The milliseconds timeout.</param>
        /// <exception cref="InvalidOperationException">Lock already in process.</exception>
        public void UpgradeToWriterLock(int millisecondsTimeout)
        {
            Lock();
            while (true)
            {
                // The caller's own read is the single counted reader and it stays counted while it
                // also holds the writer lock.
                if ((_readers == 1) && (_writers == 0))
                {
                    break;
                }
                if (_upgradeEvent == null)
                {
                    LazyCreateEvent(ref _upgradeEvent, false);
                }
                else
                {
                    // Two upgraders would each hold a reader count and neither could see _readers
                    // reach 1, so a second one throws instead of waiting; Unlock runs first so the
                    // flag is not left held.
                    if (_upgradeWaiters > 0)
                    {
                        Unlock();
                        throw new InvalidOperationException(SR.LockAlreadyInProcessDeadlock);
                    }
                    WaitOnEvent(_upgradeEvent, ref _upgradeWaiters, millisecondsTimeout);
                }
            }
            ++_writers;
            _writerId = Thread.CurrentThread.ManagedThreadId;
            Unlock();
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Element is disposed correctly.")]
        private void LazyCreateEvent(ref EventWaitHandle waitEvent, bool makeAutoResetEvent)
        {
            // The flag is dropped while the handle is allocated and taken again after; if another
            // thread installed an event meanwhile, that one is kept. Returns with the flag held.
            Unlock();
            EventWaitHandle tmpEvent;
            if (makeAutoResetEvent)
            {
                tmpEvent = new AutoResetEvent(false);
            }
            else
            {
                tmpEvent = new ManualResetEvent(false);
            }
            Lock();
            if (waitEvent == null)
            {
                waitEvent = tmpEvent;
            }
        }

        private void Lock()
        {
            if (Interlocked.CompareExchange(ref _lock, 1, 0) != 0)
            {
                Spin();
            }
        }

        private void Spin()
        {
            int i = 0;
            while (true)
            {
                // The first three retries busy-spin on a multiprocessor machine; after that, or on
                // one core, Sleep(0) yields the time slice.
                if ((i < 3) && (1 < Environment.ProcessorCount))
                {
                    Thread.SpinWait(20);
                }
                else
                {
                    Thread.Sleep(0);
                }
                if (Interlocked.CompareExchange(ref _lock, 1, 0) == 0)
                {
                    return;
                }
                ++i;
            }
        }

        private void Unlock()
        {
            _lock = 0;
        }

        private void UnlockAndWakeUpAppropriateWaiters()
        {
            // Writers are woken first once no readers remain, then readers when no writer holds or
            // waits, then an upgrader when one reader is left; each branch drops the flag before
            // Set.
            if ((_writeWaiters > 0) && (_readers == 0))
            {
                Unlock();
                _writeEvent.Set();
                return;
            }
            if ((_readWaiters != 0) && (_writers == 0) && (_writeWaiters == 0))
            {
                Unlock();
                _readEvent.Set();
                return;
            }
            if ((_upgradeWaiters != 0) && (_readers == 1))
            {
                Unlock();
                _upgradeEvent.Set();
                return;
            }
            Unlock();
        }

        private void WaitOnEvent(EventWaitHandle waitEvent, ref uint numWaiters, int millisecondsTimeout)
        {
            // Reset happens while the flag is held, so any Set issued by a release after Unlock is
            // seen by the WaitOne below.
            waitEvent.Reset();
            ++numWaiters;
            bool finished = false;
            Unlock();
            try
            {
                // On timeout it throws; the finally block retakes the flag to decrement the waiter
                // count and drops it again only on failure, so success returns with the flag held
                // for the caller's loop.
                if (!waitEvent.WaitOne(millisecondsTimeout))
                {
                    throw new InvalidOperationException(SR.LockTimeout);
                }
                finished = true;
            }
            finally
            {
                Lock();
                --numWaiters;
                if (!finished)
                {
                    Unlock();
                }
            }
        }
    }
}
