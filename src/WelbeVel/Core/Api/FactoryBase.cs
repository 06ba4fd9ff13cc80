/*
 * Base for factories that map lower-case names to types and create instances with Activator,
 * passing any arguments on to the matching constructor. Subclasses fill the map in GetTypes, which
 * the constructor calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WelbeVel.Core.Api {
	public abstract class FactoryBase<T> : IFactory<T> {

		public const string Default = "default";

		protected IDictionary<string, Type> types;
		protected IFactoryCache factoryCache;

		protected abstract void GetTypes();

		public FactoryBase(IFactoryCache factoryCache) {
			if (factoryCache == null) {
				throw new ArgumentNullException("factoryCache");
			}
			types = new Dictionary<string, Type>();
			// Must be assigned before GetTypes runs, because DefaultFactoryBase reads the cache
			// there.
			this.factoryCache = factoryCache;
			GetTypes();
		}

		public IDictionary<string, Type> Types {
			get {
				return types;
			}
		}

		public T Get(params object[] objects) {
			// Takes the first entry in dictionary order; an empty map gives a null type and the
			// exception below.
			var item = types.FirstOrDefault();
			var type = item.Value;
			if (type == null) {
				throw new NullReferenceException("type");
			}
			return (T) Activator.CreateInstance(type, objects);
		}
			
		public T Get(string description, params object[] objects) {
			if (description == null) {
				throw new ArgumentNullException("description");
			}
			var type = GetTypeToCreate(description);
			if (type == null) {
				throw new NullReferenceException("type");
			}
			return (T) Activator.CreateInstance(type, objects);
		}

		protected Type GetTypeToCreate(string id) {
			// Lowering the name makes lookups ignore case against the lower-case keys.
			id = id.ToLower();
			if (!types.ContainsKey(id)) {
				throw new KeyNotFoundException("id : " + id);
			}
			return types[id];
		}
	}
}
