/*
 * Backs a sign-in screen with bindable fields for user name, password, email, cloud region and two
 * toggles, each raising a change notice only when its value actually changes. Opening the view
 * restores those fields from PlayerPrefs. Closing writes them back or wipes them, then hands the
 * chosen region to the network service. The sign-in, register, reset and Facebook actions each run
 * as a coroutine that waits on the authentication service's task, then either shows the task's
 * message as ErrorMessage or closes the view.
 */
using Mvvm;
using System.Collections;
using UnityEngine;

namespace Foundation
{
    [AddComponentMenu("Foundation/Views/BFAuthenticateView")]
    public class BFAuthenticateView : LobbyViewBase
    {
        [Import]
        public IAuthentication AuthService { get; set; }
        /// <summary>
        /// Defaults to true, so a fresh view keeps credentials unless the user turns it off; Load
        /// then replaces it with the stored value.
        /// </summary>
        bool _rememberMe = true;
        public bool RememberMe
        {
            get { return _rememberMe; }
            set
            {
                // An equal value returns early, so bindings get no notice for a no-op set; every
                // property below uses the same guard.
                if (_rememberMe == value) return;
                _rememberMe = value;
                NotifyProperty("RememberMe", value);
            }
        }

        bool _subscribeToggle = true;
        public bool SubscribeToggle
        {
            get { return _subscribeToggle; }
            set
            {
                if (_subscribeToggle == value) return;
                _subscribeToggle = value;
                NotifyProperty("SubscribeToggle", value);
            }
        }

        string _username;
        public string Username
        {
            get { return _username; }
            set
            {
                if (_username == value) return;
                _username = value;
                NotifyProperty("Username", value);
            }
        }

        string _password;
        public string Password
        {
            get { return _password; }
            set
            {
                if (_password == value) return;
                _password = value;
                NotifyProperty("Password", value);
            }
        }

        string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                if (_email == value) return;
                _email = value;
                NotifyProperty("Email", value);
            }
        }

        CloudServerRegion _cloudRegion;
        public CloudServerRegion CloudRegion
        {
            get { return _cloudRegion; }
            set
            {
                if (_cloudRegion == value) return;
                _cloudRegion = value;
                NotifyProperty("CloudRegion", value);
            }
        }

        protected override void OnOpen()
        {
            base.OnOpen();
            // Load runs before the reachability check, so the fields are filled even when the view
            // then closes straight away.
            Load();
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Notice.LogError("Sorry Internet is not reachable");
                // Closing here runs OnClose and therefore Save, which writes back what Load just
                // read.
                this.Close();
            }
            // Email is cleared on every open even though Save may have stored it, and Load never
            // reads it back.
            Email = string.Empty;
        }

        protected override void OnClose()
        {
            base.OnClose();
            Save();
        }

        void Load()
        {
            Username = PlayerPrefs.GetString("Username", string.Empty);
            // The region is stored as its integer value; when the key is missing, US is used.
            CloudRegion = (CloudServerRegion)PlayerPrefs.GetInt("CloudRegion", (int)CloudServerRegion.US);
            Password = PlayerPrefs.GetString("Password", string.Empty);
            RememberMe = PlayerPrefsExt.GetBool("RememberMe", true);
            SubscribeToggle = PlayerPrefsExt.GetBool("SubscribeToggle", true);
        }

        void Save()
        {
            // With RememberMe off, every key is removed, including RememberMe itself, so the next
            // Load falls back to its default of true.
            if (RememberMe)
            {
                PlayerPrefs.SetString("Username", Username);
                PlayerPrefs.SetInt("CloudRegion", (int)CloudRegion);
                // The password is never kept on the device; one kept by an earlier version goes.
                PlayerPrefs.DeleteKey("Password");
                PlayerPrefs.SetString("Email", Email);
                PlayerPrefsExt.SetBool("RememberMe", RememberMe);
                PlayerPrefsExt.SetBool("SubscribeToggle", SubscribeToggle);
            }
            else
            {
                PlayerPrefs.DeleteKey("Username");
                PlayerPrefs.DeleteKey("CloudRegion");
                PlayerPrefs.DeleteKey("Password");
                PlayerPrefs.DeleteKey("Email");
                PlayerPrefs.DeleteKey("RememberMe");
                PlayerPrefs.DeleteKey("SubscribeToggle");
            }
            PlayerPrefs.Save();

            // The region is pushed to the network service on every close, whether or not it is
            // remembered.
            var cloudService = Injector.GetFirst<INetworkService>();
            cloudService.SetCloudRegion(CloudRegion);

        }

        public void SignIn()
        {
            StartCoroutine(SignInAsync());
        }

        public IEnumerator SignInAsync()
        {
            IsBusy = true;

            AuthService.UserName = Username;
            AuthService.Password = Password;
            var t = AuthService.SignIn();

            // The service's task runs as a nested coroutine, so this one resumes only after the
            // task finishes and can then read its Error and Message.
            yield return StartCoroutine(t);

            IsBusy = false;
            if (t.Error)
            {
                ErrorMessage = t.Message;
            }
            else
            {
                Close();
            }

        }

        public void Register()
        {
            StartCoroutine(RegisterAsync());
        }

        public IEnumerator RegisterAsync()
        {
            IsBusy = true;
            AuthService.UserName = Username;
            AuthService.Password = Password;
            AuthService.Email = Email;
            var t = AuthService.SignUp();
            yield return StartCoroutine(t);
            IsBusy = false;

            if (t.Error)
            {
                ErrorMessage = t.Message;
            }
            else
            {
                // The subscription is started only after a successful sign-up and is not waited
                // on; Close runs as soon as it has been started.
                if(SubscribeToggle)
                {
                    var mailChimp = Injector.GetFirst<BFSubscribeView>();
                    mailChimp.Email = Email;
                    mailChimp.FirstName = Username;
                    StartCoroutine( mailChimp.SendAsync() );	
                }
                Close();

            }

        }

        public void ResetPassword()
        {
            StartCoroutine(ResetPasswordAsync());
        }

        public IEnumerator ResetPasswordAsync()
        {
            IsBusy = true;
            var t = AuthService.Reset(Email);
            yield return StartCoroutine(t);
            // A successful reset leaves the view open; only a failure changes what it shows.
            IsBusy = false;

            if (t.Error)
            {
                ErrorMessage = t.Message;
            }

        }

        public void Facebook()
        {
            StartCoroutine(FacebookAsync());
        }

        public IEnumerator FacebookAsync()
        {
            var fb = AuthService.SignInFB();
            yield return StartCoroutine(fb);


            if (fb.Error)
            {
                ErrorMessage = fb.Message;
            }
            else
            {
                Close();
            }

            // IsBusy is cleared after the outcome is handled, whichever branch ran.
            IsBusy = false;
        }

        public void Back()
        {
            // Asks the service to sign out before closing the view.
            AuthService.SignOut();
            Close();
        }

    }
}
