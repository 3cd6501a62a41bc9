/*
 * Sets up every core test. Each test instance constructs App, then registers recording fakes for
 * the UI, location, app closing, settings and view dispatcher in the static Mvx container. These
 * registrations must come after new App(): Mvx keeps one factory per type and the last Register
 * wins, so they replace any earlier registration for those types. StartMap follows the real start
 * path: the app start asks the dispatcher to show a view model, LoadingDispatcher builds and
 * starts it at once, and the test then polls until the map has loaded. Upsert, Unit and Poi build
 * extra documents in the stored shape and write them to the collection the core reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalsaVex.Helpers;
using JalsaVex.Interfaces;
using JalsaVex.Services;
using Microsoft.Azure.Documents.Client;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Xunit;

namespace JalsaVex.Tests
{
	// Mvx is one static container: the core tests run one at a time.
	[CollectionDefinition("core", DisableParallelization = true)]
	public class CoreCollection { }

	// The platform services a test hands to the core, as the Android app does.
	public class RecordingUI : IUIService
	{
		/// <summary>
		/// Each list keeps messages in arrival order, so a test can check for exactly one pop-up
		/// with Single().
		/// </summary>
		public List<string> PopUps = new List<string>(), Warnings = new List<string>(), Connection = new List<string>();
		public void ShowPopUp(string message) { PopUps.Add(message); }
		public void ShowPopUpWarning(string message) { Warnings.Add(message); }
		public void ShowConnectionPopup(string message) { Connection.Add(message); }
	}

	public class GivenLocation : ILocationService
	{
		public Position Position;
		/// <summary>
		/// Returns the stored Position unchanged, null included, so a null gives the core no
		/// position at all.
		/// </summary>
		public Task<Position> GetPositionAsync(CancellationToken cancellationToken = default(CancellationToken)) { return Task.FromResult(Position); }
	}

	public class CountingClose : ICloseApplication
	{
		public int Calls;
		public void closeApplication() { Calls++; }
	}

	public class MemorySettings : ISettingsManager
	{
		/// <summary>
		/// Radius starts at 10000 and Controls at 0, so a Controls still at 0 shows that nothing
		/// was saved; FirstStart starts true.
		/// </summary>
		public int Radius = 10000, Controls;
		public bool FirstStart = true;
		public void SaveRadius(int radius) { Radius = radius; }
		public int RetrieveRadius() { return Radius; }
		public void SaveControls(int numberOfControls) { Controls = numberOfControls; }
		public int RetrieveControls() { return Controls; }
		public void FirstStartPassed() { FirstStart = false; }
		public bool CheckFirstStart() { return FirstStart; }
	}

	// Loads each requested view model as the platform would, and records what is shown and closed.
	public class LoadingDispatcher : IMvxViewDispatcher
	{
		public List<IMvxViewModel> Shown = new List<IMvxViewModel>(), Closed = new List<IMvxViewModel>();
		/// <summary>
		/// Loads synchronously, so Init and Start have been called and the view model is last in
		/// Shown by the time ShowViewModel returns; tests read it with Shown.Last().
		/// </summary>
		public bool ShowViewModel(MvxViewModelRequest request) { Shown.Add(MvxViewModelLoader.LoadViewModel(request)); return true; }
		public bool Close(IMvxViewModel viewModel) { Closed.Add(viewModel); return true; }
	}

	public abstract class CoreFixture
	{
		protected readonly RecordingUI UI = new RecordingUI();
		protected readonly GivenLocation Location = new GivenLocation();
		protected readonly CountingClose Closer = new CountingClose();
		protected readonly MemorySettings SavedSettings = new MemorySettings();
		protected readonly LoadingDispatcher Dispatcher = new LoadingDispatcher();

		/// <summary>
		/// Fixed phone positions; ParisCentre has the same coordinates the map is expected to fall
		/// back to when no position is given.
		/// </summary>
		protected static readonly Position ParisCentre = new Position { Longitude = 2.349927, Latitude = 48.853446 };
		protected static readonly Position Versailles = new Position { Longitude = 2.1204, Latitude = 48.8049 };

		protected CoreFixture()
		{
			new App();
			Mvx.RegisterSingleton<IUIService>(UI);
			Mvx.RegisterSingleton<ILocationService>(Location);
			Mvx.RegisterSingleton<ICloseApplication>(Closer);
			Mvx.RegisterSingleton<ISettingsManager>(SavedSettings);
			Mvx.RegisterSingleton<IMvxViewDispatcher>(Dispatcher);
		}

		// The app start shows the map, whose Start runs on until IsLoading drops.
		protected async Task<MainViewModel> StartMap(Position position)
		{
			// The position is set first so that it is in place when the map starts.
			Location.Position = position;
			Mvx.Resolve<IMvxAppStart>().Start();
			// The app start showed through LoadingDispatcher, so the map is the last shown view
			// model.
			var map = (MainViewModel)Dispatcher.Shown.Last();
			await WaitUntil(() => !map.IsLoading);
			return map;
		}

		protected static async Task WaitUntil(Func<bool> done)
		{
			// Polls every 20 ms. Once 30 seconds pass without done() turning true, Assert.True
			// fails the test with "timed out" instead of leaving it hanging.
			var watch = Stopwatch.StartNew();
			while (!done())
			{
				Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "timed out");
				await Task.Delay(20);
			}
		}

		protected static string[] Ids(MainViewModel map)
		{
			// Sorted by id so that comparisons do not depend on the order in which markers were
			// loaded.
			return map.PoISource.Select(p => p.Id).OrderBy(id => id).ToArray();
		}

		// Writes documents into the stand-in through the client, as an import would.
		protected static async Task Upsert(params object[] documents)
		{
			// Each call opens its own client on the configured endpoint and key. An upsert creates
			// the document or replaces the one with the same id, so repeated runs do not pile up
			// copies.
			using (var client = new DocumentClient(new Uri(Settings.DocumentDBEndPoint), Settings.DocumentDBAuthKey))
			{
				foreach (var document in documents)
					await client.UpsertDocumentAsync(UriFactory.CreateDocumentCollectionUri("jalsavexdb", "pois"), document);
			}
		}

		/// <summary>
		/// Field names match the stored unit documents. name_clear is the lower-cased name, and the
		/// type's display name comes from UATypeMapping, so type must have an entry in that
		/// mapping.
		/// </summary>
		protected static object Unit(string code, string name, int type, int evaluation, string postalCode = "00000")
		{
			return new
			{
				uaCode = code, name, name_clear = name.ToLowerInvariant(), postalCode, city = "Testville", city_clear = "testville",
				showOnMap = true, uaType = new { type, name = JalsaVexModel.UATypeMapping.Mapping[(JalsaVexModel.UAType)type].Name },
				activities = new[] { JalsaVexModel.UATypeMapping.Mapping[(JalsaVexModel.UAType)type].Name },
				evaluation = new { evaluation, evaluationName = "Note" }, auditedAt = "2026-10-01T10:00:00Z"
			};
		}

		/// <summary>
		/// location is GeoJSON, whose coordinates list longitude before latitude; the given units
		/// become the POI's inspectedUnits.
		/// </summary>
		protected static object Poi(string id, int type, double longitude, double latitude, params object[] units)
		{
			return new
			{
				id, showOnMap = true, inspectedUnits = units,
				uaType = new { type, name = JalsaVexModel.UATypeMapping.Mapping[(JalsaVexModel.UAType)type].Name },
				location = new { type = "Point", coordinates = new[] { longitude, latitude } }
			};
		}
	}
}
