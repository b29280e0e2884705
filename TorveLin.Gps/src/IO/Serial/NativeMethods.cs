/*
 * Wraps the Win32 serial-port calls so callers pass a SafeFileHandle and use one method name per
 * call, while each wrapper picks the coredll.dll import on Windows CE and the kernel32.dll import
 * otherwise. A wrapper takes the raw handle with DangerousGetHandle, tests IsCompact, calls the
 * matching extern and returns its result. Two wrappers change the result: EscapeCommFunction turns
 * the native int into a bool, and CreateFile wraps the raw handle in a new owning SafeFileHandle.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace TorveLin.IO.Serial
{
	/// <summary>
	/// Holds the imports for the native methods used by the library.
	/// </summary>
	internal static class NativeMethods {
		/// <summary>
		/// Among the coredll imports only CreateFile sets SetLastError, so on Windows CE
		/// Marshal.GetLastWin32Error is meaningful only after an open.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr CreateFileCompact(
			string lpFileName,
			SerialMode dwDesiredAccess,
			SerialShareMode dwShareMode,
			IntPtr lpSecurityAttributes,
			SerialCreationDisposition dwCreationDisposition,
			SerialFileAttributes dwFlagsAndAttributes,
			IntPtr hTemplateFile);

		[DllImport("coredll.dll", EntryPoint = "ClearCommError")]
		private static extern bool ClearCommErrorCompact(
			IntPtr hFile,
			out uint lpErrors,
			out COMSTAT lpStat);

		[DllImport("coredll.dll", EntryPoint = "ReadFile")]
		private static extern bool ReadFileCompact(
			IntPtr hFile,
			byte[] lpBuffer,
			uint nNumberOfBytesToRead,
			out uint lpNumberOfBytesRead,
			IntPtr lpOverlapped);

		[DllImport("coredll.dll", EntryPoint = "WriteFile")]
		private static extern bool WriteFileCompact(
			IntPtr hFile,
			byte[] lpBuffer,
			uint nNumberOfBytesToWrite,
			out uint lpNumberOfBytesWritten,
			IntPtr lpOverlapped);

		[DllImport("coredll.dll", EntryPoint = "EscapeCommFunction")]
		private static extern int EscapeCommFunctionCompact(
			IntPtr hFile,
			uint dwFunc);

		[DllImport("coredll.dll", EntryPoint = "SetCommTimeouts")]
		private static extern bool SetCommTimeoutsCompact(
			IntPtr hFile,
			[In] ref SerialTimeouts lpCommTimeouts);

		[DllImport("coredll.dll", EntryPoint = "SetCommState")]
		private static extern bool SetCommStateCompact(
			IntPtr hFile,
			[In] ref DCB lpDCB);

		/// <summary>
		/// Unlike the other coredll imports this one is public, so callers can reach it directly
		/// and bypass the platform test in SetupComm.
		/// </summary>
		[DllImport("coredll.dll", EntryPoint = "SetupComm")]
		public static extern int SetupCommCompact(
			IntPtr handle,
			uint dwInQueue,
			uint dwOutQueue);

		[DllImport("coredll.dll", EntryPoint = "FlushFileBuffers")]
		private static extern bool FlushFileBuffersCompact(
			IntPtr handle);

		[DllImport("coredll.dll", EntryPoint = "PurgeComm")]
		private static extern bool PurgeCommCompact(
			IntPtr handle,
			uint dwFlags);

		[DllImport("kernel32.dll", EntryPoint = "CreateFile", CharSet = CharSet.Auto, SetLastError = true)]
		private static extern IntPtr CreateFileDesktop(
			string lpFileName,
			SerialMode dwDesiredAccess,
			SerialShareMode dwShareMode,
			IntPtr lpSecurityAttributes,
			SerialCreationDisposition dwCreationDisposition,
			SerialFileAttributes dwFlagsAndAttributes,
			IntPtr hTemplateFile);

		/// <summary>
		/// Desktop-only import with no coredll counterpart and no wrapper in this class.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "CancelIo")]
		private static extern bool CancelIoDesktop(IntPtr hFile);

		[DllImport("kernel32.dll", EntryPoint = "ClearCommError")]
		private static extern bool ClearCommErrorDesktop(
			IntPtr hFile,
			out uint lpErrors,
			out COMSTAT lpStat);

		[DllImport("kernel32.dll", EntryPoint = "EscapeCommFunction")]
		private static extern int EscapeCommFunctionDesktop(
			IntPtr hFile,
			uint dwFunc);

		/// <summary>
		/// Public, and it records the last error, which the compact ReadFile import does not; [Out]
		/// marks the buffer as filled by the call.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "ReadFile", SetLastError = true)]
		public static extern bool ReadFileDesktop(
			IntPtr hFile,
			[Out] byte[] lpBuffer,
			uint nNumberOfBytesToRead,
			out uint lpNumberOfBytesRead,
			IntPtr lpOverlapped);

		/// <summary>
		/// Also public, but without SetLastError, so a failed desktop write leaves no error code to
		/// read.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "WriteFile")]
		public static extern bool WriteFileDesktop(
			IntPtr hFile,
			byte[] lpBuffer,
			uint nNumberOfBytesToWrite,
			out uint lpNumberOfBytesWritten,
			IntPtr lpOverlapped);

		[DllImport("kernel32.dll", EntryPoint = "SetCommTimeouts")]
		private static extern bool SetCommTimeoutsDesktop(
			IntPtr hFile,
			[In] ref SerialTimeouts lpCommTimeouts);

		[DllImport("kernel32.dll", EntryPoint = "SetCommState")]
		private static extern bool SetCommStateDesktop(
			IntPtr hFile,
			[In] ref DCB lpDCB);

		[DllImport("kernel32.dll", EntryPoint = "SetupComm")]
		private static extern int SetupCommDesktop(
			IntPtr handle,
			uint dwInQueue,
			uint dwOutQueue);

		[DllImport("kernel32.dll", EntryPoint = "FlushFileBuffers")]
		private static extern bool FlushFileBuffersDesktop(
			IntPtr handle);

		[DllImport("kernel32.dll", EntryPoint = "PurgeComm")]
		private static extern bool PurgeCommDesktop(
			IntPtr handle,
			uint dwFlags);

		/// <summary>
		/// Evaluated on every wrapper call rather than cached; it is true only when the runtime
		/// reports PlatformID.WinCE.
		/// </summary>
		private static bool IsCompact {
			get {
				return Environment.OSVersion.Platform == PlatformID.WinCE;
			}
		}

		public static bool ClearCommError(SafeFileHandle handle, out uint lpErrors, out COMSTAT lpStat) {
			// DangerousGetHandle adds no reference to the SafeFileHandle, so the handle has to
			// stay open until the native call returns.
			IntPtr native = handle.DangerousGetHandle();
			if (IsCompact)
				return ClearCommErrorCompact(native, out lpErrors, out lpStat);
			return ClearCommErrorDesktop(native, out lpErrors, out lpStat);
		}

		public static SafeFileHandle CreateFile(
			string lpFileName,
			SerialMode dwDesiredAccess,
			SerialShareMode dwShareMode,
			IntPtr lpSecurityAttributes,
			SerialCreationDisposition dwCreationDisposition,
			SerialFileAttributes dwFlagsAndAttributes,
			IntPtr hTemplateFile) {
			IntPtr native;
			if (IsCompact)
				native = CreateFileCompact(lpFileName, dwDesiredAccess, dwShareMode, lpSecurityAttributes, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
			else
				native = CreateFileDesktop(lpFileName, dwDesiredAccess, dwShareMode, lpSecurityAttributes, dwCreationDisposition, dwFlagsAndAttributes, hTemplateFile);
			// ownsHandle is true, so disposing the returned handle closes the native one. The
			// native value is not checked, so a failed open still comes back wrapped, as a
			// SafeFileHandle whose IsInvalid is true.
			return new SafeFileHandle(native, true);
		}

		public static bool FlushFileBuffers(SafeFileHandle handle) {
			IntPtr native = handle.DangerousGetHandle();
			if (IsCompact)
				return FlushFileBuffersCompact(native);
			return FlushFileBuffersDesktop(native);
		}

		public static bool EscapeCommFunction(SafeFileHandle handle, CommunicationEscapeCode escapeCode) {
			IntPtr native = handle.DangerousGetHandle();
			int result;
			if (IsCompact)
				result = EscapeCommFunctionCompact(native, (uint)escapeCode);
			else
				result = EscapeCommFunctionDesktop(native, (uint)escapeCode);
			// Any nonzero native result becomes true and zero becomes false; for example, 1 gives
			// true.
			return Convert.ToBoolean(result);
		}

		/// <summary>
		/// The native int is returned as is, so, unlike EscapeCommFunction, the caller compares it
		/// against zero.
		/// </summary>
		public static int SetupComm(SafeFileHandle handle, uint dwInQueue, uint dwOutQueue) {
			IntPtr native = handle.DangerousGetHandle();
			if (IsCompact)
				return SetupCommCompact(native, dwInQueue, dwOutQueue);
			return SetupCommDesktop(native, dwInQueue, dwOutQueue);
		}

		public static bool PurgeComm(SafeFileHandle handle, uint dwFlags) {
			IntPtr native = handle.DangerousGetHandle();
			if (IsCompact)
				return PurgeCommCompact(native, dwFlags);
			return PurgeCommDesktop(native, dwFlags);
		}

		/// <summary>
		/// lpBuffer must hold at least nNumberOfBytesToRead bytes; the count actually read arrives
		/// in lpNumberOfBytesRead and can be smaller than requested.
		/// </summary>
		public static bool ReadFile(SafeFileHandle handle, byte[] lpBuffer, uint nNumberOfBytesToRead, out uint lpNumberOfBytesRead, IntPtr lpOverlapped) {
			IntPtr native = handle.DangerousGetHandle();
			if (IsCompact)
				return ReadFileCompact(native, lpBuffer, nNumberOfBytesToRead, out lpNumberOfBytesRead, lpOverlapped);
			return ReadFileDesktop(native, lpBuffer, nNumberOfBytesToRead, out lpNumberOfBytesRead, lpOverlapped);
		}

		/// <summary>
		/// The same shape as ReadFile: the count actually written comes back in
		/// lpNumberOfBytesWritten, and lpOverlapped is passed through unchanged.
		/// </summary>
		public static bool WriteFile(SafeFileHandle handle, byte[] lpBuffer, uint nNumberOfBytesToWrite, out uint lpNumberOfBytesWritten, IntPtr lpOverlapped) {
			IntPtr native = handle.DangerousGetHandle();
			if (IsCompact)
				return WriteFileCompact(native, lpBuffer, nNumberOfBytesToWrite, out lpNumberOfBytesWritten, lpOverlapped);
			return WriteFileDesktop(native, lpBuffer, nNumberOfBytesToWrite, out lpNumberOfBytesWritten, lpOverlapped);
		}

		/// <summary>
		/// The struct goes by ref so the native call receives its address; its sequential layout of
		/// five ints has to match the native timeouts record.
		/// </summary>
		public static bool SetCommTimeouts(SafeFileHandle handle, ref SerialTimeouts lpCommTimeouts) {
			IntPtr native = handle.DangerousGetHandle();
			if (IsCompact)
				return SetCommTimeoutsCompact(native, ref lpCommTimeouts);
			return SetCommTimeoutsDesktop(native, ref lpCommTimeouts);
		}

		/// <summary>
		/// DCB goes by address as well, so its field order and widths must stay exactly as declared
		/// for the native call to read the right settings.
		/// </summary>
		public static bool SetCommState(SafeFileHandle handle, ref DCB lpDCB) {
			IntPtr native = handle.DangerousGetHandle();
			if (IsCompact)
				return SetCommStateCompact(native, ref lpDCB);
			return SetCommStateDesktop(native, ref lpDCB);
		}
	}
}
