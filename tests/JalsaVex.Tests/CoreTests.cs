/*
 * Drives the core end to end through the fixture. Each test starts the map from a chosen position,
 * then works its commands and checks the markers, search results, pop-ups and closings that come
 * back. Marker and search expectations rest on the documents in the configured pois collection.
 * Some tests add their own documents with Upsert, placed far from Paris and Versailles. Async
 * commands are awaited through ExecuteAsync, because the stub's Execute returns before the task
 * ends; commands started with Execute are followed by WaitUntil on IsLoading.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using JalsaVex.DesignModels;
using JalsaVex.Helpers;
using JalsaVex.Services;
using JalsaVex.ViewModels;
using JalsaVexModel;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;
using Xunit;

namespace JalsaVex.Tests
{
	/// <summary>
	/// Joins the non-parallel collection, because every test rewrites the static Mvx registrations.
	/// </summary>
	[Collection("core")]
	public class CoreTests : CoreFixture
	{
		/// <summary>
		/// Ids expected around the default centre at the default 10000 radius, already sorted the
		/// way Ids returns them.
		/// </summary>
		static readonly string[] AroundParisCentre = { "poi-01", "poi-02", "poi-03", "poi-04", "poi-05", "poi-06", "poi-08", "poi-09" };

		SearchViewModel OpenSearch(MainViewModel map)
		{
			// The false argument opens the search screen, which becomes the last shown view model.
			map.SearchOrRouteCommand.Execute(false);
			var search = (SearchViewModel)Dispatcher.Shown.Last();
			// Cts gets a 120 second limit and IsSearching is set by hand. The search commands
			// clear IsSearching when they finish, so a test that searches again sets it first.
			search.Cts = new CancellationTokenSource(TimeSpan.FromSeconds(120));
			search.IsSearching = true;
			return search;
		}

		static void Filter(MainViewModel map, params UAType[] types)
		{
			// Selects exactly the given types and clears every other filter, rating filters such
			// as NoteA included, then applies the result.
			foreach (var filter in map.FilterViewModel.Filters)
				filter.IsSelected = types.Contains(filter.Type);
			map.FilterViewModel.FilterCommand.Execute(null);
		}

		[Fact]
		public async Task StartLoadsMarkersAroundThePositionAndSavesTheControls()
		{
			var map = await StartMap(Versailles);

			Assert.Same(Versailles, map.MapCenter);
			Assert.Equal(new[] { "poi-19", "poi-20" }, Ids(map));
			// Only a lower bound is checked for the saved control count.
			Assert.True(SavedSettings.Controls >= 25);
			// MemorySettings starts with FirstStart true, so the first-start tutorial flag is
			// expected to be on.
			Assert.True(map.FirstTuto);
			Assert.Empty(UI.PopUps.Concat(UI.Warnings).Concat(UI.Connection));
		}

		[Fact]
		public async Task StartWithoutPositionUsesTheDefaultCentreAndAsksForThePosition()
		{
			// A null position makes the map fall back to the ParisCentre coordinates and show one
			// pop-up about the position.
			var map = await StartMap(null);

			Assert.Equal(48.853446, map.MapCenter.Latitude);
			Assert.Equal(2.349927, map.MapCenter.Longitude);
			Assert.Equal(AroundParisCentre, Ids(map));
			Assert.Contains("position", UI.PopUps.Single());
		}

		[Fact]
		public async Task FilterChangeFromTheAndroidDialogShowsOnlyWhatPasses()
		{
			var map = await StartMap(null);
			// A new collection over the same FilterItem objects, so setting IsSelected here also
			// changes the map's own filters before the Android command applies them.
			var filters = new ObservableCollection<FilterItem>(map.FilterViewModel.Filters);
			filters.Single(f => f.Type == UAType.Restaurant).IsSelected = true;

			map.FilterViewModel.DroidUpdateFilterCommand.Execute(filters);

			Assert.Equal(new[] { "poi-02", "poi-05" }, Ids(map));
			// With a filter selected, the toggle text offers to deselect everything.
			Assert.Equal("TOUT DESELECTIONNER", map.FilterViewModel.SelectionText);
			// With Supermarket alone, no marker passes, and the empty result raises exactly one
			// warning.
			Filter(map, UAType.Supermarket);
			Assert.Empty(map.PoISource);
			Assert.Equal("Aucun établissement ne correspond à votre recherche.", UI.Warnings.Single());
		}

		[Fact]
		public async Task SearchAroundLoadsMarkersAroundTheMapCentre()
		{
			var map = await StartMap(Versailles);
			// Only the map moves, not the phone, so the new markers must come from MapCenter and
			// not from the location service.
			map.MapCenter = ParisCentre;

			// Execute returns before the load ends, hence the wait on IsLoading.
			map.SearchAroundCommand.Execute(null);
			await WaitUntil(() => !map.IsLoading);

			Assert.Equal(AroundParisCentre, Ids(map));
			Assert.True(map.IsSearchAround);
			Assert.Equal(ParisCentre.Longitude, map.SearchAroundPosition.Longitude);
		}

		[Fact]
		public async Task RecentreMovesTheMapBackToThePhone()
		{
			var map = await StartMap(null);
			// Only the phone moves. ReCenter must read the new position, centre on it at zoom 15
			// and reload the markers.
			Location.Position = Versailles;

			await ((MvxAsyncCommand)map.ReCenterCommand).ExecuteAsync();

			Assert.Same(Versailles, map.MapCenter);
			Assert.Equal(15, map.Zoom);
			Assert.Equal(new[] { "poi-19", "poi-20" }, Ids(map));
		}

		[Fact]
		public async Task SearchByAgreementListsTheUnit()
		{
			var search = OpenSearch(await StartMap(null));
			search.Agreement = "75.104.001";

			await ((MvxAsyncCommand)search.SearchAgreementCommand).ExecuteAsync();

			Assert.Equal("Boucherie Saint-Louis", search.SearchResults.Single().Name);
			// All three flags are checked together: the search is done, it found something, and it
			// is no longer searching.
			Assert.True(search.SearchDone && search.GotResults && !search.IsSearching);
		}

		[Fact]
		public async Task SearchByNameZipCityIsSortedAndMayBeEmpty()
		{
			var search = OpenSearch(await StartMap(null));
			// Upper case with an accent still matches, and the results come back sorted by name.
			search.Name = "CITÉ";
			await ((MvxAsyncCommand)search.SearchWithInfosCommand).ExecuteAsync();
			Assert.Equal(new[] { "Comptoir de la Cité", "Fromagerie de la Cité", "Poissonnerie de la Cité", "Primeur de la Cité", "Traiteur de la Cité" },
				search.SearchResults.Select(u => u.Name));

			// Name stays set for the following searches; the two matches come back in this postal
			// code order.
			search.Name = "au bon pain";
			search.IsSearching = true;
			await ((MvxAsyncCommand)search.SearchWithInfosCommand).ExecuteAsync();
			Assert.Equal(new[] { "69002", "75010" }, search.SearchResults.Select(u => u.PostalCode));

			// Adding zip and city narrows the same name down to one unit.
			search.Zip = "75010";
			search.City = "paris";
			search.IsSearching = true;
			await ((MvxAsyncCommand)search.SearchWithInfosCommand).ExecuteAsync();
			Assert.Equal("75010", search.SearchResults.Single().PostalCode);

			// Zip 69002 with city paris matches nothing. SearchResults is emptied rather than
			// keeping the previous hit, SearchDone turns true and GotResults stays false.
			search.Zip = "69002";
			search.IsSearching = true;
			await ((MvxAsyncCommand)search.SearchWithInfosCommand).ExecuteAsync();
			Assert.Empty(search.SearchResults);
			Assert.True(search.SearchDone && !search.GotResults);
		}

		[Fact]
		public async Task SearchByNameIsCutAtOneHundredWithAWarning()
		{
			// One POI holding 120 units. The three-digit names make text order equal numeric
			// order, so the first 100 end at Cutcheck 099.
			await Upsert(Poi("cutcheck-poi", 2, 150, -80, Enumerable.Range(0, 120)
				.Select(i => Unit("CUTCHECK" + i, "Cutcheck " + i.ToString("000"), 2, 1)).ToArray()));
			var search = OpenSearch(await StartMap(null));
			search.Name = "cutcheck";

			await ((MvxAsyncCommand)search.SearchWithInfosCommand).ExecuteAsync();

			// Only the first 100 are kept, GotTooManyElements is set and exactly one warning is
			// shown.
			Assert.Equal(100, search.SearchResults.Count);
			Assert.Equal("Cutcheck 099", search.SearchResults.Last().Name);
			Assert.True(search.GotTooManyElements);
			Assert.Equal("Plus de 100 résultats trouvés. Veuillez affiner votre recherche.", UI.Warnings.Single());
		}

		[Fact]
		public async Task SummaryCommandReachesSummaryInit()
		{
			var search = OpenSearch(await StartMap(null));
			search.Agreement = "75.104.001";
			await ((MvxAsyncCommand)search.SearchAgreementCommand).ExecuteAsync();

			// The unit is handed over as JSON made by the registered converter.
			search.SummaryCommand.Execute(Mvx.Resolve<IMvxJsonConverter>().SerializeObject(search.SearchResults.Single()));

			// LoadingDispatcher ran Init synchronously, so the summary already holds the unit's
			// name, evaluation and agreement code.
			var summary = (SummaryViewModel)Dispatcher.Shown.Last();
			Assert.Equal("Boucherie Saint-Louis", summary.Activity.Name);
			Assert.Equal(EvaluationType.ToImprove, summary.Activity.Evaluation.Type);
			Assert.Equal("75.104.001", summary.Agreement);
		}

		[Fact]
		public async Task TutorialAndGuideScreensOpenAndClose()
		{
			var map = await StartMap(null);
			map.TutorialCommand.Execute(null);
			var tutorial = (TutorialViewModel)Dispatcher.Shown.Last();
			Assert.Equal(new[] { "BIENVENUE SUR", "LE DETAIL D'UN ETABLISSEMENT", "LES FILTRES", "LE REGLAGE DU RAYON", "LA RECHERCHE" },
				tutorial.Texts.Select(t => t.Text));
			// Back on the tutorial closes it through the dispatcher, which records it in Closed.
			tutorial.BackCommand.Execute(null);

			// The guide is built directly rather than shown, yet its Back still closes it; Closed
			// must list both, in this order.
			var guide = (GuideUtilisationViewModel)Mvx.IocConstruct(typeof(GuideUtilisationViewModel));
			guide.BackCommand.Execute(null);

			Assert.Equal(new IMvxViewModel[] { tutorial, guide }, Dispatcher.Closed);
		}

		/// <summary>
		/// A spot far from Paris and Versailles. The four rule POIs lie within 0.001 degrees of it,
		/// and they are the only markers expected there.
		/// </summary>
		static readonly Position RuleSpot = new Position { Longitude = -30, Latitude = 40 };

		/// <summary>
		/// Units: RULE1 is a restaurant rated 1, RULE2 a bakery rated 4, RULE3 a bakery rated 1
		/// sharing rule-p3 with RULE4, a butcher rated 3, and RULE5 a fishmonger rated 2.
		/// </summary>
		async Task<MainViewModel> StartOnRuleSpot()
		{
			// P3 holds a bakery and a butcher: its icon depends on the filters.
			await Upsert(Poi("rule-p1", 10, -30, 40, Unit("RULE1", "Rulecheck restaurant", 10, 1)),
				Poi("rule-p2", 2, -30.001, 40, Unit("RULE2", "Rulecheck bakery", 2, 4)),
				Poi("rule-p3", 13, -30, 40.001, Unit("RULE3", "Rulecheck mixed bakery", 2, 1), Unit("RULE4", "Rulecheck mixed butcher", 3, 3)),
				Poi("rule-p4", 4, -30.001, 40.001, Unit("RULE5", "Rulecheck fishmonger", 4, 2)));
			return await StartMap(RuleSpot);
		}

		static UAType Icon(MainViewModel map, string id)
		{
			// DisplayAs is the type whose icon the marker shows under the current filters.
			return map.PoISource.Single(p => p.Id == id).DisplayAs.Type;
		}

		[Fact]
		public async Task FilterSavedPoiKeepsActivitiesRatingsOrBothAndChangesIcons()
		{
			var map = await StartOnRuleSpot();
			Assert.Equal(new[] { "rule-p1", "rule-p2", "rule-p3", "rule-p4" }, Ids(map));
			// Unfiltered, the mixed POI shows its own multi-activity type.
			Assert.Equal("Multi activité", map.PoISource.Single(p => p.Id == "rule-p3").DisplayAs.Name);

			// Bakery keeps the POIs with a bakery unit. rule-p3 takes the bakery icon because only
			// that unit of it passes.
			Filter(map, UAType.Bakery);
			Assert.Equal(new[] { "rule-p2", "rule-p3" }, Ids(map));
			Assert.Equal(UAType.Bakery, Icon(map, "rule-p3"));

			// NoteA keeps rule-p1 and rule-p3, whose units RULE1 and RULE3 are rated 1. Under a
			// rating filter alone, rule-p3 keeps the Various icon, although only its bakery unit
			// passes.
			Filter(map, UAType.NoteA);
			Assert.Equal(new[] { "rule-p1", "rule-p3" }, Ids(map));
			Assert.Equal(UAType.Restaurant, Icon(map, "rule-p1"));
			Assert.Equal(UAType.Various, Icon(map, "rule-p3"));

			// Only rule-p2 stays. rule-p3 has a bakery too, but that unit is rated 1, so a POI
			// needs one unit that passes both the activity and the rating.
			Filter(map, UAType.Bakery, UAType.NoteD);
			Assert.Equal(new[] { "rule-p2" }, Ids(map));
		}

		[Fact]
		public async Task PopInShowsTheUnitsThatPassTheFilters()
		{
			var map = await StartOnRuleSpot();
			Filter(map, UAType.Butchery);

			// Selecting the marker fills the pop-in with the units that pass: only the butcher
			// RULE4, already selected. The marker keeps the butcher icon.
			map.SelectedPoI = map.PoISource.Single(p => p.Id == "rule-p3");

			var unit = map.PopInViewModel.Sources.Single();
			Assert.Equal("RULE4", unit.UACode);
			Assert.True(unit.IsSelected);
			Assert.Equal(UAType.Butchery, Icon(map, "rule-p3"));
		}

		[Fact]
		public async Task InsideTheParisBoxTheRadiusIsOneKilometre()
		{
			// A saved radius of 5 km, which the Paris box overrides with 1 km.
			SavedSettings.Radius = 5000;
			var map = await StartMap(Versailles);

			// The box starts at longitude 2.23.
			map.MapCenter = new Position { Longitude = 2.2301, Latitude = 48.848 };
			map.SearchAroundCommand.Execute(null);
			await WaitUntil(() => !map.IsLoading);
			// Inside the box, only poi-20 lies within 1 km.
			Assert.Equal(new[] { "poi-20" }, Ids(map));

			// Just west of the box edge, the saved 5 km applies again and poi-16 comes back.
			map.MapCenter = new Position { Longitude = 2.2299, Latitude = 48.848 };
			map.SearchAroundCommand.Execute(null);
			await WaitUntil(() => !map.IsLoading);
			Assert.Equal(new[] { "poi-16", "poi-20" }, Ids(map));
		}

		[Fact]
		public async Task BackClosesOverlaysThenTheSearchStateThenTheApp()
		{
			var map = await StartMap(null);
			// Opens the menu, filter and range overlays, plus the pop-in, before pressing Back.
			map.MenuCommand.Execute(null);
			map.FilterCommand.Execute(null);
			map.RangeCommand.Execute(null);
			map.PopInViewModel.IsDisplayed = true;

			// A single Back closes all of them at once and also clears the first-start tutorial
			// flag.
			map.BackCommand.Execute(null);
			Assert.False(map.MenuViewModel.IsMenuOpen || map.FilterViewModel.IsFilterOpen || map.RangeViewModel.IsRangeOpen
				|| map.PopInViewModel.IsDisplayed || map.FirstTuto);

			// An open search with IsGoBack set, whose IsSearchGoBack state the next Back clears.
			OpenSearch(map).IsGoBack = true;
			map.BackCommand.Execute(null);
			Assert.False(map.IsSearchGoBack);
			// The Back after that leaves the app open; only the following one calls
			// closeApplication.
			map.BackCommand.Execute(null);
			Assert.Equal(0, Closer.Calls);
			map.BackCommand.Execute(null);
			Assert.Equal(1, Closer.Calls);
		}

		[Fact]
		public async Task DatabaseDownShowsTheConnectionPopUp()
		{
			// Nothing is expected to answer on port 1 of localhost, so every query fails.
			// Registering the service under both interfaces replaces any earlier registration,
			// because Mvx keeps the last one per type.
			var down = new DocumentDBPoiService("https://localhost:1/", Settings.DocumentDBAuthKey, "jalsavexdb", "pois");
			Mvx.RegisterSingleton<IPoiService>(down);
			Mvx.RegisterSingleton<ISearchPoiService>(down);

			var map = await StartMap(Versailles);
			// The start still finishes, shows one connection pop-up and saves no control count.
			Assert.StartsWith("Cette application a besoin d'accéder à votre connexion internet", UI.Connection.Single());
			Assert.Equal(0, SavedSettings.Controls);

			var search = OpenSearch(map);
			search.Agreement = "75.104.001";
			await ((MvxAsyncCommand)search.SearchAgreementCommand).ExecuteAsync();
			// A failing search shows a warning rather than the connection pop-up.
			Assert.StartsWith("Erreur de connexion", UI.Warnings.Single());
		}

		[Fact]
		public void OldControlsAreMaskedAfterOneYear()
		{
			// Built from today's date, so the one-year boundary moves with the run: exactly a year
			// back is kept, and one day more is masked.
			var yearAgo = DateTime.Today.AddYears(-1);
			var recent = "Dernier contrôle : " + yearAgo.ToString("dd/MM/yyyy");
			Assert.Equal(recent, OldControls.MaskOldControl(recent));
			Assert.Equal("Contrôle dépassé", OldControls.MaskOldControl("Dernier contrôle : " + yearAgo.AddDays(-1).ToString("dd/MM/yyyy")));
		}

		[Fact]
		public void SummaryActivityFlattensIntoStringPairs()
		{
			var unit = new UnitOfActivity
			{
				Name = "Le Café", UACode = "UA1", AuditedAt = new DateTimeOffset(2016, 3, 5, 0, 0, 0, TimeSpan.Zero),
				Activities = new[] { "Restaurant", "Traiteur", "Restaurant" },
				Evaluation = new Evaluation { Type = EvaluationType.Good, Name = "Satisfaisant" }
			};
			// Nested values get dotted keys and lists get indexed keys. The repeated Restaurant
			// keeps its position, and AuditedAt comes out day first.
			var dict = new Business.SummaryActivity(unit, null, "cafe", null, null).ToSimplePropertyDictionary();
			Assert.Equal("05/03/2016", dict["AuditedAt"]);
			Assert.Equal("Good", dict["Evaluation.Type"]);
			Assert.Equal("Traiteur", dict["Activities[1]"]);
			Assert.Equal("Restaurant", dict["Activities[2]"]);
			Assert.Equal("Le Café", dict["Name"]);
		}
	}
}
