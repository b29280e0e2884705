/*
 * Raises events by walking a delegate's invocation list and calling each handler separately. A
 * handler is called directly through reflection, or through Control.Invoke when its target is a
 * Windows Forms Control that needs the call moved to its own thread. Invoke runs the handlers on
 * the caller's thread, while BeginInvoke packs the list, sender and args into an array and queues
 * DoInvoke on TorveLin.Threading.ThreadPool. Shared synchronized Hashtables cache per-delegate
 * targets, Invoke MethodInfos and marshalling answers, each cleared wholesale once it passes
 * ReflectionCacheSize. Handler exceptions never reach the caller, and most are reported through
 * ExceptionOccurred.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TorveLin.Threading;
using Microsoft.Win32;

namespace TorveLin
{
    public static class DynamicEvent
    {
        /// <summary>
        /// The public Delegate.Target property, found through EventHandler's inherited members; it
        /// is read on every platform except WinCE.
        /// </summary>
        private static PropertyInfo TargetProperty;
        /// <summary>
        /// Delegate's private _target field, read instead of Target only on WinCE.
        /// </summary>
        private static FieldInfo TargetField;
        /// <summary>
        /// Maps each delegate to the MethodInfo for its type's Invoke method; it is filled by
        /// UnmarshalledInvokeInternal.
        /// </summary>
        private static IDictionary MethodCache;
        private static IDictionary AsyncMethodCache;
        /// <summary>
        /// Maps each delegate to its target. A static handler's null target reads back as a miss,
        /// so it is looked up again on every call.
        /// </summary>
        private static IDictionary TargetCache;
        /// <summary>
        /// Holds only false answers, for non-Control targets; Control targets are asked
        /// InvokeRequired each time.
        /// </summary>
        private static IDictionary InvokeRequiredCache;
        private static int pReflectionCacheSize;
        private static DynamicEventShutdownSignal ShutdownSignal;

        static DynamicEvent()
        {
            TargetProperty = typeof(EventHandler).GetProperty("Target");
            TargetField = typeof(Delegate).GetField("_target", BindingFlags.Instance | BindingFlags.NonPublic);
            // The wrappers are synchronized because direct calls and pool threads from BeginInvoke
            // can reach these caches at the same time.
            MethodCache = Hashtable.Synchronized(new Hashtable());
            AsyncMethodCache = Hashtable.Synchronized(new Hashtable());
            TargetCache = Hashtable.Synchronized(new Hashtable());
            InvokeRequiredCache = Hashtable.Synchronized(new Hashtable());
            pReflectionCacheSize = 200;
            ShutdownSignal = new DynamicEventShutdownSignal();
        }

        /// <summary>
        /// Empties the caches, which later lookups then rebuild by reflection.
        /// </summary>
        internal static void Dispose()
        {
            MethodCache.Clear();
            AsyncMethodCache.Clear();
            TargetCache.Clear();
            InvokeRequiredCache.Clear();
        }

        public static int ReflectionCacheSize
        {
            get { return pReflectionCacheSize; }
            set
            {
                // Eviction is all-or-nothing. With a size of 200, a cache grows to 201 entries,
                // and the next miss clears it and stores one entry.
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("The size of the Reflection cache must be " +
                                                          "at least one.  A value of at least 200 is " +
                                                          "recommended for the cache to be effective.");
                }
                pReflectionCacheSize = value;
            }
        }

        /// <summary>
        /// Returns true only when the delegate's target is a Control whose InvokeRequired is true
        /// right now, that is, when the caller is not on the thread that owns the control's handle.
        /// </summary>
        public static bool IsThreadMarshallingRequired(Delegate method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            Object result = InvokeRequiredCache[method];

            if (result == null)
            {
                Control obj = GetTarget(method) as Control;
                if (obj == null)
                {
                    result = false;
                    if (InvokeRequiredCache.Count > pReflectionCacheSize)
                    {
                        InvokeRequiredCache.Clear();
                    }
                    InvokeRequiredCache[method] = result;
                }
                else
                {
                    // This answer is not cached because InvokeRequired depends on the calling
                    // thread.
                    return obj.InvokeRequired;
                }
            }

            return (bool) result;
        }

        /// <summary>
        /// Returns true if any handler in the list needs marshalling; an empty list gives false.
        /// </summary>
        public static bool IsThreadMarshallingRequired(Delegate[] invocationList)
        {
            if (invocationList.Length == 1)
            {
                return IsThreadMarshallingRequired(invocationList[0]);
            }
            else
            {
                foreach (Delegate item in invocationList)
                {
                    if (IsThreadMarshallingRequired(item))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Returns one target per handler, in invocation-list order; static handlers contribute
        /// null.
        /// </summary>
        public static Object[] GetTargets(Delegate method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            return GetTargets(method.GetInvocationList());
        }

        public static Object[] GetTargets(Delegate[] invocationList)
        {
            if (invocationList == null)
            {
                throw new ArgumentNullException("invocationList");
            }

            ArrayList result = new ArrayList(invocationList.Length);
            foreach (Delegate item in invocationList)
            {
                result.Add(GetTarget(item));
            }

            return (object[]) result.ToArray(typeof (object));
        }

        public static Object GetTarget(Delegate method)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            Object result = TargetCache[method];
            if (result == null)
            {
                if (Environment.OSVersion.Platform != PlatformID.WinCE)
                {
                    //MS says not to use the _target member, so...
                    result = TargetProperty.GetValue(method, null);
                }
                else
                {
                    result = TargetField.GetValue(method);
                }

                if (TargetCache.Count > pReflectionCacheSize)
                {
                    TargetCache.Clear();
                }

                TargetCache[method] = result;
            }

            return result;
        }

        /// <summary>
        /// Receives handler failures, with the handler's sender argument as sender. Exceptions
        /// thrown by its own subscribers are swallowed.
        /// </summary>
        public static event ExceptionEventHandler ExceptionOccurred;

        /// <summary>
        /// Runs synchronously and returns after every handler has run or failed. A null delegate is
        /// a no-op, and the overloads without args pass EventArgs.Empty and a null sender where
        /// none is given.
        /// </summary>
        public static void Invoke(Delegate method)
        {
            if (method == null)
            {
                return;
            }

            InvokeInternal(method.GetInvocationList(), null, EventArgs.Empty);
        }

        public static void Invoke(Delegate method, Object sender)
        {
            if (method == null)
            {
                return;
            }

            InvokeInternal(method.GetInvocationList(), sender, EventArgs.Empty);
        }

        /// <summary>
        /// Takes the invocation list at call time, so handlers attached after this call are not run
        /// by this queued work item.
        /// </summary>
        public static void BeginInvoke(Delegate method, Object sender)
        {
            if (method != null)
            {
                // The element order must match the indices that DoInvoke reads.
                TorveLin.Threading.ThreadPool.Queue(DoInvoke, new Object[] {method.GetInvocationList(), sender, EventArgs.Empty});
            }
        }

        public static void BeginInvoke(Delegate method)
        {
            if (method != null)
            {
                TorveLin.Threading.ThreadPool.Queue(DoInvoke, new Object[] {method.GetInvocationList(), null, EventArgs.Empty});
            }
        }

        public static void BeginInvoke(Delegate method, Object sender, EventArgs e)
        {
            if (method != null)
            {
                TorveLin.Threading.ThreadPool.Queue(DoInvoke, new Object[] {method.GetInvocationList(), sender, e});
            }
        }

        public static void Invoke(Delegate method, Object sender, EventArgs e)
        {
            if (method == null)
            {
                return;
            }

            InvokeInternal(method.GetInvocationList(), sender, e);
        }

        /// <summary>
        /// Unpacks the state array built by the BeginInvoke overloads: [0] is the invocation list,
        /// [1] the sender and [2] the args.
        /// </summary>
        private static void DoInvoke(Object state)
        {
            Object[] args = (Object[]) state;

            Delegate[] method = (Delegate[]) args[0];
            Object sender = args[1];
            EventArgs e = (EventArgs) args[2];

            if (method != null)
            {
                InvokeInternal(method, sender, e);
            }
        }

        /// <summary>
        /// Each handler gets a fresh {sender, e} array and its own try block, so one failure does
        /// not stop the later handlers; only a thread abort ends the loop early.
        /// </summary>
        private static void InvokeInternal(Delegate[] invocationList, Object sender, EventArgs e)
        {
            foreach (Delegate item in invocationList)
            {
                try
                {
                    // Marshalling is decided per handler, so one list can mix UI-thread and direct
                    // calls.
                    if (IsThreadMarshallingRequired(item))
                    {
                        MarshalledInvokeInternal(item, new Object[] {sender, e});
                    }
                    else
                    {
                        UnmarshalledInvokeInternal(item, new Object[] {sender, e});
                    }
                }
                catch (ThreadAbortException)
                {
                    break;
                }

#pragma warning disable 1058
                catch
                {
                }
#pragma warning restore 1058
            }
        }

        /// <summary>
        /// Control.Invoke blocks until the handler has finished on the control's thread. The
        /// requirement is checked again here, and when it reports false, this method does not call
        /// the handler. A disposed control or a thread abort drops the call without reporting it.
        /// </summary>
        private static void MarshalledInvokeInternal(Delegate method, Object[] parameters)
        {
            try
            {
                if (IsThreadMarshallingRequired(method))
                {
                    ((Control) GetTarget(method)).Invoke(method, parameters);
                }
            }
            catch (ObjectDisposedException)
            {
            }
            catch (ThreadAbortException)
            {
            }
            catch (InvalidOperationException)
            {
                try
                {
                    // If the control cannot accept Invoke, the handler is called directly on this
                    // thread with the original sender and args.
                    UnmarshalledInvokeInternal(method,
                                               parameters);
                }
                catch (Exception ex)
                {
                    try
                    {
                        if (ExceptionOccurred != null)
                            ExceptionOccurred(parameters[0], new ExceptionEventArgs(ex));
                    }

#pragma warning disable 1058
                    catch
                    {
                    }
#pragma warning restore 1058
                }
            }
            catch (Exception ex)
            {
                // Any other failure is reported with the original sender.
                try
                {
                    if (ExceptionOccurred != null)
                        ExceptionOccurred(parameters[0], new ExceptionEventArgs(ex));
                }

#pragma warning disable 1058
                catch
                {
                }
#pragma warning restore 1058
            }
        }

        private static void UnmarshalledInvoke(Delegate method, Object sender)
        {
            UnmarshalledInvokeInternal(method, new Object[] {sender, EventArgs.Empty});
        }

        /// <summary>
        /// Calls the delegate's Invoke method through reflection, so any delegate type taking
        /// (sender, args) can be raised. Exceptions thrown by the handler arrive wrapped in
        /// TargetInvocationException, and that wrapper is what ExceptionOccurred receives; a
        /// signature that does not take two arguments fails and is reported the same way.
        /// </summary>
        private static void UnmarshalledInvokeInternal(Delegate method, Object[] parameters)
        {
            try
            {
                MethodInfo methodInfo = MethodCache[method] as MethodInfo;

                if (methodInfo == null)
                {
                    // Every delegate type has an Invoke method with the delegate's own signature.
                    methodInfo = method.GetType().GetMethod("Invoke");

                    if (MethodCache.Count > pReflectionCacheSize)
                    {
                        MethodCache.Clear();
                    }

                    MethodCache[method] = methodInfo;
                }

                methodInfo.Invoke(method, parameters);
            }
            catch (NotSupportedException)
            {
                try
                {
                    // A NotSupportedException from the reflective call falls back to the
                    // Control.Invoke path. Anything that escapes the fallback is rethrown to
                    // InvokeInternal, which swallows it.
                    MarshalledInvokeInternal(method, parameters);
                }

#pragma warning disable 1058
                catch
                {
                    throw;
                }
#pragma warning restore 1058
            }
            catch (ObjectDisposedException)
            {
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                // Reported with the original sender as the event's sender.
                try
                {
                    if (ExceptionOccurred != null)
                        ExceptionOccurred(parameters[0], new ExceptionEventArgs(ex));
                }

#pragma warning disable 1058
                catch
                {
                }
#pragma warning restore 1058
            }
        }
    }
}
