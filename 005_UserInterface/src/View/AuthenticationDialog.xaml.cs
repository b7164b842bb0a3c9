/*
 * Drives the login window. The constructor binds a new AuthenticationDialogModel that is given the
 * window itself. Once the native window exists, OnSourceInitialized uses user32 calls to remove
 * the minimize and maximize boxes, add the title-bar help button and hook the window's message
 * loop. A click on that button arrives as a WM_SYSCOMMAND, which HelpHook catches and answers with
 * ShowHelp's information box. After the dialog closes, callers read IsAccepted from the model and
 * Password from the passwordCtrl element.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using UserInterface.ViewModel;
using System.Windows.Interop;
using DrasaVanUI.View;


namespace UserInterface.View
{
    /// <summary>
    /// Interaction logic for AuthenticationDialog.xaml
    /// </summary>
    public partial class AuthenticationDialog : Window
    {
        #region FIELDS

        /// <summary>
        /// Win32 index passed to GetWindowLong and SetWindowLong to reach the extended style bits.
        /// </summary>
        private const int GWL_EXSTYLE = -20;

        private const int GWL_STYLE = -16;

        /// <summary>
        /// System-command id that HelpHook compares against the masked wParam of WM_SYSCOMMAND.
        /// </summary>
        private const int SC_CONTEXTHELP = 0xF180;

        /// <summary>
        /// Combined in OnSourceInitialized so that SetWindowPos keeps position, size and z-order
        /// and only redraws the frame.
        /// </summary>
        private const int SWP_FRAMECHANGED = 0x0020;

        private const int SWP_NOMOVE = 2;

        private const int SWP_NOSIZE = 1;

        private const int SWP_NOZORDER = 4;

        private const int WM_SYSCOMMAND = 274;

        private const UInt32 WS_EX_CONTEXTHELP = 0x00400u;

        private const UInt32 WS_MAXIMIZEBOX = 0x10000u;

        private const UInt32 WS_MINIMIZEBOX = 0x20000u;

        #endregion FIELDS

        /// <summary>
        /// Determines whether this instance is accepted in dialog
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is accepted; otherwise, <c>false</c>.
        /// </returns>
        public bool IsAccepted
        {
            get
            {
                // Relies on DataContext still being the model set in the constructor; any other
                // object makes the as-cast yield null, and this then throws.
                return (this.DataContext as AuthenticationDialogModel).IsAccepted;
            }
        }

        /// <summary>
        /// Reads and writes the control directly rather than going through the model.
        /// </summary>
        public string Password
        {
            get
            {
                return passwordCtrl.Password;
            }

            set
            {
                passwordCtrl.Password = value;
            }
        }


        public AuthenticationDialog()
        {
            InitializeComponent();
            DataContext = new AuthenticationDialogModel(this);
        }

        #region PROTECTED METHODS

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // The native handle exists only from OnSourceInitialized on, which is why the style
            // changes are made here and not in the constructor.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            UInt32 style = GetWindowLong(hwnd, GWL_STYLE);
            style &= ~WS_MAXIMIZEBOX;
            style &= ~WS_MINIMIZEBOX;
            SetWindowLong(hwnd, GWL_STYLE, style);

            style = GetWindowLong(hwnd, GWL_EXSTYLE);
            // Windows shows the help button only when the minimize and maximize boxes are absent,
            // so those bits are cleared first.
            style |= WS_EX_CONTEXTHELP;
            SetWindowLong(hwnd, GWL_EXSTYLE, style);

            // Changed window styles take effect only after SetWindowPos is called with
            // SWP_FRAMECHANGED.
            SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, SWP_NOZORDER | SWP_NOMOVE | SWP_NOSIZE | SWP_FRAMECHANGED);
            ((HwndSource)HwndSource.FromVisual(this)).AddHook(HelpHook);
        }

        #endregion PROTECTED METHODS

        #region PRIVATE METHODS

        /// <summary>
        /// Returns the 32-bit style value read at the given index, so the WS_ flags can be masked
        /// as UInt32.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern UInt32 GetWindowLong(IntPtr hwnd, int index);

        private IntPtr HelpHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Win32 uses the low four bits of wParam internally, so they are masked off before
            // comparing with SC_CONTEXTHELP.
            if ((msg == WM_SYSCOMMAND) && ((int)wParam & 0xFFF0) == SC_CONTEXTHELP)
            {
                ShowHelp();
                // Marking the message handled stops the default system-command processing for the
                // help click.
                handled = true;
            }

            return IntPtr.Zero;
        }

        private void ShowHelp()
        {
            string message = "The user name and password activates the specific configuration for your user.\n\nPlease request to your provider the activation codes.";

            // The yes/no box serves as a single-button notice: Yes is relabelled OK and No is
            // hidden.
            CustomYesNoMessageBox dialog = new CustomYesNoMessageBox(this.Title, message, MessageBoxImage.Information);
            dialog.YesText = "OK";
            dialog.IsNoVisible = false;
            dialog.ShowDialog();
        }

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, UInt32 newStyle);

        [DllImport("user32.dll")]
        private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int width, int height,
            uint flags);

        #endregion PRIVATE METHODS
    }
}
