// J32: the game's own framework calls, each driven directly as its callers use it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using TelveVan.BoundsBox;
using UnityEngine;
using WelbeVel.Ads;
using WelbeVel.Core.Api;
using WelbeVel.IO;
using WelbeVel.Purchasing;
using WelbeVel.Purchasing.Api;
using WelbeVel.Purchasing.Impl;
using WelbeVel.Tools;
using Xunit;

namespace Tests
{
	public class LibraryTests : GameTest
	{
		/// <summary>
		/// xUnit builds a new instance for each test, so the engine is reset before every test.
		/// </summary>
		public LibraryTests() { Engine.Reset(); }

		/// <summary>
		/// Unity's Vector3 == compares within a small tolerance, so rounding differences pass. On
		/// failure the message shows both vectors.
		/// </summary>
		static void Near(Vector3 expected, Vector3 actual) { Assert.True(expected == actual, expected + " != " + actual); }

		enum Phase { Idle, Drive }

		/// <summary>
		/// Owner for the state machine. The machine calls its private methods, named Begin_,
		/// Update_ or End_ plus the state name. Idle has no Update method and Drive has no End
		/// method.
		/// </summary>
		class Machine
		{
			public readonly List<string> Log = new List<string>();
			void Begin_Idle() { Log.Add("Begin_Idle"); }
			void End_Idle() { Log.Add("End_Idle"); }
			void Begin_Drive() { Log.Add("Begin_Drive"); }
			void Update_Drive() { Log.Add("Update_Drive"); }
		}

		[Fact]
		public void J32_StateMachine_RunsBeginUpdateEndByEnumName()
		{
			var owner = new Machine();
			var machine = new StateMachine<Phase>(owner);
			// Expected log: Idle begins, and its Update adds nothing. Switching ends Idle and
			// begins Drive. Setting Drive again re-enters nothing, and Update runs Update_Drive.
			machine.SetState(Phase.Idle);
			machine.Update();
			machine.SetState(Phase.Drive);
			machine.SetState(Phase.Drive);
			machine.Update();
			Assert.Equal(new[] { "Begin_Idle", "End_Idle", "Begin_Drive", "Update_Drive" }, owner.Log);
		}

		/// <summary>
		/// Serializable lets the binary save write this class. The list initializer gives every new
		/// object an empty list.
		/// </summary>
		[Serializable]
		public class SaveData : CloneBaseObject
		{
			public int Money;
			public List<string> Buses = new List<string>();
		}

		/// <summary>
		/// Pumps save.Update with a 1 ms sleep until done holds, for at most 5000 rounds. The final
		/// assert makes a load that never finishes fail the test rather than hang it.
		/// </summary>
		static void Until(Func<bool> done, BinarySave<SaveData> save)
		{
			for (int i = 0; i < 5000 && !done(); i++) { save.Update(); Thread.Sleep(1); }
			Assert.True(done());
		}

		[Fact]
		public void BinarySave_QueuedSaveThenLoadGetsLatest()
		{
			var save = new BinarySave<SaveData>("lib.sav");
			int saved = 0;
			SaveData loaded = null;
			save.OnSaved += () => saved++;
			save.OnLoaded += d => loaded = d;
			// Both saves and the load are queued before any Update runs. Each save must be
			// reported, and the load must return the later value, 2.
			save.Save(new SaveData { Money = 1 });
			save.Save(new SaveData { Money = 2 });
			save.Load();
			Until(() => loaded != null, save);
			Assert.Equal(2, saved);
			Assert.Equal(2, loaded.Money);
		}

		[Fact]
		public void BinarySave_BadFileReportsErrorAndCreatesNew()
		{
			// Writes plain text where a binary save is expected, so the load has to fail and
			// report through ErrorException.
			File.WriteAllText(Application.persistentDataPath + "/bad.sav", "not a save");
			var save = new BinarySave<SaveData>("bad.sav", true);
			string error = null;
			SaveData loaded = null;
			save.ErrorException += e => error = e;
			save.OnLoaded += d => loaded = d;
			save.Load();
			Until(() => loaded != null, save);
			Assert.NotNull(error);
			// The replacement is a new SaveData, so Money holds its default of 0.
			Assert.Equal(0, loaded.Money);
		}

		[Fact]
		public void CloneBaseObject_CloneIsDeepCopy()
		{
			var data = new SaveData { Money = 7 };
			data.Buses.Add("city");
			// The copy gets its own list: adding "coach" to it leaves the original with "city"
			// only.
			var copy = (SaveData)data.Clone();
			copy.Buses.Add("coach");
			Assert.Equal(7, copy.Money);
			Assert.Equal(new[] { "city" }, data.Buses);
		}

		static PurchasingHandlerFactory Factory()
		{
			// The cache is loaded before the factory reads its type table.
			var cache = new FactoryCache();
			cache.Load();
			return new PurchasingHandlerFactory(cache);
		}

		[Fact]
		public void PurchasingHandlerFactory_GivesNamedAndDefaultService()
		{
			var factory = Factory();
			// The handler is found by its type name. As the only service, it is also the default
			// and the single entry of GetServices.
			Assert.IsType<UnityIapHandler>(factory.GetService("UnityIapHandler"));
			Assert.IsType<UnityIapHandler>(factory.GetService());
			Assert.IsType<UnityIapHandler>(Assert.Single(factory.GetServices()));
		}

		class SpareHandler : NullPurchasingHandler { }

		[Fact]
		public void PurchasingHandlerFactory_GivesTheNamedOneOfSeveralServices()
		{
			var cache = new FactoryCache();
			cache.Load();
			// The key is lower-case while the lookup below uses "SpareHandler", so this depends on
			// the factory matching names without regard to case.
			cache.GetTypes()["sparehandler"] = typeof(SpareHandler);
			var factory = new PurchasingHandlerFactory(cache);
			Assert.IsType<UnityIapHandler>(factory.GetService("UnityIapHandler"));
			Assert.IsType<SpareHandler>(factory.GetService("SpareHandler"));
		}

		[Fact]
		public void PurchasingHandlerFactory_FallsBackToNullHandler()
		{
			var factory = Factory();
			// The null identifier comes from the factory itself.
			Assert.IsType<NullPurchasingHandler>(factory.GetService(factory.GetNullIdentifier()));
		}

		[Fact]
		public void PurchasingManager_OverNullHandlerOwnsNothing()
		{
			// Over the null handler no call reaches a store. Initialization stays false and buying
			// raises no failure. GetStoreProduct returns a product whose id is null, not null
			// itself.
			var manager = new PurchasingManager(new NullPurchasingHandler());
			bool failed = false;
			manager.OnPurchaseFailedEvent += (id, m, r) => failed = true;
			manager.Initialize();
			manager.BuyProduct("noads");
			Assert.False(manager.IsInitialized());
			Assert.False(manager.IsProductPurchased("noads"));
			Assert.Null(manager.GetStoreProduct("noads").ProductId);
			Assert.False(failed);
		}

		static PurchasingManager Store(UnityIapHandler handler)
		{
			var manager = new PurchasingManager(handler);
			// Product ids map to type names given as strings. Engine.Run advances the engine long
			// enough for the store's initialization to complete.
			manager.Initialize(new Dictionary<string, string> { { "noads", "NonConsumable" }, { "gold", "Consumable" } }, "key");
			Engine.Run(0.1f);
			return manager;
		}

		[Fact]
		public void PurchasingManager_OverStoreUnpaidPurchaseFails()
		{
			var manager = Store(new UnityIapHandler());
			string failed = null;
			manager.OnPurchaseFailedEvent += (id, m, r) => failed = id + ":" + m;
			manager.OnPurchaseCompletedEvent += t => Assert.Fail("unpaid purchase completed");
			Assert.True(manager.IsInitialized());
			PurchaseProduct product = manager.GetStoreProduct("noads");
			Assert.Equal(PurchaseProductType.NonConsumable, product.PurchaseProductType);
			Assert.Equal("$0.99", product.LocalizedPriceString);
			// No payment is made, so after a further engine step the purchase ends as a failure
			// with reason UserCancelled. The item stays unowned.
			manager.BuyProduct("noads");
			Engine.Run(0.1f);
			Assert.Equal("noads:UserCancelled", failed);
			Assert.False(manager.IsProductPurchased("noads"));
		}

		[Fact]
		public void PurchasingManager_OverStoreReportsItsInitialization()
		{
			var manager = new PurchasingManager(new UnityIapHandler());
			bool initialized = false;
			manager.OnInitializedEvent += () => initialized = true;
			manager.Initialize(new Dictionary<string, string> { { "noads", "NonConsumable" } }, "key");
			Engine.Run(0.1f);
			Assert.True(initialized);
		}

		[Fact]
		public void ConvertProductHandler_ConvertsBothWays()
		{
			var handler = new UnityIapHandler();
			Store(handler);
			var convert = new ConvertProductHandler();
			var product = new PurchaseProduct();
			product.SetProductId("gold");
			// Converting "gold" to the store's form returns the very object the handler holds.
			// Converting back restores its Consumable type and 0.99 price.
			object storeProduct = convert.ConvertFromProductToPluginProduct(handler.GetProductConverter(), product);
			Assert.Same(handler.GetStoreProduct("gold"), storeProduct);
			PurchaseProduct back = convert.ConvertFromPluginProductToProduct(handler.GetProductConverter(), storeProduct);
			Assert.Equal(PurchaseProductType.Consumable, back.PurchaseProductType);
			Assert.Equal(0.99f, back.Price);
		}

		[Fact]
		public void AnalyticsManager_SendsToBothServices()
		{
			// The component is added before the event so both services log it. Console.Out is
			// restored in finally even if CreateEvent throws.
			new GameObject().AddComponent<GoogleAnalyticsV4>();
			var output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try { WelbeVel.Analytics.AnalyticsManager.CreateEvent("Mission", "Completed"); }
			finally { Console.SetOut(console); }
			Assert.Contains("GA event: Mission / Completed", output.ToString());
			Assert.Contains("Analytics event: Mission {Mission=Completed}", output.ToString());
		}

		[Fact]
		public void VideoAdHandler_CallsBackOnce()
		{
			int calls = 0;
			// Half a second of engine time lets the ad finish, and by then the callback must have
			// run exactly once.
			VideoAdHandler.ShowRewardVideo(() => calls++);
			Engine.Run(0.5f);
			Assert.Equal(1, calls);
		}

		[Fact]
		public void BoundsBox_FollowsItsTransform()
		{
			// Rotated 90° about y, the box's local x runs along world z and its local z along
			// world x. Extents act as full sizes: half-widths are 2 along z and 1 along x. A z
			// offset of 1.5 is inside, an x offset of 1.5 is outside, and (10,0,5) clamps to z 2.
			var box = new GameObject().AddComponent<BoundsBox>();
			box.transform.position = new Vector3(10, 0, 0);
			box.transform.rotation = Quaternion.Euler(0, 90, 0);
			box.Extents = new Vector3(4, 2, 2);
			Assert.True(box.PointInBox(new Vector3(10, 0, 1.5f)));
			Assert.False(box.PointInBox(new Vector3(11.5f, 0, 0)));
			Near(new Vector3(10, 0, 2), box.ClosestPoint(new Vector3(10, 0, 5)));
		}

		[Fact]
		public void Utilityfunctions_BoxAndPlaneTests()
		{
			var plane = new GameObject().transform;
			plane.position = new Vector3(0, 5, 0);
			plane.rotation = Quaternion.Euler(0, 90, 0);
			// Same layout as the box test, centred at (0,5,0), with half-widths of 2 along z, 1
			// along x and 1 along y. The plane tests ignore height, so y 50 stays 50. The box
			// clamp takes (3,50,3) to x 1, y 5 + 1 = 6, z 2.
			Matrix4x4 mat = Matrix4x4.TRS(plane.position, plane.rotation, Vector3.one);
			Assert.True(Utilityfunctions.PointInBox(mat, new Vector3(4, 2, 2), new Vector3(0, 5, 1.5f)));
			Assert.False(Utilityfunctions.PointInBox(mat, new Vector3(4, 2, 2), new Vector3(1.5f, 5, 0)));
			Assert.True(Utilityfunctions.PointInPlane(mat, new Vector2(4, 2), new Vector3(0, 50, 1.5f)));
			Near(new Vector3(1, 50, 2), Utilityfunctions.ClampPointInPlane(plane, new Vector2(4, 2), new Vector3(3, 50, 3)));
			Near(new Vector3(1, 6, 2), Utilityfunctions.ClampPointInBox(plane, new Vector3(4, 2, 2), new Vector3(3, 50, 3)));
		}

		[Fact]
		public void ItemPool_ReusesReturnedObjects()
		{
			var pool = new ItemPool { Prefab = new GameObject("car") };
			// Get builds a copy, not the prefab. A returned object comes back on the next Get, and
			// once the pool is empty a fresh copy is made.
			GameObject first = pool.Get();
			Assert.NotSame(pool.Prefab, first);
			pool.Set(first);
			Assert.Same(first, pool.Get());
			Assert.NotSame(first, pool.Get());
		}

		[Fact]
		public void Route_TotalDistanceSumsRoads()
		{
			// 120 + 80.5 = 200.5. Calling TotalDistance also stores the sum in totalLength.
			var route = new Route(null, null);
			foreach (float length in new[] { 120f, 80.5f })
			{
				var road = new GameObject().AddComponent<MapConnection>();
				road.Length = length;
				route.routeRoad.Add(road);
			}
			Assert.Equal(200.5f, route.TotalDistance());
			Assert.Equal(200.5f, route.totalLength);
		}

		[Fact]
		public void GPS_ProjectPointOnLinesFindsNearestSegment()
		{
			var nodes = new List<Node>();
			foreach (var p in new[] { new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10) })
			{
				var node = new GameObject().AddComponent<Node>();
				node.transform.position = p;
				nodes.Add(node);
			}
			// (12,0,5) is nearest the second segment, (10,0,0) to (10,0,10), index 1, and projects
			// to (10,0,5). That segment's direction (0,0,1) comes back as lineNormal. A point
			// before the first node clamps to that node, the origin.
			Math3D.LineInfo line = GPS.ProjectPointOnLines(new Vector3(12, 0, 5), nodes.ToArray());
			Near(new Vector3(10, 0, 5), line.collision);
			Assert.Equal(1, line.lineNumber);
			Near(Vector3.forward, line.lineNormal);
			Near(Vector3.zero, GPS.ProjectPointOnLines(new Vector3(-5, 0, -1), nodes.ToArray()).collision);
		}
	}
}
