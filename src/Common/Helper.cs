using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace WindowPlace.Common
{
    #region Structures
    //STRUCTURES
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;        // x position of upper-left corner
        public int Top;         // y position of upper-left corner
        public int Right;       // x position of lower-right corner
        public int Bottom;      // y position of lower-right corner
    }
    #endregion

    /// <summary>
    /// The numbers are the SW_ values the Win32 ShowWindow call expects, so they must not be
    /// renumbered.
    /// </summary>
    internal enum ShowWindowCommands : int
    {
        /// <summary>
        /// Hides the window and activates another window.
        /// </summary>
        Hide = 0,
        /// <summary>
        /// Activates and displays a window. If the window is minimized or 
        /// maximized, the system restores it to its original size and position.
        /// An application should specify this flag when displaying the window 
        /// for the first time.
        /// </summary>
        Normal = 1,
        /// <summary>
        /// Activates the window and displays it as a minimized window.
        /// </summary>
        ShowMinimized = 2,
        /// <summary>
        /// Activates the window and displays it as a maximized window.
        /// </summary>       
        Maximize = 3,
        /// <summary>
        /// Shares the value 3 with Maximize. Both names compare equal, and ToString may give either
        /// one.
        /// </summary>
        ShowMaximized = 3,
        /// <summary>
        /// Displays a window in its most recent size and position. This value 
        /// is similar to Normal, except the window is not activated.
        /// </summary>
        ShowNoActivate = 4,
        /// <summary>
        /// Activates the window and displays it in its current size and position. 
        /// </summary>
        Show = 5,
        /// <summary>
        /// Minimizes the specified window and activates the next top-level 
        /// window in the Z order.
        /// </summary>
        Minimize = 6,
        /// <summary>
        /// Displays the window as a minimized window. This value is similar to
        /// ShowMinimized, except the window is not activated.
        /// </summary>
        ShowMinNoActive = 7,
        /// <summary>
        /// Displays the window in its current size and position. This value is 
        /// similar to Show, except the window is not activated.
        /// </summary>
        ShowNA = 8,
        /// <summary>
        /// Activates and displays the window. If the window is minimized or 
        /// maximized, the system restores it to its original size and position. 
        /// An application should specify this flag when restoring a minimized window.
        /// </summary>
        Restore = 9,
        /// <summary>
        /// Sets the show state based on the SW_* value specified in the 
        /// STARTUPINFO structure passed to the CreateProcess function by the 
        /// program that started the application.
        /// </summary>
        ShowDefault = 10,
        /// <summary>
        ///  <b>Windows 2000/XP:</b> Minimizes a window, even if the thread 
        /// that owns the window is not responding. This flag should only be 
        /// used when minimizing windows from a different thread.
        /// </summary>
        ForceMinimize = 11
    }

    /// <summary>
    /// Same SW_ values as ShowWindowCommands but based on uint. ShowMaximized and Maximize both
    /// have the value 3, so they are indistinguishable at run time.
    /// </summary>
    public enum WindowShowStyle : uint
    {
        /// <summary>Hides the window and activates another window.</summary>
        /// <remarks>See SW_HIDE</remarks>
        Hide = 0,
        /// <summary>Activates and displays a window. If the window is minimized 
        /// or maximized, the system restores it to its original size and 
        /// position. An application should specify this flag when displaying 
        /// the window for the first time.</summary>
        /// <remarks>See SW_SHOWNORMAL</remarks>
        ShowNormal = 1,
        /// <summary>Activates the window and displays it as a minimized window.</summary>
        /// <remarks>See SW_SHOWMINIMIZED</remarks>
        ShowMinimized = 2,
        /// <summary>Activates the window and displays it as a maximized window.</summary>
        /// <remarks>See SW_SHOWMAXIMIZED</remarks>
        ShowMaximized = 3,
        /// <summary>Maximizes the specified window.</summary>
        /// <remarks>See SW_MAXIMIZE</remarks>
        Maximize = 3,
        /// <summary>Displays a window in its most recent size and position. 
        /// This value is similar to ShowNormal, 
        /// except the window is not activated.</summary>
        /// <remarks>See SW_SHOWNOACTIVATE</remarks>
        ShowNormalNoActivate = 4,
        /// <summary>Activates the window and displays it in its current size and position.</summary>
        /// <remarks>See SW_SHOW</remarks>
        Show = 5,
        /// <summary>Minimizes the specified window and activates the next 
        /// top-level window in the Z order.</summary>
        /// <remarks>See SW_MINIMIZE</remarks>
        Minimize = 6,
        /// <summary>Displays the window as a minimized window. This value is 
        /// similar to ShowMinimized, 
        /// except the window is not activated.</summary>
        /// <remarks>See SW_SHOWMINNOACTIVE</remarks>
        ShowMinNoActivate = 7,
        /// <summary>Displays the window in its current size and position. This 
        /// value is similar to Show, except 
        /// the window is not activated.</summary>
        /// <remarks>See SW_SHOWNA</remarks>
        ShowNoActivate = 8,
        /// <summary>Activates and displays the window. If the window is 
        /// minimized or maximized, the system restores it to its original size 
        /// and position. An application should specify this flag when restoring 
        /// a minimized window.</summary>
        /// <remarks>See SW_RESTORE</remarks>
        Restore = 9,
        /// <summary>Sets the show state based on the SW_* value specified in the 
        /// STARTUPINFO structure passed to the CreateProcess function by the 
        /// program that started the application.</summary>
        /// <remarks>See SW_SHOWDEFAULT</remarks>
        ShowDefault = 10,
        /// <summary>Windows 2000/XP: Minimizes a window, even if the thread that 
        /// owns the window is not responding. This flag should only be used when 
        /// minimizing windows from a different thread.</summary>
        /// <remarks>See SW_FORCEMINIMIZE</remarks>
        ForceMinimized = 11
    }

    /// <summary>
    /// Members are numbered 0 to 4 in declaration order. XmlSerializer writes enum values by name,
    /// so renaming a member breaks saved data that uses it.
    /// </summary>
    public enum StringFilterTypeEnum
    {
        Exact,
        StartsWith,
        EndsWith,
        Contains,
        /// <summary>
        /// Skips the caption check, so a match rests on the module path alone.
        /// </summary>
        Anything
    }

    /// <summary>
    /// The Win32 calls that find, measure and move the top-level windows, and the hotkey calls.
    /// </summary>
    public static class Helper
    {
        #region user32
        private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll")]
        private static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        [DllImport("user32.dll")]
        private static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, out uint lpdwProcessId);

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);
        #endregion

        #region Windows
        /// <summary>
        /// Every top-level window. The callers keep the useful and visible ones themselves.
        /// </summary>
        public static List<WindowInfo> GetWindowInfos()
        {
            var windowInfos = new List<WindowInfo>();
            // Each process's path is read once, however many windows it has.
            var moduleFullFilenames = new Dictionary<uint, string>();

            EnumWindows((hWnd, lParam) =>
            {
                uint processId;
                GetWindowThreadProcessId(hWnd, out processId);
                if (!moduleFullFilenames.ContainsKey(processId))
                    moduleFullFilenames[processId] = GetModuleFullFilename(processId);

                var caption = new StringBuilder(GetWindowTextLength(hWnd) + 1);
                GetWindowText(hWnd, caption, caption.Capacity);

                windowInfos.Add(new WindowInfo()
                {
                    hWnd = hWnd,
                    Caption = caption.ToString(),
                    IsVisible = IsWindowVisible(hWnd),
                    CurrentRectangle = GetWindowRectangle(hWnd),
                    ModuleFullFilename = moduleFullFilenames[processId]
                });
                return true;
            }, IntPtr.Zero);

            return windowInfos;
        }

        /// <summary>
        /// The path of the process's main module, or string.Empty where the process cannot be
        /// read (it is elevated, of another bitness, or gone).
        /// </summary>
        private static string GetModuleFullFilename(uint processId)
        {
            try
            {
                using (Process process = Process.GetProcessById((int)processId))
                {
                    return process.MainModule.FileName;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static RECT GetWindowRectangle(IntPtr hWnd)
        {
            RECT rectangle;
            GetWindowRect(hWnd, out rectangle);
            return rectangle;
        }

        public static void SetWindowRectangle(IntPtr hWnd, RECT Rectangle)
        {
            MoveWindow(hWnd, Rectangle.Left, Rectangle.Top, Rectangle.Right - Rectangle.Left, Rectangle.Bottom - Rectangle.Top, true);
        }
        #endregion

        #region Keys
        public static int HiWord(int Number)
        {
            return (Number >> 16) & 0xFFFF;
        }

        /// <summary>
        /// A profile number 1..9 to its digit key: 3 gives Keys.D3.
        /// </summary>
        public static Keys IntegerToKey(int Number)
        {
            return Keys.D0 + Number;
        }

        /// <summary>
        /// A digit key's virtual key code back to its number: Keys.D3 (0x33) gives 3.
        /// </summary>
        public static int NumericKeyToInteger(int VirtualKey)
        {
            return VirtualKey - (int)Keys.D0;
        }
        #endregion
    }
}
