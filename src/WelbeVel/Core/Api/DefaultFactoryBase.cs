/*
 * Picks which implementation of T to create by name and falls back to a designated null type. The
 * types come from the factory cache with abstract ones left out, keyed by lower-case type name.
 * GetService returns one instance for a given name or for the default, and GetServices returns one
 * instance of each type other than the null type.
 */
using System;

namespace WelbeVel.Core.Api {
	public abstract class DefaultFactoryBase<T> : FactoryBase<T>, IDefaultFactory<T>, IDisposable where T : class {

		private bool disposedValue= false; // To detect redundant calls

		public abstract string GetNullIdentifier();

		public DefaultFactoryBase(IFactoryCache factoryCache) : base(factoryCache) {
		}

		public virtual string GetDefaultIdentifier() {
			return Default;
		}

		public virtual T GetService(params object[] objects) {
			return GetService(Default, objects);
		}

		public virtual T GetService(string description, params object[] objects) {

			var service =(T) null;
			var count = types.Count;
			var nullIdentifier = GetNullIdentifier();


			// description must not be null. With one type or none, no lookup runs and the null
			// type is created directly. Example with keys nulltype and "x": "default" or ""
			// creates x, "X" is lowered and creates x, and "y" matches nothing and yields the null
			// type.
			if (!description.Equals(nullIdentifier) && count > 1) {
				var retrieveDefaultService = description.Equals(GetDefaultIdentifier()) || string.IsNullOrEmpty(description);
				foreach (var item in types.Keys) {
					if (!item.Equals(nullIdentifier) && (retrieveDefaultService || item.Equals(description.ToLower()))) {
						if (objects != null) {
							service = Get(item, objects);
						} else {
							service = Get(item);
						}
						// For "default" or an empty name the first non-null type wins; any other
						// name takes the type of that name (keys are lower case).
						if (retrieveDefaultService) {
							break;
						}
					}
				}
			}

			// This is the fallback when nothing matched; it throws KeyNotFoundException if the
			// null type is not registered.
			if (service == null) {
				if (objects != null) {
					service = Get(nullIdentifier, objects);
				} else {
					service = Get(nullIdentifier);
				}
			}

			return service;
		}

		public virtual T[] GetServices(params object[] objects) {
			var count = types.Count;
			// With more than one type the null type is skipped, so 3 types give 2 services; a lone
			// type is returned even when it is the null type.
			if (count > 1) {
				count--;
			}

			var services = new T[count];
			var index = 0;
			var nullIdentifier = GetNullIdentifier();

			foreach (var item in types.Keys) {
				if (types.Count > 1 && item.Equals(nullIdentifier)) {
					continue;
				}
				if (objects != null) {
					services[index] = Get(item, objects);
				} else {
					services[index] = Get(item);
				}
				index++;
			}

			return services;
		}
			
		protected override void GetTypes() {
			types = factoryCache.GetTypes<T>(true);
		}

		#region IDisposable Support
		protected virtual void Dispose (bool disposing) {
			if (!disposedValue) {
				if (disposing) {
				}
				// Clears the type map whether called from Dispose or from the finalizer;
				// disposedValue makes any repeat call do nothing.
				types.Clear();
				disposedValue = true;
			}
		}
			
		~DefaultFactoryBase() {
			Dispose (false);
		}

		public void Dispose() {
			Dispose (true);
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
