/*
 * Collects once every type from the loaded assemblies whose full name starts with "Assembly", keys
 * each by its lower-case type name, and hands out filtered copies. Load must run before
 * GetTypes<T> can return anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace WelbeVel.Core.Api {
	public class FactoryCache : IFactoryCache {

		private const string Assembly = "Assembly";

		private bool isLoaded;
		private readonly IDictionary<string, Type> types;

		public FactoryCache() {
			types = new Dictionary<string, Type>();
		}

		public void Load() {
			LoadTypes();
		}

		/// <summary>
		/// Returns the live internal map, not a copy.
		/// </summary>
		public IDictionary<string, Type> GetTypes() {
			return types;
		}

		public IDictionary<string, Type> GetTypes<T>(bool ignoreAbstract) {
			var filteredTypes = new Dictionary<string, Type>();
			foreach (KeyValuePair<string,Type> keyvaluePair in types) {
				var key = keyvaluePair.Key;
				var value = keyvaluePair.Value;
				// Looks T up by its full name among the interfaces the type implements, so a class
				// T matches nothing.
				var interfaceType = value.GetInterface(typeof(T).ToString());
				if (interfaceType != null) {

					if (ignoreAbstract && value.IsAbstract) {
						continue;
					}

					filteredTypes.Add(key, value);
				}
			}

			return filteredTypes;
		}

		private void LoadTypes() {
			if (isLoaded) {
				return;
			}

			var assemblyTypes = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.FullName.StartsWith(Assembly)).SelectMany(x => x.GetTypes());
			foreach (var t in assemblyTypes) {
				var key = t.Name.ToLower();
				// When two types share a name, the first one seen wins.
				if (!types.ContainsKey(key)) {
					types.Add(key, t);
				}
			}

			isLoaded = true;
		}
	}
}
