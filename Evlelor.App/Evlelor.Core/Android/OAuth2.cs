/*
 * Base class for posting to a social network over OAuth2. A subclass fills in the auth_* fields
 * and post_wallUrl and builds the post parameters. This class logs in through Xamarin.Auth, keeps
 * the account in memory and in AccountStore under currentNetWork, and posts with it. Login,
 * IsLogined and PostOnWall set or use currentContext, and LogOut relies on that context, so one of
 * them must run first. If a post fails, the class logs in again once and retries the post once.
 */
using System;
using System.Collections.Generic;

using Android.Content;

using Xamarin.Auth;

namespace Evlelor.Core.Android
{
	public abstract class OAuth2
	{	
		protected OAuth2Authenticator auth;
		protected Account account;
		protected OnAuthCompletedDelegat onAuthCompleted;
		protected OnPostCompletedDelegat onPostCompleted;
		protected Context currentContext;

		protected string auth_clientId;
		protected string auth_scope;
		protected string auth_authorizeUrl;
		protected string auth_redirectUrl;
		protected string auth_title;

		protected string post_wallUrl;
		/// <summary>
		/// Static, so one value is shared by every subclass; accounts are saved and looked up under
		/// this key.
		/// </summary>
		protected static string currentNetWork = string.Empty;

		public delegate void OnAuthCompletedDelegat(bool isAuthenticated);
		public delegate void OnPostCompletedDelegat();
		
		public void Login(Context context, OnAuthCompletedDelegat onAuthCompleted)
		{	
			this.currentContext = context;
			this.onAuthCompleted = onAuthCompleted;
			
			auth = new OAuth2Authenticator(
				clientId: auth_clientId,
               	scope: auth_scope,
               	authorizeUrl: new Uri( auth_authorizeUrl ),
               	redirectUrl: new Uri( auth_redirectUrl ));
			
			auth.Title = auth_title;
			auth.AllowCancel = true;
			
			// The handler calls the callback passed to this Login call. The account is saved only
			// when one came back, and it is saved after the callback has run.
			auth.Completed += (sender, eventArgs) => {
				account = eventArgs.Account;
				
				onAuthCompleted(eventArgs.IsAuthenticated);
				
				if( eventArgs.Account != null ) {
                    AccountStore.Create(currentContext ).Save( eventArgs.Account, currentNetWork);
                }
			};
			
			currentContext.StartActivity( auth.GetUI( context ) );
		}
		
		public bool IsLogined(Context context)
		{		
			this.currentContext = context;
			
			if(account == null)
			{
				// Reads the store only when no account is in memory, and takes the first stored
				// account for currentNetWork.
				List<Account> accounts = new List<Account>(AccountStore.Create(currentContext).FindAccountsForService(currentNetWork));
					if(accounts.Count != 0)
						account = accounts[0];
			}
			
			return account != null;
		}
		
		/// <summary>
		/// Deletes the first stored account under each key, using the context saved by an earlier
		/// call, and then clears the account held in memory.
		/// </summary>
		public void LogOut(List<string> snKeys)
		{
			foreach(var snKey in snKeys){
				List<Account> accounts = new List<Account>(AccountStore.Create(currentContext).FindAccountsForService(snKey));
				
				if(accounts.Count != 0)
					AccountStore.Create(currentContext).Delete(accounts[0], snKey);
			}
			
			account = null;
		}
		
		/// <summary>
		/// Only clears the in-memory account and reports false; stored accounts stay, so a later
		/// IsLogined loads one again.
		/// </summary>
		public void Logout(Context context, OnAuthCompletedDelegat onAuthCompleted)
		{	
			account = null;
			
			onAuthCompleted(false);
		}

		public abstract Dictionary<string, string> getPostParams(string message, 
		                                               string name,
		                                               string pictureUrl,
		                                               string description,
		                                               string link); 

		public void PostOnWall(string message, 
		                       string name,
		                       string pictureUrl,
		                       string description,
		                       string link,
		  					   Context context)
		{		
			Dictionary<string, string> postParams = getPostParams(
				message, 
				name,
				pictureUrl,
				description,
				link);
			
			// Same store lookup as IsLogined, so a saved account is reused without a new login.
			if(account == null)
			{
				List<Account> accounts = new List<Account>(
					AccountStore.Create(currentContext).FindAccountsForService(currentNetWork));
					
				if(accounts.Count != 0)
					account = accounts[0];
			}
			
			if(account == null)
			{
				// Posting waits for authentication; a cancelled or failed login posts nothing.
				Login(context, delegate(bool isAuthenticated)
				{
					if(isAuthenticated)
					{
						doPost(postParams, true);
					}
				});
			}
			else
			{
				doPost(postParams, true);
			}
		}
		
		private void doPost(Dictionary<string, string> postParams, bool first)
		{
			var request = new OAuth2Request( 
				"POST", 
				new Uri(post_wallUrl), 
				postParams,
				account );
				
			request.GetResponseAsync().ContinueWith( t =>
			{
				// On the first failure the account is dropped, the user logs in again and the post
				// is retried with first set to false; a second failure is not retried.
				if(t.IsFaulted) 
				{
					if(first)
					{
						account = null;
						Login(currentContext, delegate(bool isAuthenticated)
						{
							if(isAuthenticated)
							{
								doPost(postParams, false);
							}
						});
					}
				}
				else 
				{
					string output = t.Result.GetResponseText();
				}
			} );
		}
	}
}
