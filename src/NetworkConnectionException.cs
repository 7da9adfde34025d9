/*
 * Exception holding only a message, passed straight to Exception.
 */
using System;

public class NetworkConnectionException : Exception {
	public NetworkConnectionException(string message) : base(message) {}
}
