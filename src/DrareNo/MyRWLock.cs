/*
 * Lets many readers or a single writer into a critical section, and gives waiting writers priority
 * over new readers. The Synchronization attribute on this ContextBoundObject lets only one thread
 * at a time run its methods, so the counters and the writer flag change without explicit locks. A
 * caller that cannot enter blocks on one of two semaphores. Release hands the section over by
 * updating the counters for the threads it wakes before signalling them. Each Acquire call must be
 * matched by the corresponding Release.
 */
using System;
using System.Threading;
using System.Runtime.Remoting.Contexts;

namespace DrareNo
{
    /// <summary>
    /// All members share one synchronization domain, so at most one thread runs inside them at a
    /// time.
    /// </summary>
    [Synchronization(true)]
    class MyRWLock : ContextBoundObject
    {
        /// <summary>
        /// Both semaphores start at zero, so each WaitOne blocks until a releaser calls Release.
        /// The writers' semaphore can hold at most one pending release.
        /// </summary>
        private readonly Semaphore readersQueue = new Semaphore(0, Int32.MaxValue);
        private readonly Semaphore writersQueue = new Semaphore(0, 1);

        private bool _CriticalSectionIsFree_
        {
            get
            {
                return _readersInCriticalSection_ == 0 && WriterInCriticalSection == false;
            }
        }

        private bool _CriticalSectionIsUsedByReaders_
        {
            get
            {
                return _readersInCriticalSection_ != 0;
            }
        }

        public void AcquireWriterLock(int millisecondsTimeout)
        {
            if (_CriticalSectionIsFree_)
            {
                WriterInCriticalSection = true; //we're cool...we can go right away
            }
            else
            {
                WritersWaitingToAcquireWriterLock++;

                // Passing exitContext as true makes the thread leave the synchronization domain
                // while it is blocked. Without it, the waiting thread would keep every other
                // thread out of the object, including the one that must release it.
                if (writersQueue.WaitOne(millisecondsTimeout, true) == false)
                {
                    WritersWaitingToAcquireWriterLock--;
                    throw new TimeoutException();
                }

                // The releaser has already marked the section as this writer's.
                WritersWaitingToAcquireWriterLock--;
                WriterInCriticalSection = true;
            }

            if (ReadersInCriticalSection != 0) //not supposed to happen in a correct implementation, but let's just make sure...
            {
                throw new Exception("inconsistent state");
            }
        }

        public void AcquireReaderLock(int millisecondsTimeout)
        {
            // A reader also queues while any writer is waiting, not only while a writer holds the
            // section, so a steady stream of readers cannot keep a writer out.
            if (WritersWaitingToAcquireWriterLock > 0 || WriterInCriticalSection)
            {
                ReadersWaitingToAcquireReaderLock++;

                if (readersQueue.WaitOne(millisecondsTimeout, true) == false)
                {
                    ReadersWaitingToAcquireReaderLock--;
                    throw new TimeoutException();
                }

                // The releaser has already counted this reader in the section.
                ReadersWaitingToAcquireReaderLock--;
            }
            else
            {
                ReadersInCriticalSection++;
            }
            Console.Out.WriteLine(ReadersInCriticalSection.ToString() + " reader(s) in critical section");
        }

        public void ReleaseWriterLock()
        {
            if (WriterInCriticalSection == false)
            {
                throw new Exception("inconsistent state");
            }

            WriterInCriticalSection = false;

            // A waiting writer is served before any waiting reader. The section is handed over
            // before they wake, so a thread arriving meanwhile doesn't find it free.
            if (WritersWaitingToAcquireWriterLock > 0)
            {
                //find a writer if any or..
                WriterInCriticalSection = true;
                writersQueue.Release();
            }
            else
            {
                //..on all readers
                for (int i = 0; i < ReadersWaitingToAcquireReaderLock; i++)
                {
                    // Each waiting reader is counted into the section before its release. With
                    // three readers queued, the count rises by three and all three wake. Each
                    // reader lowers the waiting count itself once it wakes.
                    ReadersInCriticalSection++;
                    readersQueue.Release();
                }
            }
        }

        public void ReleaseReaderLock()
        {
            // A release with no read lock held throws, so the unsigned count never drops below
            // zero.
            if (ReadersInCriticalSection == 0)
            {
                throw new Exception("inconsistent state");
            }

            ReadersInCriticalSection--;

            // Only the last reader to leave hands the section to a waiting writer, and it marks
            // the section taken before that writer wakes.
            if (ReadersInCriticalSection == 0)
            {
                if (WritersWaitingToAcquireWriterLock > 0)
                {
                    //There will be no more looked thread, so wake him up...
                    WriterInCriticalSection = true;
                    writersQueue.Release();
                }
            }
        }

        public uint ReadersInCriticalSection
        {
            get { return _readersInCriticalSection_; }
            private set { _readersInCriticalSection_ = value; }
        }
        public uint ReadersWaitingToAcquireReaderLock
        {
            get { return _readersWaitingToAcquireReaderLock_; }
            private set { _readersWaitingToAcquireReaderLock_ = value; }
        }

        public uint WritersWaitingToAcquireWriterLock
        {
            get { return _writersWaitingToAcquireWriterLock_; }
            private set { _writersWaitingToAcquireWriterLock_ = value; }
        }
        public bool WriterInCriticalSection
        {
            get { return _writerInCriticalSection_; }
            private set { _writerInCriticalSection_ = value; }
        }

        private uint _readersInCriticalSection_ = 0;
        private uint _readersWaitingToAcquireReaderLock_ = 0;
        private uint _writersWaitingToAcquireWriterLock_ = 0;
        private bool _writerInCriticalSection_ = false;
    }
}
