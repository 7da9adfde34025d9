using UnityEngine;
using UnityEngine.Networking;

public abstract class DortezaMessageBase : MessageBase {
	protected DortezaMessageBase () : base () {}

	// since most of the messages here are sent by the server, and the server doesn't really know which of our
	// custom messages it is sending at the time (it's usually via AllClients) we need some way to identify them
	// when they're received. luckily messages require an ID, so we make one up for each type
	public abstract short GetMessageID ();
}
