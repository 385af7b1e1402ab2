/*
 * Keeps one shared instance, created on first request and reused after that. Each method turns a
 * request into an inherited call naming the operation and passes its strings through unchanged.
 * Nothing is returned or stored here.
 */
using P31RestKit.MiniJSON;


namespace P31RestKit.Internal
{
	public class UserInfoManager : AndroidInvoke
	{
		private static UserInfoManager _instance;

		public static UserInfoManager getInstance()
		{
			if(_instance == null)
			{
				_instance = new UserInfoManager();
			}
			return _instance;
		}

		public void requestUserInfo()
		{
			call ("requestUserInfo");
		}

		public void regitAccount(string userid,string usernick)
		{
			call ("regitAccount", userid, usernick);
		}

        

        public void applyBindCode(string code)
        {
            call("applyBindCode", code);
        }

	}
}
