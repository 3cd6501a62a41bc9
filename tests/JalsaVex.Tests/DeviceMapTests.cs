/*
 * Drives the device program through Device.Run with scripted commands and checks the map screen's
 * printed lines: markers around a GPS position, the default centre without one, marker pop-ins and
 * routes, filters, the search radius, panning and recentring, back navigation, the first-start
 * tutorial, and text cutting in the pop-in. Screen s[i] is the output after the i-th command, so a
 * first "back" closes the tutorial and s[1] is the bare map. Tests that pass their own --data
 * folder reuse it across runs, which is how saved settings and the first-start flag are checked.
 * Some tests upsert documents into the shared database, so the total of controls is only checked
 * as a lower bound.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using JalsaVex.Helpers;
using Microsoft.Azure.Documents.Client;
using Xunit;

namespace JalsaVex.Tests
{
	// The map screen runs from the start on the device, as a person uses the app. A fresh data folder
	// is a first start: the tutorial comes over the map, and "back" closes it.
	public class DeviceMapTests
	{
		/// <summary>
		/// Latitude then longitude of central Paris. The first test expects the map camera to open
		/// exactly here.
		/// </summary>
		const string Paris = "--gps 48.8534,2.3499";

		/// <summary>
		/// Counts the lines that start with "marker: ". Each such line is one marker shown on the
		/// map.
		/// </summary>
		static int Markers(string screen) => screen.Split('\n').Count(l => l.StartsWith("marker: "));

		[Fact]
		public void StartInParisShowsTheMarkersAroundAndSavesTheTotalOfControls()
		{
			// s[1] follows "back", with the tutorial closed and the map shown. s[2] follows
			// opening the search screen, where the saved total of controls is printed.
			var s = Device.Run(Paris, "back", "tap buttonRecherche");
			Assert.Contains("map: map camera 48.8534,2.3499 zoom 15", s[1]);
			Assert.Contains("\"Boulangerie du Parvis\" 48.854,2.348 icon=pin_bakery", s[1]);
			Assert.Contains("\"Poissonnerie de la Cité\" 48.856,2.352 icon=pin_various", s[1]);
			// These two sample units must be absent from the markers shown around this start
			// position.
			Assert.DoesNotContain("Épicerie Saint-Merri", s[1]);
			Assert.DoesNotContain("Le Bistrot d'Auteuil", s[1]);
			// The sample data's 25 units, and those other tests add.
			Assert.True(int.Parse(Regex.Match(s[2], "nbTotal TextView \"(\\d+) contrôles présents dans la base de données\"").Groups[1].Value) >= 25);
		}

		[Fact]
		public void StartWithoutPositionShowsThePositionPopUpAndTheDefaultCentre()
		{
			// There is no --gps option, so the start asks for the position. s[1] shows that
			// pop-up, and after "ok" s[2] leaves the map on the default centre with eight sample
			// markers.
			var s = Device.Run("", "back", "ok");
			Assert.Contains("message \"Cette application a besoin d'accéder à votre position.", s[1]);
			Assert.Contains("map: map camera 48.853446,2.349927 zoom 15", s[2]);
			Assert.Equal(8, Markers(s[2]));
			Assert.Contains("\"Épicerie du Marais\"", s[2]);
		}

		[Fact]
		public void MarkerShowsItsBalloonAndPopInPagesAndItsRouteOpensAGeoAddress()
		{
			// s[1] lists marker 3 by name. "marker 3" opens its pop-in pager on page 0 of 4
			// (s[2]), and "swipe 1" moves to page 1 (s[3]). Tapping navigation raises the route
			// alert (s[4]), and "ok" opens a geo URI with the marker's coordinates (s[5]). "back"
			// returns to the map with the balloon still open (s[6]).
			var s = Device.Run(Paris, "back", "marker 3", "swipe 1", "tap navigation", "ok", "back");
			Assert.Contains("marker: 3 \"Poissonnerie de la Cité\"", s[1]);
			Assert.Contains("pager: viewPager page 0 of 4", s[2]);
			Assert.Contains("view: unitOfActivityName TextView \"\\nPoissonnerie de la Cité\"", s[2]);
			Assert.Contains("view: appreciationDate TextView \"Dernier Contrôle : 02/11/2026\"", s[2]);
			Assert.Contains("pager: viewPager page 1 of 4", s[3]);
			Assert.Contains("\"\\nFromagerie de la Cité\"", s[3]);
			Assert.Contains("alert: title \"Itinéraire vers ce lieu\"", s[4]);
			Assert.Contains("opened: android.intent.action.VIEW geo:0,0?q=48.856,2.352", s[5]);
			Assert.Contains("activity: MainView", s[6]);
			Assert.Contains("balloon: \"Poissonnerie de la Cité\"", s[6]);
		}

		[Fact]
		public void FiltersKeepAnActivityOrARatingSelectAllAndWarnWithoutResult()
		{
			// s[4] is the map after filtering on bakeries only. s[8] is the map after swapping
			// bakeries for rating D. The first check_uncheck clears every box and relabels the
			// button (s[10]). The second checks them all (s[11]). The third clears them again, so
			// Glacier plus rating D gives the no-result message (s[15]).
			var s = Device.Run(Paris, "back", "tap buttonFiltre", "tap checkBoxBoulangerie", "tap filtreButton",
				"tap buttonFiltre", "tap checkBoxBoulangerie", "tap checkBoxNoteD", "tap filtreButton",
				"tap buttonFiltre", "tap check_uncheck", "tap check_uncheck", "tap check_uncheck", "tap checkBoxGlacier", "tap checkBoxNoteD", "tap filtreButton");
			Assert.Equal(2, Markers(s[4]));
			Assert.Contains("\"Au Bon Pain\" 48.87,2.38 icon=pin_bakery", s[4]);
			Assert.Equal(3, Markers(s[8]));
			Assert.Contains("\"Café des Arts\"", s[8]);
			Assert.Contains("view: check_uncheck TextView \"TOUT SELECTIONNER\"", s[10]);
			Assert.DoesNotContain(" checked", s[10]);
			Assert.Contains("view: check_uncheck TextView \"TOUT DESELECTIONNER\"", s[11]);
			Assert.DoesNotContain("unchecked", s[11]);
			Assert.Contains("message \"Aucun établissement ne correspond à votre recherche.\"", s[15]);
		}

		[Fact]
		public void RadiusConfirmSavesItAndUndoKeepsIt()
		{
			// This run keeps its own data folder, so the radius saved here is read again by the
			// second Run below. When --data is given, Device.Run does not delete the folder.
			var data = " --data " + Directory.CreateTempSubdirectory("jalsavex-device-").FullName;
			// s[2] shows 5 km checked when the dialog first opens. Picking radioButton2 and
			// confirming with RayonButtonVue closes the dialog and adds the Saint-Cloud unit
			// (s[4]). Reopening shows 20 km (s[5]). Picking radioButton3 and then undoTextView
			// still leaves 20 km when reopened (s[8]).
			var s = Device.Run(Paris + data, "back", "tap buttonRayon", "tap radioButton2", "tap RayonButtonVue",
				"tap buttonRayon", "tap radioButton3", "tap undoTextView", "tap buttonRayon");
			Assert.Contains("view: radioButton0 RadioButton \"5 km\" checked", s[2]);
			Assert.Contains("\"Boucherie de Saint-Cloud\"", s[4]);
			Assert.DoesNotContain("dialog:", s[4]);
			Assert.Contains("view: radioButton2 RadioButton \"20 km\" checked", s[5]);
			Assert.Contains("view: radioButton2 RadioButton \"20 km\" checked", s[8]);
			// No commands are sent. The first run already closed the tutorial, so next[0] is the
			// map, read with the saved radius.
			var next = Device.Run(Paris + data);
			Assert.Contains("\"Boucherie de Saint-Cloud\"", next[0]);
		}

		[Fact]
		public void PanThenSearchHereUsesTheParisRadiusInsideTheBoxAndTheSavedOneOutside()
		{
			// Before panning, the search-here button is hidden (s[1]). After a pan it appears
			// (s[2]). Tapping it searches around the new centre and hides the button again (s[3]).
			// The second pan is to a point farther west, and searching there finds the Saint-Cloud
			// unit (s[5]).
			var s = Device.Run(Paris, "back", "pan 48.886 2.34", "tap buttonRechercheIci", "pan 48.844 2.19", "tap buttonRechercheIci");
			Assert.DoesNotContain("view: buttonRechercheIci", s[1]);
			Assert.Contains("view: buttonRechercheIci Button \"RECHERCHER DANS CETTE ZONE\"", s[2]);
			Assert.Equal(1, Markers(s[3]));
			Assert.Contains("\"Atelier des Abbesses\"", s[3]);
			Assert.DoesNotContain("view: buttonRechercheIci", s[3]);
			Assert.Contains("map: map camera 48.844,2.19 zoom 15", s[4]);
			Assert.Equal(1, Markers(s[5]));
			Assert.Contains("\"Boucherie de Saint-Cloud\"", s[5]);
		}

		[Fact]
		public void RecentreMovesTheMapBackToThePhonesPosition()
		{
			// The "gps" command moves the phone after the map was panned away. Recentring then
			// goes to this new position 48.886,2.34, not the start one, and shows the markers
			// around it.
			var s = Device.Run(Paris, "back", "pan 48.844 2.19", "gps 48.886 2.34", "tap buttonRecentrer");
			Assert.Contains("map: map camera 48.886,2.34 zoom 15", s[4]);
			Assert.Equal(1, Markers(s[4]));
			Assert.Contains("\"Atelier des Abbesses\"", s[4]);
		}

		[Fact]
		public void BackClosesWhatIsOpenInTurnThenTheApp()
		{
			// The first Run uses up the first start, so in the second Run s[0] is already the map.
			var data = " --data " + Directory.CreateTempSubdirectory("jalsavex-device-").FullName;
			Device.Run(Paris + data);
			// Each "back" closes the top item in turn: the menu (s[2]), the marker dialog (s[4])
			// and the filter dialog (s[6]). With nothing left open, the last "back" closes the
			// app, and s[7] shows "activity: none".
			var s = Device.Run(Paris + data, "tap buttonMenu", "back", "marker 0", "back", "tap buttonFiltre", "back", "back");
			Assert.Contains("activity: MenuView", s[1]);
			Assert.Contains("activity: MainView", s[2]);
			Assert.Contains("activity: PoiCustomDialogFragment", s[3]);
			Assert.Contains("activity: MainView", s[4]);
			Assert.Contains("dialog: FiltreFragment", s[5]);
			Assert.Contains("activity: MainView", s[6]);
			Assert.DoesNotContain("dialog:", s[6]);
			Assert.Contains("activity: none", s[7]);
		}

		[Fact]
		public void TheTutorialShowsOnTheFirstStartOnly()
		{
			// Both runs share one folder. The first run is the first start and shows the tutorial;
			// the second opens on the map.
			var data = " --data " + Directory.CreateTempSubdirectory("jalsavex-device-").FullName;
			Assert.Contains("activity: ViewTutoFragment", Device.Run(Paris + data)[0]);
			Assert.Contains("activity: MainView", Device.Run(Paris + data)[0]);
		}

		[Fact]
		public void EachFilterCheckBoxTogglesItsOwnFilter()
		{
			// Each checkbox id is paired with a text expected on the map when only that box is
			// checked. For the primeur box, the text is the marker icon instead of a name.
			var boxes = new[]
			{
				("checkBoxRestaurant", "Le Petit Pont"), ("checkBoxRestauration", "Cantine Mouffetard"),
				("checkBoxTraiteur", "Traiteur Rambuteau"), ("checkBoxCharcuterieTraiteur", "Boucherie Saint-Louis"),
				("checkBoxChocolatier", "Chocolaterie Notre-Dame"), ("checkBoxGlacier", "Glacier de l'Île"),
				("checkBoxBoulangerie", "Au Bon Pain"), ("checkBoxFromageriePremier", "Fromagerie des Ternes"),
				("checkBoxAlimentationDetail", "Épicerie du Marais"), ("checkBoxMagasinPrimeur", "icon=pin_primeur"),
				("checkBox_Supermarche", "Supermarché Bastille"), ("checkBox_Poissonerie", "Poissonnerie des Batignolles"),
				("checkBoxNoteA", "Cantine Mouffetard"), ("checkBoxNoteB", "Atelier des Abbesses"),
				("checkBoxNoteC", "Supermarché Bastille"), ("checkBoxNoteD", "Café des Arts"),
			};
			var commands = new List<string> { "back", "tap buttonFiltre" };
			var applied = new List<int>();
			// For i = 0 the commands are back, tap buttonFiltre, tap checkBoxRestaurant, tap
			// filtreButton and tap buttonFiltre, so applied[0] = 4, the screen after applying.
			// Each later round first untaps the previous box, so exactly one box is checked; for
			// example, applied[1] = 8.
			for (var i = 0; i < boxes.Length; i++)
			{
				if (i > 0)
					commands.Add("tap " + boxes[i - 1].Item1);
				commands.AddRange(new[] { "tap " + boxes[i].Item1, "tap filtreButton", "tap buttonFiltre" });
				applied.Add(commands.Count - 1);
			}
			var s = Device.Run(Paris, commands.ToArray());
			for (var i = 0; i < boxes.Length; i++)
			{
				Assert.Contains(boxes[i].Item2, s[applied[i]]);
				// applied[i] + 1 is the reopened filter dialog. Exactly one line there may end in
				// " checked", and it must belong to box i.
				var checkedBoxes = s[applied[i] + 1].Split('\n').Where(l => l.EndsWith(" checked"));
				Assert.StartsWith("view: " + boxes[i].Item1 + " ", Assert.Single(checkedBoxes));
			}
		}

		[Fact]
		public async Task PopInPageTextsAreCutByFormat40Format50AndFormat60()
		{
			// The unit's name, type name, address, and postal code with city are all long enough
			// to be cut in the pop-in.
			var type = new { type = 10, name = "Restaurant, restauration collective, boulangerie-pâtisserie et traiteur" };
			var unit = new { uaCode = "FORMATDEVICE", name = "Ferme-auberge, boulangerie et pâtisserie du lac du Der", showOnMap = true, uaType = type,
				address = "Route départementale 57, lieu-dit les Grandes Côtes", postalCode = "51290", city = "Saint-Rémy-en-Bouzemont-Saint-Genest-et-Isson",
				activities = new[] { "Restaurant" }, evaluation = new { evaluation = 2, evaluationName = "Satisfaisant" }, auditedAt = "2026-10-01T10:00:00Z" };
			// GeoJSON coordinates are longitude then latitude, so this POI sits at the position
			// given below as --gps -60,-120.
			using (var client = new DocumentClient(new Uri(Settings.DocumentDBEndPoint), Settings.DocumentDBAuthKey))
				await client.UpsertDocumentAsync(UriFactory.CreateDocumentCollectionUri("jalsavexdb", "pois"), new { id = "formatdevice-poi", showOnMap = true, uaType = type,
					inspectedUnits = new[] { unit }, location = new { type = "Point", coordinates = new[] { -120.0, -60.0 } } });

			var s = Device.Run("--gps -60,-120", "back", "marker 0");
			// The kept text plus "..." comes to 50 characters for the name (47 + 3) and 60 for the
			// type (57 + 3). The address and the postal code joined to the city by a space each
			// come to 40 (37 + 3).
			Assert.Contains("view: unitOfActivityName TextView \"Ferme-auberge, boulangerie et pâtisserie du lac...\"", s[2]);
			Assert.Contains("view: unitOfActivityType TextView \"Restaurant, restauration collective, boulangerie-pâtisser...\"", s[2]);
			Assert.Contains("view: unitOfActivityAdress TextView \"Route départementale 57, lieu-dit les...\"", s[2]);
			Assert.Contains("view: unitOfActivityAdressCP TextView \"51290 Saint-Rémy-en-Bouzemont-Saint-G...\"", s[2]);
		}
	}
}
