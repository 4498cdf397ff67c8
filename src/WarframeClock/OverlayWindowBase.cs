/*
 * Base for a WPF window that sits over a target process's main window. AdjustOverlay finds the
 * target, sets the overlay's z-order by whether the target is in the foreground, sizes the overlay
 * to the target's screen rectangle, and shows or hides the overlay to follow it. The target handle
 * and its last bounds are cached, so the process scan and the move happen only when something
 * changes. The window is marked non-activating.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Interop;

namespace WarframeClock
{
    public class OverlayWindowBase : Window
    {
        // SWP_NOSIZE | SWP_NOMOVE | SWP_NOREDRAW | SWP_NOACTIVATE | SWP_NOOWNERZORDER | SWP_NOSENDCHANGING
        private const uint ZOrderOnlyFlags = 0x061B;

        private IntPtr _windowHandle;
        /// <summary>
        /// True while the overlay is HWND_TOPMOST; it is compared with the target's foreground
        /// state so that SetWindowPos runs only when that state changes.
        /// </summary>
        private bool _topmost;

        private IntPtr _targetWindowHandle;
        private Native.Rect _targetWindowBounds;

        public OverlayWindowBase()
        {
            _topmost = false;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            _windowHandle = new WindowInteropHelper(this).EnsureHandle();

            var extendedStyle = Native.GetWindowLong(_windowHandle, Native.GWL_EXSTYLE);
            // Adding WS_EX_NOACTIVATE keeps clicks on the overlay from activating it and taking
            // focus away from the target.
            Native.SetWindowLong(_windowHandle, Native.GWL_EXSTYLE, extendedStyle | Native.WS_EX_NOACTIVATE);
        }

        protected bool AdjustOverlay()
        {
            // When no target is found, the overlay hides and returns false. A GetWindowRect
            // failure clears the cached handle, so the next call scans the processes again.
            if (!GetTargetWindow(out var bounds))
            {
                if (IsVisible)
                {
                    Trace.WriteLine("OverlayWindowBase: Hide overlay; target window disappeared");
                    Hide();
                }
                return false;
            }

            var frontBlockingWindow = Native.GetForegroundWindow();
            if (frontBlockingWindow != IntPtr.Zero)
            {
                // Z-order is applied again only when the overlay is hidden or the target's
                // foreground state differs from _topmost.
                if (!IsVisible || (frontBlockingWindow == _targetWindowHandle) != _topmost)
                {
                    if (frontBlockingWindow == _targetWindowHandle)
                    {
                        Trace.WriteLine("OverlayWindowBase: Overlay is now top-most");
                        _topmost = true;
                        Native.SetWindowPos(_windowHandle, (IntPtr)Native.HWND_TOPMOST, 0, 0, 0, 0, ZOrderOnlyFlags);
                    }
                    else
                    {
                        Trace.WriteLine($"OverlayWindowBase: Overlay is now non-top-most, behind {frontBlockingWindow}");
                        _topmost = false;
                        // Inserting after the foreground window places the overlay just behind it,
                        // and the second call then removes the topmost flag so the overlay no
                        // longer stays above other windows.
                        Native.SetWindowPos(_windowHandle, frontBlockingWindow, 0, 0, 0, 0, ZOrderOnlyFlags);
                        Native.SetWindowPos(_windowHandle, (IntPtr)Native.HWND_NOTOPMOST, 0, 0, 0, 0, ZOrderOnlyFlags);
                    }
                }
            }

            // Bounds are applied again when the overlay is hidden or any edge moved. Example: a
            // target at left 100, top 50, right 1380, bottom 770 gives w=1280 and h=720.
            if (!IsVisible || _targetWindowBounds.Left != bounds.Left || _targetWindowBounds.Right != bounds.Right || _targetWindowBounds.Top != bounds.Top || _targetWindowBounds.Bottom != bounds.Bottom)
            {
                _targetWindowBounds = bounds;

                var l = _targetWindowBounds.Left;
                var t = _targetWindowBounds.Top;
                var w = _targetWindowBounds.Right - _targetWindowBounds.Left;
                var h = _targetWindowBounds.Bottom - _targetWindowBounds.Top;

                Trace.WriteLine($"OverlayWindowBase: Move overlay to: l={l};t={t};w={w};h={h}");

                Native.SetWindowPos(_windowHandle, IntPtr.Zero, l, t, w, h, Native.SWP_NOZORDER);
            }

            // Showing comes last, so the window appears already in position and order.
            if (!IsVisible)
            {
                Trace.WriteLine("OverlayWindowBase: Show overlay");
                Show();
            }
            return true;
        }

        private bool GetTargetWindow(out Native.Rect bounds)
        {
            // Processes are enumerated only when no handle is cached.
            if (_targetWindowHandle == IntPtr.Zero)
            {
                var processes = Process.GetProcesses();
                foreach (var process in processes)
                {
                    // Once a matching process yields a nonzero main window handle, later processes
                    // are only disposed. A zero handle lets the scan keep trying further matches.
                    if (_targetWindowHandle == IntPtr.Zero &&
                        (process.ProcessName == "Warframe" || process.ProcessName == "Warframe.x64"))
                    {
                        // Reading MainWindowHandle can throw, for example if the process has
                        // exited; such a process is skipped.
                        try
                        {
                            _targetWindowHandle = process.MainWindowHandle;

                            if (_targetWindowHandle != IntPtr.Zero)
                            {
                                Trace.WriteLine($"OverlayWindowBase: Found a process with name={process.ProcessName}; MainWindowHandle={_targetWindowHandle}");
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }

                    // Every Process object returned by GetProcesses is disposed, whether or not it
                    // matched.
                    process.Dispose();
                }
            }

            if (_targetWindowHandle == IntPtr.Zero)
            {
                bounds = new Native.Rect();
                return false;
            }

            if (!Native.GetWindowRect(_targetWindowHandle, out bounds))
            {
                Trace.WriteLine("OverlayWindowBase: GetWindowRect failed; aborting this cycle");
                _targetWindowHandle = IntPtr.Zero;
                return false;
            }

            return true;
        }
    }
}
