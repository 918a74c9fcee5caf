using System;
using System.Runtime.InteropServices;

namespace FgwCloud
{
	/// <summary>
	/// Sends text to another window with WM_COPYDATA (the reply of the resident mode).
	/// </summary>
	public static class FGCInterprocessUtil
	{
		private const int WM_COPYDATA = 0x004A;

		[StructLayout(LayoutKind.Sequential)]
		private struct COPYDATASTRUCT
		{
			public IntPtr dwData;
			public int cbData;
			public IntPtr lpData;
		}

		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

		/// <summary>
		/// Sends strText as UTF-16 with its terminating NUL. Nothing is sent to a null window.
		/// </summary>
		public static bool SendData(IntPtr hwnd, string strText)
		{
			if (hwnd == IntPtr.Zero)
			{
				return false;
			}
			IntPtr pText = Marshal.StringToHGlobalUni(strText);
			try
			{
				COPYDATASTRUCT cds = new COPYDATASTRUCT();
				cds.dwData = IntPtr.Zero;
				cds.cbData = (strText.Length + 1) * 2;
				cds.lpData = pText;
				SendMessage(hwnd, WM_COPYDATA, IntPtr.Zero, ref cds);
				return true;
			}
			finally
			{
				Marshal.FreeHGlobal(pText);
			}
		}
	}
}
