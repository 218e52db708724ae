using System;
using System.Text;

namespace PeldeRen
{
	/// <summary>
	/// Contains the userdata to authenticate to the server.
	/// </summary>
	public class UserCredentials
	{
	
		#region Fields	
		
		/// <summary>
		/// Set once in the constructor, so instances are immutable.
		/// </summary>
		private readonly ProtoDataModel.AuthIdType authIdType;
		private readonly String authId;
		private readonly String accessToken;
		
		#endregion
		
		#region Constructors
		
		public UserCredentials(ProtoDataModel.AuthIdType authIdType, string authId, string accessToken)
		{
			this.authIdType = authIdType;
			this.authId = authId;
			this.accessToken = accessToken;
		}
		
		#endregion
		
		#region Properties	
		
		/// <summary>
		/// The type of authentication to be used. See <ref>AuthIdType</ref> for details.
		/// </summary>
		public ProtoDataModel.AuthIdType AuthIdType
		{
			get
			{
				return this.authIdType;
			}
		}

		/// <summary>
		/// The authentication id of the user. You receive it after registering.
		/// </summary>
		public String AuthId
		{
			get
			{
				return this.authId;
			}
		}

		/// <summary>
		/// The accesstoken for the authentication with the authentication provider.
		/// </summary>
		public String AccessToken
		{
			get
			{
				return this.accessToken;
			}
		}

		/// <summary>
		/// Access as anonymous user. Does not require to have even registered once.
		/// </summary>
		public static UserCredentials AnonymousUser
		{
			// A new instance on every get, with "anonymous" as both id and token; it is sent in
			// headers like any other credentials.
			get
			{
				return new UserCredentials(ProtoDataModel.AuthIdType.TEMP, "anonymous", "anonymous");
			}
		}
		
		#endregion

		#region Utility
		
		public override String ToString()
		{
			StringBuilder sb = new StringBuilder("[UserCredentials AuthIdType=").Append(AuthIdType).Append(" AuthId=").
				Append(AuthId).Append(" AccessToken=").Append(AccessToken).Append(']');

			return sb.ToString();
		}
		
		#endregion

	}
}
