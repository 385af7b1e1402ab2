// Stands in for the Prime31 Facebook plugin's result and helper types (P31Error, HTTPVerb,
// FacebookMeResult, FacebookFriendsResult and its friend entries).
using System.Collections.Generic;

namespace Prime31
{
	public enum HTTPVerb
	{
		GET,
		POST
	}

	public class P31Error
	{
		public string message;

		internal P31Error(string strMessage)
		{
			message = strMessage;
		}
	}

	public class FacebookMeResult
	{
		public string id;
		public string name;
	}

	public class FacebookFriend
	{
		public string id;
		public string name;
	}

	public class FacebookFriendsResult
	{
		public List<FacebookFriend> data = new List<FacebookFriend>();
	}
}
