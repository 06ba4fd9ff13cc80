using System;
using System.Collections.Generic;

namespace WelbeVel.Core.Api {
	/// <summary>
	/// A name to Type map of the game's types, filled by Load.
	/// </summary>
	public interface IFactoryCache {

		void Load();

		IDictionary<string, Type> GetTypes();

		IDictionary<string, Type> GetTypes<T>(bool ignoreAbstract);
	}
}
