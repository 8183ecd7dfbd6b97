using UnityEngine;

using System;
using System.Net;

namespace Veltalia.SocialApi {
	/// <summary>
	/// object for storing device information.
	/// </summary>
	public class DeviceInfo {
		public string Manufacturer;
		public string HwType;
		public string OsType;
		public string OsVersion;
		public string MacAddress;
		public string OpenUdid;
		public string OdinUdid;

		/// <summary>
		/// Returns a string with the object's values.
		/// </summary>
		public override string ToString() {
			// Null fields print as empty text, because string concatenation treats null as an
			// empty string.
			return "Manufacturer: " + Manufacturer + "\nHwType: "    + HwType      + "\nOsType: "   + OsType
			            +  "\nOsVersion: "  + OsVersion + "\nMacAddress: " + MacAddress  + "\nOpenUdid: " + OpenUdid
			            +  "\nOdinUdid: "   + OdinUdid  + "\n";
		}
	}

	/// <summary>
	/// object for storing gift information.
	/// </summary>
    public class Gift {
		/// <summary>
		/// The gift id.
		/// </summary>
        public int giftId;

		/// <summary>
		/// The sender id.
		/// </summary>
        public int senderId;

		/// <summary>
		/// The expire time.
		/// </summary>
        public DateTime expireAt;

		/// <summary>
		/// The gift data.
		/// </summary>
        public object data;
    };

	/// <summary>
	/// object for storing friend information.
	/// </summary>
    public class Friend {
		/// <summary>
		/// The native fb_id fetched from FB.Api.
		/// </summary>
		public string fbId;

		/// <summary>
		/// The native gc_id fetched from external sdk.
		/// </summary>
		public string gcId;

		/// <summary>
		/// The Facebook friend id in this client's database.
		/// </summary>
        public int friendId;
    };

    /// <summary>
    /// Passed to OnAccountMerge. Each "this" field has an "other" counterpart describing the second
    /// copy of the same game.
    /// </summary>
    public class MergeGame {
        public string gameKey;
        public string gameName;
        public string gameIconUrl;
        public string thisUuid;
        public DateTime thisTime;
        public int thisLevel;
        public string otherUuid;
        public DateTime otherTime;
        public int otherLevel;
    }

    /// <summary>
    /// Items of the list the OnAccountMerge callback hands back to merge.
    /// </summary>
    public class MergeGameOption {
        public string gameKey;
        public bool useOther;
    }

    /// <summary>
	/// Errors which may be safely handled by the app layer.
	/// </summary>
	public class ClientError {
		private HttpStatusCode _statusCode;
		private RestErrorCode _errorCode;
		private string _errorMessage;

        /// <summary>
        /// The message defaults to an empty string, so ErrorMessage is null only if null is passed
        /// explicitly.
        /// </summary>
        public ClientError(HttpStatusCode statusCode, RestErrorCode errorCode, string errorMessage = "") {
            _statusCode   = statusCode;
            _errorCode    = errorCode;
            _errorMessage = errorMessage;
        }

        /// <summary>
        /// The codes come from the exception, but the message comes only from the argument, not
        /// from the exception's own message. A null exception throws here.
        /// </summary>
        public ClientError(RestException e, string errorMessage = "") {
            _statusCode   = e.StatusCode;
            _errorCode    = e.ErrorCode;
            _errorMessage = errorMessage;
        }

		/// <summary>
		/// Read-only. All three values are fixed at construction.
		/// </summary>
		public HttpStatusCode StatusCode { get { return _statusCode; }}

		public RestErrorCode ErrorCode { get { return _errorCode; }}

		public string ErrorMessage { get { return _errorMessage; }}
	}
}
