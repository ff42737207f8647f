using System;
using System.Collections.Generic;
using System.Collections;
using System.Threading;


namespace DrareNo
{
    // This class provides the standard mutex behaviour as .NET Mutex but
    // with two suppliementary features :
    //
    // - Thread are granted access to the critical section in the exact same order
    //   than they attempt to enter it
    // - Thread are able to enter/leave recursively the critical section if needed
    //
    public class FairMutex
    {
        private bool DEBUG_OUTPUT = false;

        /// <summary>
        /// Maps each thread to its own private wait object, created on its first WaitOne and kept
        /// for later calls, so the waker can pulse exactly one chosen thread.
        /// </summary>
        private readonly Hashtable threadsAndLocks = new Hashtable();
        /// <summary>
        /// Order in which waiting threads are offered the section; a thread is added once and moved
        /// to the end each time it is woken.
        /// </summary>
        private readonly List<Thread> orderedThreads = new List<Thread>();
        /// <summary>
        /// Guards every shared field below; each public method enters it and must leave it on every
        /// return path, including the early returns.
        /// </summary>
        private readonly Object _myLock_ = new Object();
        /// <summary>
        /// Wait objects of threads currently blocked in WaitOne; only these are candidates for
        /// wakeup.
        /// </summary>
        private readonly List<object> activeLocks = new List<object>();

        private Thread threadInCriticalSection = null;
        private int reentrancyCounter = 0;
        private bool hasBeenClosed = false;


        public void WaitOne()
        {
            WaitOne(-1);
        }


        public bool WaitOne(int millisecondsTimeout)
        {
            Monitor.Enter(_myLock_);

            // This method has no effect if the mutex has already been closed
            //
            if (hasBeenClosed)
            {
                if (DEBUG_OUTPUT)
                    Console.WriteLine("The mutex has been closed");

                Monitor.Exit(_myLock_);
                return false;
            }

            Thread thread = Thread.CurrentThread;
            object threadLock = threadsAndLocks[thread];

            // If the thread doesn't belong to the list of threads previously involved in the
            // mutex, let's add it
            //
            if (threadLock == null)
            {
                threadLock = new Object();
                threadsAndLocks[thread] = threadLock;
            }
            if (!orderedThreads.Contains(thread))
            {
                orderedThreads.Add(thread);
            }

            // If no thread is in the critical section
            //
            if (threadInCriticalSection == null)
            {
                if (DEBUG_OUTPUT)
                    Console.WriteLine("Thread \"{0}\" will enters the critical section", thread.Name);

                threadInCriticalSection = thread;
                reentrancyCounter = 1;

                Monitor.Exit(_myLock_);

                return true;
            }

            // If the thread to enter the critical section is the one already using it
            //
            else if (thread == threadInCriticalSection)
            {
                if (DEBUG_OUTPUT)
                    Console.WriteLine("Thread \"{0}\" re-enters the critical section", thread.Name);

                // Let's just increment the reentrancy counter
                //
                reentrancyCounter += 1;

                Monitor.Exit(_myLock_);

                return true;
            }

            // In the other cases, the thread goes into a wait state
            //
            else
            {
                activeLocks.Add(threadLock);
                bool b;
                // The wait object is locked before _myLock_ is released, so a wakeup issued
                // between the release and Monitor.Wait cannot run its Pulse until this thread is
                // waiting, and so is not lost.
                try
                {
                    lock (threadLock)
                    {
                        if (DEBUG_OUTPUT)
                            Console.WriteLine("Thread \"{0}\" waits for entering the critical section", thread.Name);

                        Monitor.Exit(_myLock_);

                        // A timeout of -1 waits without limit; false means the timeout elapsed
                        // with no pulse.
                        b = Monitor.Wait(threadLock, millisecondsTimeout);
                    }
                }
                catch (ThreadAbortException)
                {
                    // Without handing the section on here, an aborted waiter could leave
                    // threadInCriticalSection pointing at itself and block every later caller.
                    lock (_myLock_)
                    {
                        activeLocks.Remove(threadLock);
                        if (threadInCriticalSection == thread)
                            WakeupNextThread();
                    }
                    throw;
                }

                Monitor.Enter(_myLock_);

                // After a close, a woken or timed-out waiter returns false and does not take
                // ownership.
                if (hasBeenClosed)
                {
                    b = false;
                    if (DEBUG_OUTPUT)
                        Console.WriteLine("The mutex has been closed");
                }
                else if (b || threadInCriticalSection == thread)
                {
                    b = true;
                    if (DEBUG_OUTPUT)
                        Console.WriteLine("Thread \"{0}\" has been granted access to the critical section", thread.Name);

                    threadInCriticalSection = thread;
                    reentrancyCounter = 1;
                }
                else
                {
                    if (DEBUG_OUTPUT)
                        Console.WriteLine("Thread \"{0}\" has been denied access to the critical section", thread.Name);
                }
                activeLocks.Remove(threadLock);

                Monitor.Exit(_myLock_);

                return b;

            }
        }


        /// <summary>
        /// Caller must hold _myLock_. Hands ownership directly to the first waiting thread in
        /// orderedThreads, or clears ownership when nobody waits.
        /// </summary>
        private void WakeupNextThread()
        {
            // Let's wake up the next thread
            //
            bool nobodyToWakeUp = true;
            foreach (Thread t in orderedThreads)
            {
                Object threadLock = threadsAndLocks[t];

                if (activeLocks.Contains(threadLock))
                {
                    // To make sure to respect the based on FIFO rule, let's move the chosen
                    // thread to the end of the queue
                    orderedThreads.Remove(t);
                    orderedThreads.Add(t);

                    lock (threadLock)
                    {
                        if (DEBUG_OUTPUT)
                            Console.WriteLine("Thread \"{0}\" will be  woken up", t.Name);

                        // Ownership is set here before the waiter runs, so a new WaitOne caller
                        // cannot slip in ahead of the woken thread.
                        threadInCriticalSection = t;
                        nobodyToWakeUp = false;
                        Monitor.Pulse(threadLock);
                    }
                    break;
                }
            }

            if (nobodyToWakeUp)
            {
                threadInCriticalSection = null;
            }
        }


        /// <summary>
        /// A call from a thread that does not own the section is ignored. Each successful WaitOne
        /// needs one matching call; e.g. three nested entries need three releases before the next
        /// waiter runs.
        /// </summary>
        public void ReleaseMutex()
        {
            lock (_myLock_)
            {
                // Let's cleanup the dead threads
                //
                RemoveDeadThreads();

                // Let's check that the current thread is really the one using the critical section
                //
                Thread thread = Thread.CurrentThread;
                if (thread != threadInCriticalSection)
                {
                    if (hasBeenClosed)
                    {
                        if (DEBUG_OUTPUT)
                            Console.WriteLine("The mutex has been closed");
                    }
                    else
                    {
                        if (DEBUG_OUTPUT)
                            Console.WriteLine("Thread \"{0}\" does not own the critical section", thread.Name);
                    }
                    return;
                }
                if (DEBUG_OUTPUT)
                    Console.WriteLine("Thread \"{0}\" leaves to the critical section ({1})", thread.Name, reentrancyCounter);

                // Let's decrement the reentrancy counter
                //
                reentrancyCounter -= 1;

                // Wakes up the next thread only when the reentrancy counter is null
                //
                if (reentrancyCounter == 0)
                {
                    WakeupNextThread();
                }
            }
        }


        /// <summary>
        /// Caller must hold _myLock_. Dead threads are gathered first because keys cannot be
        /// removed from the Hashtable while enumerating it.
        /// </summary>
        private void RemoveDeadThreads()
        {
            List<Thread> deadThreads = new List<Thread>();

            foreach (object o in threadsAndLocks.Keys)
            {
                Thread t = (Thread)o;
                if (!t.IsAlive)
                {
                    deadThreads.Add(t);
                }
            }

            foreach (Thread t in deadThreads)
            {
                object threadLock = threadsAndLocks[t];
                threadsAndLocks.Remove(t);
                orderedThreads.Remove(t);
                activeLocks.Remove(threadLock);
            }
        }
    }
}
