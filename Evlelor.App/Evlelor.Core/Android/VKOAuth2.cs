/*
 * VK settings for the shared OAuth2 flow: the client id, the wall scope, the authorize, redirect
 * and wall-post addresses, and the fields of a post.
 */
using System;
using System.Collections.Generic;

namespace Evlelor.Core.Android
{
	public class VKOAuth2 : OAuth2
	{
		private static VKOAuth2 instance;

		public static VKOAuth2 Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new VKOAuth2();
				}
				// Set on every read, so the network whose Instance was read last becomes the
				// current one.
				currentNetWork = "vk";
				return instance;
			}
		}

		private VKOAuth2()
		{
			auth_clientId = Evlelor.App.Configuration.VK_CLIENT_ID;
			auth_scope = "wall";
			auth_authorizeUrl = "https://oauth.vk.com/authorize";
			auth_redirectUrl = "https://oauth.vk.com/blank.html";
			auth_title = "ВКонтакте";
			post_wallUrl = "https://api.vk.com/method/wall.post";
		}

		public override Dictionary<string, string> getPostParams(string message,
		                                                         string name,
		                                                         string pictureUrl,
		                                                         string description,
		                                                         string link)
		{
			var postParams = new Dictionary<string, string>();
			// VK gets only the message and, as attachments, the link. The name, picture and
			// description arguments are dropped.
			postParams.Add("message", message);
			if (!string.IsNullOrEmpty(link))
				postParams.Add("attachments", link);
			return postParams;
		}
	}
}
