/*
 * Runs crash reporter setup code without losing the runtime's SIGBUS and SIGSEGV handlers. The
 * current handlers are saved, the setup code runs, and the saved handlers are put back over
 * whatever the setup installed.
 */
using System;
using System.Runtime.InteropServices;

namespace Jaldelin.Extensions.Common
{
    public static class CrashReporting
    {
        [DllImport("libc", EntryPoint = "sigaction")]
        private static extern int sigaction(Signal sig, IntPtr act, IntPtr oact);

        public static void HookCrashReporterWithMono(Action crashReporterInitializationCode)
        {
            // Each 512-byte block receives one saved sigaction structure.
            IntPtr sigbus = Marshal.AllocHGlobal(512);
            IntPtr sigsegv = Marshal.AllocHGlobal(512);

            // Keep the runtime's handlers, the crash reporter replaces them while it initializes
            sigaction(Signal.SIGBUS, IntPtr.Zero, sigbus);
            sigaction(Signal.SIGSEGV, IntPtr.Zero, sigsegv);

            if (crashReporterInitializationCode != null)
                crashReporterInitializationCode();

            // Restoring puts the saved handlers back. Both blocks are freed only after both
            // restores have run.
            sigaction(Signal.SIGBUS, sigbus, IntPtr.Zero);
            sigaction(Signal.SIGSEGV, sigsegv, IntPtr.Zero);

            Marshal.FreeHGlobal(sigbus);
            Marshal.FreeHGlobal(sigsegv);
        }

        /// <summary>
        /// These values are the signal numbers passed straight to sigaction.
        /// </summary>
        private enum Signal
        {
            SIGBUS = 10,
            SIGSEGV = 11
        }
    }
}
