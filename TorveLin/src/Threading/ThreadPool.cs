using System;
using System.Collections;
using System.Threading;

namespace TorveLin.Threading
{
    /// <summary>
    /// Shuts down the thread pool when it is finalized as the application terminates.
    /// </summary>
    internal sealed class ThreadPoolShutdownSignal
    {
        /// <summary>
        /// Initializes a new instance of the ThreadPoolShutdownSignal object.
        /// </summary>
        public ThreadPoolShutdownSignal()
        {
            // No initialization required.
        }
        /// <summary>
        /// <b type="override">ThreadPoolShutdownSignal</b> overrides the system Finalize method to provide
        /// cleanup for the thread pool.
        /// </summary>
        ~ThreadPoolShutdownSignal()
        {
            // Runs on the finalizer thread. Dispose returns early once the pool is no longer
            // alive, so an earlier explicit call makes this a no-op.
            ThreadPool.Dispose();
        }
    }
    /// <summary>
    /// Stores the thread method and state for a method that was placed inside the ThreadPool queue.
    /// </summary>
    internal sealed class ThreadPoolItem
    {
        private WaitCallback pMethod;
        private object pState;

        /// <summary>
        /// Initializes a new instance of the ThreadPoolItem object.
        /// </summary>
        /// <param name="method">A WaitCallback method that is queued for asynchronous execution.</param>
        /// <param name="state">An object containing data to be passed to the queued method.</param>
        public ThreadPoolItem(WaitCallback method, object state)
        {
            pMethod = method;
            pState = state;
        }
        /// <summary>
        /// Returns the WaitCallback of the item that was originally placed into the ThreadPool.
        /// </summary>
        public WaitCallback Method
        {
            get
            {
                return pMethod;
            }
        }
        /// <summary>
        /// Returns any state that was attached to the item that was originally placed into the ThreadPool.
        /// </summary>
        public object State
        {
            get
            {
                return pState;
            }
        }
    }

    /// <summary>
    /// Provides a static pool that can be used for waiting tasks.  Use the ThreadPool.Queue method to
    /// place a task onto the thread pool queue.  The thread pool will execute the tasks in the order that
    /// they were submitted to the pool as worker threads become available.
    /// </summary>
    public static class ThreadPool
    {
        private static int pBusyThreads;
        /// <summary>
        /// Attempts to immediately stops the ThreadPool.
        /// </summary>
        public static void Dispose()
        {
            // Check to see if the pool is alive:
            if(pIsAlive == false)
            {
                return;
            }
            // Mark the pool as being shutdown:
            pIsAlive = false;
            try
            {
                // Attempt to kill all of the active threads:
                lock (pMethodQueue.SyncRoot)
                {
                    // Clear the method queue:
                    pMethodQueue.Clear();
                }
                // -1 is the invalid handle value, and signalling or closing such a handle is
                // skipped.
                if (QueueWaitHandle.Handle != new IntPtr(-1)) // Check to see if handle is valid
                {
                    try
                    {
                        // Tell any threads that may be waiting in the thread waiting method to proceed
                        // and note that the queue is no longer alive, so the threads shouldn't be
                        // waiting anyway:
                        QueueWaitHandle.Set();
                    }
                    catch {}
                }
                // Yield to give the threads a chance to respond:
                System.Threading.Thread.Sleep(0);
                lock (pThreads.SyncRoot)
                {
                    // Iterate through the active threads and attempt to cancel them:
                    foreach(System.Threading.Thread t in pThreads)
                    {
                        try
                        {
                            // abort the thread:
                            t.Abort();
                        }
                        catch {} // Ignore errors if the thread was closed on its own
                    }
                    // The have all been aborted, clear the thread list:
                    pThreads.Clear();
                }
                // Yield to give any threads that were aborted a chance to clean up:
                System.Threading.Thread.Sleep(0);
                // Close the wait handle:
                if (QueueWaitHandle.Handle != new IntPtr(-1))  // Check to see if handle is valid
                {
                    try
                    {
                        // Close() should not have any effect because all of the threads in the pool
                        // have (hopefully) been stopped by signalling the wait handle to wake
                        // them up or aborting them calling the Abort() method on the Thread object.
                        QueueWaitHandle.Close();
                    }
                    catch {} // Hide any errors if the object has already been closed
                }
            }
            catch {} // Hide all errors
        }
        /// <summary>
        /// Removes all tasks from the application thread queue.
        /// </summary>
        public static void Clear()
        {
            // Only items that have not been dequeued are discarded. Callbacks that are already
            // running keep going.
            lock(pMethodQueue.SyncRoot)
            {
                // clear the thread queue:
                pMethodQueue.Clear();
            }
        }
        /// <summary>
        /// Queues a task for execution in the ThreadPool.
        /// </summary>
        /// <param name="method">Method to run in a thread in the thread pool.</param>
        public static void Queue(WaitCallback method)
        {
            Queue(method, null);
        }
        /// <summary>
        /// Queues a task for execution in the ThreadPool.
        /// </summary>
        /// <param name="method">Method to run in a thread in the thread pool.</param>
        /// <param name="state">
        /// Object state that is to be passed to the WaitCallback method at the start of the thread.
        /// </param>
        public static void Queue(WaitCallback method, object state)
        {
            // make sure the pool is still alive:
            if (pIsAlive == false)
            {
                throw new ObjectDisposedException("ThreadPool", "The thread pool has been disposed because " +
                    "the application is terminating.  As a result, requests to queue new methods are no " +
                    "longer allowed.");
            }
            lock (pMethodQueue.SyncRoot)
            {
                pMethodQueue.Enqueue(new ThreadPoolItem(method, state));
            }
            // Signal the queue to start up the thread and call the method.
            try
            {
                QueueWaitHandle.Set();
            }
            catch(System.ObjectDisposedException)
            {
                return; // Just in case the shutdown process was started.
            }
            // Check to see if any threads are waiting to process.  If none are, attempt to spool
            // up another thread:
            if(pThreads.Count == 0 || pBusyThreads >= pThreads.Count && pBusyThreads < pMaximumThreads)
            {
                Thread T = new Thread(new ThreadStart(PoolThreadProc));
                // The thread is added before Start so the count already includes it and the exit
                // path can remove it.
                lock(pThreads.SyncRoot)
                {
                    pThreads.Add(T);
                }
                T.Name = "TorveLins Thread Pool Thread (http://www.torvelins.example)";
                // Background threads let the process exit even while workers are blocked waiting
                // on the event.
                T.IsBackground = true; // foreground threads may prevent the process from terminating.
                // Priority is applied only on Windows CE, so other platforms keep the default
                // priority.
                if(System.Environment.OSVersion.Platform == System.PlatformID.WinCE)
                {
                    T.Priority = pThreadPriority;
                }
                T.Start(); // Start the thread.
                System.Threading.Thread.Sleep(0); // wait just a moment to give the thread a chance to start.
            }
        }

        /// <summary>
        /// Gets/sets the maximum number of threads that the ThreadPool will run at once.  (Default is 5)
        /// </summary>
        public static int MaximumThreads
        {
            get { return pMaximumThreads; }
            set
            {
                // The cap must be at least 1. Otherwise the spawn check in Queue could start only
                // a first thread and never add another.
                if(value <= 0)
                {
                    // this is an error
                    throw new ArgumentOutOfRangeException("MaximumThreads", Resources.ThreadPool_InvalidMaximumThreads);
                }
                pMaximumThreads = value;
            }
        }
        /// <summary>
        /// Gets/sets the maximum number of items that can be held in the thread queue.
        /// </summary>
        public static int MaximumQueueSize
        {
            get
            {
                return pMaximumQueueSize;
            }
            set
            {
                if(value <= 0)
                {
                    // This is an invalid value for the maximum queue size:
                    throw new ArgumentOutOfRangeException("MaximumQueueSize", Resources.ThreadPool_InvalidMaximumQueueSize);
                }
                pMaximumQueueSize = value;
               
            }
        }
        /// <summary>
        /// Returns the current number of running threads in the pool
        /// </summary>
        public static int CurrentThreads
        {
            get
            {
                return pThreads.Count;
            }
        }
        /// <summary>
        /// Returns the current number of active threads in the pool.
        /// </summary>
        public static int BusyThreads
        {
            get
            {
                return pBusyThreads;
            }
        }
        /// <summary>
        /// Returns the current number of queued items.
        /// </summary>
        public static int CurrentQueueSize
        {
            get
            {
                return pMethodQueue.Count;
            }
        }
        /// <summary>
        /// Gets/sets the length of time that a thread can remain idle before it will be killed.
        /// <b>(Default is 10 seconds.)</b>
        /// </summary>
        public static System.TimeSpan MaximumIdleTime
        {
            get
            {
                return pMaximumIdleTime;
            }
            set
            {
                // Zero or negative spans are rejected. A worker compares its idle time against
                // this value after every wake.
                if(value.TotalSeconds <= 0)
                {
                    // This not a valid value for the maximum idle time:
                    throw new ArgumentOutOfRangeException("MaximumIdleTime", "The maximum thread pool idle time must be a value greater than zero.  A value of 30 or more seconds is recommended.");
                }
                pMaximumIdleTime = value;
            }
        }

        /// <summary>
        /// Gets/sets the ThreadPriority for worker threads <b>(Default is BelowNormal).</b>
        /// </summary>
        private static ThreadPriority ThreadPriority
        {
            get
            {
                return pThreadPriority;
            }
            set
            {
                // The new priority is pushed to threads that already exist. New threads pick it up
                // when they are created on Windows CE.
                if(pThreadPriority != value)
                {
                    pThreadPriority = value;
                    foreach(System.Threading.Thread t in pThreads)
                    {
                        t.Priority = pThreadPriority; // start using the new thread priority.
                    }
                }
            }
        }
        /// <summary>
        /// Thread procedure used for threads in the pool.
        /// </summary>
        private static void PoolThreadProc()
        {
            try
            {
                // Make an initial date/time stamp to allow for considering threads that remain idle for
                // too long:
                DateTime T = System.DateTime.Now;
                // loop while the pool is alive:
                while (pIsAlive == true)
                {
                    // Wait until the calling application places an item on the queue allowing it to
                    // run:
                    try
                    {
                        QueueWaitHandle.WaitOne(); // Wait until an item is placed on the queue
                    }
                    catch(System.ObjectDisposedException)
                    {
                        // Just in case the application shutdown is triggered while this thread is waiting
                        // to be placed on the queue:
                        return;
                    }

                    if (!pIsAlive)
                    {
                        return;
                    }

                    // Several threads can be released by one signal, so a thread can find the
                    // queue already empty and leave item null.
                    ThreadPoolItem item = null;
                    lock (pMethodQueue.SyncRoot)
                    {
                        // Get the first method from the queue:
                        if(pMethodQueue.Count > 0)
                        {
                            item = pMethodQueue.Dequeue() as ThreadPoolItem;
                            // The thread has dequeued an item so we can mark the time here:
                            T = System.DateTime.Now;
                        }

                        // The Set or Reset happens inside the queue lock. Queue only signals after
                        // its own Enqueue, so a Reset that saw an empty queue always comes before
                        // that Enqueue, and the later Set wakes a thread again.
                        try
                        {
                            // Keep the wait handle signalled while items remain in the queue, and reset
                            // it once the queue is empty so that idle threads wait again.
                            if(pMethodQueue.Count > 0)
                            {
                                // The event resets manually, so it stays signalled while items
                                // remain and other waiting threads also pass WaitOne to take the
                                // next item.
                                QueueWaitHandle.Set(); // There are still items waiting in the queue to execute
                            }
                            else
                            {
                                QueueWaitHandle.Reset();  // no other items are queued for execution
                            }
                        }
                        catch(System.ObjectDisposedException)
                        {
                            return; // The pool was shutdown while waiting to reset the event.
                                // No point in continuing the thread.
                        }
                    }

                    if(!pIsAlive)
                    {
                        return;
                    }
                 
                    // Check to see if the queued item has an executable method:
                    if(item != null)
                    {
                        try
                        {
                            // Increment the number of busy threads and invoke the method:
                            try
                            {
                                // The increment sits inside the try whose finally decrements, so
                                // BusyThreads stays balanced even when the callback throws.
                                System.Threading.Interlocked.Increment(ref pBusyThreads);
                                item.Method(item.State);
                            }
                            catch (ThreadAbortException)
                            {
                                // the thread pool has been disposed:
                                return;
                            }
                            catch
                            {
                                if (!pIsAlive)
                                {
                                    return;
                                }
                            }
                        }
                        finally
                        {
                            System.Threading.Interlocked.Decrement(ref pBusyThreads);
                            item = null;
                        }
                    }
                    if (!pIsAlive)
                    {
                        return;
                    }
                    // Check to see if there is a lot of threads in the thread pool.  If there is, allow this
                    // thread to die out:
                    lock (pThreads.SyncRoot)
                    {
                        // Lowering MaximumThreads retires surplus threads one at a time. Each
                        // thread that finishes an iteration while Count is above the cap removes
                        // itself under this lock and exits. With 5 threads and a cap of 3, two
                        // threads leave.
                        if (pThreads.Count > pMaximumThreads)
                        {
                            pThreads.Remove(System.Threading.Thread.CurrentThread);
                            return;
                        }
                    }
                    // Kill the thread if it has been idle for too long:
                    TimeSpan S = System.DateTime.Now.Subtract(T);
                    // T is refreshed only when an item is dequeued. This check runs only after the
                    // event wakes the thread, so a thread blocked in WaitOne is not retired until
                    // the next signal.
                    if (S > pMaximumIdleTime)
                    {
                        return; // kill the thread
                    }
                    // Otherwise, service other threads:
                    System.Threading.Thread.Sleep(0);
                }
            }
            catch(ThreadAbortException)
            {
                // The thread pool was aborted
                return;
            }
            catch
            {
                // ignore all other errors
            }
            finally
            {
                lock(pThreads.SyncRoot)
                {
                    // The thread was terminated, remove it from the thread pool:
                    if(pThreads.Contains(System.Threading.Thread.CurrentThread))
                    {
                        pThreads.Remove(System.Threading.Thread.CurrentThread);
                    }
                }
            }
        }
        /// <summary>
        /// Holds the queued methods waiting for execution.
        /// </summary>
        private static Queue pMethodQueue =  new System.Collections.Queue();
        /// <summary>
        /// Holds the threads of the pool.
        /// </summary>
        private static ArrayList pThreads = new ArrayList(8);
        /// <summary>
        /// Used to have a thread in the pool wait for a method to be available for execution.
        /// </summary>
        private static System.Threading.ManualResetEvent QueueWaitHandle = new System.Threading.ManualResetEvent(false);

        private static ThreadPriority pThreadPriority = System.Threading.ThreadPriority.BelowNormal;
        /// <summary>
        /// Returns the number of threads that will be maintained at a time to access the thread queue.
        /// Defaults to 5
        /// </summary>
        private static int pMaximumThreads = 5;
        /// <summary>
        /// Holds the flag that indicates if the pool is still alive.  (That is that it hasn't been shutdown yet.)
        /// </summary>
        private static bool pIsAlive = true;
        /// <summary>
        /// Gets or sets the maximum length of time that a thread can remain idle before it will be
        /// destroyed.  The default is 10 seconds.
        /// </summary>
        private static System.TimeSpan pMaximumIdleTime = System.TimeSpan.FromSeconds(10);
        /// <summary>
        /// Gets/sets the maximum number of items that can be placed onto the thread pool queue for waiting
        /// execution.  The default value is 100 items.
        /// </summary>
        private static int pMaximumQueueSize = 100;
        /// <summary>
        /// Shutdown class used to signal the application that it is time to shutdown:
        /// </summary>
        private static ThreadPoolShutdownSignal ShutdownSignal = new ThreadPoolShutdownSignal();
    }
}
