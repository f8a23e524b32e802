namespace CrtImplementationDetails
{
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Security;
    using System.Security.Permissions;
    using System.Threading;

    /// <summary>
    /// This class implements an internal stack that is used by the
    /// module's uninitialization method to safely decommission the
    /// loaded libraries for the module.
    /// </summary>
    internal class ModuleUninitializer : Stack
    {
        /// <summary>
        /// Singleton instance for uninitialization
        /// </summary>
        internal static ModuleUninitializer _ModuleUninitializer;

        /// <summary>
        /// Synchronization object allows only one execution of uninitialization code
        /// to be run at any one time.
        /// </summary>
        private static object @lock = new object();

        /// <summary>
        /// Constructor registers unload handler so ModuleUninitializer
        /// runs when the AppDomain unloads or the process exits.
        /// </summary>
        [SecuritySafeCritical]
        private ModuleUninitializer()
        {
            // The same handler is attached to both events, so cleanup runs on domain unload as
            // well as on process exit.
            EventHandler handler = new EventHandler(this.SingletonDomainUnload);
            AppDomain.CurrentDomain.DomainUnload += handler;
            AppDomain.CurrentDomain.ProcessExit += handler;
        }

        /// <summary>
        /// Static constructor creates the singleton instance.
        /// </summary>
        [SecurityCritical]
        static ModuleUninitializer()
        {
            _ModuleUninitializer = new ModuleUninitializer();
        }

        /// <summary>
        /// Add an uninitialization event handler to the stack.
        /// </summary>
        [SecuritySafeCritical]
        internal void AddHandler(EventHandler handler)
        {
            bool lockTaken = false;
            // Prepares the constrained region, so that the lock release in finally cannot be
            // stopped by JIT or allocation failures.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                Monitor.Enter(@lock, ref lockTaken);
                // The delegate is prepared ahead of time, so that calling it during unload needs
                // no JIT.
                RuntimeHelpers.PrepareDelegate(handler);
                this.Push(handler);
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

        /// <summary>
        /// Singleton domain unload handler that enters a lock for the member
        /// stack and invokes all of the current uninitializer handlers.
        /// </summary>
        [SecurityCritical, PrePrepareMethod]
        private void SingletonDomainUnload(object source, EventArgs arguments)
        {
            bool lockTaken = false;
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                Monitor.Enter(@lock, ref lockTaken);

                //
                // Call the stack's event handlers in the reverse order they got added
                //
                IEnumerator steps = this.GetEnumerator();
                while (steps.MoveNext())
                {
                    ((EventHandler) steps.Current)(source, arguments);
                }
            }
            finally
            {
                if (lockTaken)
                {
                    Monitor.Exit(@lock);
                }
            }
        }

    }
}
