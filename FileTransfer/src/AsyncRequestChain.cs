using System;
using System.Collections.Generic;
using System.Linq;

namespace FileTransfer
{
	/// <summary>
	/// Contains multiple requests and sends them one at a time when callers make the initial <see cref="AsyncRequest.Send">AsyncRequest.Send</see> method.
	/// Each request in the chain must be acknowledged by the receiver and the next asynchronous request in the chain is sent. The
	/// chained requests are performed sequentially until all requests are satisfied or an error occurs with any request.
	/// </summary>
	public class AsyncRequestChain : AsyncRequest
	{
		/// <summary>
		/// Creates a new instance and assigns an existing connection object to the request.
		/// </summary>
		/// <param name="connection">An existing connection object.</param>
		public AsyncRequestChain(AsyncConnection connection)
			: this(connection, new string[0])
		{
		}

		/// <summary>
		/// Creates a new chained instance, assigns an existing connection object to the request, and adds
		/// strings for each command that should be sequentially performed.
		/// </summary>
		/// <param name="connection">An existing connection object.</param>
		/// <param name="commands">An array of commands to perform.</param>
		public AsyncRequestChain(AsyncConnection connection, params string[] commands)
			: base(connection)
		{
			// AllRequests keeps every step so that Failed and TimedOut can be aggregated.
			// PendingRequests holds only the steps not yet sent.
			AllRequests = new List<AsyncRequest>();
			PendingRequests = new Queue<AsyncRequest>();
			RunningRequest = null;

			Add(commands);
		}

		/// <summary>
		/// The command associated with the currently active request in the chain.
		/// </summary>
		public override string Command
		{
			// Timeout and failure logs show the active step's command through this override. It is
			// empty before the first Send.
			get { return RunningRequest == null ? string.Empty : RunningRequest.Command; }
			protected set { }
		}

		/// <summary>
		/// The binary command associated with the currently active request in the chain.
		/// </summary>
		public override byte[] BinaryCommand
		{
			get { return RunningRequest == null ? new byte[0] : RunningRequest.BinaryCommand; }
			protected set { }
		}

		/// <summary>
		/// Indicates whether any request in the chain failed to complete successfully.
		/// </summary>
		public override bool Failed
		{
			// A failure in any step fails the whole chain, including steps that finished earlier.
			get { return base.Failed || (AllRequests.Any(request => request.Failed)); }
			protected set { base.Failed = value; }
		}

		/// <summary>
		/// Indicates whether any request in the chain failed to complete successfully because of a time out.
		/// </summary>
		public override bool TimedOut
		{
			get { return base.TimedOut || (AllRequests.Any(request => request.TimedOut)); }
			protected set { base.TimedOut = value; }
		}

		/// <summary>
		/// Indicates write error in the currently active request in the chain.
		/// </summary>
		public override int FilWriteError
		{
			get { return RunningRequest == null ? 0 : RunningRequest.FilWriteError; }
			protected set { }
		}

		/// <summary>
		/// The time out for any request in the chain.
		/// </summary>
		/// <remarks>
		/// Setting this value causes all requests in the chain to reset their time outs.
		/// </remarks>
		public override int RequestTimeOut
		{
			get 
			{ 
				// Before the first Send, the chain's own value is returned.
				return RunningRequest == null ? base.RequestTimeOut : RunningRequest.RequestTimeOut;
				
			}

			set
			{
				base.RequestTimeOut = value;
				// The base constructor assigns -1 through this virtual setter before this class's
				// constructor body runs, so AllRequests is still null at that point.
				if (AllRequests != null)
					AllRequests.ForEach(request => request.RequestTimeOut = value);
			}
		}

		/// <summary>
		/// All requests currently in the chain, pending or running.
		/// </summary>
		protected List<AsyncRequest> AllRequests { get; private set; }

		/// <summary>
		/// All requests waiting to receive the response or another request in the chain, pending.
		/// </summary>
		protected Queue<AsyncRequest> PendingRequests { get; private set; }

		/// <summary>
		/// The active request currently being processed in the chain.
		/// </summary>
		public AsyncRequest RunningRequest { get; private set; }

		/// <summary>
		/// Adds a collection of commands to the chain of requests.
		/// </summary>
		/// <param name="commands">One or more commands (strings) to perform.</param>
		public void Add(params string[] commands)
		{
			foreach (string request in commands)
			{
				// Each step shares the chain's connection. Steps added after RequestTimeOut was
				// set keep their own default of -1.
				AsyncRequest item = new AsyncRequest(Connection, request);

				AllRequests.Add(item);
				PendingRequests.Enqueue(item);
			}
		}

		/// <summary>
		/// Sends the first request in the chain, or the request chain has already been satisfied, the base class method <see cref="AsyncRequest.Send">AsyncRequest.Send</see> calls
		/// its clients and indicates that the entire request has been completed successfully.
		/// </summary>
		public override void Send()
		{
			// No request has failed yet and requests exist in the queue.
			if (!Failed && PendingRequests.Any())
			{
				// Dequeue the next request in the queue and send it to the connected device.
				RunningRequest = PendingRequests.Dequeue();
				// The handler acknowledges each finished step, which stops its timer and detaches
				// it from the connection.
				RunningRequest.AsyncResponseReceived += RunningRequest_AsyncResponseReceived;
				RunningRequest.Send();
			}
			// Either the last request in the queue has completed with a response or a previous request has failed,
			// so close the chain and call the client objects.
			else
			{
				// This branch is also reached for an empty chain or after a failed step. Clients
				// get a final notification here and must check Failed. The base notification is
				// called directly, so a derived chain that reads each step's reply in its override
				// does not read the port again.
				base.OnAsyncResponseReceived();
			}
		}

		/// <summary>
		/// Clients get one notification per finished step plus one more when the chain ends; for
		/// example, a two-command chain raises three.
		/// </summary>
		private void RunningRequest_AsyncResponseReceived(object sender, EventArgs e)
		{
			AsyncRequest request = sender as AsyncRequest;
			// The finished step must stop listening before the next step is sent. Otherwise the
			// next response would also complete it.
			request.Acknowledge();

			// Notify client of partial response received.
			OnAsyncResponseReceived();

			// Request next in the chain.
			Send();
		}
	}
}
