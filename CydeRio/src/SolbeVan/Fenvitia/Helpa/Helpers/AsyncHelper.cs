using UnityEngine;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace SolbeVan.Fenvitia.Helpa.Helpers
{
	/// <summary>
	/// This non-generic base lets one queue hold messages of any payload type.
	/// </summary>
	public abstract class AsyncMessage
	{
		public System.Exception Exception
		{
			get;
			set;
		}

		public abstract void ExecuteMainThreadCallback();
	}

	/// <summary>
	/// Class holding the message for a background thread worker.
	/// Allows to deliver a custom message plus an optional error and exception.
	/// Runs the mainThreadCallback on the main thread after completion of the threaded work,
	/// letting the main thread (a.k.a. Unity thread) call Unity APIs safely using its results.
	/// </summary>
	/// <typeparam name="T">Any type.</typeparam>
	public class AsyncMessage<T> : AsyncMessage
	{
		private string _error = null;

		/// <summary>
		/// The copy carries the message, error and exception but not MainThreadCallback, which
		/// stays null.
		/// </summary>
		public AsyncMessage<S> CreateCopy<S>(S message)
		{
			return new AsyncMessage<S>
			{
				Message = message,
				Exception = this.Exception,
				_error = this._error,
			};
		}

		/// <summary>
		/// Gets or sets the message that should be produced by the background thread.
		/// </summary>
		/// <value>The message.</value>
		public T Message
		{
			get;
			set;
		}

		/// <summary>
		/// Gets a value indicating whether the background work succeeded - meaning there are no errors or exceptions, and a message is given.
		/// </summary>
		/// <value><c>true</c> if was succesful; otherwise, <c>false</c>.</value>
		public bool WasSuccesful
		{
			get
			{
				// Error also covers a captured exception. For a value type T any message counts as
				// present.
				if(Error != null)
				{
					return false;
				}

				return (Message != null);
			}
		}

		/// <summary>
		/// Gets or sets a custom error message.
		/// </summary>
		/// <value>The error.</value>
		public string Error
		{
			get
			{
				// A custom error takes precedence over the exception text.
				if(_error != null)
				{
					return _error;
				}
				if(this.Exception != null)
				{
					return this.Exception.ToString();
				}
				return null;
			}
			set
			{
				_error = value;
			}
		}

		/// <summary>
		/// Gets or sets the callback to be executed on the main thread, for example: calling Unity APIs.
		/// </summary>
		/// <value>The main thread callback.</value>
		public System.Action<AsyncMessage<T>> MainThreadCallback
		{
			get;
			set;
		}

		public override void ExecuteMainThreadCallback ()
		{
			MainThreadCallback(this);
		}
	}

	/// <summary>
	/// Async helper.
	/// </summary>
	public class AsyncHelper
	{
		/// <summary>
		/// A worker thread adds to this list and Update drains it, so every access must lock it.
		/// </summary>
		public static List<AsyncMessage> _messages = new List<AsyncMessage>();

		public static void Test()
		{
			RunAsync<string>(

				delegate(AsyncMessage<string> message)
				{
					message.Message = "Test Message";
					message.Error = "Test Message";
					message.Exception = new ArgumentException("Test Exception");
				},

				delegate(AsyncMessage<string> message)
				{
					Debug.Log("received " + message.Message + " " + message.Error + " " + message.Exception);
				});
		}

		/// <summary>
		/// Callbacks run only from here, so this must be called regularly from the main thread for
		/// results to arrive.
		/// </summary>
		public static void Update()
		{
			lock(_messages)
			{
				if(_messages.Count > 0)
				{
					// Callbacks run while the lock is held, so a worker that finishes meanwhile
					// waits until they all return. Each message leaves the list before its callback
					// runs, so one that throws runs once and the later ones run at the next Update.
					while(_messages.Count > 0)
					{
						AsyncMessage message = _messages[0];
						_messages.RemoveAt(0);
						message.ExecuteMainThreadCallback();
					}
				}
			}
		}

		public static void RunAsync<T>(System.Action<AsyncMessage<T>> backgroundThreadCallback, System.Action<AsyncMessage<T>> mainThreadCallback)
		{
			AsyncMessage<T> message = new AsyncMessage<T>();
			message.MainThreadCallback = mainThreadCallback;

			BackgroundWorker worker = new BackgroundWorker();

			worker.DoWork += delegate(object sender, DoWorkEventArgs e)
			{
				try
				{
					// An exception thrown by the work is stored on the message instead of being
					// lost on the worker thread.
					backgroundThreadCallback(message);
				}
				catch(Exception ex)
				{
					message.Exception = ex;
				}

				// The message is queued whether or not the work threw, so the main thread callback
				// always runs.
				lock(_messages)
				{
					_messages.Add(message);
				}
			};

			worker.RunWorkerAsync();
		}
	}
}
