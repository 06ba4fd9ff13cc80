/*
 * Factory for purchasing handlers whose null fallback is NullPurchasingHandler, named by its
 * lower-case type name so it matches the keys the cache builds.
 */
using WelbeVel.Core.Api;
using WelbeVel.Purchasing.Api;
using System;

namespace WelbeVel.Purchasing.Api {
	public class PurchasingHandlerFactory : DefaultFactoryBase<IPurchasingHandler> { 
		private readonly string nullService;

        public PurchasingHandlerFactory(IFactoryCache factoryCache) : base(factoryCache) {
            nullService = typeof(NullPurchasingHandler).Name.ToLower();
        }

		public override string GetNullIdentifier() {
			return nullService;
		}
	}
}
