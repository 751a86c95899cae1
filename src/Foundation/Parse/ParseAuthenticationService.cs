namespace Foundation.Parse
{
    using System.Collections;
    using System.Threading.Tasks;
    using Mvvm;
    using UnityEngine;
    using global::Parse;

    /// <summary>
    /// Signs the player in with a Parse account. Each change of who is signed in publishes this
    /// service, so PlayerService and the other listeners of IAuthentication hear it.
    /// </summary>
    [AddComponentMenu("Foundation/Services/ParseAuthenticationService")]
    public class ParseAuthenticationService : LobbyBehaviour, IAuthentication
    {
        /// <summary>
        /// Shown when a call fails without a Parse error of its own.
        /// </summary>
        [Localized("Services_ConnectionError")]
        protected string ErrorDescription = "Failed to connect with database !";

        /// <summary>
        /// Shown when Facebook answers without a message of its own.
        /// </summary>
        [Localized("Services_FacebookError")]
        protected string FacebookError = "Facebook sign-in failed.";

        public string UserId { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public string Email { get; set; }
        public bool IsRegistered { get; set; }
        public bool IsAuthenticated { get; set; }

        /// <summary>
        /// Signs in with UserName and Password.
        /// </summary>
        public UnityTask SignIn()
        {
            return Await(ParseUser.LogInAsync(UserName, Password), true);
        }

        /// <summary>
        /// Creates an account from UserName, Password and Email, and signs it in.
        /// </summary>
        public UnityTask SignUp()
        {
            var user = new ParseUser { Username = UserName, Password = Password, Email = Email };
            return Await(user.SignUpAsync(), true);
        }

        /// <summary>
        /// Asks for a password reset mail to the account with this address.
        /// </summary>
        public UnityTask Reset(string email)
        {
            return Await(ParseUser.RequestPasswordResetAsync(email), false);
        }

        /// <summary>
        /// Signs in with Facebook, then with the Parse account of that Facebook user, as SignIn does.
        /// </summary>
        public UnityTask SignInFB()
        {
            var task = new UnityTask { IsBusy = true };
            FB.Init(() => FB.Login("email", result =>
            {
                if (FB.IsLoggedIn)
                    StartCoroutine(WaitAsync(task, ParseFacebookUtils.LogInAsync(FB.UserId, FB.AccessToken, FB.AccessTokenExpiresAt), true));
                else
                    task.ReturnError(string.IsNullOrEmpty(result.Error) ? FacebookError : result.Error);
            }));
            return task;
        }

        public void SignOut()
        {
            ParseUser.LogOut();
            // Nobody was signed in: nothing to tell.
            if (!IsAuthenticated)
                return;

            UserId = null;
            IsRegistered = false;
            IsAuthenticated = false;
            this.Publish();
        }

        private UnityTask Await(Task call, bool signsIn)
        {
            var task = new UnityTask { IsBusy = true };
            StartCoroutine(WaitAsync(task, call, signsIn));
            return task;
        }

        private IEnumerator WaitAsync(UnityTask task, Task call, bool signsIn)
        {
            while (!call.IsCompleted)
            {
                yield return 1;
            }

            if (call.IsCanceled || call.IsFaulted)
            {
                // The Parse error's message (wrong password, name taken...) is what the view shows.
                var error = call.Exception == null ? null : call.Exception.InnerException as ParseException;
                task.ReturnError(error == null ? ErrorDescription : error.Message);
                yield break;
            }

            if (signsIn)
            {
                var user = ParseUser.CurrentUser;
                UserId = user.ObjectId;
                UserName = user.Username;
                Email = user.Email;
                IsRegistered = true;
                IsAuthenticated = user.IsAuthenticated;
                this.Publish();
            }
            task.Return();
        }
    }
}
