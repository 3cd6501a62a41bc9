/*
 * Runs the device through the search, detail, menu and information screens and checks their
 * printed lines, list rows, opened intents and analytics hits. Search prefixes every run with
 * "back" and "tap buttonRecherche", so the search screen is screens[2] and the screen after the
 * i-th extra command is screens[i + 2]. View picks one view line by id and Names takes row names,
 * so assertions can compare whole lines or ordered lists. One test upserts 120 units into the
 * shared database to reach the result cap, and another reads the saved settings XML from its own
 * data folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using JalsaVex.Helpers;
using Microsoft.Azure.Documents.Client;
using Xunit;

namespace JalsaVex.Tests
{
	/// <summary>
	/// The search, detail and menu screens, run from the start on the device as a person uses them.
	/// Each run is a first start: its first command closes the tutorial.
	/// </summary>
	public class DeviceScreenTests
	{
		const string Paris = "--gps 48.8534,2.3499";
		static readonly string[] OpenSearch = { "back", "tap buttonRecherche" };

		static string[] Search(params string[] commands) => Device.Run(Paris, OpenSearch.Concat(commands).ToArray());

		/// <summary>
		/// Single fails the test if the id has no line, or more than one, on the screen. The
		/// trailing space stops an id from matching a longer id that starts with it.
		/// </summary>
		static string View(string screen, string id) => screen.Split('\n').Single(l => l.StartsWith("view: " + id + " "));

		/// <summary>
		/// Captures the first quoted text of each "row:" line, which is the unit's name, in list
		/// order.
		/// </summary>
		static string[] Names(string screen) => Regex.Matches(screen, "(?m)^row: \\d+ \\S+ \"([^\"]*)\"").Select(m => m.Groups[1].Value).ToArray();

		[Fact]
		public void SearchByAgreementListsItsUnit()
		{
			// screens[3] follows typing the agreement and screens[4] follows pressing enter in
			// that field.
			var screens = Search("type agrement 75.104.001", "enter agrement");
			Assert.Contains("list: RecyclerView 1 rows\nrow: 0 image=round_icon_butchery \"Boucherie Saint-Louis\" \"Boucherie-Charcuterie\" \"40 rue Saint-Louis-en-l'Île\" \"75004 Paris\"", screens[4]);
		}

		[Fact]
		public async Task SearchByNamePostalCodeAndCityIsSortedAndCutAtOneHundredWithItsWarning()
		{
			var type = new { type = 2, name = "Boulangerie-Pâtisserie" };
			// All 120 units sit in one POI, with lower-case name_clear and city_clear beside the
			// display forms. The zero-padded numbers make the name order run from Cutdevice 000 to
			// 119.
			var units = Enumerable.Range(0, 120).Select(i => new { uaCode = "CUTDEVICE" + i, name = "Cutdevice " + i.ToString("000"), name_clear = "cutdevice " + i.ToString("000"),
				postalCode = "00000", city = "Testville", city_clear = "testville", uaType = type, activities = new[] { type.name },
				evaluation = new { evaluation = 1, evaluationName = "Très satisfaisant" }, auditedAt = "2026-10-01T10:00:00Z" });
			using (var client = new DocumentClient(new Uri(Settings.DocumentDBEndPoint), Settings.DocumentDBAuthKey))
				await client.UpsertDocumentAsync(UriFactory.CreateDocumentCollectionUri("jalsavexdb", "pois"), new { id = "cutdevice-poi", showOnMap = true, uaType = type,
					inspectedUnits = units, location = new { type = "Point", coordinates = new[] { 150.0, -79.0 } } });

			// Between searches, a bare "type <field>" types empty text into the previous field.
			// The searches are then checked on screens[4] (name), [7] (postal code 75005), [10]
			// (city lyon) and [13] (lower-case name cutdevice).
			var screens = Search("type libelle au bon pain", "enter libelle", "type libelle", "type CP 75005", "enter CP",
				"type CP", "type ville lyon", "enter ville", "type ville", "type libelle cutdevice", "enter libelle");

			// The two rows for this name come ordered 69002 Lyon first, then 75010 Paris.
			Assert.Matches("row: 0 .*\"69002 Lyon\"\nrow: 1 .*\"75010 Paris\"", screens[4]);
			Assert.Equal(new[] { "Cantine Mouffetard", "Chocolaterie Notre-Dame", "Le Petit Pont" }, Names(screens[7]));
			Assert.Contains("list: RecyclerView 1 rows\nrow: 0 image=round_icon_bakery \"Au Bon Pain\" \"Boulangerie-Pâtisserie\" \"14 rue de la République\" \"69002 Lyon\"", screens[10]);
			// Of the 120 matches, only the first 100 by name are listed, and the over-100 alert
			// appears on that same screen.
			Assert.Equal(Enumerable.Range(0, 100).Select(i => "Cutdevice " + i.ToString("000")), Names(screens[13]));
			Assert.Contains("alert: title \"\" message \"Plus de 100 résultats trouvés. Veuillez affiner votre recherche.\" buttons [OK]", screens[13]);
		}

		[Fact]
		public void SearchWithNoResultShowsTheNoResultLayout()
		{
			var screen = Search("type libelle zzzz", "enter libelle")[4];
			// With no result, the total of controls is still shown but no list is printed.
			Assert.Contains("view: NoRes LinearLayout\nview: - TextView \"Aucun résultat ne correspond à votre recherche.\"", screen);
			Assert.Contains("view: nbTotal", screen);
			Assert.DoesNotContain("list:", screen);
		}

		[Fact]
		public void FocusingTheAgreementClearsTheOtherFieldsAndTheReverse()
		{
			// Tapping agrement empties libelle, CP and ville (screens[6]). Tapping ville after
			// typing an agreement empties agrement (screens[8]).
			var screens = Search("type libelle pain", "type CP 75004", "type ville Paris", "tap agrement", "type agrement 75.104.001", "tap ville");
			Assert.Equal("view: libelle EditText \"\"", View(screens[6], "libelle"));
			Assert.Equal("view: CP EditText \"\"", View(screens[6], "CP"));
			Assert.Equal("view: ville EditText \"\"", View(screens[6], "ville"));
			Assert.Equal("view: agrement EditText \"\"", View(screens[8], "agrement"));
		}

		[Fact]
		public void SearchScreenShowsItsHelpPageAndTheTotalSavedAtStart()
		{
			// The test uses its own folder, which Device.Run leaves in place, so the shared_prefs
			// file written during this run can be read afterwards.
			var data = Directory.CreateTempSubdirectory("jalsavex-device-").FullName;
			var screen = Device.Run(Paris + " --data " + data, OpenSearch)[2];
			// Android's shared preferences file holds the total as an int element named
			// NumberOfControls. The search label must show that same value.
			var saved = XElement.Load(Path.Combine(data, "shared_prefs", "JalsaVexSettings.xml")).Elements("int").Single(e => (string)e.Attribute("name") == "NumberOfControls");
			Assert.True((int)saved.Attribute("value") > 0);
			Assert.Equal("view: nbTotal TextView \"" + (string)saved.Attribute("value") + " contrôles présents dans la base de données\"", View(screen, "nbTotal"));
			Assert.Contains("web: webViewRecherche file:///android_asset/Content/textRechercheAndroid.html \"Comment rechercher un établissement ?", screen);
		}

		[Fact]
		public void DetailOfARecentControlOpensTheRouteOnceConfirmed()
		{
			// screens[5] is the detail screen opened by "item 0". Confirming the route alert
			// (screens[6]) opens an http maps URL with the coordinates, where the map pop-in
			// opened a geo URI instead.
			var screens = Search("type libelle comptoir", "enter libelle", "item 0", "tap Navigation", "ok");
			Assert.Contains("activity: FicheView", screens[5]);
			Assert.Contains("view: NamePoi TextView \"Comptoir de la Cité\"", screens[5]);
			Assert.Contains("view: CpVillePoi TextView \"75004 Paris\"", screens[5]);
			Assert.Contains("view: ActivitésPoi TextView \"Multi-activité | Chocolatier | Glacier\"", screens[5]);
			Assert.Contains("view: Yellow ImageView image=two", screens[5]);
			Assert.Contains("view: NoteText TextView \"Satisfaisant\"", screens[5]);
			Assert.Contains("view: DernierControl TextView \"Dernier Contrôle : 04/11/2026\"", screens[5]);
			Assert.Contains("view: Navigation ImageButton", screens[5]);
			Assert.Contains("alert: title \"Itinéraire vers ce lieu\"", screens[6]);
			Assert.Contains("opened: android.intent.action.VIEW http://maps.google.com/maps?daddr=+48.856,2.352", screens[7]);
		}

		[Fact]
		public void DetailOfAnOldControlIsMaskedAndACancelledRouteOpensNothing()
		{
			// For an old control, the date line reads "Contrôle dépassé". After "cancel",
			// screens[7] has neither the alert nor any opened intent.
			var screens = Search("type libelle glacier", "enter libelle", "item 0", "tap Navigation", "cancel");
			Assert.Contains("view: NamePoi TextView \"Glacier de l'Île\"", screens[5]);
			Assert.Contains("view: DernierControl TextView \"Contrôle dépassé\"", screens[5]);
			Assert.Contains("alert: title \"Itinéraire vers ce lieu\"", screens[6]);
			Assert.DoesNotContain("alert:", screens[7]);
			Assert.DoesNotContain("opened:", screens[7]);
		}

		[Fact]
		public void MenuOpensItsPagesAndCloses()
		{
			// The screens follow the menu's pages in order: the version (2), information (3), back
			// to the menu (4), the share chooser (5), the rating link (6), the terms (7), the menu
			// (8), the tutorial (9), the menu (10), then the map once the menu is closed (11).
			var screens = Device.Run(Paris, "back", "tap buttonMenu", "tap buttonInfos", "tap backInfos", "tap tvPartager", "tap buttonNoter",
				"tap tvCGU", "back", "tap buttonTuto", "back", "tap buttonMenuFermer");
			Assert.Contains("view: tvVersion TextView \"Version 1.0\"", screens[2]);
			Assert.Contains("web: webviewInfo file:///android_asset/Content/infos.html \"Bienvenue", screens[3]);
			Assert.Contains("hit: screen InformationsPage", screens[3]);
			Assert.Contains("activity: MenuView", screens[4]);
			Assert.Contains("opened: chooser \"Partager via\" android.intent.action.SEND text/plain \"Découvrez", screens[5]);
			Assert.Contains("hit: event App Shared / Button Shared Pressed", screens[5]);
			Assert.Contains("opened: android.intent.action.VIEW http://onelink.to/", screens[6]);
			Assert.Contains("web: webviewCGU file:///android_asset/Content/cgu.html \"1- DESCRIPTION", screens[7]);
			Assert.Contains("activity: MenuView", screens[8]);
			Assert.Contains("activity: ViewTutoFragment", screens[9]);
			Assert.Contains("activity: MenuView", screens[10]);
			Assert.Contains("activity: MainView", screens[11]);
		}

		[Fact]
		public void TabletInformationPageIsTheTabletOne()
		{
			// With --tablet, tapping tvInfos opens the information page in landscape, loaded from
			// infosTab.html.
			var screen = Device.Run(Paris + " --tablet", "back", "tap buttonMenu", "tap tvInfos")[3];
			Assert.Contains("activity: ViewInfos landscape", screen);
			Assert.Contains("web: webviewInfo file:///android_asset/Content/infosTab.html \"Bienvenue", screen);
			Assert.Contains("hit: screen InformationsPage", screen);
		}

		[Fact]
		public void ScreensSendTheirAnalyticsHits()
		{
			// Skip(1) drops the start screen, and the hits from all later screens are joined in
			// order. The result must equal this list exactly, so the detail page, its Back and the
			// menu itself send no hit.
			var screens = Search("type agrement 75.104.001", "enter agrement", "item 0", "tap Navigation", "ok", "tap Back", "back",
				"tap buttonMenu", "tap buttonInfos", "tap backInfos", "tap tvPartager", "tap buttonTuto");
			Assert.Equal(new[] { "screen SearchPage", "event Search Agreement / Enter pressed", "event Route Searched / Button Route Pressed",
				"screen InformationsPage", "event App Shared / Button Shared Pressed", "screen TutorialPage" },
				screens.Skip(1).SelectMany(s => s.Split('\n')).Where(l => l.StartsWith("hit: ")).Select(l => l.Substring(5)));
		}

		[Fact]
		public void SearchChecksNetworkEmptyFieldsAndPartialPostalCode()
		{
			// Entering empty libelle or agrement (screens[3] and [4]) shows HideLayoutF with no
			// hit or toast. A partial postal code gives a toast (screens[6]). With the network
			// off, a valid search shows the connection toast and sends no hit (screens[9]).
			var screens = Search("enter libelle", "enter agrement", "type CP 750", "enter CP", "network off", "type libelle pain", "enter libelle");
			foreach (var screen in screens.Skip(3).Take(2))
			{
				Assert.Contains("view: HideLayoutF", screen);
				Assert.DoesNotContain("hit:", screen);
				Assert.DoesNotContain("toast:", screen);
			}
			Assert.Contains("toast: Veuillez saisir le code postal complet", screens[6]);
			Assert.Contains("toast: Veuillez vérifier votre connexion.", screens[9]);
			Assert.DoesNotContain("hit:", screens[9]);
		}
	}
}
