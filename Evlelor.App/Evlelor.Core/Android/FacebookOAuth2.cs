/*
 * Facebook settings for the shared OAuth2 flow. This singleton fills in the client id, the scope,
 * the authorize, redirect and feed addresses, and builds the fields of a wall post.
 */
using System;
using System.Collections.Generic;

namespace Evlelor.Core.Android
{
	public class FacebookOAuth2 : OAuth2
	{
		private static FacebookOAuth2 instance;

		public static FacebookOAuth2 Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new FacebookOAuth2();
				}
				// Set on every read of Instance, not only on creation, so the network whose
				// Instance was read last is the current one.
				currentNetWork = "facebook";
				return instance;
			}
		}

		private FacebookOAuth2()
		{
			auth_clientId = Evlelor.App.Configuration.FACEBOOK_CLIENT_ID;
			auth_scope = "publish_actions";
			auth_authorizeUrl = "https://m.facebook.com/dialog/oauth/";
			auth_redirectUrl = "https://www.facebook.com/connect/login_success.html";
			auth_title = "Facebook";
			post_wallUrl = "https://graph.facebook.com/me/feed";
		}

		public override Dictionary<string, string> getPostParams(string message,
		                                                         string name,
		                                                         string pictureUrl,
		                                                         string description,
		                                                         string link)
		{
			// Only message is always added, even when it is empty or null. Each other field is
			// added only when it is non-empty. Example: a message and a link alone give the keys
			// message and link.
			var postParams = new Dictionary<string, string>();
			postParams.Add("message", message);
			if (!string.IsNullOrEmpty(name))
				postParams.Add("name", name);
			if (!string.IsNullOrEmpty(pictureUrl))
				postParams.Add("picture", pictureUrl);
			if (!string.IsNullOrEmpty(description))
				postParams.Add("description", description);
			if (!string.IsNullOrEmpty(link))
				postParams.Add("link", link);
			return postParams;
		}
	}
}
