using System;

namespace PeldeRen
{

	/// <summary>
	/// Contains a reason why access to server requests are denied, e.g.,
	/// the user has been banned because he cheated in a game or used bad
	/// language in the chat.
	/// </summary>
	public class UserBlockedException : ApplicationException
	{
	
		#region Fields
		
		private ProtoDataModel.UserBlockedReason reason;
		private ProtoDataModel.AuthIdType authIdType;
		private String authId;
		
		#endregion
		
		#region Constructors

		/// <summary>
		/// Leaves Reason and AuthIdType at their enum defaults and AuthId null, so check AuthId
		/// before relying on the other properties.
		/// </summary>
		public UserBlockedException(String message) : base(message)
		{
		}

		/// <summary>
		/// BaseService uses this only when the error carried reason, authIdType and authId.
		/// </summary>
		public UserBlockedException(String message, ProtoDataModel.UserBlockedReason reason, ProtoDataModel.AuthIdType authIdType, String authId)
			: base(message)
		{
			this.reason = reason;
			this.authIdType = authIdType;
			this.authId = authId;
		}
		
		#endregion

		#region Properties	
		
		/// <summary>
		/// The reason why the user is blocked. Depends on suspension or banning,
		/// cf. <ref>UserBlockedReason</ref>.
		/// </summary>
		/// <see cref="ProtoDataModel.UserBlockedReason"/>
		public ProtoDataModel.UserBlockedReason Reason
		{
			get
			{
				return this.reason;
			}
		}

		/// <summary>
		/// The authIdType of the authId that is blocked.
		/// </summary>
		public ProtoDataModel.AuthIdType AuthIdType
		{
			get
			{
				return this.authIdType;
			}
		}

		/// <summary>
		/// The user that is blocked.
		/// </summary>
		public String AuthId
		{
			get
			{
				return this.authId;
			}
		}
		#endregion

	}
}
