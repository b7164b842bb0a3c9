/*
 * Lets a user sign in through a dialog and remembers a successful login. On construction it checks
 * the name and password stored in CustomSettings against a UserReader built from the user_config
 * and magic_key resources; if a user is returned, the dialog counts as accepted and the stored
 * settings are kept. Accept repeats the lookup with the entered UserName and the view's password,
 * saves the pair on success and closes the view. Cancel closes the view without accepting. Callers
 * read IsAccepted and User after the view closes.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using ApplicationResources.Properties;
using DrasaVanUI.ViewModel;
using BaseModel.Authentication;
using UserInterface.View;

namespace UserInterface.ViewModel
{
    /// <summary>
    /// 認証ウィンドウ用ViewModel。
    /// </summary>
    public class AuthenticationDialogModel : ViewModelBase
    {
        #region メンバー変数

        /// <summary>
        /// ユーザー名
        /// </summary>
        private string _userName;

        /// <summary>
        /// View面。
        /// </summary>
        private AuthenticationDialog view;
        #endregion

        #region プロパティ

        /// <summary>
        /// [OK]/[Yes]などのボタンが押下時の、コマンドを取得する。
        /// </summary>
        public ICommand AcceptCommand
        {
            get
            {
                // The command is created on the first read and cached under its name, so every
                // later read returns the same ICommand instance.
                if ( Commands.Contains( "AcceptCommand" ) == false )
                {
                    Commands.Add( "AcceptCommand",
                                  param => Accept() );
                }

                return Commands[ "AcceptCommand" ];
            }
        }

        /// <summary>
        /// [Cancel]ボタンが押下時の、コマンドを取得する。
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                // Created and cached the same way as AcceptCommand.
                if ( Commands.Contains( "CancelCommand" ) == false )
                {
                    Commands.Add( "CancelCommand",
                                  param => Cancel() );
                }

                return Commands[ "CancelCommand" ];
            }
        }

        /// <summary>
        /// ユーザーが認証されたかを示す、値を取得する。
        /// </summary>
        public bool IsAccepted { get; private set; }

        /// <summary>
        /// 認証されたユーザーを取得もしくは設定する。
        /// </summary>
        public UserInfo User { get; set; }

        /// <summary>
        /// ユーザー名を取得もしくは設定する。
        /// </summary>
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                _userName = value;
                // Notifies bindings of the change; Accept later reads this property as the name to
                // look up.
                OnPropertyChanged( "UserName" );
            }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// ViewModelのコンストラクタ。
        /// </summary>
        /// <param name="view">View面</param>
        public AuthenticationDialogModel( AuthenticationDialog view )
        {
            this.view = view;
            // Starts false, so a missing user or an exception below leaves the dialog unaccepted.
            IsAccepted = false;

            CustomSettings setting = CustomSettings.GetInstance();
            try
            {
                // The key resource is turned into a string with ASCII decoding before it is passed
                // to the reader, here and in Accept.
                var reader = new UserReader( Resources.user_config,
                                             System.Text.Encoding.ASCII.GetString( Resources.magic_key ) );
                User = reader.GetUser( setting.UserName, setting.UserPass );
                if ( User != null )
                {
                    // 前回認証済みならば、OK終了。
                    IsAccepted = true;
                }
                else
                {
                    // The stored pair matched no user, so the settings are reset rather than left
                    // to be tried again on the next start.
                    setting.Reset();
                }
            }
            catch ( Exception ex )
            {
                // A failure while reading or looking up also resets the settings; only the
                // exception message is traced and IsAccepted stays false.
                setting.Reset();
                Trace.WriteLine( ex.Message );
            }
        }

        #endregion

        #region コマンド実装

        /// <summary>
        /// [Yes]ボタンが押下時のコマンド実装。
        /// </summary>
        private void Accept()
        {
            // The password is read once here, and this captured value is what gets saved on
            // success.
            string pass = view.Password;
            var reader = new UserReader( Resources.user_config,
                                         System.Text.Encoding.ASCII.GetString( Resources.magic_key ) );
            User = reader.GetUser( UserName, view.Password );
            if ( User != null )
            {
                var setting = CustomSettings.GetInstance();
                setting.UserName = UserName;
                setting.UserPass = pass;
                // Settings are written only when the lookup returned a user, so a failed attempt
                // never overwrites stored credentials.
                setting.Save();
                IsAccepted = true;
                view.Close();
            }
            // Runs on both success and failure, so after a rejected attempt the password field is
            // empty for the next try.
            view.Password = string.Empty;
        }

        /// <summary>
        /// [Cancel]ボタンの押下時のコマンド実装。
        /// </summary>
        private void Cancel()
        {
            // IsAccepted is cleared even if the constructor had set it from stored credentials.
            IsAccepted = false;
            view.Close();
        }

        #endregion
    }
}
