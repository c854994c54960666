/*
 * Pairs an event id with one handler so Notifier can later unregister it.
 */
using System;

public class DelegateRef
{
	public int id;
	public Delegate del;

	public DelegateRef(int _id, Delegate _del) {
		id = _id;
		del = _del;
	}
}
