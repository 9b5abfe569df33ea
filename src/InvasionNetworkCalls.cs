/*
 * Sends invasion requests to the service layer and routes each reply back to the caller. Every
 * public static method wraps its request under the key a_data, logs it, creates a new
 * InvasionRequestResponse holding the request and callback, and passes that object's
 * HandleResponse to KIServiceClient.Request with an InvasionAPI endpoint path. The bool result
 * only tells whether sending started; the outcome arrives later through the callback, together
 * with the original request and an InvasionOperationResponse. HandleResponse fills in the status
 * itself when the reply is missing or cannot be decoded. Before each callback, the shared static
 * InvasionCallStatus hook, if set, receives that status.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using CatsData;
using Platform.Logging;

/// <summary>
/// Holds no instance state; all members are static apart from the nested helper, so the class is
/// used without creating an instance.
/// </summary>
public class InvasionNetworkCalls
{
	/// <summary>
	/// Tag passed to every Logger call here, so log lines from this class can be filtered together.
	/// </summary>
	private const string SUBSYSTEM = "InvasionNetworkCalls";
	
	// Events
	
	public static Action<InvasionOperationStatus> InvasionCallStatus;
	
	// Classes
	
	private class InvasionRequestResponse<T>
	{
		// Component
		
		// - Data
		
		public T m_request;
		/// <summary>
		/// Each network method creates its own instance, so concurrent calls never share state;
		/// HandleResponse always sets m_response before CallCompleteCallback reads it, so the
		/// status read there is never taken from a null object.
		/// </summary>
		public InvasionOperationResponse m_response;
		/// <summary>
		/// When this is null, CallCompleteCallback does nothing at all, so InvasionCallStatus is
		/// not told the status either.
		/// </summary>
		public Action<T, InvasionOperationResponse> m_opCompleteCallback;
		
		// Methods
		
		private void CallCompleteCallback()
		{
			// The status hook is skipped together with the caller, so it only sees the outcomes of
			// calls that supplied a callback.
			if ( null != m_opCompleteCallback )
			{
				// InvasionCallStatus is a public static field rather than an event, so any code
				// may replace it, and one assignment covers every request type.
				if ( InvasionNetworkCalls.InvasionCallStatus != null )
				{
					// Track error
					InvasionNetworkCalls.InvasionCallStatus( m_response.m_status );
				}
				
				// The hook runs before this call, so the status is tracked even if the caller's
				// callback throws.
				m_opCompleteCallback( m_request, m_response );
			}
		}
		
		// Service handler
		public void HandleResponse( KIServiceClient.ServiceResponse a_response )
		{
			// A null service response becomes IOS_NO_SERVER_DATA, while a response that arrives
			// but fails decoding becomes IOS_SERVER_RESPONSE_NULL below; either way the caller
			// gets a response object, never null.
			if ( null == a_response )
			{
				// Validate response
				Logger.LogError( SUBSYSTEM, "InvasionRequestResponse - Server response is null" );
				
				m_response = new InvasionOperationResponse();
				m_response.m_status = InvasionOperationStatus.IOS_NO_SERVER_DATA;
				
				// Notify caller
				CallCompleteCallback();
				// Returning here keeps the decode step below from running on a null response.
				return;
			}
			
			// Decode the response
			m_response = ClientAPI.ValidateResponse< InvasionOperationResponse>( a_response );
			if ( null == m_response )
			{
				// Validate response
				Logger.LogError( SUBSYSTEM, "InvasionRequestResponse - Failed to decode the response from server - " + a_response );
				
				m_response = new InvasionOperationResponse();
				// The raw response was logged just above because the callback only receives this
				// placeholder, not the original reply.
				m_response.m_status = InvasionOperationStatus.IOS_SERVER_RESPONSE_NULL;
				
				// Notify caller
				CallCompleteCallback();
				return;
			}
			
			// Client notification
			CallCompleteCallback();
		}
	}
	
	// Network Calls
	
	// Invasion - Create
	public static bool CreateInvasion( CreateInvasionRequest a_request, Action< CreateInvasionRequest, InvasionOperationResponse > a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		// If a_request is null, string.Format writes nothing between the brackets instead of
		// throwing.
		Logger.LogStatus( SUBSYSTEM, string.Format( "CreateInvasionEvent - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<CreateInvasionRequest> reqRes = new InvasionRequestResponse<CreateInvasionRequest>();
		// Storing the request here lets HandleResponse give the same object back, so the caller
		// can tell which call finished.
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		// The endpoint path and the a_data key form the contract with the server; every method in
		// this class uses the same key and differs only in path and request type.
		if ( false == KIServiceClient.Request( "InvasionAPI/CreateInvasion", requestParams, reqRes.HandleResponse ) )
		{
			Logger.LogStatus( SUBSYSTEM, "CreateInvasion - Unable to send request to Server" );
			// On this path the method does not call a_opCompleteCallback itself, so the caller has
			// to act on the false result.
			return false;
		}
		
		// True means only that the request went out; whether the operation succeeded arrives
		// through the callback.
		return true;
	}
	
	// Invasion - Join
	public static bool JoinInvasion( JoinInvasionRequest a_request, Action< JoinInvasionRequest, InvasionOperationResponse > a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		Logger.LogStatus( SUBSYSTEM, string.Format( "JoinInvasionEvent - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<JoinInvasionRequest> reqRes = new InvasionRequestResponse<JoinInvasionRequest>();
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		// Same send-and-callback pattern as CreateInvasion; only the JoinInvasion path and the
		// request type differ.
		if ( false == KIServiceClient.Request( "InvasionAPI/JoinInvasion", requestParams, reqRes.HandleResponse ) )
		{
			Logger.LogStatus( SUBSYSTEM, "JoinInvasion - Unable to send request to Server" );
			return false;
		}
		
		return true;
	}
	
	// Invasion - Invite
	public static bool InviteToInvasion( InviteToInvasionRequest a_request, Action<InviteToInvasionRequest, InvasionOperationResponse> a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		Logger.LogStatus( SUBSYSTEM, string.Format( "InviteToInvasion - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<InviteToInvasionRequest> reqRes = new InvasionRequestResponse<InviteToInvasionRequest>();
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		// The invite reply carries the same InvasionOperationResponse type as every other call, so
		// one status hook covers invites too.
		if ( false == KIServiceClient.Request( "InvasionAPI/InviteToInvasion", requestParams, reqRes.HandleResponse ) )
		{
			Logger.LogStatus( SUBSYSTEM, "InviteToInvasion - Unable to send request to Server" );
			return false;
		}
		
		return true;
	}
	
	// Invasion - Get
	public static bool GetInvasion( GetInvasionRequest a_request, Action<GetInvasionRequest, InvasionOperationResponse> a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		Logger.LogStatus( SUBSYSTEM, string.Format( "GetInvasion - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<GetInvasionRequest> reqRes = new InvasionRequestResponse<GetInvasionRequest>();
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		// Same pattern, sent to the GetInvasion path.
		if ( false == KIServiceClient.Request( "InvasionAPI/GetInvasion", requestParams, reqRes.HandleResponse ) )
		{
			Logger.LogStatus( SUBSYSTEM, "GetInvasion - Unable to send request to Server" );
			return false;
		}
		
		return true;
	}
	
	// Invasion Session - Start
	public static bool StartInvasionSession( StartInvasionSessionRequest a_request, Action<StartInvasionSessionRequest, InvasionOperationResponse> a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		Logger.LogStatus( SUBSYSTEM, string.Format( "StartInvasionSession - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<StartInvasionSessionRequest> reqRes = new InvasionRequestResponse<StartInvasionSessionRequest>();
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		// The StartSession failure texts in InvasionMessages for sending, null responses and no
		// server data correspond to this return value and the two statuses HandleResponse sets.
		if ( false == KIServiceClient.Request( "InvasionAPI/StartInvasionSession", requestParams, reqRes.HandleResponse ) )
		{
			Logger.LogStatus( SUBSYSTEM, "StartInvasionSession - Unable to send request to Server" );
			return false;
		}
		
		return true;
	}
	
	// Invasion Session - End
	public static bool EndInvasionSession( EndInvasionSessionRequest a_request, Action<EndInvasionSessionRequest, InvasionOperationResponse> a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		Logger.LogStatus( SUBSYSTEM, string.Format( "EndInvasionSession - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<EndInvasionSessionRequest> reqRes = new InvasionRequestResponse<EndInvasionSessionRequest>();
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		// Same pattern, sent to the EndInvasionSession path.
		if ( false == KIServiceClient.Request( "InvasionAPI/EndInvasionSession", requestParams, reqRes.HandleResponse ) )
		{
			Logger.LogStatus( SUBSYSTEM, "EndInvasionSession - Unable to send request to Server" );
			return false;
		}
		
		return true;
	}
	
	// Invasion Session - Extend
	public static bool ExtendInvasion( ExtendInvasionRequest a_request, Action<ExtendInvasionRequest, InvasionOperationResponse> a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		Logger.LogStatus( SUBSYSTEM, string.Format( "ExtendInvasion - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<ExtendInvasionRequest> reqRes = new InvasionRequestResponse<ExtendInvasionRequest>();
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		// Same pattern, sent to the ExtendInvasion path.
		if ( false == KIServiceClient.Request( "InvasionAPI/ExtendInvasion", requestParams, reqRes.HandleResponse ) )
		{
			Logger.LogStatus( SUBSYSTEM, "ExtendInvasion - Unable to send request to Server" );
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Same send-and-callback pattern as the methods above, sent to the GetInvasionForPlayer path.
	/// </summary>
	public static bool GetInvasionForPlayer( GetInvasionForPlayerRequest a_request, Action<GetInvasionForPlayerRequest, InvasionOperationResponse> a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		Logger.LogStatus( SUBSYSTEM, string.Format( "GetInvasionForPlayer - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<GetInvasionForPlayerRequest> reqRes = new InvasionRequestResponse<GetInvasionForPlayerRequest>();
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		if ( false == KIServiceClient.Request( "InvasionAPI/GetInvasionForPlayer", requestParams, reqRes.HandleResponse ) )
		{
			Logger.LogStatus( SUBSYSTEM, "GetInvasionForPlayer - Unable to send request to Server" );
			return false;
		}
		
		return true;
	}
	
	
	/// <summary>
	/// Same pattern, sent to the CSRResetInvasionSession path.
	/// </summary>
	public static bool CSRResetInvasionSession( CSRResetInvasionSessionRequest a_request, Action<CSRResetInvasionSessionRequest, InvasionOperationResponse> a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		Logger.LogStatus( SUBSYSTEM, string.Format( "CSRResetInvasionSession - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<CSRResetInvasionSessionRequest> reqRes = new InvasionRequestResponse<CSRResetInvasionSessionRequest>();
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		if ( false == KIServiceClient.Request( "InvasionAPI/CSRResetInvasionSession", requestParams, reqRes.HandleResponse ) )
		{
			Logger.LogStatus( SUBSYSTEM, "CSRResetInvasionSession - Unable to send request to Server" );
			return false;
		}
		
		return true;
	}
	
	public static bool CSRInvasionComplete( CSRInvasionCompleteRequest a_request, Action<CSRInvasionCompleteRequest, InvasionOperationResponse> a_opCompleteCallback )
	{
		// Build params for actual call
		Dictionary<string, object> requestParams = new Dictionary<string, object>()
		{
			{ "a_data", a_request }
		};
		
		// The log label here reads CSRInvasion while the endpoint is CSRInvasionComplete, so
		// search the logs for that label.
		Logger.LogStatus( SUBSYSTEM, string.Format( "CSRInvasion - Request[{0}]", a_request ) );
		
		// Setup response handling
		InvasionRequestResponse<CSRInvasionCompleteRequest> reqRes = new InvasionRequestResponse<CSRInvasionCompleteRequest>();
		reqRes.m_request = a_request;
		reqRes.m_opCompleteCallback = a_opCompleteCallback;
		
		// Unlike the other methods, a failed send here returns false without writing a status log
		// line.
		if ( false == KIServiceClient.Request( "InvasionAPI/CSRInvasionComplete", requestParams, reqRes.HandleResponse ) )
		{
			return false;
		}
		
		return true;
	}
}
