/*
 * Contract for a messenger object that holds account credentials and sign-in state; it offers
 * sign-in, Facebook sign-in, sign-up and reset as UnityTask operations, and a synchronous
 * sign-out.
 */
using Mvvm;

namespace Foundation
{
    [CachedMessage(OnePerType = true)]
    public interface IAuthentication : IMessengerObject
	{
		string UserId {get; set;}
		string UserName {get; set;}
		string Password {get; set;}
		string Email {get; set;}
        bool IsRegistered { get; set; }
        bool IsAuthenticated { get; set; }

		UnityTask SignIn();
        UnityTask SignInFB();
        UnityTask SignUp();
        UnityTask Reset(string email);
		
		void SignOut();
    }
}
