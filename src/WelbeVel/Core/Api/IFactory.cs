using System;
using System.Collections.Generic;

namespace WelbeVel.Core.Api {
	/// <summary>
	/// Creates T from the types it knows, by name or the first one.
	/// </summary>
	public interface IFactory<T> {

		IDictionary<string, Type> Types { get; }

		T Get(params object[] objects);

		T Get(string description, params object[] objects);
	}
}
